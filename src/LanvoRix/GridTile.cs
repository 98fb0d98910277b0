/*
 * Represents one building or road placed on a Grid. It keeps the tile's size, mirror flag and
 * anchor index, and turns them into a transform, a sprite sorting order and the sorting, material
 * and colour of its child sprites. Awake copies the inspector size and resets the index to
 * invalid, so the index must be set before UpdateTransform or element is used. Mirroring swaps the
 * U and V extents in currentSize and flips the sprite horizontally. Status and hidden changes are
 * announced through SendMessage to other components on the same object.
 */
using UnityEngine;
using System;
using System.Linq;

namespace LanvoRix
{
	public class GridTile : MonoBehaviour {
	
		public enum Status {
			None,
			Preview,
			Moving,
			Created,
			Destroyed,
		}


		//========================================
		#region Inspector Variables

		public int gridSizeU; // U coordinate extension for the tile
		public int gridSizeV; // V coordinate extension for the tile

		public Vector3 offset = Vector3.zero;

		public SpriteRenderer spriteRenderer; // The main renderer used for setting orders
		public int orderOffset;
		public bool fixedOrder;

		public bool canMirror = true;
		public bool canHide = true;

		public int requiredGridType = (int)CIGEnums.SurfaceType.Grass;

		#endregion Inspector Variables
		//========================================
	
	
		//========================================
		#region Properties & Variables

		private Status _status = Status.None;
		private LanvoRix.GridSize _size; // the extend of the tile in U and V
        private bool _mirrored;

		private LanvoRix.GridIndex _index; // the index of the lowest point of the tile (since v increases away from the viewer,
		// that means the index is at the front of the tile, roughly in the middle
		private bool _hidden;

		private Renderer _renderer;
		private Collider2D _collider2D;

		/// <summary>
		/// The setter sends OnGridTileStatusChanged with the previous status, and only when the
		/// value actually changes.
		/// </summary>
		public LanvoRix.GridTile.Status status {
			get {
				return this._status;
			}
			set {
				if (value != this._status) {
					var oldStatus = this._status;
					this._status = value;

					this.SendMessage("OnGridTileStatusChanged", oldStatus, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		public LanvoRix.GridSize size {
            get
            {
                return this._size;
            }
            set
            {
                this._size = value;
            }
        }

        /// <summary>
        /// Mirroring swaps the extents, so a tile of size (2,3) covers (3,2) cells when mirrored.
        /// Grid uses this value for footprints.
        /// </summary>
        public LanvoRix.GridSize currentSize {
            get
            {
                if (this._mirrored) {
                    return new LanvoRix.GridSize(this._size.v, this._size.u);
                }

                return this._size;
            }
        }

        public bool mirrored
        {
            get
            {
                return this._mirrored;
            }
            set
            {
                this._mirrored = value;
            }
        }

		public LanvoRix.GridIndex index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
            }
        }

		public bool hidden
		{
			get
			{
				return _hidden;
			}
			set
			{
				// A tile with canHide off is forced visible, so setting true on it has no effect.
				if (!canHide) value = false;

				if (value != _hidden) {
					_hidden = value;

					if (_renderer != null)
						_renderer.enabled = !_hidden;
					
					if (_collider2D != null)
						_collider2D.enabled = !_hidden;
					
					// Sent only when the value actually changes, after the renderer and collider
					// have been switched.
					SendMessage("OnGridTileHiddenChanged", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	
		/// <summary>
		/// Centre of the footprint in fractional grid coordinates. For anchor (5,7) with
		/// currentSize (2,3), the cells span u 4 to 5 and v 5 to 7, giving (5 + 1 - 1, 7 + 1 - 1.5)
		/// = (5, 6.5).
		/// </summary>
		public LanvoRix.GridPoint middle {
			get {
				LanvoRix.GridSize curSize = this.currentSize;

				LanvoRix.GridPoint retval;
				
				retval.u = this._index.u + 1 - curSize.u * 0.5f;
                retval.v = this._index.v + 1 - curSize.v * 0.5f;
		
				return retval;
			}
		}
	
		/// <summary>
		/// Walks up from this object through its parents and returns the nearest Grid, or null if
		/// no ancestor has one; it searches on every access.
		/// </summary>
		public LanvoRix.Grid grid {
			get {
				LanvoRix.Grid grid = null;
				Transform ancestor = this.transform;
				
				while (ancestor != null && (grid = ancestor.gameObject.GetComponent<LanvoRix.Grid>()) == null) {
					ancestor = ancestor.parent;
				}
				
				return grid;
			}
		}

		public LanvoRix.GridElement element {
			get {
				LanvoRix.Grid grid = this.grid;
				
				if (grid == null) {
					return null;
				}
				
				// Uses the Grid indexer without a bounds check, so an invalid index throws rather
				// than returning null.
				return grid[this._index];
			}
		}
		#endregion Properties & Variables
		//========================================


		//========================================
		#region Constructor and Destructors

		void Awake () {
			_renderer = GetComponent<Renderer>();
			_collider2D = GetComponent<Collider2D>();
			
			// The exception names gridSizeV when gridSizeU is already positive.
			if (this.gridSizeU <= 0 || this.gridSizeV <= 0) {
                throw new ArgumentException("A tile's grid sizes must be larger than 0.", this.gridSizeU > 0 ? "gridSizeV"  : "gridSizeU");
            }

			this._status = Status.None;
			this._size.u = this.gridSizeU;
			this._size.v = this.gridSizeV;
            this._mirrored = false;

            this._index = GridIndex.invalid;
            this._hidden = false;
		}
		
		#endregion Constructor and Destructors
		//========================================
	

		//========================================
		#region Handling changes in transform

        public event Action<LanvoRix.GridTile> DidUpdateTransformEvent;

        /// <summary>
        /// Tiles further back, with a larger u + v, get higher orders. For example, anchor (5,7)
        /// with size (2,3) gives 10 * (12 - 2) = 100.
        /// </summary>
        public static int GetSortingOrder (LanvoRix.GridIndex index, LanvoRix.GridSize size) {
            return 10 * (index.u + index.v - size.u);
        }

		public void UpdateTransform () {
			// Places the tile at its anchor element's origin plus the inspector offset. z is
			// zeroed, and draw order comes from UpdateSortingOrder instead.
			var pos = this.offset + ((Vector3)this.grid[this._index].Origin);
			pos.z = 0;

			this.UpdateSortingOrder();

			var scale = Vector3.one;
			
			// A mirrored tile is flipped with a negative x scale, and any other scale is reset to
			// one.
			if (this._mirrored) {
				scale.x = -scale.x;
			}

			this.transform.localPosition = pos;
			this.transform.localScale = scale;

            if (this.DidUpdateTransformEvent != null) {
                this.DidUpdateTransformEvent(this);
            }
		}

		public void UpdateSortingOrder () {
            // With fixedOrder, the position term is dropped and only orderOffset counts. The tile
            // and all children receive the result plus one; for example, 100 with orderOffset 0
            // gives 101.
            int baseOrderOffset = (this.fixedOrder ? 0 : GetSortingOrder(this._index, this.currentSize)) + this.orderOffset;
            int orderOffset = baseOrderOffset + 1;

            if (this.spriteRenderer != null) {
				this.spriteRenderer.sortingOrder = orderOffset;
			}
            
            for (int i = 0, end = this._gridTileChildren.Length; i < end; i++) {
                this._gridTileChildren[i].UpdateSortingOrder(orderOffset);
            }
		}

        public void SetSortingLayer (string layerName) {
            // Unlike UpdateSortingOrder, this method, SetMaterial and SetColor need spriteRenderer
            // to be assigned.
            this.spriteRenderer.sortingLayerName = layerName;

            for (int i = 0, end = this._gridTileChildren.Length; i < end; i++) {
                this._gridTileChildren[i].SetSortingLayer(layerName);
            }
        }

		public void SetMaterial (Material material)
		{
			this.spriteRenderer.material = material;
			
			for (int i = 0, end = _gridTileChildren.Length; i < end; i++) {
				this._gridTileChildren[i].SetMaterial(material);
			}
		}
		
		public void SetColor (Color color)
		{
			this.spriteRenderer.color = color;
			
			for (int i = 0, end = _gridTileChildren.Length; i < end; i++) {
				this._gridTileChildren[i].SetColor(color);
			}
		}
		
		#endregion Handling changes in transform
		//========================================

		[SerializeField]
		GridTileChild[] _gridTileChildren = new GridTileChild[0];
	}

} // namespace LanvoRix
