// Stand-in for UnityEngine.GameObject (Unity engine): components, active flags, layer/tag, Find and messages.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's GameObject, this one has no GetComponents, BroadcastMessage, FindWithTag or
	/// FindGameObjectsWithTag.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		/// <summary>In the scene: gets lifecycle messages, is found by Find and unloaded with its scene.</summary>
		internal bool live;
		/// <summary>Built inside Player.AssetScope() (a prefab): never live, only copied by Instantiate.</summary>
		internal bool asset;
		internal bool keepOnLoad;
		/// <summary>Set while the object is being destroyed, so it counts as inactive.</summary>
		internal bool dying;

		/// <summary>
		/// layer and tag are plain fields in this stub, so any value is kept, while Unity rejects a
		/// layer outside 0 to 31 and a tag that is not defined.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			Runtime.OnCreated(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || dying || !m_ActiveSelf)
					return false;
				Transform parent = m_Transform.m_Parent;
				return parent is null || parent.m_GameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || destroyed)
				return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (live && before != activeInHierarchy)
				Runtime.RefreshTree(this);
		}

		public bool CompareTag(string tag)
		{
			// A tag that is not defined simply gives false in this stub, where Unity reports an
			// error.
			return this.tag == tag;
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>On a live object a Behaviour gets Awake, then OnEnable when active, at once.</summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType is null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract
				|| componentType == typeof(Transform))
			{
				Debug.LogError("AddComponent: can't add a component of type " + componentType + " to " + name);
				return null;
			}
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(componentType, true);
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			Attach(c);
			if (live && c is Behaviour b)
			{
				Runtime.liveBehaviours.Add(b);
				Runtime.Refresh(b);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		/// <summary>This object and its descendants, depth first; inactive ones only when asked.</summary>
		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				foreach (GameObject go in child.m_GameObject.SelfAndDescendants(includeInactive))
					yield return go;
			}
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var found = new List<Component>();
			foreach (GameObject go in SelfAndDescendants(includeInactive))
				found.AddRange(go.components.FindAll(type.IsInstanceOfType));
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Cast<T>(new List<Component>(GetComponentsInChildren(typeof(T), includeInactive)));
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			foreach (GameObject go in SelfAndDescendants(includeInactive))
			{
				Component c = go.GetComponent(type);
				if (c is not null)
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t is not null; t = t.m_Parent)
			{
				Component c = t.m_GameObject.activeInHierarchy ? t.m_GameObject.GetComponent(type) : null;
				if (c is not null)
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		static T[] Cast<T>(List<Component> list)
		{
			return list.ConvertAll(c => (T)(object)c).ToArray();
		}

		/// <summary>The first active live object with that name.</summary>
		public static GameObject Find(string name)
		{
			// Only the whole name is compared, so a path with slashes, which Unity's Find follows
			// through the hierarchy, matches only an object named exactly that.
			return Runtime.liveObjects.Find(go => go.m_Name == name && go.activeInHierarchy);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		/// <summary>Calls the method (any access) on every MonoBehaviour of this active object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Runtime.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver && activeInHierarchy)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
