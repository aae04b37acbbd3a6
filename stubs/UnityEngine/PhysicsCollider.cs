// Stand-in for UnityEngine.Collider and BoxCollider: a rectangle fixture (the box's x by y, world-scaled) of its Rigidbody's Aether body, or of a static body of its own.
using System;
using System.Collections.Generic;
using ABody = nkast.Aether.Physics2D.Dynamics.Body;
using ABodyType = nkast.Aether.Physics2D.Dynamics.BodyType;
using AFixture = nkast.Aether.Physics2D.Dynamics.Fixture;
using APolygonShape = nkast.Aether.Physics2D.Collision.Shapes.PolygonShape;
using APolygonTools = nkast.Aether.Physics2D.Common.PolygonTools;
using ASettings = nkast.Aether.Physics2D.Settings;
using AVector2 = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
	public class Collider : Component
	{
		// Unity's friction and bounce for a collider without a material.
		const float DefaultFriction = 0.6f;
		const float DefaultBounciness = 0f;
		// Half sizes below this make no fixture; a shape change smaller than the tolerance keeps the fixture.
		const float MinHalfSize = 0.001f;
		const float ShapeTolerance = 1e-5f;

		static int s_NextId;

		int m_Id = ++s_NextId;
		bool m_Enabled = true;
		PhysicMaterial m_Material;
		bool m_Inactive;
		bool m_Gone;
		bool m_Registered;

		AFixture m_Fixture;
		ABody m_FixtureBody;
		// The half sizes in the body's frame that the fixture was made for, and those of its polygon
		// (Aether rounds polygons by its skin radius, which the polygon gives back).
		float m_HalfX, m_HalfY;
		float m_CoreX, m_CoreY;

		// Own static body, while there is no Rigidbody on the object, and the transform it was placed at.
		ABody m_StaticBody;
		Vector3 m_StaticPosition;
		Quaternion m_StaticRotation;

		/// <summary>A disabled collider leaves the physics world.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				Internal_Refresh();
			}
		}

		/// <summary>The Rigidbody on this collider's object, if any.</summary>
		public Rigidbody attachedRigidbody => m_Gone ? null : FindRigidbody();

		/// <summary>Friction and bounciness of the fixture; null gives Unity's defaults.</summary>
		public PhysicMaterial material
		{
			get { return m_Material; }
			set
			{
				m_Material = value;
				ApplyMaterial();
			}
		}

		/// <summary>The world box around the collider (empty while it is disabled or its object inactive).</summary>
		public Bounds bounds
		{
			get
			{
				if (!Internal_IsLive || gameObject == null)
					return new Bounds();
				Vector3 extents = WorldExtents();
				return new Bounds(transform.position, new Vector3(extents.x * 2f, extents.y * 2f, extents.z * 2f));
			}
		}

		/// <summary>Casts a ray against this collider's bounds only.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			if (!Internal_RaycastBounds(ray, maxDistance, out distance))
				return false;
			hitInfo.m_Collider = this;
			return true;
		}

		#region Shape

		/// <summary>The collider's size in its own space (before scale).</summary>
		internal virtual Vector3 Internal_LocalSize => Vector3.zero;

		/// <summary>Copies the shape's settings of a collider of the same kind.</summary>
		internal virtual void Internal_CopyShape(Collider original) { }

		internal int Internal_Id => m_Id;

		internal bool Internal_IsLive => !m_Gone && !m_Inactive && m_Enabled;

		internal bool Internal_OnActiveObject => !m_Gone && !m_Inactive;

		/// <summary>Area of the fixture's polygon, for sharing the body's mass.</summary>
		internal float Internal_Area => m_Fixture != null ? 4f * m_CoreX * m_CoreY : 0f;

		internal ABody Internal_FixtureBody => m_FixtureBody;

		internal AVector2 Internal_Position2D
		{
			get
			{
				if (gameObject == null)
					return new AVector2(0f, 0f);
				Vector3 p = transform.position;
				return new AVector2(p.x, p.y);
			}
		}

		internal float Internal_Z => gameObject != null ? transform.position.z : 0f;

		Vector3 HalfSizes()
		{
			Vector3 size = Internal_LocalSize;
			Vector3 scale = transform.lossyScale;
			return new Vector3(Math.Abs(size.x * scale.x) * 0.5f, Math.Abs(size.y * scale.y) * 0.5f, Math.Abs(size.z * scale.z) * 0.5f);
		}

		/// <summary>Half sizes of the box turned into world axes.</summary>
		Vector3 WorldExtents()
		{
			Vector3 half = HalfSizes();
			Vector3 right, up, forward;
			Physics.Axes(transform.rotation, out right, out up, out forward);
			return new Vector3(
				Math.Abs(right.x) * half.x + Math.Abs(up.x) * half.y + Math.Abs(forward.x) * half.z,
				Math.Abs(right.y) * half.x + Math.Abs(up.y) * half.y + Math.Abs(forward.y) * half.z,
				Math.Abs(right.z) * half.x + Math.Abs(up.z) * half.y + Math.Abs(forward.z) * half.z);
		}

		/// <summary>
		/// The rectangle in the x-y plane, in the frame turned by the transform's angle about z: the
		/// box's sides projected on that frame's axes (exactly x by y for a turn about z only).
		/// </summary>
		bool PlaneHalfSizes(out float halfX, out float halfY)
		{
			Vector3 half = HalfSizes();
			Quaternion rotation = transform.rotation;
			Vector3 right, up, forward;
			Physics.Axes(rotation, out right, out up, out forward);
			float angle = Physics.AngleZ(rotation);
			float cos = MathF.Cos(angle);
			float sin = MathF.Sin(angle);
			halfX = Math.Abs(right.x * cos + right.y * sin) * half.x + Math.Abs(up.x * cos + up.y * sin) * half.y + Math.Abs(forward.x * cos + forward.y * sin) * half.z;
			halfY = Math.Abs(-right.x * sin + right.y * cos) * half.x + Math.Abs(-up.x * sin + up.y * cos) * half.y + Math.Abs(-forward.x * sin + forward.y * cos) * half.z;
			return halfX >= MinHalfSize && halfY >= MinHalfSize;
		}

		Rigidbody FindRigidbody()
		{
			GameObject here = gameObject;
			if (here == null)
				return null;
			foreach (Rigidbody body in Physics.s_Rigidbodies)
			{
				if (ReferenceEquals(body.gameObject, here))
					return body;
			}
			return null;
		}

		#endregion

		#region Fixture

		/// <summary>
		/// Puts the fixture where it belongs now: on the Rigidbody's body, on a static body of its
		/// own, or nowhere (disabled, inactive, destroyed or without size); rebuilds it when its
		/// size changed; moves the static body after its transform.
		/// </summary>
		internal void Internal_Refresh()
		{
			if (m_Gone || gameObject == null)
				return;
			float halfX = 0f, halfY = 0f;
			bool shaped = Internal_IsLive && PlaneHalfSizes(out halfX, out halfY);
			Rigidbody rigidbody = shaped ? FindRigidbody() : null;
			ABody target = null;
			if (shaped)
				target = rigidbody != null ? rigidbody.Body : StaticBody();

			bool sameBody = ReferenceEquals(target, m_FixtureBody) && m_Fixture != null;
			bool sameShape = Math.Abs(halfX - m_HalfX) <= ShapeTolerance && Math.Abs(halfY - m_HalfY) <= ShapeTolerance;
			if (target == null || !sameBody || !sameShape)
			{
				bool had = m_Fixture != null;
				RemoveFixture();
				if (target != null)
				{
					CreateFixture(target, halfX, halfY);
					if (had)
						Physics.s_Rebuilt.Add(this);
				}
				rigidbody?.Internal_UpdateMass();
			}
			else
				ApplyMaterial();

			if (m_StaticBody != null && !ReferenceEquals(target, m_StaticBody))
				DropStaticBody();
			else if (m_StaticBody != null)
				PushStaticIfMoved();
		}

		/// <summary>Takes the fixture off <paramref name="body"/> (its Rigidbody is going away).</summary>
		internal void Internal_Detach(ABody body)
		{
			if (m_Fixture == null || !ReferenceEquals(m_FixtureBody, body))
				return;
			RemoveFixture();
			Physics.s_Rebuilt.Add(this);
		}

		void CreateFixture(ABody body, float halfX, float halfY)
		{
			// The polygon gives back Aether's skin so that boxes rest where Unity's would.
			float coreX = Math.Max(halfX - ASettings.PolygonRadius, MinHalfSize * 0.5f);
			float coreY = Math.Max(halfY - ASettings.PolygonRadius, MinHalfSize * 0.5f);
			m_Fixture = body.CreateFixture(new APolygonShape(APolygonTools.CreateRectangle(coreX, coreY), 1f));
			m_Fixture.Tag = this;
			m_FixtureBody = body;
			m_HalfX = halfX;
			m_HalfY = halfY;
			m_CoreX = coreX;
			m_CoreY = coreY;
			ApplyMaterial();
		}

		void RemoveFixture()
		{
			if (m_Fixture == null)
				return;
			AFixture fixture = m_Fixture;
			ABody body = m_FixtureBody;
			m_Fixture = null;
			m_FixtureBody = null;
			m_HalfX = m_HalfY = 0f;
			if (body != null && fixture.Body != null)
				body.Remove(fixture);
			(body?.Tag as Rigidbody)?.Internal_UpdateMass();
		}

		void ApplyMaterial()
		{
			if (m_Fixture == null)
				return;
			float friction = m_Material != null ? m_Material.dynamicFriction : DefaultFriction;
			float bounciness = m_Material != null ? m_Material.bounciness : DefaultBounciness;
			if (m_Fixture.Friction != friction)
				m_Fixture.Friction = friction;
			if (m_Fixture.Restitution != bounciness)
				m_Fixture.Restitution = bounciness;
		}

		ABody StaticBody()
		{
			if (m_StaticBody == null)
			{
				Vector3 position = transform.position;
				Quaternion rotation = transform.rotation;
				m_StaticBody = Physics.World.CreateBody(new AVector2(position.x, position.y), Physics.AngleZ(rotation), ABodyType.Static);
				m_StaticBody.Tag = this;
				m_StaticPosition = position;
				m_StaticRotation = rotation;
			}
			return m_StaticBody;
		}

		void PushStaticIfMoved()
		{
			Vector3 position = transform.position;
			Quaternion rotation = transform.rotation;
			if (Physics.Same(position, m_StaticPosition) && Physics.Same(rotation, m_StaticRotation))
				return;
			m_StaticBody.SetTransform(new AVector2(position.x, position.y), Physics.AngleZ(rotation));
			Physics.WakeAround(m_StaticBody);
			m_StaticPosition = position;
			m_StaticRotation = rotation;
		}

		void DropStaticBody()
		{
			if (m_StaticBody == null)
				return;
			if (ReferenceEquals(m_FixtureBody, m_StaticBody))
				RemoveFixture();
			if (m_StaticBody.World != null)
				m_StaticBody.World.Remove(m_StaticBody);
			m_StaticBody = null;
		}

		/// <summary>The ray against the world bounds; a ray that starts inside does not hit, as in Unity.</summary>
		internal bool Internal_RaycastBounds(Ray ray, float maxDistance, out float distance)
		{
			if (Internal_IsLive && gameObject != null && bounds.IntersectRay(ray, out distance) && distance >= 0f && distance <= maxDistance)
				return true;
			distance = 0f;
			return false;
		}

		#endregion

		#region Engine hooks

		internal override void Internal_OnAdded()
		{
			Register();
			m_Inactive = gameObject != null && !gameObject.activeInHierarchy;
			Internal_Refresh();
		}

		internal override void Internal_OnActiveChanged(bool active)
		{
			m_Inactive = !active;
			Internal_Refresh();
		}

		internal override void Internal_OnDestroyed()
		{
			if (m_Gone)
				return;
			m_Gone = true;
			Physics.s_Colliders.RemoveAll(collider => ReferenceEquals(collider, this));
			m_Registered = false;
			RemoveFixture();
			DropStaticBody();
		}

		internal override void Internal_OnCloned(Component original)
		{
			Collider from = original as Collider;
			if (from == null)
				return;
			// A copy that shares the original's Aether objects gets its own.
			if (ReferenceEquals(m_Fixture, from.m_Fixture))
			{
				m_Fixture = null;
				m_FixtureBody = null;
			}
			if (ReferenceEquals(m_StaticBody, from.m_StaticBody))
				m_StaticBody = null;
			if (m_Id == from.m_Id)
				m_Id = ++s_NextId;
			m_Gone = false;
			m_Enabled = from.m_Enabled;
			m_Material = from.m_Material;
			Internal_CopyShape(from);
			m_Registered = Physics.s_Colliders.Exists(other => ReferenceEquals(other, this));
			Register();
			m_Inactive = gameObject != null && !gameObject.activeInHierarchy;
			Internal_Refresh();
		}

		void Register()
		{
			if (m_Registered)
				return;
			m_Registered = true;
			Physics.s_Colliders.Add(this);
		}

		#endregion
	}

	public class BoxCollider : Collider
	{
		Vector3 m_Size = new Vector3(1f, 1f, 1f);

		/// <summary>The box's size in its object's space; the fixture takes x by y, scaled by the world scale.</summary>
		public Vector3 size
		{
			get { return m_Size; }
			set
			{
				m_Size = value;
				Internal_Refresh();
			}
		}

		internal override Vector3 Internal_LocalSize => m_Size;

		internal override void Internal_CopyShape(Collider original)
		{
			if (original is BoxCollider box)
				m_Size = box.m_Size;
		}
	}
}
