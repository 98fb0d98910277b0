using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// An extra sprite of a tile (a roof, a chimney) that follows the tile's sorting, layer,
    /// material and colour, drawn orderOffset steps above the tile's own sprite.
    /// </summary>
    public class GridTileChild : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        [SerializeField]
        private int _orderOffset;

        private SpriteRenderer SpriteRenderer
        {
            get
            {
                if (_spriteRenderer == null)
                {
                    _spriteRenderer = GetComponent<SpriteRenderer>();
                }
                return _spriteRenderer;
            }
        }

        public void UpdateSortingOrder(int sortingOrder)
        {
            if (SpriteRenderer != null)
            {
                SpriteRenderer.sortingOrder = sortingOrder + _orderOffset;
            }
        }

        public void SetSortingLayer(string layerName)
        {
            if (SpriteRenderer != null)
            {
                SpriteRenderer.sortingLayerName = layerName;
            }
        }

        public void SetMaterial(Material material)
        {
            if (SpriteRenderer != null)
            {
                SpriteRenderer.material = material;
            }
        }

        public void SetColor(Color color)
        {
            if (SpriteRenderer != null)
            {
                SpriteRenderer.color = color;
            }
        }
    }
}
