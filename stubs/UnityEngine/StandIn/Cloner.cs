// Stand-in for the Unity engine's Instantiate: copies a GameObject tree the way Unity's serializer does.
// Each component is made with its parameterless constructor, then its serialized fields (public or
// [SerializeField], not [NonSerialized], also inherited private ones) are copied: references to objects of
// the copied tree point to their copies, other references stay; lists, arrays and [Serializable] classes are
// copied deeply; values Unity does not serialize (delegates, dictionaries, System types) keep the new
// instance's own values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	internal static class Cloner
	{
		const int MaxDepth = 10;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original is null || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
			if (source is null)
			{
				Object copy = original.ShallowCopy();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			using (Runtime.Suspend())
			{
				root = CopyTree(source, map);
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && pair.Key is not Transform)
						CopyFields(pair.Key, pair.Value, map, 0);
				}
				root.m_Name = source.m_Name + "(Clone)";
				Transform t = root.m_Transform;
				if (parent is null)
					t.localPosition = source.m_Transform.position;
				else
				{
					t.SetParent(parent, false);
					if (worldPositionStays)
						t.position = source.m_Transform.position;
				}
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.m_Name) { layer = source.layer, tag = source.tag, m_ActiveSelf = source.m_ActiveSelf };
			map[source] = copy;
			map[source.m_Transform] = copy.m_Transform;
			copy.m_Transform.localPosition = source.m_Transform.localPosition;
			copy.m_Transform.localRotation = source.m_Transform.localRotation;
			copy.m_Transform.localScale = source.m_Transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				var n = (Component)Create(c.GetType());
				copy.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				GameObject childCopy = CopyTree(child.m_GameObject, map);
				childCopy.m_Transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return copy;
		}

		/// <summary>A new instance by its parameterless constructor, or a blank one when it has none.</summary>
		static object Create(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

#pragma warning disable SYSLIB0050 // the [NonSerialized]/[Serializable] flags are exactly Unity's serialization rules
		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = source.GetType(); t is not null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(flags))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						|| !IsSerializable(f.FieldType))
						continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
				}
			}
		}

		/// <summary>The field types Unity saves: simple values, engine objects, engine structs, [Serializable] types, arrays and List&lt;T&gt; of them.</summary>
		static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray)
				return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(type.GetGenericArguments()[0]);
			if (type.Namespace == "UnityEngine" && type.IsValueType)
				return true;
			return (type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsAbstract && !type.IsInterface
				&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type)
				&& !(type.Namespace ?? string.Empty).StartsWith("System");
		}

#pragma warning restore SYSLIB0050

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object copy) ? copy : o;
				case string _:
				case ValueType _:
					return value;
				case Array array:
					Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
						newArray.SetValue(CopyValue(array.GetValue(i), map, depth), i);
					return newArray;
				case IList list:
					var newList = (IList)Activator.CreateInstance(list.GetType());
					foreach (object item in list)
						newList.Add(CopyValue(item, map, depth));
					return newList;
				default:
					if (depth >= MaxDepth)
						return null;
					object n = Create(value.GetType());
					CopyFields(value, n, map, depth + 1);
					return n;
			}
		}
	}
}
