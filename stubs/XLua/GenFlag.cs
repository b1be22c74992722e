// Stand-in for xLua's XLua.GenFlag: how xLua generates a class's wrapper.
namespace XLua
{
	public enum GenFlag
	{
		No
	}
}
