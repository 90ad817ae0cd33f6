// Stand-in for UnityEngine (Unity 4.x engine): Resources (TextAssets from the Resources folder), TextAsset, AssetBundle, AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// The project's Resources prefabs (no asset files here): the host puts them in by path, as the editor holds them.
		public static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		// Text: <program folder>/Resources/<path>.xml|.txt|.json|.bytes|.csv; else a live prefab put in by the host; else null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (prefabs.TryGetValue(path, out var prefab) && prefab != null && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (var ext in new[] { ".xml", ".txt", ".json", ".bytes", ".csv" })
			{
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}

	// A downloaded bundle file here is its one text asset; any other asset asked for is a blank placeholder (no art).
	public class AssetBundle : Object
	{
		readonly string content;

		internal AssetBundle(string content) { this.content = content; }

		public Object Load(string name) { return Load(name, typeof(TextAsset)); }

		public Object Load(string name, Type type)
		{
			if (type == typeof(TextAsset)) return string.IsNullOrEmpty(content) ? null : new TextAsset(content) { name = name };
			if (type == typeof(GameObject)) return new GameObject(name);
			if (type == typeof(AudioClip)) return new AudioClip { name = name };
			if (type == typeof(Texture2D)) return new Texture2D(1, 1, TextureFormat.RGB24, false) { name = name };
			return null;
		}

		public Object[] LoadAll() { return new Object[0]; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// Always done: there is nothing to load.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
	}
}
