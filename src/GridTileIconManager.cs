using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The icons above one building (its level, an upgrade arrow), at most one per type, made from
/// the prefabs in GridTileIconAssetCollection.
/// </summary>
public class GridTileIconManager : MonoBehaviour
{
    private readonly Dictionary<CIGEnums.GridTileIconType, GridTileIcon> _icons = new Dictionary<CIGEnums.GridTileIconType, GridTileIcon>();

    /// <summary>
    /// The icon of the type, made first if the building has none yet.
    /// </summary>
    public T SetIcon<T>(CIGEnums.GridTileIconType type) where T : GridTileIcon
    {
        GridTileIcon icon;
        if (!_icons.TryGetValue(type, out icon) || icon == null)
        {
            icon = Instantiate(GridTileIconAssetCollection.Instance.GetAsset(type), transform);
            _icons[type] = icon;
        }
        return (T)icon;
    }

    public void RemoveIcon(CIGEnums.GridTileIconType type)
    {
        GridTileIcon icon;
        if (_icons.TryGetValue(type, out icon))
        {
            _icons.Remove(type);
            if (icon != null)
            {
                Destroy(icon.gameObject);
            }
        }
    }
}
