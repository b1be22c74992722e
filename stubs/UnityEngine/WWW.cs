// Stand-in for Unity's UnityEngine.WWW (the engine is not rebuilt): there is no network here.
// file:// URLs are read from disk; any other URL answers with an error, as an unreachable host would.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : AsyncOperation, IDisposable
	{
		private readonly byte[] data;

		public WWW(string url)
		{
			this.url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring("file://".Length));
				if (path.Length > 2 && path[0] == '/' && path[2] == ':')
					path = path.Substring(1);
				if (File.Exists(path))
					data = File.ReadAllBytes(path);
				else
					error = "Couldn't open file " + path;
			}
			else
			{
				error = "Cannot connect to destination host";
			}
			isDone = true;
		}

		public string url { get; private set; }

		// Null when the read succeeded.
		public string error { get; private set; }

		public byte[] bytes { get { return data == null ? new byte[0] : (byte[])data.Clone(); } }

		public string text
		{
			get
			{
				if (data == null)
					return "";
				int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, start, data.Length - start);
			}
		}

		// A blank texture of the image's size (or an empty one when nothing was read).
		public Texture2D texture
		{
			get
			{
				return ImageFile.Read(data ?? new byte[0], Path.GetFileNameWithoutExtension(url ?? ""));
			}
		}

		public AudioClip GetAudioClip()
		{
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(url ?? "");
			return clip;
		}

		public void Dispose()
		{
		}
	}
}
