// Stand-in for the fs namespace (Full Serializer, a serialization library). The game's files import the namespace and call
// nothing from it: this type only makes the namespace exist.
namespace fs
{
	internal static class fsNamespace
	{
	}
}
