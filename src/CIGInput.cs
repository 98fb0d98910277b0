/*
 * Extends IslandInput with two rules. Input is processed only when the current island is valid and
 * its camera exists and is enabled, and then only if mouse or touch input is already active or the
 * pointer is over no UI. The camera starts at the average centre of all unlocked expansion blocks.
 */
using LanvoRix;
using CIG;
using UnityEngine.EventSystems;
using QUAMEZA.ExtensionMethods;

public class CIGInput : IslandInput
{
    [UnityEngine.SerializeField]
	EventSystem _eventSystem;

	protected override bool ShouldProcessInput()
	{
		CIGIslandsManager manager = CIGIslandsManager.Instance;
		// A pointer over UI is ignored unless mouse or touch input is already active.
		return manager.CurrentIsland.IsValid() && manager.CurrentIslandCamera != null &&
			manager.CurrentIslandCamera.enabled && (activeMouse || activeTouches || GetUIRaycastCount() == 0);
	}

    protected override UnityEngine.Vector2 GetInitialCameraPosition()
    {
        CIGExpansions expansions = island.GetComponent<CIGExpansions>();
        GridPoint averagePoint = new GridPoint(0.0f, 0.0f);

        // Example: unlocked blocks with origins (0,0) and (10,0), both sized 10x10, have centres
        // (5,5) and (15,5), which average to (10,5).
        int unlockedCount = 0;
        for (int i = 0; i < expansions.BlocksV; i++)
        {
            for (int j = 0; j < expansions.BlocksU; j++)
            {
                CIGExpansions.ExpansionBlock block = expansions.GetBlock(j, i);
                if (block != null && block.Unlocked)
                {
                    averagePoint.u += block.Origin.u + block.Size.u * 0.5f;
                    averagePoint.v += block.Origin.v + block.Size.v * 0.5f;
                    unlockedCount++;
                }
            }
        }

        // With no unlocked blocks this falls back to the base position, which also avoids dividing
        // by zero.
        if (unlockedCount == 0)
        {
            return base.GetInitialCameraPosition();
        }

        averagePoint.u /= unlockedCount;
        averagePoint.v /= unlockedCount;

        // The grid point is converted to a position relative to the grid, then offset by the
        // grid's world position.
        return (UnityEngine.Vector2)island.grid.transform.position + island.grid.GetPositionForGridPoint(averagePoint);
    }

    private int GetUIRaycastCount()
    {
        PointerEventData eventData = new PointerEventData(_eventSystem);
        // Only the mouse position is raycast, so touch positions are not checked against UI here.
        eventData.position = UnityEngine.Input.mousePosition;
        System.Collections.Generic.List<RaycastResult> results = new System.Collections.Generic.List<RaycastResult>();
        _eventSystem.RaycastAll(eventData, results);

        return results.Count;
    }
}
