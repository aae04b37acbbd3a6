// Stand-in for UnityEngine.Physics: gravity, raycasts, SyncTransforms and the fixed step, handed on to one Aether.Physics2D world in the x-y plane.
using System;
using System.Collections.Generic;
using AAABB = nkast.Aether.Physics2D.Collision.AABB;
using AContact = nkast.Aether.Physics2D.Dynamics.Contacts.Contact;
using AContactEdge = nkast.Aether.Physics2D.Dynamics.Contacts.ContactEdge;
using AFixture = nkast.Aether.Physics2D.Dynamics.Fixture;
using AVelocityConstraint = nkast.Aether.Physics2D.Dynamics.Contacts.ContactVelocityConstraint;
using ABody = nkast.Aether.Physics2D.Dynamics.Body;
using ABodyType = nkast.Aether.Physics2D.Dynamics.BodyType;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;
using AWorld = nkast.Aether.Physics2D.Dynamics.World;

namespace UnityEngine
{
	public class Physics
	{
		static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
		static AWorld s_World;

		internal static readonly List<Rigidbody> s_Rigidbodies = new List<Rigidbody>();
		internal static readonly List<Collider> s_Colliders = new List<Collider>();

		// Colliders whose fixture was rebuilt (or whose body changed type) since the last step: their
		// contacts may come back one step later, so a pair of theirs that vanishes waits one step
		// before it counts as an exit.
		internal static readonly HashSet<Collider> s_Rebuilt = new HashSet<Collider>(ReferenceEqualityComparer.Instance);

		// Touching pairs after the last step, and the normal impulses that the solver applied to
		// each pair during the current step (on the pair's first collider).
		static readonly Dictionary<Pair, int> s_Touching = new Dictionary<Pair, int>();
		static readonly Dictionary<Pair, AVector2> s_StepImpulses = new Dictionary<Pair, AVector2>();
		static readonly Dictionary<ABody, BodyVelocity> s_PreStepVelocities = new Dictionary<ABody, BodyVelocity>(ReferenceEqualityComparer.Instance);

		public static Vector3 gravity
		{
			get { return s_Gravity; }
			set
			{
				s_Gravity = value;
				if (s_World != null)
					s_World.Gravity = new AVector2(value.x, value.y);
			}
		}

		internal static AWorld World
		{
			get
			{
				if (s_World == null)
				{
					s_World = new AWorld(new AVector2(s_Gravity.x, s_Gravity.y));
					s_World.ContactManager.PostSolve += OnPostSolve;
				}
				return s_World;
			}
		}

		/// <summary>Pushes every transform that moved into the physics world.</summary>
		public static void SyncTransforms()
		{
			foreach (Rigidbody body in s_Rigidbodies.ToArray())
				body.Internal_PushIfMoved();
			foreach (Collider collider in s_Colliders.ToArray())
				collider.Internal_Refresh();
		}

		/// <summary>Casts an endless ray against the bounds of every live collider but those on "Ignore Raycast" (Unity's default layers); the nearest hit wins.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.PositiveInfinity;
			foreach (Collider collider in s_Colliders)
			{
				float distance;
				if (collider.gameObject.layer != 2 && collider.Internal_RaycastBounds(ray, nearest, out distance))
				{
					nearest = distance;
					hitInfo.m_Collider = collider;
				}
			}
			return hitInfo.m_Collider != null;
		}

		/// <summary>One fixed step: push moved transforms, simulate, write bodies back, then send the collision messages.</summary>
		internal static void Internal_Step(float dt)
		{
			if (dt <= 0f)
				return;
			AWorld world = World;

			SyncTransforms();
			foreach (Rigidbody body in s_Rigidbodies)
				body.Internal_BeforeStep();

			s_PreStepVelocities.Clear();
			foreach (ABody body in world.BodyList)
			{
				if (body.BodyType == ABodyType.Dynamic)
					s_PreStepVelocities[body] = new BodyVelocity { linear = body.LinearVelocity, angular = body.AngularVelocity, center = body.WorldCenter };
			}

			s_StepImpulses.Clear();
			world.Step(dt);

			foreach (Rigidbody body in s_Rigidbodies)
				body.Internal_AfterStep();

			List<Pending> messages = CollectCollisions(world);
			s_Rebuilt.Clear();
			foreach (Pending message in messages)
			{
				// Objects that were destroyed or turned inactive meanwhile hear nothing.
				GameObject receiver = message.receiver.gameObject;
				if (message.receiver.Internal_OnActiveObject && receiver)
					Internal_Messages.Send(receiver, message.name, message.collision);
			}
		}

		static void OnPostSolve(AContact contact, AVelocityConstraint constraint)
		{
			Collider a = contact.FixtureA.Tag as Collider;
			Collider b = contact.FixtureB.Tag as Collider;
			if (a == null || b == null)
				return;
			float sum = 0f;
			for (int i = 0; i < constraint.pointCount; i++)
				sum += constraint.points[i].normalImpulse;
			// The normal points from A to B: the push on B is along it, the push on A against it.
			Pair pair = new Pair(a, b);
			AVector2 onFirst = ReferenceEquals(pair.first, a) ? -constraint.normal * sum : constraint.normal * sum;
			AVector2 total;
			s_StepImpulses.TryGetValue(pair, out total);
			s_StepImpulses[pair] = total + onFirst;
		}

		static List<Pending> CollectCollisions(AWorld world)
		{
			List<Pending> messages = new List<Pending>();
			Dictionary<Pair, AContact> now = new Dictionary<Pair, AContact>();
			foreach (AContact contact in world.ContactList)
			{
				if (!contact.IsTouching || !contact.Enabled)
					continue;
				Collider a = contact.FixtureA.Tag as Collider;
				Collider b = contact.FixtureB.Tag as Collider;
				if (a == null || b == null)
					continue;
				now[new Pair(a, b)] = contact;
			}

			foreach (KeyValuePair<Pair, AContact> entry in now)
			{
				if (s_Touching.ContainsKey(entry.Key))
				{
					s_Touching[entry.Key] = 0;
					continue;
				}
				s_Touching[entry.Key] = 0;
				AddEnter(messages, entry.Key, entry.Value);
			}

			List<Pair> gone = new List<Pair>();
			foreach (KeyValuePair<Pair, int> entry in s_Touching)
			{
				if (now.ContainsKey(entry.Key))
					continue;
				bool rebuilt = s_Rebuilt.Contains(entry.Key.first) || s_Rebuilt.Contains(entry.Key.second);
				bool live = entry.Key.first.Internal_IsLive && entry.Key.second.Internal_IsLive;
				if (rebuilt && live && entry.Value == 0)
					continue;
				gone.Add(entry.Key);
			}
			foreach (Pair pair in gone)
			{
				s_Touching.Remove(pair);
				AddExit(messages, pair);
			}
			// Pairs that waited one step and are still missing now count as gone next step.
			List<Pair> waiting = new List<Pair>();
			foreach (KeyValuePair<Pair, int> entry in s_Touching)
			{
				if (!now.ContainsKey(entry.Key))
					waiting.Add(entry.Key);
			}
			foreach (Pair pair in waiting)
				s_Touching[pair] = 1;
			return messages;
		}

		static void AddEnter(List<Pending> messages, Pair pair, AContact contact)
		{
			AVector2 normal;
			nkast.Aether.Physics2D.Common.FixedArray2<AVector2> points;
			contact.GetWorldManifold(out normal, out points);
			int count = Math.Min(contact.Manifold.PointCount, 2);
			AVector2 at = new AVector2(0f, 0f);
			for (int i = 0; i < count; i++)
				at += points[i];
			at = count > 0 ? at / count : (pair.first.Internal_Position2D + pair.second.Internal_Position2D) * 0.5f;

			AVector2 impulse;
			s_StepImpulses.TryGetValue(pair, out impulse);
			AVector2 velocityFirst = PreStepVelocityAt(pair.first.Internal_FixtureBody, at);
			AVector2 velocitySecond = PreStepVelocityAt(pair.second.Internal_FixtureBody, at);

			ContactPoint[] firstPoints = new ContactPoint[count];
			ContactPoint[] secondPoints = new ContactPoint[count];
			for (int i = 0; i < count; i++)
			{
				firstPoints[i] = new ContactPoint { m_Point = new Vector3(points[i].X, points[i].Y, pair.first.Internal_Z) };
				secondPoints[i] = new ContactPoint { m_Point = new Vector3(points[i].X, points[i].Y, pair.second.Internal_Z) };
			}

			messages.Add(new Pending
			{
				receiver = pair.first,
				name = "OnCollisionEnter",
				collision = new Collision(pair.second, ToVector3(impulse), ToVector3(velocitySecond - velocityFirst), firstPoints)
			});
			messages.Add(new Pending
			{
				receiver = pair.second,
				name = "OnCollisionEnter",
				collision = new Collision(pair.first, ToVector3(-impulse), ToVector3(velocityFirst - velocitySecond), secondPoints)
			});
		}

		static void AddExit(List<Pending> messages, Pair pair)
		{
			AVector2 at = (pair.first.Internal_Position2D + pair.second.Internal_Position2D) * 0.5f;
			AVector2 velocityFirst = VelocityAt(pair.first.Internal_FixtureBody, at);
			AVector2 velocitySecond = VelocityAt(pair.second.Internal_FixtureBody, at);
			messages.Add(new Pending
			{
				receiver = pair.first,
				name = "OnCollisionExit",
				collision = new Collision(pair.second, Vector3.zero, ToVector3(velocitySecond - velocityFirst), new ContactPoint[0])
			});
			messages.Add(new Pending
			{
				receiver = pair.second,
				name = "OnCollisionExit",
				collision = new Collision(pair.first, Vector3.zero, ToVector3(velocityFirst - velocitySecond), new ContactPoint[0])
			});
		}

		static AVector2 PreStepVelocityAt(ABody body, AVector2 point)
		{
			BodyVelocity velocity;
			if (body == null || !s_PreStepVelocities.TryGetValue(body, out velocity))
				return new AVector2(0f, 0f);
			AVector2 arm = point - velocity.center;
			return velocity.linear + new AVector2(-velocity.angular * arm.Y, velocity.angular * arm.X);
		}

		static AVector2 VelocityAt(ABody body, AVector2 point)
		{
			if (body == null || body.World == null || body.BodyType != ABodyType.Dynamic)
				return new AVector2(0f, 0f);
			return body.GetLinearVelocityFromWorldPoint(point);
		}

		static Vector3 ToVector3(AVector2 v) => new Vector3(v.X, v.Y, 0f);

		/// <summary>
		/// Wakes the moving bodies that touched <paramref name="body"/> or overlap it now: Aether
		/// leaves sleeping bodies where they are when something is put in place under them.
		/// </summary>
		internal static void WakeAround(ABody body)
		{
			if (body == null || body.World == null || !body.Enabled)
				return;
			for (AContactEdge edge = body.ContactList; edge != null; edge = edge.Next)
			{
				if (edge.Other != null && edge.Other.BodyType == ABodyType.Dynamic)
					edge.Other.Awake = true;
			}
			foreach (AFixture fixture in body.FixtureList)
			{
				AAABB box;
				fixture.GetAABB(out box, 0);
				body.World.QueryAABB(other =>
				{
					if (other.Body != null && other.Body.BodyType == ABodyType.Dynamic)
						other.Body.Awake = true;
					return true;
				}, ref box);
			}
		}

		#region Pose helpers

		/// <summary>The unit rotation matrix columns of <paramref name="q"/> (its right, up and forward).</summary>
		internal static void Axes(Quaternion q, out Vector3 right, out Vector3 up, out Vector3 forward)
		{
			float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			float x = 0f, y = 0f, z = 0f, w = 1f;
			if (length > 1e-12f)
			{
				x = q.x / length;
				y = q.y / length;
				z = q.z / length;
				w = q.w / length;
			}
			right = new Vector3(1f - 2f * (y * y + z * z), 2f * (x * y + w * z), 2f * (x * z - w * y));
			up = new Vector3(2f * (x * y - w * z), 1f - 2f * (x * x + z * z), 2f * (y * z + w * x));
			forward = new Vector3(2f * (x * z + w * y), 2f * (y * z - w * x), 1f - 2f * (x * x + y * y));
		}

		/// <summary>The turn about z (radians) that a rotation gives an object in the x-y plane.</summary>
		internal static float AngleZ(Quaternion q)
		{
			Vector3 right, up, forward;
			Axes(q, out right, out up, out forward);
			if (right.x * right.x + right.y * right.y > 1e-6f)
				return MathF.Atan2(right.y, right.x);
			return MathF.Atan2(-up.x, up.y);
		}

		/// <summary><paramref name="q"/> turned by <paramref name="radians"/> about the world z axis.</summary>
		internal static Quaternion TurnZ(Quaternion q, float radians)
		{
			float s = MathF.Sin(radians * 0.5f);
			float c = MathF.Cos(radians * 0.5f);
			return new Quaternion(c * q.x - s * q.y, c * q.y + s * q.x, c * q.z + s * q.w, c * q.w - s * q.z);
		}

		internal static bool Same(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;

		internal static bool Same(Quaternion a, Quaternion b) => a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;

		#endregion

		struct BodyVelocity
		{
			public AVector2 linear;
			public float angular;
			public AVector2 center;
		}

		class Pending
		{
			public Collider receiver;
			public string name;
			public Collision collision;
		}

		/// <summary>Two colliders, in the order they were first seen (by their ids), compared by reference.</summary>
		readonly struct Pair : IEquatable<Pair>
		{
			public readonly Collider first;
			public readonly Collider second;

			public Pair(Collider a, Collider b)
			{
				if (a.Internal_Id <= b.Internal_Id)
				{
					first = a;
					second = b;
				}
				else
				{
					first = b;
					second = a;
				}
			}

			public bool Equals(Pair other) => ReferenceEquals(first, other.first) && ReferenceEquals(second, other.second);
			public override bool Equals(object obj) => obj is Pair other && Equals(other);
			public override int GetHashCode() => HashCode.Combine(first.Internal_Id, second.Internal_Id);
		}
	}
}
