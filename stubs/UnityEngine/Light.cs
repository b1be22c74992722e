// Stand-in for Unity's UnityEngine.Light (the engine is not rebuilt): nothing lights anything; it keeps its colour.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}
