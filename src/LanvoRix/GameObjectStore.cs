/*
 * Pairs a prefab with a public list of GameObjects, which starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanvoRix
{
	internal class GameObjectStore
	{
		public GameObject			prefab;
		public List<GameObject>		objects = new List<GameObject>();
		
		public GameObjectStore(GameObject prefab)
		{
			this.prefab = prefab;
		}
	}
}
