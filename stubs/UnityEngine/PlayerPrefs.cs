// Stand-in for Unity's UnityEngine.PlayerPrefs (the engine is not rebuilt): values kept in memory;
// Save writes them to PlayerPrefs.txt in the writable folder, Host.Init reads them back from there.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Values live only in memory until Save is called, unlike Unity, which also writes them to
	/// disk when the application quits; with no writable folder set, Save does nothing and Reset
	/// loads nothing.
	/// </summary>
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		private static string FilePath
		{
			get { return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value ?? "";
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
		}

		// One line a key: key, tab, i, f or s, tab, value (escaped).
		public static void Save()
		{
			string path = FilePath;
			if (path == null)
				return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in values)
			{
				string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string text = kv.Value is string ? (string)kv.Value : ((System.IFormattable)kv.Value).ToString("R", CultureInfo.InvariantCulture);
				sb.Append(Escape(kv.Key)).Append('\t').Append(kind).Append('\t').Append(Escape(text)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, sb.ToString());
		}

		internal static void Reset()
		{
			values.Clear();
			string path = FilePath;
			if (path == null || !File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[0]);
				int i;
				float f;
				if (parts[1] == "i" && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					values[key] = i;
				else if (parts[1] == "f" && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
					values[key] = f;
				else if (parts[1] == "s")
					values[key] = Unescape(parts[2]);
			}
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					i++;
					sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}
}
