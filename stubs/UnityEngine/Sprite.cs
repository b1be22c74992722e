// Stand-in for Unity's UnityEngine.Sprite (the engine is not rebuilt): a part of a texture; nothing is drawn.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Sprite(Texture2D texture, Rect rect)
		{
			this.texture = texture;
			this.rect = rect;
			name = (object)texture != null ? texture.name : "";
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite(texture, rect);
		}
	}
}
