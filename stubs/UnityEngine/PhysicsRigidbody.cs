// Stand-in for UnityEngine.Rigidbody: one Aether body in the x-y plane (turning about z) that follows or drives its transform.
using System.Collections.Generic;
using ABody = nkast.Aether.Physics2D.Dynamics.Body;
using ABodyType = nkast.Aether.Physics2D.Dynamics.BodyType;
using AFixture = nkast.Aether.Physics2D.Dynamics.Fixture;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		const RigidbodyConstraints FreezeRotationZ = (RigidbodyConstraints)64;
		const float AngularDrag = 0.05f;

		float m_Mass = 1f;
		bool m_IsKinematic;
		RigidbodyConstraints m_Constraints;
		CollisionDetectionMode m_CollisionDetectionMode;

		ABody m_Body;
		bool m_Inactive;
		bool m_Gone;
		bool m_Registered;

		// The pose last exchanged with the body: the transform's values as read back, and the
		// body's position and angle. A transform that differs from it was moved by the game.
		bool m_Synced;
		Vector3 m_SyncedPosition;
		Quaternion m_SyncedRotation;
		AVector2 m_SyncedBodyPosition;
		float m_SyncedAngle;

		// The body's position before the step, for the frozen axes.
		AVector2 m_FrozenPosition;

		public float mass
		{
			get { return m_Mass; }
			set
			{
				m_Mass = value > 1e-7f ? value : 1e-7f;
				Internal_UpdateMass();
			}
		}

		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set
			{
				if (m_IsKinematic == value)
					return;
				m_IsKinematic = value;
				Internal_PushIfMoved();
				ApplySettings();
				foreach (Collider collider in CollidersHere())
					Physics.s_Rebuilt.Add(collider);
			}
		}

		public RigidbodyConstraints constraints
		{
			get { return m_Constraints; }
			set
			{
				m_Constraints = value;
				ApplySettings();
			}
		}

		public CollisionDetectionMode collisionDetectionMode
		{
			get { return m_CollisionDetectionMode; }
			set
			{
				m_CollisionDetectionMode = value;
				ApplySettings();
			}
		}

		/// <summary>The body's velocity in the x-y plane (z is always 0); a kinematic body has none.</summary>
		public Vector3 velocity
		{
			get
			{
				if (m_IsKinematic)
					return Vector3.zero;
				AVector2 v = Body.LinearVelocity;
				return new Vector3(v.X, v.Y, 0f);
			}
			set
			{
				if (m_IsKinematic)
					return;
				ABody body = Body;
				body.LinearVelocity = new AVector2(value.x, value.y);
				Unfreeze(body);
				body.Awake = true;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (m_IsKinematic || m_Gone)
				return;
			ABody body = Body;
			AVector2 f = new AVector2(force.x, force.y);
			if (mode == ForceMode.Impulse)
				body.ApplyLinearImpulse(f);
			else
				body.ApplyForce(f);
			body.Awake = true;
		}

		#region Body

		internal ABody Body
		{
			get
			{
				if (m_Body == null && m_Gone)
					m_Body = new ABody();
				if (m_Body == null)
				{
					m_Body = Physics.World.CreateBody(new AVector2(0f, 0f), 0f, ABodyType.Dynamic);
					m_Body.Tag = this;
					m_Synced = false;
					Internal_PushIfMoved();
					ApplySettings();
				}
				return m_Body;
			}
		}

		internal bool Internal_IsLive => !m_Gone && !m_Inactive;

		void ApplySettings()
		{
			if (m_Gone)
				return;
			ABody body = Body;
			body.BodyType = m_IsKinematic ? ABodyType.Kinematic : ABodyType.Dynamic;
			body.IsBullet = !m_IsKinematic && m_CollisionDetectionMode == CollisionDetectionMode.ContinuousDynamic;
			body.FixedRotation = (m_Constraints & FreezeRotationZ) != 0;
			body.LinearDamping = 0f;
			body.AngularDamping = AngularDrag;
			if (m_IsKinematic || body.FixedRotation)
				body.AngularVelocity = 0f;
			if (m_IsKinematic)
				body.LinearVelocity = new AVector2(0f, 0f);
			Unfreeze(body);
			body.Enabled = !m_Inactive;
			Internal_UpdateMass();
		}

		/// <summary>Gives the body Unity's mass: the fixtures share it by area, so the turning inertia follows their shapes.</summary>
		internal void Internal_UpdateMass()
		{
			if (m_Body == null || m_Gone || m_Body.BodyType != ABodyType.Dynamic)
				return;
			float area = 0f;
			foreach (AFixture fixture in m_Body.FixtureList)
			{
				if (fixture.Tag is Collider collider)
					area += collider.Internal_Area;
			}
			if (area > 0f)
			{
				foreach (AFixture fixture in m_Body.FixtureList)
					fixture.Shape.Density = m_Mass / area;
				m_Body.ResetMassData();
			}
			else
			{
				m_Body.ResetMassData();
				m_Body.Mass = m_Mass;
			}
		}

		/// <summary>Zeroes the velocity along the frozen axes.</summary>
		void Unfreeze(ABody body)
		{
			AVector2 v = body.LinearVelocity;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0)
				v.X = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0)
				v.Y = 0f;
			body.LinearVelocity = v;
		}

		IEnumerable<Collider> CollidersHere()
		{
			List<Collider> here = new List<Collider>();
			foreach (Collider collider in Physics.s_Colliders)
			{
				if (ReferenceEquals(collider.gameObject, gameObject))
					here.Add(collider);
			}
			return here;
		}

		/// <summary>Puts the transform's pose into the body if the transform moved since the last exchange.</summary>
		internal void Internal_PushIfMoved()
		{
			if (m_Body == null || m_Gone || gameObject == null)
				return;
			Transform t = transform;
			Vector3 position = t.position;
			Quaternion rotation = t.rotation;
			if (m_Synced && Physics.Same(position, m_SyncedPosition) && Physics.Same(rotation, m_SyncedRotation))
				return;
			float angle = Physics.AngleZ(rotation);
			m_Body.SetTransform(new AVector2(position.x, position.y), angle);
			if (m_Body.BodyType == ABodyType.Dynamic)
				m_Body.Awake = true;
			Physics.WakeAround(m_Body);
			m_Synced = true;
			m_SyncedPosition = position;
			m_SyncedRotation = rotation;
			m_SyncedBodyPosition = m_Body.Position;
			m_SyncedAngle = m_Body.Rotation;
		}

		internal void Internal_BeforeStep()
		{
			if (m_Body == null || !Internal_IsLive)
				return;
			if (m_IsKinematic)
			{
				m_Body.LinearVelocity = new AVector2(0f, 0f);
				m_Body.AngularVelocity = 0f;
				return;
			}
			Unfreeze(m_Body);
			m_FrozenPosition = m_Body.Position;
		}

		/// <summary>Writes a moving body's position (x, y; z kept) and its turn about z back to the transform.</summary>
		internal void Internal_AfterStep()
		{
			if (m_Body == null || !Internal_IsLive || m_IsKinematic || gameObject == null)
				return;
			AVector2 p = m_Body.Position;
			bool frozenX = (m_Constraints & RigidbodyConstraints.FreezePositionX) != 0;
			bool frozenY = (m_Constraints & RigidbodyConstraints.FreezePositionY) != 0;
			if (frozenX || frozenY)
			{
				if (frozenX)
					p.X = m_FrozenPosition.X;
				if (frozenY)
					p.Y = m_FrozenPosition.Y;
				if (p.X != m_Body.Position.X || p.Y != m_Body.Position.Y)
					m_Body.SetTransform(p, m_Body.Rotation);
				Unfreeze(m_Body);
			}
			float angle = m_Body.Rotation;
			bool moved = p.X != m_SyncedBodyPosition.X || p.Y != m_SyncedBodyPosition.Y;
			bool turned = angle != m_SyncedAngle;
			if (!moved && !turned)
				return;
			Transform t = transform;
			if (moved)
				t.position = new Vector3(p.X, p.Y, t.position.z);
			if (turned)
				t.rotation = Physics.TurnZ(m_SyncedRotation, angle - m_SyncedAngle);
			m_Synced = true;
			m_SyncedPosition = t.position;
			m_SyncedRotation = t.rotation;
			m_SyncedBodyPosition = p;
			m_SyncedAngle = angle;
		}

		#endregion

		#region Engine hooks

		internal override void Internal_OnAdded()
		{
			Register();
			m_Inactive = gameObject != null && !gameObject.activeInHierarchy;
			m_Synced = false;
			Internal_PushIfMoved();
			ApplySettings();
			foreach (Collider collider in CollidersHere())
				collider.Internal_Refresh();
		}

		internal override void Internal_OnActiveChanged(bool active)
		{
			if (m_Gone)
				return;
			m_Inactive = !active;
			if (m_Body != null)
			{
				if (active)
					Internal_PushIfMoved();
				m_Body.Enabled = active;
			}
		}

		internal override void Internal_OnDestroyed()
		{
			if (m_Gone)
				return;
			m_Gone = true;
			Physics.s_Rigidbodies.RemoveAll(body => ReferenceEquals(body, this));
			m_Registered = false;
			List<Collider> here = new List<Collider>(CollidersHere());
			foreach (Collider collider in here)
				collider.Internal_Detach(m_Body);
			if (m_Body != null && m_Body.World != null)
				m_Body.World.Remove(m_Body);
			// The colliders left on the object become static, as in Unity.
			foreach (Collider collider in here)
				collider.Internal_Refresh();
		}

		internal override void Internal_OnCloned(Component original)
		{
			Rigidbody from = original as Rigidbody;
			if (from == null)
				return;
			// A copy that shares the original's body gets its own.
			if (ReferenceEquals(m_Body, from.m_Body))
				m_Body = null;
			m_Gone = false;
			m_Mass = from.m_Mass;
			m_IsKinematic = from.m_IsKinematic;
			m_Constraints = from.m_Constraints;
			m_CollisionDetectionMode = from.m_CollisionDetectionMode;
			m_Registered = Physics.s_Rigidbodies.Exists(other => ReferenceEquals(other, this));
			Register();
			m_Inactive = gameObject != null && !gameObject.activeInHierarchy;
			m_Synced = false;
			ABody body = Body;
			Internal_PushIfMoved();
			ApplySettings();
			if (!m_IsKinematic && from.m_Body != null)
			{
				body.LinearVelocity = from.m_Body.LinearVelocity;
				body.AngularVelocity = body.FixedRotation ? 0f : from.m_Body.AngularVelocity;
			}
			foreach (Collider collider in CollidersHere())
				collider.Internal_Refresh();
		}

		void Register()
		{
			if (m_Registered)
				return;
			m_Registered = true;
			Physics.s_Rigidbodies.Add(this);
		}

		#endregion
	}
}
