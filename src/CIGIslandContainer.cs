/*
 * On Awake, instantiates the read-only prefab of the current island as a child of this object and
 * keeps the prefab's name.
 */
using UnityEngine;
using CIG;
using IXBERO.Core;

public class CIGIslandContainer : MonoBehaviour
{
	protected void Awake()
	{
		Island island = CIGIslandsManager.Instance.CurrentIsland;
		GameObject island_go = CIGVisitingIslandsManager.Instance.GetReadOnlyIslandPrefabByName(island);
		GameObject go = Instantiate(island_go, transform);
		go.name = island_go.name;
	}
}
