-- The Windows mod: the Lua side of the windows that mods open with CS.Wnd_LuaWindowBase.CreateWindow(name).
-- Wnd_LuaWindowBase asks NewClass(name) for a table of its own and sets its `window`; the mod that made the window
-- gives that table what it has of Init, OnShown, OnShowUpdate, OnUpdate(dt), OnHide and OnEventListener(context),
-- each called with the table as self.
local Windows = GameMain:NewMod('Windows')

function Windows:NewClass(name)
	return { Name = name }
end
