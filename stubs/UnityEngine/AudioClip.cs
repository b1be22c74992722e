// Stand-in for Unity's UnityEngine.AudioClip (the engine is not rebuilt): a placeholder; no sound plays here.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}
}
