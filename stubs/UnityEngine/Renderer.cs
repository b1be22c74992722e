// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer and SkinnedMeshRenderer (the engine is not rebuilt):
// nothing is drawn; they keep what is set on them.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[System.NonSerialized]
		private bool instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial { get; set; }

		// The renderer's own copy of its shared material, made on first use, as in Unity.
		public Material material
		{
			get
			{
				if (!instanced && (object)sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial);
					instanced = true;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				instanced = true;
			}
		}

		public string sortingLayerName { get; set; } = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public Mesh sharedMesh { get; set; }
	}
}
