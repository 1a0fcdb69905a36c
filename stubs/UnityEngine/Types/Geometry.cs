// Stand-in for the engine's geometry value types: UnityEngine.Rect, Bounds, Ray, RaycastHit and Plane.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }

		public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
	}

	// Axis-aligned box given by its centre and its half size.
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }

		public static bool operator ==(Bounds a, Bounds b)
		{
			return a.m_Center.x == b.m_Center.x && a.m_Center.y == b.m_Center.y && a.m_Center.z == b.m_Center.z
				&& a.m_Extents.x == b.m_Extents.x && a.m_Extents.y == b.m_Extents.y && a.m_Extents.z == b.m_Extents.z;
		}
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

		public override bool Equals(object other) { return other is Bounds && this == (Bounds)other; }
		public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		// The direction is kept normalised.
		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			float m = direction.magnitude;
			m_Direction = m > 1e-5f ? direction / m : Vector3.zero;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }
	}

	public struct RaycastHit
	{
		// Filled in by whatever performs the raycast.
		public Collider collider { get; set; }
	}

	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			float m = inNormal.magnitude;
			m_Normal = m > 1e-5f ? inNormal / m : Vector3.zero;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		// Distance along the ray to the plane; false (enter 0) when the ray is parallel, false with a negative
		// distance when the plane lies behind the ray's origin.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Math.Abs(vdot) < 1e-6f)
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
