-- The magics' classes: a magic of Type="Class" in Magics.xml is cast by the class named by its ClassName. C#
-- (XiaWorld.Magic.MagicBase.Init) takes an instance by GameMain:GetMod('MagicHelper'):NewMagicClass(ClassName), sets
-- bind (the caster) and magic (the MagicDef) on it, then calls Init, TargetCheck, EnableCheck, MagicEnter, MagicStep,
-- MagicLeave, GetProgress, GetSaveData and LoadData.
local MagicHelper = GameMain:NewMod("MagicHelper")
MagicHelper.Classes = MagicHelper.Classes or {}

local MagicBase = {}
MagicBase.__index = MagicBase

-- The class of the magic named name, made the first time it is asked for.
function MagicHelper:GetMagic(name)
	local class = self.Classes[name]
	if class == nil then
		class = setmetatable({}, MagicBase)
		class.__index = class
		self.Classes[name] = class
	end
	return class
end

function MagicHelper:NewMagicClass(name)
	local class = self.Classes[name]
	if class == nil then
		return nil
	end
	return setmetatable({}, class)
end

function MagicBase:Init()
end

-- Whether the magic can take the target t on the cell key (as the player aims it).
function MagicBase:TargetCheck(key, t)
	return true
end

-- Whether the caster npc can cast it now (its button in the panel).
function MagicBase:EnableCheck(npc)
	return true
end

-- ids: the targets, things' IDs when isthing, else cells.
function MagicBase:MagicEnter(ids, isthing)
	self.ids = ids
	self.isthing = isthing
	self.progress = 0
end

-- The casting lasts Param1 seconds: 0 while it goes on, 1 done, -1 failed.
function MagicBase:MagicStep(dt, keep)
	self.progress = keep / self.magic.Param1
	if keep >= self.magic.Param1 then
		return 1
	end
	return 0
end

function MagicBase:MagicLeave(success)
end

function MagicBase:GetProgress()
	return self.progress
end

function MagicBase:GetSaveData()
	return tostring(self.progress)
end

function MagicBase:LoadData(txt, ids, isthing)
	self.ids = ids
	self.isthing = isthing
	self.progress = tonumber(txt) or 0
end

-- Magic_GiveLing: Param2 ling to the target; one whose ling is full (or the caster himself) cannot take it.
local GiveLing = MagicHelper:GetMagic("Magic_GiveLing")

function GiveLing:TargetCheck(key, t)
	return t ~= nil and t.ID ~= self.bind.ID and t.LingV < t.MaxLing
end

function GiveLing:MagicLeave(success)
	if success then
		CS.XiaWorld.ThingMgr.Instance:FindThingByID(self.ids[0]):AddLing(self.magic.Param2)
	end
end

-- Magic_GatherStone: Param2 of the item sParam1 gathered on the target cell.
local GatherStone = MagicHelper:GetMagic("Magic_GatherStone")

function GatherStone:MagicLeave(success)
	if success then
		self.bind.map:DropItems(self.magic.sParam1, nil, self.magic.Param2, self.ids[0])
	end
end
