// Stand-in for UnityEngine.PlayerPrefs (Unity engine): small saved settings, kept in PlayerPrefs.json in
// Application.persistentDataPath (read on first use, written on every change).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store store;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Store Data
		{
			get
			{
				if (store is null)
					store = (File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null) ?? new Store();
				return store;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Data.ints.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Data.strings.Remove(key);
			Data.ints[key] = value;
			Save();
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Data.strings.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Data.ints.Remove(key);
			Data.strings[key] = value;
			Save();
		}

		public static void DeleteKey(string key)
		{
			if (Data.ints.Remove(key) | Data.strings.Remove(key))
				Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
		}

		/// <summary>Forgets the loaded values, so the next use reads the file again (Player.Reset).</summary>
		internal static void ResetCache()
		{
			store = null;
		}
	}
}
