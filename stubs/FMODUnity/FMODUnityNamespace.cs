// Stand-in for the FMODUnity namespace (FMOD Studio's sound integration for Unity). The game's files import the namespace and call
// nothing from it: this type only makes the namespace exist.
namespace FMODUnity
{
	internal static class FMODUnityNamespace
	{
	}
}
