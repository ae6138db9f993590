// Stand-in for UnityEngine.Transform (Unity engine): hierarchy and local/world position and scale.
// Rotation is kept as a value but not applied to positions (the game only spins a loading sprite).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Vector3 m_LocalScale = Vector3.one;
		Quaternion m_LocalRotation = Quaternion.Euler(0f, 0f, 0f);

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		/// <summary>World position: the local position through every parent's scale and position.</summary>
		public Vector3 position
		{
			get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent is null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
		}

		/// <summary>A point from this transform's local space to world space.</summary>
		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = Mul(point, m_LocalScale) + m_LocalPosition;
			return m_Parent is null ? p : m_Parent.TransformPoint(p);
		}

		/// <summary>A world point in this transform's local space.</summary>
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = m_Parent is null ? point : m_Parent.InverseTransformPoint(point);
			return Div(p - m_LocalPosition, m_LocalScale);
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return m_Parent is null ? this : m_Parent.root; }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		/// <summary>Moves under parent (null: to the top); worldPositionStays keeps world position and scale.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_Parent) || (parent is not null && parent.destroyed))
				return;
			if (parent is not null && parent.IsChildOf(this))
			{
				Debug.LogError("SetParent: " + parent.name + " is inside " + name + "; not moved.");
				return;
			}
			Vector3 worldPosition = position, worldScale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			m_Parent?.m_Children.Remove(this);
			m_Parent = parent;
			parent?.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				m_LocalScale = parent is null ? worldScale : Div(worldScale, parent.lossyScale);
			}
			if (m_GameObject.live && wasActive != m_GameObject.activeInHierarchy)
				Runtime.RefreshTree(m_GameObject);
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		/// <summary>The child with that name, or a path of child names separated by '/'; inactive ones too.</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				current = current.m_Children.Find(c => c.m_GameObject.m_Name == part);
				if (current is null)
					return null;
			}
			return current;
		}

		/// <summary>True when this is parent or below it.</summary>
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t is not null; t = t.m_Parent)
			{
				if (ReferenceEquals(t, parent))
					return true;
			}
			return false;
		}

		public int GetSiblingIndex()
		{
			return m_Parent is null ? 0 : m_Parent.m_Children.IndexOf(this);
		}

		static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
