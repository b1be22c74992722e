// Stand-in for Unity's UnityEngine.RenderTexture (the engine is not rebuilt): a texture that cameras and painters
// would draw into; nothing draws here, so it holds blank pixels that Texture2D.ReadPixels can read back.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		private readonly int w;
		private readonly int h;
		internal readonly Color[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			w = width;
			h = height;
			this.depth = depth;
			pixels = new Color[width * height];
		}

		// The render texture that ReadPixels reads from.
		public static RenderTexture active { get; set; }

		public override int width { get { return w; } }
		public override int height { get { return h; } }
		public int depth { get; private set; }
	}
}
