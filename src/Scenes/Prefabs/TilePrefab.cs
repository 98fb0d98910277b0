using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The parts every grid tile prefab shares: a GridTile of its size, the main SpriteRenderer with
    /// a placeholder sprite over the tile's cells, and a BoxCollider2D over the same box, so that a
    /// tap on one of its cells picks it (IslandInput picks colliders that hold a SpriteRenderer).
    /// The tile stands with its front cell's bottom corner at its position (GridTile.UpdateTransform).
    /// </summary>
    public static class TilePrefab
    {
        /// <summary>Grid.elementSize: a cell is 100 by 50 units.</summary>
        public const float CellWidth = 100f;
        public const float CellHeight = 50f;

        public static GridTile Create(string name, int sizeU, int sizeV, int requiredGridType)
        {
            GameObject go = new GameObject(name);
            GridTile tile = go.AddComponent<GridTile>();
            tile.gridSizeU = sizeU;
            tile.gridSizeV = sizeV;
            tile.requiredGridType = requiredGridType;

            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = FootprintSprite(name, sizeU, sizeV);
            tile.spriteRenderer = renderer;

            // A little smaller than the box, whose corners are the middles of the cells beside it.
            BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
            collider.size = FootprintSize(sizeU, sizeV) - new Vector2(2f, 1f);
            collider.offset = FootprintCentre(sizeU, sizeV);
            return tile;
        }

        /// <summary>
        /// The box around the tile's cells: from the left corner (u side) to the right corner (v
        /// side), from the front corner up to the back corner.
        /// </summary>
        public static Vector2 FootprintSize(int sizeU, int sizeV)
        {
            return new Vector2((sizeU + sizeV) * CellWidth * 0.5f, (sizeU + sizeV) * CellHeight * 0.5f);
        }

        /// <summary>The middle of that box, seen from the tile's position (its front corner).</summary>
        public static Vector2 FootprintCentre(int sizeU, int sizeV)
        {
            return new Vector2((sizeV - sizeU) * CellWidth * 0.25f, (sizeU + sizeV) * CellHeight * 0.25f);
        }

        /// <summary>A placeholder sprite (one unit a pixel) that fills the box of the tile's cells.</summary>
        public static Sprite FootprintSprite(string name, int sizeU, int sizeV)
        {
            Vector2 size = FootprintSize(sizeU, sizeV);
            return Sprite(name, size.x, size.y, new Vector2((float)sizeU / (sizeU + sizeV), 0f));
        }

        /// <summary>A placeholder sprite of the given size in world units, pivot relative to its box.</summary>
        public static Sprite Sprite(string name, float width, float height, Vector2 pivot)
        {
            Texture2D texture = new Texture2D((int)width, (int)height);
            texture.name = name;
            Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0f, 0f, (int)width, (int)height), pivot, 1f);
            sprite.name = name;
            return sprite;
        }

        /// <summary>A child object with its own SpriteRenderer (a part of a tile drawn separately).</summary>
        public static SpriteRenderer Part(GameObject parent, string name, float width, float height, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = Sprite(name, width, height, new Vector2(0.5f, 0f));
            return renderer;
        }
    }
}
