// Stand-in for UnityEngine.Collision and ContactPoint: what OnCollisionEnter/Exit receive, from the Aether contact of the pair.
namespace UnityEngine
{
	/// <summary>A collision as the receiving object sees it: the other collider, the impulse it took and the relative velocity.</summary>
	public class Collision
	{
		readonly Collider m_Collider;
		readonly Vector3 m_Impulse;
		readonly Vector3 m_RelativeVelocity;
		readonly ContactPoint[] m_Contacts;

		internal Collision(Collider other, Vector3 impulse, Vector3 relativeVelocity, ContactPoint[] contacts)
		{
			m_Collider = other;
			m_Impulse = impulse;
			m_RelativeVelocity = relativeVelocity;
			m_Contacts = contacts;
		}

		/// <summary>The collider that was hit.</summary>
		public Collider collider => m_Collider;

		/// <summary>The object of the collider that was hit.</summary>
		public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;

		/// <summary>The total impulse that the step applied to the pair, as the push on the receiving object.</summary>
		public Vector3 impulse => m_Impulse;

		/// <summary>The other object's velocity minus the receiver's, at the contact, before the step.</summary>
		public Vector3 relativeVelocity => m_RelativeVelocity;

		public ContactPoint[] contacts => m_Contacts;
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point;

		/// <summary>The world point of the contact.</summary>
		public Vector3 point => m_Point;
	}
}
