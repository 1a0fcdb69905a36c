// Stand-in for the engine's physics components: UnityEngine.Collider, BoxCollider, CapsuleCollider, MeshCollider,
// Rigidbody, RigidbodyConstraints, ForceMode and Collision. The components hold the values the code writes and
// reads; the plain step in Physics.cs moves the bodies and sends the trigger/collision messages.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// World-space box of the collider.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// Scales a local box by the object's scale and moves it to the object's position.
		protected Bounds WorldBounds(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 s = transform.lossyScale;
			Vector3 size = Vector3.Scale(localSize, s);
			return new Bounds(transform.position + Vector3.Scale(localCenter, s),
				new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z)));
		}

		// Whether the collider's shape meets a world box that already overlaps its bounds (the physics step).
		internal virtual bool Touches(Bounds box) { return true; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return WorldBounds(center, size); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;

		public override Bounds bounds { get { return WorldBounds(center, Vector3.zero); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		public override Bounds bounds
		{
			get
			{
				if (sharedMesh == null) return base.bounds;
				Bounds b = sharedMesh.bounds;
				return WorldBounds(b.center, b.size);
			}
		}

		// The mesh's triangles as world boxes (min, max), made again when the mesh or the transform changes.
		Vector3[] m_TriBoxes = new Vector3[0];
		(Mesh, Vector3[], int[], Vector3, Quaternion, Vector3) m_TriKey;

		// A box meets the mesh when it overlaps one of its triangles' boxes: a floor or a wall face, not the
		// whole castle around them.
		internal override bool Touches(Bounds box)
		{
			if (sharedMesh == null) return true;
			var key = (sharedMesh, sharedMesh.vertices, sharedMesh.triangles, transform.position, transform.rotation, transform.lossyScale);
			if (!key.Equals(m_TriKey))
			{
				m_TriKey = key;
				Vector3[] v = sharedMesh.vertices;
				int[] tris = sharedMesh.triangles;
				m_TriBoxes = new Vector3[tris.Length / 3 * 2];
				for (int t = 0; t + 2 < tris.Length; t += 3)
				{
					Vector3 a = transform.TransformPoint(v[tris[t]]);
					Vector3 b = transform.TransformPoint(v[tris[t + 1]]);
					Vector3 c = transform.TransformPoint(v[tris[t + 2]]);
					m_TriBoxes[t / 3 * 2] = new Vector3(System.Math.Min(a.x, System.Math.Min(b.x, c.x)),
						System.Math.Min(a.y, System.Math.Min(b.y, c.y)), System.Math.Min(a.z, System.Math.Min(b.z, c.z)));
					m_TriBoxes[t / 3 * 2 + 1] = new Vector3(System.Math.Max(a.x, System.Math.Max(b.x, c.x)),
						System.Math.Max(a.y, System.Math.Max(b.y, c.y)), System.Math.Max(a.z, System.Math.Max(b.z, c.z)));
				}
			}
			Vector3 min = box.center - box.extents, max = box.center + box.extents;
			for (int i = 0; i + 1 < m_TriBoxes.Length; i += 2)
			{
				Vector3 lo = m_TriBoxes[i], hi = m_TriBoxes[i + 1];
				if (lo.x <= max.x && hi.x >= min.x && lo.y <= max.y && hi.y >= min.y && lo.z <= max.z && hi.z >= min.z) return true;
			}
			return false;
		}
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		FreezeRotationZ = 64
	}

	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass;

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		// The change of velocity over one physics step (the mass is taken as 1).
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			velocity += force * Time.fixedDeltaTime;
		}
	}

	public class Collision
	{
		public Collision(Collider collider)
		{
			this.collider = collider;
		}

		public Collider collider { get; private set; }
	}
}
