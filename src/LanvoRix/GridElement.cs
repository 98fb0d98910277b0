/*
 * Holds one cell of an isometric grid: its index, its type, the tile occupying it, an unlock flag
 * and an overlay colour. The constructor derives the cell's local origin from its (u, v) index and
 * the grid's element size. It then tests four corner points of the cell's diamond against the
 * island bounds to record which corners lie on the island. Colour changes are pushed to the grid's
 * overlay only when the value actually differs.
 */
using CIG;
using UnityEngine;

namespace LanvoRix
{

    public class GridElement
    {
        private GridIndex index;
        private int type;
        private Color color;
        private GridTile tile;
        private bool unlocked;
        private Grid grid;
        private Vector2 origin;
        private bool topVisible;
        private bool leftVisible;
        private bool rightVisible;
        private bool bottomVisible;

        public GridElement(Grid grid, GridIndex index, int type)
        {
            this.grid = grid;
            this.index = index;
            this.type = type;
            color = GridOverlay.TransparentColor;
            tile = null;
            unlocked = false;
            // The origin is the bottom corner of the diamond: rising u moves right and down,
            // rising v moves left and down. For example, elementSize (2,1) and index (3,1) give x
            // = (3-1)*2/2 = 2 and y = (3+1)*1*-0.5 - 1 = -3.
            origin = new Vector2(
                (index.u - index.v) * grid.elementSize.x / 2f,
                (index.u + index.v) * grid.elementSize.y * -0.5f - grid.elementSize.y);
            // Needs grid.island to be set already, because the visibility check reads its
            // islandBounds.
            CalculateVisibility();
        }

        #region Properties

        public GridIndex Index
        {
            get { return index; }
        }

        public int Type
        {
            get { return type; }
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // object.Equals compares the two Color values, so assigning the same colour does
                // not touch the overlay.
                if (object.Equals(value, color) == false)
                {
                    color = value;
                    var grid = Grid;
                    if (grid != null && grid.Overlay != null)
                    {
                        grid.Overlay.SetColor(index, color);
                    }
                }
            }
        }

        public GridTile Tile
        {
            get { return tile; }
            set { tile = value; }
        }

        public Grid Grid
        {
            get { return grid; }
        }

        public Vector2 Origin
        {
            get { return origin; }
        }

        public bool Unlocked
        {
            get { return unlocked; }
            set { unlocked = value; }
        }

        public bool IsVisible
        {
            get { return bottomVisible || leftVisible || rightVisible || topVisible; }
        }

        public bool IsFullyVisible
        {
            get { return bottomVisible && leftVisible && rightVisible && topVisible; }
        }

        #endregion

        #region Logic

        private void CalculateVisibility()
        {
            var bounds = grid.island.islandBounds;

            var size = Grid.elementSize;
            // Local origin plus the grid's world position only; the grid's rotation and scale are
            // not applied.
            var origin = grid.transform.position + (Vector3)this.origin;

            // Checks the bottom corner at the origin, the left and right corners half a width out
            // and half a height up, and the top corner a full height up. IsVisible needs any one
            // of these, IsFullyVisible needs all four.
            bottomVisible = bounds.Contains(origin);
            leftVisible = bounds.Contains(new Vector3(origin.x - (size.x / 2f), origin.y + (size.y / 2f)));
            rightVisible = bounds.Contains(new Vector3(origin.x + (size.x / 2f), origin.y + (size.y / 2f)));
            topVisible = bounds.Contains(new Vector3(origin.x, origin.y + (size.y)));
        }

        #endregion
    }
}
