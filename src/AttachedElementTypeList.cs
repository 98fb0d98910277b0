using UnityEngine;

// tells us for this attached component, which types of tiles are valid for placement.
public class AttachedElementTypeList : MonoBehaviour {

	public CIGEnums.SurfaceType[] elementTypes;
	
	/// <summary>
	/// A linear scan. An empty elementTypes array rejects every surface type.
	/// </summary>
	public bool Check(CIGEnums.SurfaceType tileType)
	{
		foreach(CIGEnums.SurfaceType surfaceType in elementTypes)
		{
			if (tileType == surfaceType)
			{
				return true;
			}
		}
		
		return false;
	}
}
