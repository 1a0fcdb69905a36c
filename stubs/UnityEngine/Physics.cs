// Stand-in for the engine's physics step (UnityEngine.Physics and its gravity setting); a plain one, not a physics
// engine. Host.Step runs it after FixedUpdate: every non-kinematic Rigidbody on an active object gets gravity (when
// useGravity) and moves by its velocity and angular velocity over Time.fixedDeltaTime (a frozen rotation stays);
// then the world boxes of the enabled colliders of active objects are tested for overlap. A pair with a rigidbody
// and a trigger gets OnTriggerEnter on its first overlapping step, OnTriggerStay on the next ones and OnTriggerExit
// when it stops overlapping; a pair without a trigger and with a non-kinematic rigidbody gets
// OnCollisionEnter/Stay/Exit. Both objects get the message, and so does the rigidbody's object when the collider
// is on its child. Bodies pass through each other: there is no contact response. Paused time (timeScale 0) runs
// no step.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		struct Pair
		{
			public Collider a, b;
			public bool trigger;
			public int phase;
		}

		const int Enter = 0, Stay = 1, Exit = 2;
		static readonly string[] s_TriggerMessages = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };
		static readonly string[] s_CollisionMessages = { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };

		static readonly List<Collider> s_Colliders = new List<Collider>();
		static readonly List<Bounds> s_Boxes = new List<Bounds>();
		static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
		static Dictionary<long, Pair> s_Touching = new Dictionary<long, Pair>();
		static Dictionary<long, Pair> s_Next = new Dictionary<long, Pair>();
		static readonly List<Pair> s_Events = new List<Pair>();

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			s_Touching.Clear();
			s_Next.Clear();
			s_Events.Clear();
			s_Colliders.Clear();
			s_Boxes.Clear();
			s_Bodies.Clear();
		}

		internal static void Step()
		{
			if (Time.timeScale <= 0f) return;
			Move(Time.fixedDeltaTime);
			FindContacts();
			foreach (Pair e in s_Events) Send(e);
			s_Events.Clear();
			s_Colliders.Clear();
			s_Boxes.Clear();
			s_Bodies.Clear();
		}

		static void Move(float dt)
		{
			List<GameObject> all = Host.s_GameObjects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				Rigidbody body = go.GetComponent<Rigidbody>();
				if (body == null || body.isKinematic) continue;
				if (body.useGravity) body.velocity += gravity * dt;
				Vector3 v = body.velocity;
				if (v.x != 0f || v.y != 0f || v.z != 0f) go.transform.position += v * dt;
				Vector3 w = body.angularVelocity;
				if ((body.constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
				if (w.x != 0f || w.y != 0f || w.z != 0f)
				{
					float deg = Mathf.Rad2Deg * dt;
					go.transform.rotation = Quaternion.Euler(w.x * deg, w.y * deg, w.z * deg) * go.transform.rotation;
				}
			}
		}

		// The rigidbody that a collider belongs to: on its own object or the nearest parent.
		static Rigidbody AttachedBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.m_Parent)
			{
				Rigidbody body = t.m_GameObject.GetComponent<Rigidbody>();
				if (body != null) return body;
			}
			return null;
		}

		static bool Dynamic(Rigidbody body)
		{
			return !ReferenceEquals(body, null) && !body.isKinematic;
		}

		static bool Live(Collider c)
		{
			return c && c.enabled && c.m_GameObject.activeInHierarchy;
		}

		static void FindContacts()
		{
			List<GameObject> all = Host.s_GameObjects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component comp in go.m_Components)
				{
					Collider c = comp as Collider;
					if (c == null || !c.enabled) continue;
					s_Colliders.Add(c);
					s_Boxes.Add(c.bounds);
					s_Bodies.Add(AttachedBody(c));
				}
			}

			for (int i = 0; i < s_Colliders.Count; i++)
			{
				Collider a = s_Colliders[i];
				Rigidbody ra = s_Bodies[i];
				Bounds ba = s_Boxes[i];
				Vector3 minA = ba.center - ba.extents, maxA = ba.center + ba.extents;
				for (int j = i + 1; j < s_Colliders.Count; j++)
				{
					Collider b = s_Colliders[j];
					Rigidbody rb = s_Bodies[j];
					if (ReferenceEquals(ra, rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
					Bounds bb = s_Boxes[j];
					Vector3 minB = bb.center - bb.extents, maxB = bb.center + bb.extents;
					if (minA.x > maxB.x || maxA.x < minB.x || minA.y > maxB.y || maxA.y < minB.y || minA.z > maxB.z || maxA.z < minB.z) continue;
					if (!a.Touches(bb) || !b.Touches(ba)) continue;

					long key = Key(a, b);
					Pair before;
					bool was = s_Touching.TryGetValue(key, out before) && before.trigger == trigger;
					Pair now = new Pair { a = a, b = b, trigger = trigger, phase = was ? Stay : Enter };
					s_Next[key] = now;
					s_Events.Add(now);
				}
			}

			// Pairs that stopped overlapping while both colliders are still there; one disabled, destroyed or
			// deactivated ends its pairs without a message, as in Unity 4.
			foreach (KeyValuePair<long, Pair> old in s_Touching)
			{
				Pair now;
				if (s_Next.TryGetValue(old.Key, out now) && now.trigger == old.Value.trigger) continue;
				Pair ended = old.Value;
				if (!Live(ended.a) || !Live(ended.b)) continue;
				ended.phase = Exit;
				s_Events.Add(ended);
			}

			Dictionary<long, Pair> swap = s_Touching;
			s_Touching = s_Next;
			s_Next = swap;
			s_Next.Clear();
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		// A script may have destroyed or switched off either side while earlier messages ran.
		static void Send(Pair e)
		{
			if (!e.a || !e.b) return;
			string message = (e.trigger ? s_TriggerMessages : s_CollisionMessages)[e.phase];
			Send(e.a, e.b, message, e.trigger);
			if (e.a && e.b) Send(e.b, e.a, message, e.trigger);
		}

		static void Send(Collider self, Collider other, string message, bool trigger)
		{
			object arg = trigger ? (object)other : new Collision(other);
			GameObject go = self.m_GameObject;
			go.Deliver(message, arg, true);
			Rigidbody body = AttachedBody(self);
			if (body != null && body.m_GameObject != go) body.m_GameObject.Deliver(message, arg, true);
		}
	}
}
