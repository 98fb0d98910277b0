/*
 * Draws a per-cell colour tint over a Grid. A child object holds one quad shaped as the grid's
 * diamond outline, and its material combines a tile texture with a colours texture that has one
 * pixel per cell. The colours texture is created lazily, in Awake or on the first GetColor or
 * SetColor call. SetColor only writes the CPU-side pixel and sets a dirty flag, and LateUpdate
 * uploads the texture at most once per frame. Start builds nothing when no grid is assigned.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace LanvoRix
{
	public class GridOverlay : MonoBehaviour
	{
		public static Color TransparentColor
		{
			get
			{
				return GridOverlay.transparentColor;
			}
		}

		protected virtual void Awake()
		{
			this.InitializeColorsTexture();
		}

		protected virtual void Start()
		{
			if (this.grid == null)
			{
				return;
			}
			this.overlayObject = new GameObject("Overlay");
			this.overlayObject.transform.parent = base.transform;
			this.overlayObject.transform.localPosition = Vector3.zero;
			this.overlayMeshFilter = this.overlayObject.AddComponent<MeshFilter>();
			this.overlayMeshRenderer = this.overlayObject.AddComponent<MeshRenderer>();
			this.overlayMesh = this.CreateMesh(this.grid);
			this.overlayMeshFilter.sharedMesh = this.overlayMesh;
			this.overlayShader = this.CreateShader();
			this.overlayMaterial = this.CreateMaterial(this.overlayShader, this.grid, this.tileTexture, this.overlayColorsTexture);
			this.overlayMeshRenderer.material = this.overlayMaterial;
			this.overlayMeshRenderer.receiveShadows = false;
			this.overlayMeshRenderer.shadowCastingMode = ShadowCastingMode.Off;
		}

		protected virtual void LateUpdate()
		{
			if (this.overlayColorsChanged)
			{
				// Mipmaps are not regenerated and the texture stays readable, which later GetPixel
				// and SetPixel calls rely on.
				this.overlayColorsTexture.Apply(false, false);
				this.overlayColorsChanged = false;
			}
		}

		public Color GetColor(GridIndex index)
		{
			// If Awake found no grid, creation is tried again here; if there is still no grid, the
			// transparent colour is returned.
			if (this.overlayColorsTexture == null && !this.InitializeColorsTexture())
			{
				return GridOverlay.transparentColor;
			}
			return this.overlayColorsTexture.GetPixel(index.u, index.v);
		}

		public void SetColor(GridIndex index, Color color)
		{
			if (this.overlayColorsTexture == null && !this.InitializeColorsTexture())
			{
				return;
			}
			this.overlayColorsTexture.SetPixel(index.u, index.v, color);
			this.overlayColorsChanged = true;
		}

		protected virtual Texture2D CreateColorsTexture(Grid grid)
		{
			Texture2D texture2D = new Texture2D(grid.Size.u, grid.Size.v, TextureFormat.ARGB32, false);
			// Point filtering keeps each cell's colour from blending into its neighbours.
			texture2D.filterMode = FilterMode.Point;
			for (int i = 0; i < grid.Size.v; i++)
			{
				for (int j = 0; j < grid.Size.u; j++)
				{
					texture2D.SetPixel(j, i, GridOverlay.transparentColor);
				}
			}
			texture2D.Apply(false, false);
			return texture2D;
		}

		protected virtual Mesh CreateMesh(Grid grid)
		{
			Mesh mesh = new Mesh();
			// The corners follow the grid's two edges in isometric projection: with Size 2x3 and
			// elementSize (1, 0.5) they are (0,0), (1,-0.5), (-0.5,-1.25) and (-1.5,-0.75).
			mesh.vertices = new Vector3[]
			{
				new Vector3(0f, 0f, 0f),
				new Vector3(grid.Size.u * (grid.elementSize.x * 0.5f), -(float)grid.Size.u * (grid.elementSize.y * 0.5f), 0f),
				new Vector3((grid.Size.u - grid.Size.v) * (grid.elementSize.x * 0.5f), -(float)(grid.Size.u + grid.Size.v) * (grid.elementSize.y * 0.5f), 0f),
				new Vector3(-(float)grid.Size.v * (grid.elementSize.x * 0.5f), -(float)grid.Size.v * (grid.elementSize.y * 0.5f), 0f)
			};
			// UVs span 0 to 1 across the quad, so u runs along the grid's u edge and v along its v
			// edge.
			mesh.uv = new Vector2[]
			{
				new Vector2(0f, 0f),
				new Vector2(1f, 0f),
				new Vector2(1f, 1f),
				new Vector2(0f, 1f)
			};
			// Two triangles, 0-1-2 and 2-3-0, cover the whole quad.
			mesh.triangles = new int[] { 0, 1, 2, 2, 3, 0 };
			mesh.RecalculateNormals();
			return mesh;
		}

		protected virtual Shader CreateShader()
		{
			return Shader.Find("Engine/GridOverlay");
		}

		protected virtual Material CreateMaterial(Shader shader, Grid grid, Texture2D tileTexture, Texture2D colorsTexture)
		{
			Material material = new Material(shader);
			material.mainTexture = tileTexture;
			material.SetTexture("_ColorsTex", colorsTexture);
			material.SetFloat("_GridU", grid.Size.u);
			material.SetFloat("_GridV", grid.Size.v);
			return material;
		}

		private bool InitializeColorsTexture()
		{
			if (this.overlayColorsTexture == null)
			{
				if (this.grid == null)
				{
					Debug.LogError("GridOverlay could not find an attached Grid.");
					return false;
				}
				// The texture is created only once; later calls just report success.
				this.overlayColorsTexture = this.CreateColorsTexture(this.grid);
			}
			return true;
		}

		/// <summary>
		/// Fully transparent black, the starting colour of every cell.
		/// </summary>
		private static Color transparentColor = new Color(0f, 0f, 0f, 0f);

		public Texture2D tileTexture;

		public Grid grid;

		protected GameObject overlayObject;

		protected Texture2D overlayColorsTexture;

		protected bool overlayColorsChanged;

		protected MeshFilter overlayMeshFilter;

		protected MeshRenderer overlayMeshRenderer;

		protected Mesh overlayMesh;

		protected Shader overlayShader;

		protected Material overlayMaterial;
	}
}
