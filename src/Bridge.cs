using LanvoRix;
using UnityEngine;

[RequireComponent(typeof(GridTile))]
[RequireComponent(typeof(Road))]
public class Bridge : MonoBehaviour {

	public GameObject front;

	// The prefab has a weird hand-made z
	// We only fix it once if the bridge is not being placed
	bool didFixFrontZ;

	void OnGridTileStatusChanged() {
		if (!didFixFrontZ && front != null) {

			var tile = GetComponent<GridTile>();

			// The fix is applied only in preview or created status; other statuses leave it for a
			// later change.
			if (tile.status == GridTile.Status.Preview
			|| tile.status == GridTile.Status.Created) {
				var grid = IsometricIsland.GetParent(this).grid;

				var index = tile.index;
				// The front's depth comes from the grid cell two steps further along v.
				index.v += 2;
				grid.GetZForGridIndex(index); // as needed by grid

				var frontPos = front.transform.localPosition;
				// Subtracting the bridge's own local z cancels it, so the front ends up at that
				// cell's depth.
				frontPos.z = -transform.localPosition.z + grid.GetZForGridIndex(index);
				front.transform.localPosition = frontPos;

				didFixFrontZ = true;
			}
		}
	}
}
