// Stand-in for the engine's physics components: UnityEngine.Collider, BoxCollider, CapsuleCollider, MeshCollider,
// Rigidbody, RigidbodyConstraints, ForceMode and Collision. Physics is not simulated: the components hold the
// values the code writes and reads; the host raises trigger/collision messages itself.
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
