// Stand-in for the Unity engine (UnityEngine): 2D colliders as shapes for point queries (mouse
// hits). Geometry is local to the transform; a collider whose shape was never set uses its
// renderer's bounds. No physics simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Bounds bounds { get { return Renderer.WorldBounds(transform, LocalBounds()); } }

		public bool OverlapPoint(Vector2 point)
		{
			Vector3 s = transform.lossyScale;
			if (s.x == 0 || s.y == 0)
				return false;
			Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return LocalContains(new Vector2(local.x, local.y));
		}

		internal virtual Bounds LocalBounds()
		{
			Renderer r = GetComponent<Renderer>();
			// A collider whose shape was never set, on an object without a renderer, gets
			// zero-size bounds here and never contains a point; Unity gives a new BoxCollider2D a
			// 1 by 1 size and a CircleCollider2D a 0.5 radius.
			return r != null ? r.LocalBounds() : new Bounds(Vector3.zero, Vector3.zero);
		}

		internal virtual bool LocalContains(Vector2 p)
		{
			Bounds b = LocalBounds();
			return b.size.x > 0 && b.size.y > 0 && Math.Abs(p.x - b.center.x) <= b.extents.x && Math.Abs(p.y - b.center.y) <= b.extents.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size, m_Center;
		[SerializeField] bool m_HasSize;

		public Vector2 size
		{
			get { return m_HasSize ? m_Size : (Vector2)base.LocalBounds().size; }
			set { m_Size = value; m_HasSize = true; }
		}

		public Vector2 center { get { return m_Center; } set { m_Center = value; } }

		internal override Bounds LocalBounds() { return m_HasSize ? new Bounds(m_Center, m_Size) : base.LocalBounds(); }
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius;
		[SerializeField] Vector2 m_Center;
		[SerializeField] bool m_HasRadius;

		public float radius
		{
			get { return m_HasRadius ? m_Radius : Math.Max(base.LocalBounds().extents.x, base.LocalBounds().extents.y); }
			set { m_Radius = value; m_HasRadius = true; }
		}

		public Vector2 center { get { return m_Center; } set { m_Center = value; } }

		internal override Bounds LocalBounds()
		{
			return m_HasRadius ? new Bounds(m_Center, new Vector3(2 * m_Radius, 2 * m_Radius)) : base.LocalBounds();
		}

		internal override bool LocalContains(Vector2 p)
		{
			return m_HasRadius ? (p - m_Center).sqrMagnitude <= m_Radius * m_Radius : base.LocalContains(p);
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		[SerializeField] Vector2[] m_Points;

		public Vector2[] points
		{
			get { return HasShape ? (Vector2[])m_Points.Clone() : new Vector2[0]; }
			set { m_Points = value == null ? null : (Vector2[])value.Clone(); }
		}

		bool HasShape { get { return m_Points != null && m_Points.Length >= 3; } }

		internal override Bounds LocalBounds()
		{
			if (!HasShape)
				return base.LocalBounds();
			Vector2 min = m_Points[0], max = m_Points[0];
			foreach (Vector2 p in m_Points)
			{
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
			return new Bounds((min + max) / 2, max - min);
		}

		internal override bool LocalContains(Vector2 p)
		{
			if (!HasShape)
				return base.LocalContains(p);
			bool inside = false;
			for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
			{
				Vector2 a = m_Points[i], b = m_Points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
					inside = !inside;
			}
			return inside;
		}
	}

	public static class Physics2D
	{
		// Every layer but "Ignore Raycast" (2).
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Collider2D[] OverlapPointAll(Vector2 point) { return OverlapPointAll(point, DefaultRaycastLayers); }

		// Enabled colliders of active objects containing the point, nearest z first.
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			List<Collider2D> hits = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point))
					hits.Add(c);
			Collider2D[] result = hits.ToArray();
			float[] z = Array.ConvertAll(result, c => c.transform.position.z);
			Array.Sort(z, result);
			return result;
		}
	}
}
