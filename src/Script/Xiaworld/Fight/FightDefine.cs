/*
 * Holds the static lookup tables and small helpers that the fight code reads: target-selection
 * rules keyed by a skill's select type, hit-sound lists per weapon kind, base values and display
 * formats for fabao properties, and a camp check for skill targets. GetSkillDesc ties these
 * together by fetching a skill definition through FightMgr.Instance, taking its SelectHelper
 * description and building a multi-line tooltip, so FightMgr must be initialised before it is
 * called. All tables are static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

namespace XiaWorld.Fight
{
    public class FightDefine
    {
        public class SelectHelper
        {
            public string Desc;
            public g_emFightSkillTargetType Type;
            /// <summary>
            /// Scores a candidate target for a caster; the shown entries return 0 to exclude a
            /// candidate and a positive number otherwise, higher meaning more preferred. It is null
            /// for the hand-picked and fixed target types.
            /// </summary>
            public Func<FightBody/*魔法体*/, FightBody/*目标体*/, float> Con;
        }
        /// <summary>
        /// Keyed by FightSkillDef.SelectType; GetSkillDesc indexes it directly, so a SelectType
        /// that isn't a key throws KeyNotFoundException. The three scored entries exclude targets
        /// that are neither fighting nor Wisdom-race Npcs. LowLing scores 999999 minus the target's
        /// Ling (Ling 100 gives 999899) and Nearest scores 999999 minus squared grid distance (3
        /// cells gives 999990), so lower Ling or nearer targets rank higher. AllNpc also rejects
        /// bodies failing FB_IsVaild for the caster's Npc.
        /// </summary>
        public static Dictionary<string, SelectHelper> SelectHelpers = new Dictionary<string, SelectHelper>()
        {
            {"Self",new SelectHelper(){Type=g_emFightSkillTargetType.Self,Desc=TFMgr.Get("自己")}},
            {"Target",new SelectHelper(){Type=g_emFightSkillTargetType.Target,Desc=TFMgr.Get("默认目标")}},
            {"SelectThing",new SelectHelper(){Type=g_emFightSkillTargetType.Thing,Desc=TFMgr.Get("手选单位")}},
            {"SelectPoint",new SelectHelper(){Type=g_emFightSkillTargetType.Point,Desc=TFMgr.Get("手选目标点")}},
            {"SelectArea",new SelectHelper(){Type=g_emFightSkillTargetType.Area,Desc=TFMgr.Get("手选目标范围")}},
            {"AllNpc",new SelectHelper(){Type=g_emFightSkillTargetType.AllNpc,Desc=TFMgr.Get("所有可见目标"),Con=(m,t)=>{ if(!t.FB_IsVaild(m.Npc) || (!t.IsFighting && (t.Npc==null||t.Npc.Race.RaceType!=g_emNpcRaceType.Wisdom))) return 0; return 1; } }},
            {"LowLing",new SelectHelper(){Type=g_emFightSkillTargetType.AutoThing,Desc=TFMgr.Get("灵气最低的目标"),Con=(m,t)=>{ if(!t.IsFighting && (t.Npc==null||t.Npc.Race.RaceType!=g_emNpcRaceType.Wisdom))return 0; return 999999-t.BindThing.LingV; } }},
            {"Nearest",new SelectHelper(){Type=g_emFightSkillTargetType.AutoThing,Desc=TFMgr.Get("距离最近的目标"),Con=(m,t)=>{ if(!t.IsFighting && (t.Npc==null||t.Npc.Race.RaceType!=g_emNpcRaceType.Wisdom))return 0;return 999999-GridMgr.Inst.sqrDistance(m.BindThing.Key,t.BindThing.Key); } }},
        };

        /// <summary>
        /// Candidate sound paths per weapon kind, picked uniformly by GetHitSound; Glove lists four
        /// entries, so its glove-specific clip plays on about one hit in four.
        /// </summary>
        public static Dictionary<g_emWeaponKind, String[]> WeaponHitSound = new Dictionary<g_emWeaponKind, string[]>
        {
            {g_emWeaponKind.None,new string[]{"Sound/Fight/ks1","Sound/Fight/ks2","Sound/Fight/ks3"}},
            {g_emWeaponKind.Sword,new string[]{"Sound/Fight/dao1","Sound/Fight/dao2","Sound/Fight/dao3"}},
            {g_emWeaponKind.Spear,new string[]{"Sound/Fight/qiang1","Sound/Fight/qiang2","Sound/Fight/qiang3"}},
            {g_emWeaponKind.Glove,new string[]{"Sound/Fight/ks1","Sound/Fight/ks2","Sound/Fight/ks3","Sound/Fight/shoutao1"}},
            {g_emWeaponKind.Double,new string[]{"Sound/Fight/chui1","Sound/Fight/chui2","Sound/Fight/chui3"}},
        };

        /// <summary>
        /// Decides whether target t is allowed for a skill cast by c. Dead or invalid targets
        /// always fail; an Enemy skill needs different camps, a Friendly skill needs the same camp
        /// and a target whose FightBody is fighting; any other TargetCamp value passes on these
        /// checks.
        /// </summary>
        public static bool FitFightRelation(Thing c, Thing t, FightSkillDef skill)
        {
            if (t.IsDeath || !t.IsValid)
                return false;
            if (skill.TargetCamp == g_emFightSkillTargetTeam.Enemy && c.Camp == t.Camp)
                return false;
            if (skill.TargetCamp == g_emFightSkillTargetTeam.Friendly && c.Camp != t.Camp)
                return false;
            if (skill.TargetCamp == g_emFightSkillTargetTeam.Friendly && !t.FightBody.IsFighting)
                return false;
            return true;
        }

        public static string GetHitSound(g_emWeaponKind kind)
        {
            String[] sounds = null;
            // Weapon kinds with no entry yield null; MeleeDamage checks for that before playing.
            if (!WeaponHitSound.TryGetValue(kind, out sounds))
                return null;
            // The integer overload of Random.Range excludes its upper bound, so the index stays
            // within 0 to Length-1.
            return sounds[UnityEngine.Random.Range(0, sounds.Length)];
        }

        public const float MISSILE_KEEPTIME = 60f;
        public const float FABAO_ATTACKRANGE = 50f;
        public const float FIGHTSKILL_ATTACKRANGE = 50f;
        public const int FABAO_BEATTCKCOUNT = 2;

        public static Dictionary<g_emFaBaoP, float> FightFaBaoBaseP = new Dictionary<g_emFaBaoP, float>
        {
            {g_emFaBaoP.AttackPower,30},
            {g_emFaBaoP.LingRecover,80},
            {g_emFaBaoP.MaxLing,350},
            {g_emFaBaoP.FlySpeed,8},
            {g_emFaBaoP.RotSpeed,120},
            {g_emFaBaoP.KnockBackResistance,0.5f},
            {g_emFaBaoP.KnockBackAddition,0.5f},
            {g_emFaBaoP.TailLenght,7},
            {g_emFaBaoP.Scale,1},
            {g_emFaBaoP.AttackRate,0.5f},
        };
        public static Dictionary<g_emFaBaoP, float> FlyFaBaoBaseP = new Dictionary<g_emFaBaoP, float>
        {
            {g_emFaBaoP.Scale,1},
            {g_emFaBaoP.MoveSpeed,1},
        };
        public static Dictionary<g_emFaBaoP, float> TreasureFabaoBaseP = new Dictionary<g_emFaBaoP, float>
        {
            {g_emFaBaoP.Scale,1},
        };
        /// <summary>
        /// Display format per fabao property. P formats multiply by 100, so a KnockBackResistance
        /// of 0.5 reads as 50 %; N formats round to the given decimals.
        /// </summary>
        public static Dictionary<g_emFaBaoP, String> TxtFabaoP = new Dictionary<g_emFaBaoP, string>
        {
            {g_emFaBaoP.AttackPower,TFMgr.Get("法宝威力 : {0:N0}")},
            {g_emFaBaoP.MaxLing,TFMgr.Get("灵气容量 : {0:N0}")},
            {g_emFaBaoP.LingRecover,TFMgr.Get("回灵速度 : {0:N1}/秒")},
            {g_emFaBaoP.FlySpeed,TFMgr.Get("飞行速度 : {0:N1}米/秒")},
            {g_emFaBaoP.RotSpeed,TFMgr.Get("转弯速度 : {0:N0}度/秒")},
            {g_emFaBaoP.AttackRate,TFMgr.Get("攻击间隔 : {0:N1}秒")},
            {g_emFaBaoP.KnockBackResistance,TFMgr.Get("击退抵抗 : {0:P0}")},
            {g_emFaBaoP.KnockBackAddition,TFMgr.Get("击退强度 : {0:P0}")},
            {g_emFaBaoP.Scale,TFMgr.Get("体积 : {0:P0}")},
            {g_emFaBaoP.TailLenght,TFMgr.Get("拖尾长度 : {0:N1}米")},
            {g_emFaBaoP.MoveSpeed,TFMgr.Get("飞行速度 : {0:P1}")},
        };

        /// <summary>
        /// Builds a skill tooltip. With an npc, cost, interval and spell power are multiplied
        /// directly by that npc's properties (LingCost 100 with a cost property of 0.9 shows 90);
        /// without one the raw definition values appear.
        /// </summary>
        public static string GetSkillDesc(String name, Npc npc = null)
        {
            string desc = string.Empty;
            FightSkillDef skill = FightMgr.Instance.SkillTemplate.GetDef(name);
            FightDefine.SelectHelper sh = SelectHelpers[skill.SelectType];
            // Placeholders are out of argument order: {4} is the camp text and {3} the target-type
            // description.
            desc = string.Format(TFMgr.Get("{0}\n目标阵营：{4}\n目标类型：{3}\n消耗灵气：{1:N0}点\n施法间隔：{2:F1}秒\n")
                , skill.DisplayName
                , npc != null ? skill.LingCost * npc.GetProperty("NpcFight_SpellLingCostAddP") : skill.LingCost
                , npc != null ? skill.CD * npc.GetProperty("NpcFight_SpellCoolDownAddP") : skill.CD
                , sh.Desc
                , skill.TargetCamp == g_emFightSkillTargetTeam.Friendly ? TFMgr.Get("友方") : TFMgr.Get("敌方"));

            // Radius and duration lines are added only when positive, so zero values are left out
            // of the tooltip.
            if(skill.Radius > 0)
                desc += string.Format(TFMgr.Get("作用半径：{0:F1}米\n"),skill.Radius);
            if (skill.Value2 > 0)
                desc += string.Format(TFMgr.Get("持续时间：{0:F1}秒\n"), skill.Value2);

            // Fabao, Sheild and Skill kinds print Value as a percentage (0.25 shows 25 %); Damage
            // and Health print an absolute amount scaled by spell power. Any other kind adds no
            // effect line.
            switch (skill.Kind)
            {
                case g_emFightSkillKind.Damage:
                    desc += string.Format(TFMgr.Get("对目标造成{0:F0}点灵气伤害"),skill.Value*(npc != null ? npc.GetProperty("NpcFight_SpellPowerAddP"):1f));
                    break;
                case g_emFightSkillKind.Fabao:
                    desc += string.Format(TFMgr.Get("增强法宝威力{0:P0}"), skill.Value);
                    break;
                case g_emFightSkillKind.Health:
                    desc += string.Format(TFMgr.Get("回复目标{0:F0}点灵气"), skill.Value * (npc != null ? npc.GetProperty("NpcFight_SpellPowerAddP") : 1f));
                    break;
                case g_emFightSkillKind.Sheild:
                    desc += string.Format(TFMgr.Get("提高护体金光强度{0:P0}"), skill.Value);
                    break;
                case g_emFightSkillKind.Skill:
                    desc += string.Format(TFMgr.Get("强化术法伤害{0:P0}"), skill.Value);
                    break;
            }
            return desc;
        }
    }
}
