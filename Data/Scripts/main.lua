-- The game's Lua entry, required by LuaMgr. GameMain hands the game's steps and its save on to the mods that the
-- scripts under the mods' Scripts folders register with GameMain:NewMod(name); each mod gives what it has of
-- OnInit, OnStep, OnRender, OnSave, OnLoad, OnAfterLoad and OnDestroy.
-- LuaMgr runs this file a second time among the Scripts files: what is already there is kept.
GameMain = GameMain or {}
GameMain.Mods = GameMain.Mods or {}
GameMain.ModList = GameMain.ModList or {}

function GameMain:NewMod(name)
	local mod = self.Mods[name]
	if mod == nil then
		mod = { Name = name }
		self.Mods[name] = mod
		table.insert(self.ModList, mod)
	end
	return mod
end

function GameMain:GetMod(name)
	return self.Mods[name]
end

local function each(event, ...)
	for _, mod in ipairs(GameMain.ModList) do
		if mod[event] ~= nil then
			mod[event](mod, ...)
		end
	end
end

function GameMain.Init()
	each("OnInit")
end

function GameMain.Step(dt)
	each("OnStep", dt)
end

function GameMain.Render(dt)
	each("OnRender", dt)
end

function GameMain.AfterLoad()
	each("OnAfterLoad")
end

function GameMain.Destroy()
	each("OnDestroy")
end

-- The save is a Lua chunk that returns each mod's saved string by the mod's name.
function GameMain.Save()
	local parts = {}
	for _, mod in ipairs(GameMain.ModList) do
		if mod.OnSave ~= nil then
			local data = mod:OnSave()
			if data ~= nil then
				table.insert(parts, string.format("[%q]=%q,", mod.Name, tostring(data)))
			end
		end
	end
	return "return {" .. table.concat(parts) .. "}"
end

function GameMain.Load(save)
	if save == nil or save == "" then
		return
	end
	local data = load(save)()
	for name, value in pairs(data) do
		local mod = GameMain.Mods[name]
		if mod ~= nil and mod.OnLoad ~= nil then
			mod:OnLoad(value)
		end
	end
end
