// Stand-in for Unity's prefab import (Unity engine): builds an asset GameObject tree from a .prefab JSON file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// A prefab file is one object: { "name", "active", "layer", "tag", "position": [x,y,z] (local),
	/// "scale": [x,y,z], "components": [ { "type": "TypeName", field: value, ... } ],
	/// "children": [ objects ] }; only "components" is required. A component's type is looked up by
	/// full name, then by simple name, in every loaded assembly; a "Transform" entry sets the
	/// object's transform. Its other keys set fields (public or [SerializeField], inherited private
	/// ones too) or else public settable properties. Values: plain JSON converted to the member's
	/// type; Vector2/Vector3/Color/Rect as arrays [x,y,(z|w,h)] or objects; [Serializable] classes as
	/// objects, filled the same way; "#a/b" the object at that path under the root ("#" the root),
	/// or its component of the member's type, both created when the file lacks them; "@Path" another
	/// Resources asset (or that prefab's component of the member's type); for a type built from
	/// (MonoBehaviour, string), like NGUI's EventDelegate, "path:Component.Method". Arrays and lists
	/// convert element-wise. Members are set in a second pass, once every declared object and
	/// component exists.
	/// </summary>
	internal sealed class PrefabLoader
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static bool referencesLoaded;

		readonly string where;
		readonly List<KeyValuePair<object, JObject>> pending = new List<KeyValuePair<object, JObject>>();
		GameObject root;

		PrefabLoader(string where)
		{
			this.where = where;
		}

		/// <summary>
		/// Builds the asset; register is called with the root before references are resolved, so
		/// prefabs that refer to each other (or to themselves) get the same objects.
		/// </summary>
		internal static GameObject Load(string file, string where, Action<GameObject> register)
		{
			JObject json;
			try
			{
				json = JObject.Parse(File.ReadAllText(file));
			}
			catch (Exception e)
			{
				Debug.LogError("Prefab " + where + ": " + e.Message);
				return null;
			}
			var loader = new PrefabLoader(where);
			using (Player.AssetScope())
			{
				loader.root = loader.Build(json, null, Path.GetFileNameWithoutExtension(file));
				register(loader.root);
				foreach (KeyValuePair<object, JObject> entry in loader.pending)
					loader.Apply(entry.Key, entry.Value);
			}
			return loader.root;
		}

		GameObject Build(JObject json, Transform parent, string defaultName)
		{
			var go = new GameObject((string)json["name"] ?? defaultName);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
				go.layer = parent.gameObject.layer;
			}
			if (json["layer"] != null)
				go.layer = (int)json["layer"];
			if (json["tag"] != null)
				go.tag = (string)json["tag"];
			if (json["position"] != null)
				go.transform.localPosition = (Vector3)Convert(json["position"], typeof(Vector3));
			if (json["scale"] != null)
				go.transform.localScale = (Vector3)Convert(json["scale"], typeof(Vector3));
			foreach (JObject entry in (json["components"] as JArray ?? new JArray()).OfType<JObject>())
			{
				string typeName = (string)entry["type"];
				Type type = typeName == null ? null : FindType(typeName, typeof(Component));
				if (type == null || (type.IsAbstract && type != typeof(Transform)))
				{
					Warn("no component type " + typeName + " (object " + go.name + ")");
					continue;
				}
				Component component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
				if (component != null)
					pending.Add(new KeyValuePair<object, JObject>(component, entry));
			}
			foreach (JObject child in (json["children"] as JArray ?? new JArray()).OfType<JObject>())
				Build(child, go.transform, "GameObject");
			if (json["active"] != null && !(bool)json["active"])
				go.SetActive(false);
			return go;
		}

		void Apply(object target, JObject json)
		{
			foreach (JProperty property in json.Properties())
			{
				if (property.Name == "type" && target is Component)
					continue;
				try
				{
					if (!Set(target, property.Name, property.Value))
						Warn(target.GetType().Name + " has no field or property " + property.Name);
				}
				catch (Exception e)
				{
					Warn(target.GetType().Name + "." + property.Name + ": " + (e.InnerException ?? e).Message);
				}
			}
		}

		bool Set(object target, string name, JToken value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, Declared);
				if (field != null && !field.IsInitOnly && !field.IsLiteral
					&& (field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
				{
					field.SetValue(target, Convert(value, field.FieldType));
					return true;
				}
			}
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo property = t.GetProperty(name, Declared);
				if (property != null && property.SetMethod != null && property.SetMethod.IsPublic
					&& property.GetIndexParameters().Length == 0)
				{
					property.SetValue(target, Convert(value, property.PropertyType));
					return true;
				}
			}
			return false;
		}

		object Convert(JToken token, Type type)
		{
			if (token == null || token.Type == JTokenType.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (token.Type == JTokenType.String)
					return Reference((string)token, type);
				if (token is JObject inline && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsAbstract)
				{
					// An asset written in place, like an Animation's clips.
					object asset = Activator.CreateInstance(type, true);
					Apply(asset, inline);
					return asset;
				}
				throw new FormatException("a reference (\"#path\" or \"@asset\") is needed for " + type.Name);
			}
			if (token.Type == JTokenType.String)
			{
				ConstructorInfo method = type.GetConstructor(new[] { typeof(MonoBehaviour), typeof(string) });
				if (method != null)
					return Delegate((string)token, method);
			}
			if (type.IsArray && token is JArray items)
			{
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++)
					array.SetValue(Convert(items[i], element), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && token is JArray list)
			{
				Type element = type.GetGenericArguments()[0];
				var result = (IList)Activator.CreateInstance(type);
				foreach (JToken item in list)
					result.Add(Convert(item, element));
				return result;
			}
			if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(Rect))
				return Maths(token, type);
			if (token is JObject fields && type.IsSerializable && !type.IsPrimitive && type != typeof(string)
				&& !typeof(IEnumerable).IsAssignableFrom(type))
			{
				object value = type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
				Apply(value, fields);
				return value;
			}
			return token.ToObject(type);
		}

		static object Maths(JToken token, Type type)
		{
			string[] keys = type == typeof(Color) ? new[] { "r", "g", "b", "a" }
				: type == typeof(Rect) ? new[] { "x", "y", "width", "height" } : new[] { "x", "y", "z" };
			float[] v = new float[4];
			for (int i = 0; i < keys.Length; i++)
			{
				JToken item = token is JArray array ? (i < array.Count ? array[i] : null) : token[keys[i]];
				v[i] = item != null ? (float)item : type == typeof(Color) && i == 3 ? 1f : 0f;
			}
			if (type == typeof(Vector2))
				return new Vector2(v[0], v[1]);
			if (type == typeof(Vector3))
				return new Vector3(v[0], v[1], v[2]);
			if (type == typeof(Color))
				return new Color(v[0], v[1], v[2], v[3]);
			return new Rect(v[0], v[1], v[2], v[3]);
		}

		Object Reference(string text, Type type)
		{
			if (text.Length == 0)
				return null;
			if (text[0] == '@')
			{
				Object asset = Resources.Load(text.Substring(1), type == typeof(Object) ? typeof(Object) : type);
				if (asset == null)
					Warn("no asset " + text + " of type " + type.Name);
				return asset;
			}
			if (text[0] == '#')
			{
				GameObject go = ObjectAt(text.Substring(1));
				if (type.IsAssignableFrom(typeof(GameObject)))
					return go;
				if (typeof(Component).IsAssignableFrom(type))
					return ComponentOf(go, type);
			}
			Warn("can't use \"" + text + "\" as a " + type.Name);
			return null;
		}

		/// <summary>"path:Component.Method" (path "#a/b", "#" or empty for the root).</summary>
		object Delegate(string text, ConstructorInfo constructor)
		{
			int colon = text.LastIndexOf(':');
			int dot = text.LastIndexOf('.');
			Type type = colon >= 0 && dot > colon ? FindType(text.Substring(colon + 1, dot - colon - 1), typeof(MonoBehaviour)) : null;
			if (type == null)
			{
				Warn("bad event \"" + text + "\" (path:Component.Method with a MonoBehaviour)");
				return null;
			}
			Component target = ComponentOf(ObjectAt(text.Substring(0, colon).TrimStart('#')), type);
			return target == null ? null : constructor.Invoke(new object[] { target, text.Substring(dot + 1) });
		}

		/// <summary>The object at that path of child names under the root, created when missing.</summary>
		GameObject ObjectAt(string path)
		{
			GameObject go = root;
			foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				Transform parent = go.transform;
				Transform next = null;
				for (int i = 0; i < parent.childCount && next == null; i++)
				{
					if (parent.GetChild(i).name == part)
						next = parent.GetChild(i);
				}
				if (next == null)
				{
					next = new GameObject(part).transform;
					next.SetParent(parent, false);
					next.gameObject.layer = go.layer;
				}
				go = next.gameObject;
			}
			return go;
		}

		Component ComponentOf(GameObject go, Type type)
		{
			Component component = go.GetComponent(type);
			if (component != null)
				return component;
			if (type.IsAbstract || type.IsInterface)
			{
				Warn(go.name + " has no " + type.Name + " to refer to");
				return null;
			}
			return go.AddComponent(type);
		}

		void Warn(string message)
		{
			Debug.LogWarning("Prefab " + where + ": " + message);
		}

		/// <summary>A type of that full name, else of that simple name, deriving from baseType.</summary>
		internal static Type FindType(string name, Type baseType)
		{
			string key = baseType.FullName + " " + name;
			lock (types)
			{
				if (types.TryGetValue(key, out Type known))
					return known;
				Type found = Search(name, baseType);
				if (found == null && !referencesLoaded)
				{
					// The program's own references may not be loaded before their first use.
					referencesLoaded = true;
					foreach (AssemblyName reference in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? new AssemblyName[0])
					{
						try
						{
							Assembly.Load(reference);
						}
						catch (Exception)
						{
							// Not present beside the program: it cannot hold the type either.
						}
					}
					found = Search(name, baseType);
				}
				if (found != null)
					types[key] = found;
				return found;
			}
		}

		static Type Search(string name, Type baseType)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
			foreach (Assembly assembly in assemblies)
			{
				Type type = assembly.GetType(name);
				if (type != null && baseType.IsAssignableFrom(type))
					return type;
			}
			foreach (Assembly assembly in assemblies)
			{
				foreach (Type type in TypesOf(assembly))
				{
					if (type.Name == name && baseType.IsAssignableFrom(type))
						return type;
				}
			}
			return null;
		}

		static IEnumerable<Type> TypesOf(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}
}
