// Stand-in for Unity's UnityEngine.UI namespace (the engine is not rebuilt): the game's files name it in a using
// directive and use none of its types (their UI is FairyGUI).
namespace UnityEngine.UI
{
	internal static class UINamespace
	{
	}
}
