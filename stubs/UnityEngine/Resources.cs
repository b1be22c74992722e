// Stand-in for Unity's UnityEngine.Resources, ResourceRequest and TextAsset (the engine is not rebuilt): assets come from
// Data/Resources (a path without extension): text files are TextAssets, images blank Texture2Ds of their size,
// other files blank prefabs (GameObjects); missing art is a blank placeholder of the type asked for; prefabs registered with Host.RegisterPrefab get their components from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public string text
		{
			get
			{
				int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, start, data.Length - start);
			}
		}

		public byte[] bytes { get { return (byte[])data.Clone(); } }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		private static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".lua", ".csv", ".tsv", ".html", ".htm", ".yaml", ".fnt" };
		private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp" };
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Find(path);
			if ((object)asset == null)
				return Blank(path, systemTypeInstance);
			if (systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			Texture2D tex = asset as Texture2D;
			if (systemTypeInstance == typeof(Sprite) && (object)tex != null)
				return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			return null;
		}

		// Art that Data/ does not ship (prefabs, textures, sprites, materials, audio) is a blank placeholder; text is not.
		private static Object Blank(string path, Type type)
		{
			Object asset;
			if (type == typeof(TextAsset))
				return null;
			if (type == typeof(Object) || type == typeof(GameObject))
				asset = Host.BuildPrefab(path);
			else if (type == typeof(Texture2D) || type == typeof(Texture))
				asset = new Texture2D(4, 4);
			else if (type == typeof(Sprite))
				asset = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Material))
				asset = new Material(Shader.Find("Sprites/Default"));
			else if (type.GetConstructor(Type.EmptyTypes) != null)
				asset = (Object)Activator.CreateInstance(type);
			else
				return null;
			asset.name = Path.GetFileName(path);
			loaded[path] = asset;
			return asset;
		}

		// Loads at once; the request is done when it is handed out.
		public static ResourceRequest LoadAsync(string path)
		{
			ResourceRequest r = new ResourceRequest();
			r.asset = Load(path);
			r.isDone = true;
			return r;
		}

		// Forgets the loaded assets: the next Load reads them again.
		public static AsyncOperation UnloadUnusedAssets()
		{
			loaded.Clear();
			AsyncOperation op = new AsyncOperation();
			op.isDone = true;
			return op;
		}

		internal static void Reset()
		{
			loaded.Clear();
		}

		private static Object Find(string path)
		{
			Object asset;
			if (loaded.TryGetValue(path, out asset) && asset)
				return asset;
			asset = Read(path);
			if ((object)asset != null)
				loaded[path] = asset;
			return asset;
		}

		private static Object Read(string path)
		{
			if (Host.HasPrefab(path))
				return Host.BuildPrefab(path);
			string file = Locate(path);
			if (file == null)
				return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileName(path);
			Object asset;
			if (Array.IndexOf(textExtensions, ext) >= 0)
				asset = new TextAsset(File.ReadAllBytes(file));
			else if (Array.IndexOf(imageExtensions, ext) >= 0)
				asset = ImageFile.Read(File.ReadAllBytes(file), name);
			else
				asset = Host.BuildPrefab(path);
			asset.name = name;
			return asset;
		}

		// The file under Data/Resources with that path and any extension (text extensions first).
		private static string Locate(string path)
		{
			if (string.IsNullOrEmpty(Application.dataPath) || string.IsNullOrEmpty(path))
				return null;
			string full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir))
				return null;
			foreach (string ext in textExtensions)
			{
				if (File.Exists(full + ext))
					return full + ext;
			}
			foreach (string f in Directory.GetFiles(dir, name + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
					return f;
			}
			return null;
		}
	}

	// Image files give blank textures of the image's size (PNG and JPEG sizes are read from their headers).
	internal static class ImageFile
	{
		internal static Texture2D Read(byte[] b, string name)
		{
			int w = 0, h = 0;
			if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
			}
			else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < b.Length && b[i] == 0xFF)
				{
					int marker = b[i + 1];
					int len = (b[i + 2] << 8) | b[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						h = (b[i + 5] << 8) | b[i + 6];
						w = (b[i + 7] << 8) | b[i + 8];
						break;
					}
					i += 2 + len;
				}
			}
			Texture2D tex = new Texture2D(w, h);
			tex.name = name;
			return tex;
		}
	}
}
