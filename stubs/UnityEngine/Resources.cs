// Stand-in for UnityEngine.Resources (Unity engine): loads assets by path from the Resources folder on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// The folder is the environment variable RESOURCES_PATH when set, else "Resources" beside the
	/// running program. Load(path) finds path plus any extension: .prefab gives a GameObject asset,
	/// .png/.jpg a Texture2D, .wav/.ogg/.mp3 an AudioClip, .ttf/.otf a Font, anything else a
	/// TextAsset. Each file is loaded once: every Load returns the same asset object, as in Unity.
	/// Path segments match case-insensitively when no exact match exists.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		internal static string Folder
		{
			get
			{
				string setting = Environment.GetEnvironmentVariable("RESOURCES_PATH");
				return string.IsNullOrEmpty(setting) ? Path.Combine(AppContext.BaseDirectory, "Resources") : setting;
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		/// <summary>
		/// The first file of that path whose asset is of the type; a component type gives that
		/// component of a prefab, Sprite a sprite over a whole image. Null when there is none.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			lock (loaded)
			{
				foreach (string file in Find(path))
				{
					Object asset = As(LoadFile(file), type, file);
					if (asset != null)
						return asset;
				}
			}
			return null;
		}

		/// <summary>
		/// Forgets loaded assets that no prefab can hold on to (texts, images, sounds, fonts) and
		/// destroyed ones, so the next Load reads the file again. Prefabs stay: live objects and
		/// pools keep them as keys.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			lock (loaded)
			{
				foreach (string key in loaded.Where(p => p.Value == null || !(p.Value is GameObject)).Select(p => p.Key).ToList())
					loaded.Remove(key);
			}
			var operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}

		static Object As(Object asset, Type type, string file)
		{
			if (asset == null)
				return null;
			if (type.IsInstanceOfType(asset))
				return asset;
			if (typeof(Component).IsAssignableFrom(type) && asset is GameObject go)
				return go.GetComponent(type);
			if (type == typeof(Sprite) && asset is Texture2D texture)
			{
				string key = file + "|Sprite";
				if (!loaded.TryGetValue(key, out Object sprite) || sprite == null)
				{
					using (Player.AssetScope())
						sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
					sprite.name = texture.name;
					loaded[key] = sprite;
				}
				return sprite;
			}
			return null;
		}

		static Object LoadFile(string file)
		{
			if (loaded.TryGetValue(file, out Object cached) && cached != null)
				return cached;
			string name = Path.GetFileNameWithoutExtension(file);
			string where = Path.GetRelativePath(Folder, file).Replace('\\', '/');
			Object asset;
			if (Path.GetExtension(file).Equals(".prefab", StringComparison.OrdinalIgnoreCase))
				return PrefabLoader.Load(file, where, root => loaded[file] = root);
			byte[] bytes = File.ReadAllBytes(file);
			using (Player.AssetScope())
			{
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
					case ".png":
					case ".jpg":
					case ".jpeg":
						var texture = new Texture2D(2, 2);
						if (!texture.LoadImage(bytes))
							Debug.LogWarning("Resources: " + where + " is not a PNG or JPEG image");
						asset = texture;
						break;
					case ".wav":
					case ".ogg":
					case ".mp3":
						asset = AudioClip.FromFile(name, bytes);
						break;
					case ".ttf":
					case ".otf":
						asset = new Font(name);
						break;
					default:
						asset = new TextAsset(bytes);
						break;
				}
			}
			asset.name = name;
			loaded[file] = asset;
			return asset;
		}

		/// <summary>Files under the folder named like the path, exact names and prefabs first.</summary>
		static IEnumerable<string> Find(string path)
		{
			string[] parts = (path ?? string.Empty).Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
			string dir = Folder;
			if (parts.Length == 0 || !Directory.Exists(dir))
				return Enumerable.Empty<string>();
			for (int i = 0; i < parts.Length - 1; i++)
			{
				dir = Match(Directory.GetDirectories(dir), parts[i]);
				if (dir == null)
					return Enumerable.Empty<string>();
			}
			string last = parts[parts.Length - 1];
			return Directory.GetFiles(dir)
				.Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
					&& (Path.GetFileNameWithoutExtension(f).Equals(last, StringComparison.OrdinalIgnoreCase)
						|| Path.GetFileName(f).Equals(last, StringComparison.OrdinalIgnoreCase)))
				.OrderBy(f => Path.GetFileNameWithoutExtension(f) == last || Path.GetFileName(f) == last ? 0 : 1)
				.ThenBy(f => Path.GetExtension(f).Equals(".prefab", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
				.ThenBy(f => f, StringComparer.Ordinal)
				.ToList();
		}

		static string Match(string[] entries, string name)
		{
			return entries.FirstOrDefault(e => Path.GetFileName(e) == name)
				?? entries.FirstOrDefault(e => Path.GetFileName(e).Equals(name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
