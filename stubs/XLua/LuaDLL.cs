// Stand-in for xLua's XLua.LuaDLL namespace (the native Lua library's bindings). The game's files import the
// namespace and call nothing from it: this type only makes the namespace exist.
namespace XLua.LuaDLL
{
	internal static class Lua
	{
	}
}
