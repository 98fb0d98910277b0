using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The sign CIGExpansions puts on the middle cell of a block for sale: tapping its cell asks
    /// to buy the block. It carries the chest that drops when the block is bought; the chest sits
    /// just behind the sign, over the cell behind it, so that a tap on the sign's cell reaches the
    /// sign.
    /// </summary>
    public static class BuySignPrefab
    {
        public static CIGBuySign Build()
        {
            GameObject prefab = EngineLoop.BuildPrefab(() =>
            {
                GridTile tile = TilePrefab.Create("BuySign", 1, 1, (int)CIGEnums.SurfaceType.NONE);
                tile.canMirror = false;
                GameObject go = tile.gameObject;
                CIGBuySign sign = go.AddComponent<CIGBuySign>();
                SceneBuilder.SetField(sign, "_sign", tile.spriteRenderer);

                GameObject chestObject = new GameObject("Chest");
                chestObject.transform.SetParent(go.transform, false);
                chestObject.transform.localPosition = new Vector3(0f, TilePrefab.CellHeight, 0f);
                BoxCollider2D collider = chestObject.AddComponent<BoxCollider2D>();
                collider.size = new Vector2(TilePrefab.CellWidth * 0.6f, TilePrefab.CellHeight);
                collider.offset = new Vector2(0f, TilePrefab.CellHeight * 0.5f);
                CIGBuySignChest chest = chestObject.AddComponent<CIGBuySignChest>();
                ChestParts.Add(chest, tile.spriteRenderer, Vector3.zero);
                chestObject.SetActive(false);
                SceneBuilder.SetField(sign, "_chest", chest);
                return go;
            });
            return prefab.GetComponent<CIGBuySign>();
        }
    }
}
