using System;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// JSON and BSON (de)serialization of game data. Models are stored polymorphically: where a field
/// is declared as a base type or object (DataNode children, generic storage), the concrete type is
/// written as "$type". A "$type" may name the type without its assembly ("LayerListModel"), which
/// hand-written data files use.
/// </summary>
public static class Serialization
{
	private class GameTypesBinder : DefaultSerializationBinder
	{
		private static Assembly GameAssembly(AssemblyName name)
		{
			Assembly game = typeof(Serialization).Assembly;
			return name.Name == game.GetName().Name ? game : Assembly.Load(name);
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			// The game's own types first, from the assembly that holds this class; a generic type
			// (a list of results) takes the game's types among its arguments from there too.
			Type type = typeof(Serialization).Assembly.GetType(typeName, false);
			if (type == null && assemblyName != null && typeName.Contains("[["))
			{
				type = Type.GetType(typeName + ", " + assemblyName, GameAssembly, null, false);
			}
			if (type != null)
			{
				return type;
			}
			try
			{
				type = base.BindToType(assemblyName, typeName);
			}
			catch (JsonSerializationException)
			{
			}
			if (type != null)
			{
				return type;
			}
			// Not found by its written name (no or another assembly): look in every loaded assembly.
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName, false);
				if (type != null)
				{
					return type;
				}
			}
			throw new JsonSerializationException("Unknown type " + typeName + (assemblyName != null ? ", " + assemblyName : string.Empty));
		}
	}

	private static readonly JsonSerializerSettings settings = new JsonSerializerSettings()
	{
		TypeNameHandling = TypeNameHandling.Auto,
		// "$type" is honoured wherever it stands in a hand-written object.
		MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
		// Fields keep no constructor defaults in lists when data is read into them.
		ObjectCreationHandling = ObjectCreationHandling.Replace,
		SerializationBinder = new GameTypesBinder()
	};

	private static JsonSerializer CreateSerializer()
	{
		return JsonSerializer.Create(settings);
	}

	#region JSON
	private static string SerializeToString(object obj)
	{
		return JsonConvert.SerializeObject(obj, Formatting.Indented, settings);
	}

	public static void Serialize(object obj, string path)
	{
		WriteFile(path, Encoding.UTF8.GetBytes(SerializeToString(obj)));
	}

	public static T DeSerializeFromData<T>(string data)
	{
		return JsonConvert.DeserializeObject<T>(data, settings);
	}

	public static T DeSerialize<T>(string path)
	{
		return DeSerializeFromData<T>(File.ReadAllText(path));
	}

	public static T DeSerialize<T>(Stream stream)
	{
		using (var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, true))
		using (var jsonReader = new JsonTextReader(reader))
		{
			return CreateSerializer().Deserialize<T>(jsonReader);
		}
	}
	#endregion

	#region BSON
	private static byte[] SerializeBSONToBytes(object obj)
	{
		using (var stream = new MemoryStream())
		{
			using (var writer = new BsonDataWriter(stream))
			{
				CreateSerializer().Serialize(writer, obj);
			}
			return stream.ToArray();
		}
	}

	private static T DeSerializeBSONFromBytes<T>(byte[] data)
	{
		using (var stream = new MemoryStream(data))
		using (var reader = new BsonDataReader(stream))
		{
			return CreateSerializer().Deserialize<T>(reader);
		}
	}

	public static void SerializeBSON(object obj, string path)
	{
		WriteFile(path, SerializeBSONToBytes(obj));
	}

	// Base64 text of the BSON bytes, for storages that keep strings.
	public static string SerializeBSONToString(object obj)
	{
		return Convert.ToBase64String(SerializeBSONToBytes(obj));
	}

	/// <summary>
	/// A missing or unreadable file gives default(T), so a first start or a damaged save starts
	/// from fresh data instead of failing.
	/// </summary>
	public static T DeSerializeBSON<T>(string path)
	{
		if (!File.Exists(path))
		{
			return default(T);
		}
		try
		{
			return DeSerializeBSONFromBytes<T>(File.ReadAllBytes(path));
		}
		catch (Exception e)
		{
			Debug.LogError("Can't read " + path + ": " + e.Message);
			return default(T);
		}
	}

	// Reads what SerializeBSONToString wrote; empty or broken data gives default(T).
	public static T DeSerializeBSONFromData<T>(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return default(T);
		}
		try
		{
			return DeSerializeBSONFromBytes<T>(Convert.FromBase64String(data));
		}
		catch (Exception e)
		{
			Debug.LogError("Can't read saved data: " + e.Message);
			return default(T);
		}
	}
	#endregion

	// Creates the folder of the file when it does not exist yet.
	private static void WriteFile(string path, byte[] data)
	{
		var directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory))
		{
			Directory.CreateDirectory(directory);
		}
		File.WriteAllBytes(path, data);
	}
}
