// Stand-in for the Helper namespace (an outside library the game was built with). The game's files import the namespace and call
// nothing from it: this type only makes the namespace exist.
namespace Helper
{
	internal static class HelperNamespace
	{
	}
}
