// Stand-in for UnityEngine.Object (Unity engine): instance ids, names, "destroyed equals null",
// Destroy/DestroyImmediate, DontDestroyOnLoad, Instantiate (deep copy) and FindObjectOfType(s).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceId;

		internal int instanceId = System.Threading.Interlocked.Increment(ref lastInstanceId);
		internal string m_Name = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name; }
			set
			{
				if (this is Component c && c.m_GameObject is not null)
					c.m_GameObject.m_Name = value;
				else
					m_Name = value;
			}
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		/// <summary>A member-wise copy with its own instance id (Instantiate of a plain asset such as a texture).</summary>
		internal Object ShallowCopy()
		{
			var copy = (Object)MemberwiseClone();
			copy.instanceId = System.Threading.Interlocked.Increment(ref lastInstanceId);
			return copy;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return o is null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			// Two distinct destroyed objects compare equal here because both count as null, unlike
			// Unity, which compares two non-null references by instance id, so they stay unequal
			// there.
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other is null && destroyed;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		/// <summary>Destroys the object at the end of the current frame (or t seconds later).</summary>
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				Runtime.ScheduleDestroy(obj, t);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				Runtime.DestroyNow(obj);
		}

		/// <summary>Keeps the root object of target (and so its whole hierarchy) across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
			// A child object marks its whole root here, unlike Unity, which logs a warning and
			// keeps nothing when target is neither a root object nor a component on one.
			if (!IsNull(go) && !go.asset)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, true);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		/// <summary>Live objects of the type: GameObjects, or components on active GameObjects.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Runtime.liveObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			return all.Length > 0 ? (T)all[0] : null;
		}
	}
}
