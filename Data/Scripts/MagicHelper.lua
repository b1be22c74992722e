-- 法术类: Magics.xml 里 Type="Class" 的法术由名为其 ClassName 的类施展。C# (XiaWorld.Magic.MagicBase.Init) 以
-- GameMain:GetMod('MagicHelper'):NewMagicClass(ClassName) 取一个实例, 设上 bind (施法者) 与 magic (MagicDef), 再调
-- Init, TargetCheck, EnableCheck, MagicEnter, MagicStep, MagicLeave, GetProgress, GetSaveData, LoadData。
local MagicHelper = GameMain:NewMod("MagicHelper")
MagicHelper.Classes = MagicHelper.Classes or {}

local MagicBase = {}
MagicBase.__index = MagicBase

-- 名为 name 的法术类, 没有就建一个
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

-- 能否对格子 key 上的目标 t 施法 (选目标时)
function MagicBase:TargetCheck(key, t)
	return true
end

-- 施法者 npc 此时能否施这个法术 (面板上的按钮)
function MagicBase:EnableCheck(npc)
	return true
end

-- ids: 目标物体的 ID 或格子, isthing 说是哪种
function MagicBase:MagicEnter(ids, isthing)
	self.ids = ids
	self.isthing = isthing
	self.progress = 0
end

-- 施法 Param1 秒: 0 还在施, 1 成了, -1 失败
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

-- 渡灵术: 施法者的灵气渡给目标, 灵气已满的人 (或施法者自己) 受不了
local GiveLing = MagicHelper:GetMagic("Magic_GiveLing")

function GiveLing:TargetCheck(key, t)
	return t ~= nil and t.ID ~= self.bind.ID and t.LingV < t.MaxLing
end

function GiveLing:MagicLeave(success)
	if success then
		CS.XiaWorld.ThingMgr.Instance:FindThingByID(self.ids[0]):AddLing(self.magic.Param2)
	end
end

-- 聚石术: 在目标格子上聚出 Param2 块 sParam1
local GatherStone = MagicHelper:GetMagic("Magic_GatherStone")

function GatherStone:MagicLeave(success)
	if success then
		self.bind.map:DropItems(self.magic.sParam1, nil, self.magic.Param2, self.ids[0])
	end
end
