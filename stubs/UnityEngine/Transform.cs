// Stand-in for UnityEngine.Transform: the hierarchy and its maths.
// Local position, rotation and scale are kept; world values are worked out through the parent chain on demand.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		#region Hierarchy

		public Transform parent
		{
			get => m_Parent;
			set => SetParent(value, true);
		}

		public int childCount => m_Children.Count;

		public Transform GetChild(int index) => m_Children[index];

		public void SetParent(Transform parent) => SetParent(parent, true);

		/// <summary>Moves the object under <paramref name="parent"/> (or to the root of its scene); with worldPositionStays its world position, rotation and scale stay.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_Parent))
			{
				return;
			}
			for (Transform t = parent; t is not null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("SetParent: a transform cannot be a child of itself");
					return;
				}
			}
			Vector3 position = this.position;
			Quaternion rotation = this.rotation;
			Vector3 scale = lossyScale;
			Internal_SetParentRaw(parent);
			if (worldPositionStays)
			{
				this.position = position;
				this.rotation = rotation;
				Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
			}
			CoreLifetime.RefreshTree(m_GameObject);
		}

		// Relinks without keeping world values and without waking anything.
		internal void Internal_SetParentRaw(Transform parent)
		{
			SceneData scene = m_GameObject.SceneOfRoot;
			if (m_Parent != null)
			{
				m_Parent.m_Children.RemoveRef(this);
			}
			m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(this);
			}
			else
			{
				// A detached object stays in the scene that it was in.
				m_GameObject.m_Scene = scene;
			}
		}

		private static float Divide(float a, float b) => b == 0f ? 0f : a / b;

		public int GetSiblingIndex()
		{
			if (m_Parent != null)
			{
				return m_Parent.m_Children.IndexOfRef(this);
			}
			int index = 0;
			SceneData scene = m_GameObject.m_Scene;
			foreach (GameObject go in CoreLifetime.GameObjects)
			{
				if (go == m_GameObject)
				{
					return index;
				}
				if (go.m_Transform.m_Parent == null && go.m_Scene == scene)
				{
					index++;
				}
			}
			return index;
		}

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null)
			{
				return;
			}
			List<Transform> siblings = m_Parent.m_Children;
			siblings.RemoveRef(this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

		#endregion

		#region Local values

		public Vector3 localPosition
		{
			get => m_LocalPosition;
			set => m_LocalPosition = value;
		}

		public Quaternion localRotation
		{
			get => m_LocalRotation;
			set => m_LocalRotation = value;
		}

		public Vector3 localScale
		{
			get => m_LocalScale;
			set => m_LocalScale = value;
		}

		#endregion

		#region World values

		public Vector3 position
		{
			get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
			set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
			set => m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		/// <summary>The world scale, as the product of the local scales (rotations between them are not taken into account).</summary>
		public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		/// <summary>A point from this transform's local space to world space, through every parent.</summary>
		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
			return m_Parent != null ? m_Parent.TransformPoint(inParent) : inParent;
		}

		/// <summary>A point from world space to this transform's local space.</summary>
		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 inParent = m_Parent != null ? m_Parent.InverseTransformPoint(position) : position;
			Vector3 local = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
			return new Vector3(Divide(local.x, m_LocalScale.x), Divide(local.y, m_LocalScale.y), Divide(local.z, m_LocalScale.z));
		}

		#endregion

		#region Moving

		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion turn = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				m_LocalRotation = m_LocalRotation * turn;
			}
			else
			{
				rotation = turn * rotation;
			}
		}

		/// <summary>Turns the object by <paramref name="angle"/> degrees about the world axis through <paramref name="point"/>.</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		/// <summary>Turns the object so that its forward axis points at <paramref name="worldPosition"/>, with up kept towards world up.</summary>
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, Vector3.up);
			}
		}

		#endregion
	}
}
