// Stand-in for the LuaInterface namespace (a Lua binding). The game's files import the namespace and call
// nothing from it: this type only makes the namespace exist.
namespace LuaInterface
{
	internal static class LuaInterfaceNamespace
	{
	}
}
