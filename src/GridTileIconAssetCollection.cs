/*
 * Maps each grid tile icon type to its icon asset through the generic dictionary asset collection
 * base.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using CIGEnums;
using CIG;
using LanvoRix;
	
public sealed class GridTileIconAssetCollection : CIG.DictionaryAssetCollection<GridTileIconAssetCollection.GridTileIcons, CIGEnums.GridTileIconType, LanvoRix.GridTileIcon, GridTileIconAssetCollection>
{
	#region Serializables
	[Serializable]
	public class GridTileIcons: SerializableDictionary { }
	#endregion
}
