// Stand-in for UnityEngine.Resources and TextAsset: data files from src/Assets/Resources; any other asset is a blank placeholder.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return WWW.Decode(_bytes); } }
		public byte[] bytes { get { return _bytes; } }
		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static string _root;
		// src/Assets/Resources, found from ANIMAL_RESOURCES or by walking up from the program's folder.
		public static string Root
		{
			get
			{
				if (_root != null) return _root;
				string env = Environment.GetEnvironmentVariable("ANIMAL_RESOURCES");
				if (!string.IsNullOrEmpty(env)) return _root = env;
				for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				{
					string p = Path.Combine(dir.FullName, "src", "Assets", "Resources");
					if (Directory.Exists(p)) return _root = p;
				}
				return _root = Path.Combine(AppContext.BaseDirectory, "Resources");
			}
			set { _root = value; }
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
				string file = Directory.Exists(dir)
					? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"))
					: null;
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				// Any path asked for as GameObject or Object that has no matching file yields a
				// blank placeholder, where Unity returns null for a missing asset.
				GameObject go = Runtime.Placeholder(Path.GetFileName(path), null, typeof(GameObject));
				Runtime.Roots.Remove(go);
				return go;
			}
			// Other types always get a new blank instance, where Unity returns null when nothing
			// is at the path.
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileName(path);
			return asset;
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load(path, typeof(T)) }; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object asset) { }
	}
}
