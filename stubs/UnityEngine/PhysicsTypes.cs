// Stand-in for UnityEngine's small physics types: ForceMode, RigidbodyConstraints, CollisionDetectionMode, RaycastHit and PhysicMaterial.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		ContinuousDynamic = 2
	}

	/// <summary>What a raycast hit: the collider and its transform.</summary>
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Collider collider => m_Collider;
		public Transform transform => m_Collider != null ? m_Collider.transform : null;
	}

	/// <summary>Friction and bounce of a collider, handed on to its fixture (Unity's defaults: friction 0.6, no bounce).</summary>
	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
		public float dynamicFriction { get; set; } = 0.6f;
	}
}
