// Stand-in for xLua's XLua.LuaCallCSharp attribute: marks the classes xLua makes wrappers for. The MoonSharp
// stand-in reaches every class by reflection, so the mark only keeps what the attribute was given.
using System;

namespace XLua
{
	public class LuaCallCSharpAttribute : Attribute
	{
		public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
		{
			Flag = flag;
		}

		public GenFlag Flag { get; private set; }
	}
}
