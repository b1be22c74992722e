// Stand-in for Unity's UnityEngine.Texture, Texture2D, TextureFormat and TextureWrapMode (the engine is not rebuilt):
// nothing is drawn; a Texture2D keeps its pixels in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public abstract class Texture : Object
	{
		public abstract int width { get; }
		public abstract int height { get; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color[] pixels;
		private int w;
		private int h;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			format = textureFormat;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		public override int width { get { return w; } }

		public override int height { get { return h; } }

		private void Resize(int width, int height)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			pixels = new Color[w * h];
		}

		internal override Object Copy()
		{
			Texture2D t = (Texture2D)base.Copy();
			t.pixels = (Color[])pixels.Clone();
			return t;
		}

		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, w - 1);
			y = Mathf.Clamp(y, 0, h - 1);
			return w == 0 || h == 0 ? Color.clear : pixels[y * w + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h)
				pixels[y * w + x] = Keep(color);
		}

		// Row by row from the bottom left, as in Unity.
		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < colors.Length; i++)
				pixels[i] = Keep(colors[i]);
		}

		// Copies the source rectangle of RenderTexture.active into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			if ((object)rt == null)
				return;
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y;
					if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height)
						SetPixel(destX + x, destY + y, rt.pixels[sy * rt.width + sx]);
				}
			}
		}

		// The pixels live in memory here: there is no graphics card to upload them to.
		public void Apply()
		{
		}

		// What the format can hold: Alpha8 keeps only alpha, RGB24 no alpha.
		private Color Keep(Color c)
		{
			if (format == TextureFormat.Alpha8)
				return new Color(1f, 1f, 1f, c.a);
			if (format == TextureFormat.RGB24)
				return new Color(c.r, c.g, c.b, 1f);
			return c;
		}

		// Packs the textures into this one, row by row, and gives each one's place in it (in 0..1 UV units).
		// The texture grows to hold them all.
		public Rect[] PackTextures(Texture2D[] textures, int padding)
		{
			int atlasW = Math.Max(1, w);
			foreach (Texture2D t in textures)
			{
				if ((object)t != null)
					atlasW = Math.Max(atlasW, t.width);
			}
			List<int[]> places = new List<int[]>();
			int x = 0, y = 0, rowH = 0;
			foreach (Texture2D t in textures)
			{
				int tw = (object)t != null ? t.width : 0;
				int th = (object)t != null ? t.height : 0;
				if (x > 0 && x + tw > atlasW)
				{
					x = 0;
					y += rowH + padding;
					rowH = 0;
				}
				places.Add(new int[] { x, y });
				x += tw + padding;
				rowH = Math.Max(rowH, th);
			}
			int atlasH = Math.Max(h, y + rowH);
			Resize(atlasW, atlasH);
			Rect[] rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D t = textures[i];
				int px = places[i][0], py = places[i][1];
				if ((object)t == null)
				{
					rects[i] = new Rect((float)px / atlasW, (float)py / atlasH, 0f, 0f);
					continue;
				}
				for (int ty = 0; ty < t.height; ty++)
				{
					for (int tx = 0; tx < t.width; tx++)
						SetPixel(px + tx, py + ty, t.pixels[ty * t.width + tx]);
				}
				rects[i] = new Rect((float)px / atlasW, (float)py / atlasH, (float)t.width / atlasW, (float)t.height / atlasH);
			}
			return rects;
		}

		internal static void CopyPixels(Texture2D src, Texture2D dst)
		{
			int cw = Math.Min(src.w, dst.w);
			int ch = Math.Min(src.h, dst.h);
			for (int y = 0; y < ch; y++)
			{
				for (int x = 0; x < cw; x++)
					dst.SetPixel(x, y, src.pixels[y * src.w + x]);
			}
		}
	}

	public static class Graphics
	{
		// Copies the pixels of src into dst (the part both hold).
		public static void CopyTexture(Texture src, Texture dst)
		{
			Texture2D s = src as Texture2D;
			Texture2D d = dst as Texture2D;
			if ((object)s != null && (object)d != null)
				Texture2D.CopyPixels(s, d);
		}
	}
}
