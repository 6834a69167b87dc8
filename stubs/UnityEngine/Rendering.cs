// Stand-in for the Unity engine (UnityEngine): rendering state holders. Nothing is drawn.
// Renderer bounds come from the content (sprite size, a text estimate) and are never zero,
// since layout code divides by them. Cameras are orthographic.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum TextAlignment { Left, Center, Right }

	public class Renderer : Component
	{
		// The sorting layers the scripts name, in drawing order; other names are appended when first used.
		static readonly List<string> s_SortingLayers = new List<string> { "Default", "Elements", "Particle" };
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		[SerializeField] int m_SortingOrder, m_SortingLayerID;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
		/// <summary>
		/// Only the enabled flag and the object's activity count here; Unity's isVisible is true
		/// only while some camera renders the renderer, so an enabled renderer outside every view
		/// reads false there.
		/// </summary>
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

		public string sortingLayerName
		{
			get { return m_SortingLayerID >= 0 && m_SortingLayerID < s_SortingLayers.Count ? s_SortingLayers[m_SortingLayerID] : ""; }
			set
			{
				if (!s_SortingLayers.Contains(value))
					s_SortingLayers.Add(value);
				m_SortingLayerID = s_SortingLayers.IndexOf(value);
			}
		}

		public Material sharedMaterial
		{
			get { return m_Material ?? (m_Material = Material.Default); }
			set { m_Material = value; }
		}

		// This renderer's own copy of its material, made on first access.
		public Material material
		{
			get
			{
				if (m_Material == null || !ReferenceEquals(m_Material.m_Owner, this))
					m_Material = new Material(sharedMaterial) { m_Owner = this };
				return m_Material;
			}
			set { m_Material = value; }
		}

		public Bounds bounds { get { return WorldBounds(transform, LocalBounds()); } }

		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }

		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Vector3 min = Vector3.one * float.MaxValue, max = -min, e = local.extents;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = t.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		// The sprite's size in world units; a renderer without a sprite has a placeholder's size.
		internal override Bounds LocalBounds()
		{
			return m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, new Vector3(Sprite.PlaceholderSize, Sprite.PlaceholderSize));
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds()
		{
			TextMesh text = GetComponent<TextMesh>();
			return text != null ? text.LocalBounds() : base.LocalBounds();
		}
	}

	public class Material : Object
	{
		internal static readonly Material Default = new Material("Sprites-Default");
		internal Renderer m_Owner;
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		internal Material(string name) { this.name = name; color = Color.white; }

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
		}

		public Color color { get; set; }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return m_Floats.TryGetValue(propertyName, out v) ? v : 0; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object
	{
		// Placeholder art: 64x64 pixels at one pixel per unit (the cameras are pixel-perfect).
		internal const int PlaceholderSize = 64;
		Vector2 m_Pivot;
		float m_PixelsPerUnit;

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			return new Sprite { texture = texture, rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit, name = texture.name };
		}

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(rect.width, rect.height) / m_PixelsPerUnit;
				return new Bounds(new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y), size);
			}
		}
	}

	public class Font : Object
	{
		public Material material { get; set; }
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize;
		[SerializeField] float m_CharacterSize = 1, m_LineSpacing = 1;
		[SerializeField] TextAnchor m_Anchor;
		[SerializeField] TextAlignment m_Alignment;
		[SerializeField] Font m_Font;
		[SerializeField] Color m_Color = Color.white;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
		public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }

		// A plain estimate: a line is fontSize * characterSize / 10 units high (font size 0 means
		// the font's default, 16), a character half as wide; placed by the anchor.
		internal Bounds LocalBounds()
		{
			string[] lines = m_Text.Split('\n');
			int longest = 1;
			foreach (string l in lines)
				longest = Math.Max(longest, l.Length);
			float lineHeight = Math.Max(Math.Abs((m_FontSize > 0 ? m_FontSize : 16) * m_CharacterSize * 0.1f), 0.01f);
			float w = longest * lineHeight * 0.5f, h = lineHeight * (1 + (lines.Length - 1) * Math.Max(m_LineSpacing, 0.1f));
			int col = (int)m_Anchor % 3, row = (int)m_Anchor / 3;
			return new Bounds(new Vector3((1 - col) * w * 0.5f, (row - 1) * h * 0.5f), new Vector3(w, h));
		}
	}

	public class Camera : Behaviour
	{
		[SerializeField] bool m_Orthographic = true;
		[SerializeField] float m_OrthographicSize = 5, m_Depth, m_Aspect;
		[SerializeField] int m_CullingMask = -1;

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		/// <summary>
		/// Every camera covers the whole screen here; Unity scales pixelWidth and pixelHeight by
		/// the camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// Screen.width / Screen.height unless set.
		public float aspect
		{
			get { return m_Aspect > 0 ? m_Aspect : (float)pixelWidth / pixelHeight; }
			set { m_Aspect = value; }
		}

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get { return Array.FindAll(Object.FindObjectsOfType<Camera>(), c => c.enabled); }
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The orthographic flag is never read: both conversions use this orthographic mapping,
			// while Unity projects a camera whose orthographic is false through its field of view.
			Vector3 local = new Vector3((p.x / pixelWidth * 2 - 1) * m_OrthographicSize * aspect, (p.y / pixelHeight * 2 - 1) * m_OrthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (m_OrthographicSize * aspect) + 1) * 0.5f * pixelWidth, (local.y / m_OrthographicSize + 1) * 0.5f * pixelHeight, local.z);
		}
	}
}
