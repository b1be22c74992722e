// Stand-in for Unity's UnityEngine.SocialPlatforms namespace (the engine is not rebuilt): the game's files name it in a
// using directive and use none of its types.
namespace UnityEngine.SocialPlatforms
{
	internal static class SocialPlatformsNamespace
	{
	}
}
