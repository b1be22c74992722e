// Stand-in for InkPainter's Es.InkPainter.InkCanvas (a painting asset): a canvas that keeps the points painted on
// it (by MousePainterDORROTIX) until ResetPaint; its paint textures are blank placeholders, one a name.
using System.Collections.Generic;
using UnityEngine;

namespace Es.InkPainter
{
	public class InkCanvas : MonoBehaviour
	{
		internal static readonly List<InkCanvas> canvases = new List<InkCanvas>();

		readonly List<Vector3> strokes = new List<Vector3>();
		readonly Dictionary<string, RenderTexture> textures = new Dictionary<string, RenderTexture>();

		public bool Painted
		{
			get { return strokes.Count > 0; }
		}

		// The points painted when Save was last called.
		public List<Vector3> Saved { get; private set; }

		void Awake()
		{
			canvases.Add(this);
		}

		void OnDestroy()
		{
			canvases.Remove(this);
		}

		internal void Paint(Vector3 point)
		{
			strokes.Add(point);
		}

		public void ResetPaint()
		{
			strokes.Clear();
		}

		public void Save()
		{
			Saved = new List<Vector3>(strokes);
		}

		public RenderTexture GetPaintMainTexture(string name)
		{
			if (!textures.TryGetValue(name, out RenderTexture texture))
			{
				texture = new RenderTexture(256, 256, 0);
				textures[name] = texture;
			}
			return texture;
		}
	}
}
