// Stand-in for Unity's UnityEngine.Material and Shader (the engine is not rebuilt): nothing is drawn;
// a material keeps the textures, floats and colours set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Shaders are bare names, and materials keep the textures, floats and colours set on them;
	/// Find makes a Shader for any name, where Unity returns null for one it cannot find.
	/// </summary>
	public sealed class Shader : Object
	{
		private Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			return new Shader(name);
		}
	}

	public class Material : Object
	{
		private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = (object)shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			textures = new Dictionary<string, Texture>(source.textures);
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		private Shader shader;

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture GetTexture(string name)
		{
			Texture t;
			return textures.TryGetValue(name, out t) ? t : null;
		}

		public void SetTexture(string name, Texture value)
		{
			textures[name] = value;
		}

		public float GetFloat(string name)
		{
			float f;
			return floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public Color GetColor(string name)
		{
			Color c;
			return colors.TryGetValue(name, out c) ? c : Color.white;
		}

		public void SetColor(string name, Color value)
		{
			colors[name] = value;
		}

		internal override Object Copy()
		{
			return new Material(this);
		}
	}
}
