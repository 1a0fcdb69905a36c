// Stand-in for the Unity 4 engine's UnityEngine.Transform: a parent chain of position/rotation/scale (world
// values computed through the chain; setting parent keeps the world position), children (Find/FindChild with
// '/' paths, inactive children too), and foreach over the children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : Mul(m_Parent.rotation, m_LocalRotation); }
			set { m_LocalRotation = m_Parent == null ? value : Mul(Inverse(m_Parent.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return ToEuler(rotation); }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 lossyScale
		{
			// The scales are multiplied per axis here, ignoring rotation; Unity's lossyScale also
			// reflects the skew of a rotated child under a non-uniformly scaled parent.
			get { return m_Parent == null ? m_LocalScale : Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 right { get { return Rotate(rotation, new Vector3(1f, 0f, 0f)); } }
		public Vector3 up { get { return Rotate(rotation, new Vector3(0f, 1f, 0f)); } }
		public Vector3 forward { get { return Rotate(rotation, new Vector3(0f, 0f, 1f)); } }

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = m_LocalPosition + Rotate(m_LocalRotation, Scale(m_LocalScale, position));
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 local = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			Vector3 v = Rotate(Inverse(m_LocalRotation), local - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_LocalRotation = Mul(m_LocalRotation, Quaternion.Euler(xAngle, yAngle, zAngle));
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (value == m_Parent) return;
				for (Transform t = value; t != null; t = t.m_Parent)
					if (t == this) return;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				bool before = m_GameObject.activeInHierarchy;
				if (m_Parent != null) m_Parent.m_Children.Remove(this);
				m_Parent = value;
				if (value != null) value.m_Children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
				Vector3 ps = value == null ? new Vector3(1f, 1f, 1f) : value.lossyScale;
				m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
				bool after = m_GameObject.activeInHierarchy;
				if (before != after) Host.ActiveChanged(m_GameObject, after);
			}
		}

		// Leaves the local values as they are (used when the engine itself places a clone).
		internal void SetParentLocal(Transform value)
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = value;
			if (value != null) value.m_Children.Add(this);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		/// <summary>
		/// A bad index throws ArgumentOutOfRangeException from the list here; Unity throws a
		/// UnityException about the child being out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }

		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_Children)
				{
					if (!c.m_Destroyed && c.m_GameObject.name == part) { next = c; break; }
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator()
		{
			// Iterates a copy of the child list, so reparenting children inside a foreach still
			// visits each once; Unity's enumerator reads the live children by index.
			return m_Children.ToArray().GetEnumerator();
		}

		// ---- quaternion helpers (Unity's conventions: Euler applies Z, then X, then Y) ----

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n == 0f) return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			if (q.x == 0f && q.y == 0f && q.z == 0f) return v;
			float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
			float xx = q.x * x, yy = q.y * y, zz = q.z * z;
			float xy = q.x * y, xz = q.x * z, yz = q.y * z;
			float wx = q.w * x, wy = q.w * y, wz = q.w * z;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		static Vector3 ToEuler(Quaternion q)
		{
			const float Rad2Deg = 57.29578f;
			float sinX = 2f * (q.w * q.x - q.y * q.z);
			float ex, ey, ez;
			if (Math.Abs(sinX) >= 0.9999f)
			{
				ex = Math.Sign(sinX) * 90f;
				ey = (float)Math.Atan2(2f * (q.w * q.y - q.x * q.z), 1f - 2f * (q.y * q.y + q.z * q.z)) * Rad2Deg;
				ez = 0f;
			}
			else
			{
				ex = (float)Math.Asin(sinX) * Rad2Deg;
				ey = (float)Math.Atan2(2f * (q.w * q.y + q.x * q.z), 1f - 2f * (q.x * q.x + q.y * q.y)) * Rad2Deg;
				ez = (float)Math.Atan2(2f * (q.w * q.z + q.x * q.y), 1f - 2f * (q.x * q.x + q.z * q.z)) * Rad2Deg;
			}
			return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
		}

		static float Wrap(float a)
		{
			a %= 360f;
			if (a < 0f) a += 360f;
			if (a >= 359.9995f) a = 0f;
			return a;
		}
	}
}
