/*
 * Builds a random fight skill definition. It picks a skill kind, which is forced to Damage half
 * the time, and copies that kind's template from the skill template store. It then rolls the
 * element, target selector, shape, missile curve, radius and effects, and finally scales the
 * numeric stats by random factors and a level multiplier. The kind chosen at the start drives
 * three things: the template name, the selector list in Kind2SelectType and the per-kind routine
 * called last. Effects come from EffectPool, and the rolls come from World's random helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld.Fight
{
    public class SkillRandomMechine
    {
        public static FightSkillDef RandomSkill(int Glevel = 1)
        {
            // Rolls an initial kind; the 50% override below then makes Damage the result in at
            // least half of all calls.
            g_emFightSkillKind kind = (g_emFightSkillKind)(World.RandomRange(1, 6));
            //攻击性技能更多
            if (World.RandomRate(0.5f))
                kind = g_emFightSkillKind.Damage;

            // Each kind maps to a template name and a per-kind routine; a kind with no case trips
            // the assert in the default branch and leaves defName empty and sAction null.
            String defName = string.Empty;
            System.Action<FightSkillDef, float> sAction = null;
            switch (kind)
            {
                case g_emFightSkillKind.Damage:
                    defName = "TDamageSkill";
                    sAction = RandomDamageSkill;
                    break;
                case g_emFightSkillKind.Health:
                    defName = "THealthSkill";
                    sAction = RandomHealthSkill;
                    break;
                case g_emFightSkillKind.Fabao:
                    defName = "TFabaoSkill";
                    sAction = RandomFabaoSkill;
                    break;
                case g_emFightSkillKind.Skill:
                    defName = "TSkillSkill";
                    sAction = RandomSkillSkill;
                    break;
                case g_emFightSkillKind.Sheild:
                    defName = "TSheildSkill";
                    sAction = RandomSheildSkill;
                    break;
                default: GException.G_Assert(false); break;
            }

            // The new definition starts from the template's values, then Parent records which
            // template it came from and IsTemplate is set to 0.
            FightSkillDef defT = FightMgr.Instance.SkillTemplate.GetBaseDef(defName);
            FightSkillDef def = new FightSkillDef();
            def = GameUlt.InheritClass(def, defT);
            def.Parent = defName;
            def.IsTemplate = 0;

            //元素类型
            def.Element = (g_emElementKind)World.RandomRange(1, 6);            

            //Aoe类型需要指定Radius
            List<String> Selects = Kind2SelectType[kind];
            // The selector name is drawn from the list for the rolled kind; Damage's list has no
            // Self entry.
            String SelectType = Selects[World.RandomRange(0, Selects.Count)];
            def.SelectType = SelectType;            

            // The selector's target type bounds the shape roll: Area raises its upper bound from 3
            // to 4, while Self raises its lower bound from 1 to 2 and also skips the 40% missile
            // preference.
            var select = FightDefine.SelectHelpers[SelectType];
            bool isShap = true;
            if (select.Type == g_emFightSkillTargetType.Area)
                isShap = false;
            bool isTarget = false;
            if (select.Type == g_emFightSkillTargetType.Self)
                isTarget = true;

            //没有指定的技能才优先投射物
            if (!isTarget && World.RandomRate(0.4f))
                def.Shape = g_emSkillShape.Missile;
            else
                def.Shape = (g_emSkillShape)(World.RandomRange(isTarget ? 2 : 1, isShap ? 3 : 4));            

            // Missile and Link shapes get a fresh MissileData; each of its four parameters is set
            // with a 50% chance, otherwise left at its default.
            if (def.Shape == g_emSkillShape.Missile || def.Shape == g_emSkillShape.Link)
            {
                def.Missile = new MissileData();
                if (World.RandomRate(0.5f))
                    def.Missile.p1 = World.RandomRange(-5f, 5f);
                if (World.RandomRate(0.5f))
                    def.Missile.p2 = World.RandomRange(5f, 10f);
                if (World.RandomRate(0.5f))
                    def.Missile.p3 = World.RandomRange(-5f, 5f);
                if (World.RandomRate(0.5f))
                    def.Missile.p4 = World.RandomRange(-5f, 5f);
            }
            // Radius is only rolled for Point, Thing or Area selectors. It is set when the shape
            // is Aoe or the selector is Area or Point, otherwise with a 30% chance; the 20% bonus
            // can then add to it even if the first roll was skipped.
            if (select.Type == g_emFightSkillTargetType.Point || select.Type == g_emFightSkillTargetType.Thing || select.Type == g_emFightSkillTargetType.Area)
            {
                if (def.Shape == g_emSkillShape.Aoe || select.Type == g_emFightSkillTargetType.Area || select.Type == g_emFightSkillTargetType.Point || World.RandomRate(0.3f))
                    def.Radius = (int)World.RandomRange(1f, 3f);
                if (World.RandomRate(0.2f))
                    def.Radius += (int)World.RandomRange(0f, 2f);
            }

            //技能特效
            g_emFightSkillTargetTeam team = g_emFightSkillTargetTeam.None;
            // The effect team comes from def.Kind, the value inherited from the template rather
            // than the local kind; the Skill kind leaves team as None.
            if (def.Kind == g_emFightSkillKind.Damage)
                team = g_emFightSkillTargetTeam.Enemy;
            else if (def.Kind == g_emFightSkillKind.Health || def.Kind == g_emFightSkillKind.Sheild || def.Kind == g_emFightSkillKind.Fabao)
                team = g_emFightSkillTargetTeam.Friendly;
            switch (def.Shape)
            {
                case g_emSkillShape.Missile:
                    def.MissileEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Missile, team, def.Element);
                    def.HitEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Single, team, def.Element);
                    // A missile with a nonzero radius also gets an area bomb effect.
                    if (def.Radius > 0)
                        def.BombEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Aoe, team, def.Element);
                    break;
                case g_emSkillShape.Single:
                    def.HitEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Single, team, def.Element);
                    break;
                case g_emSkillShape.Aoe:
                    def.BombEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Aoe, team, def.Element);
                    break;
                case g_emSkillShape.Link:
                    def.MissileEffect = EffectPool.Instance.RandomEffect(g_emSkillShape.Link, team, def.Element);
                    break;
            }


            // The level multiplier applies only to Value: for example, Glevel 8 gives v = 1.6, so
            // Value ends between 0.8×1.6 = 1.28 and 1.2×1.6 = 1.92 times its template value.
            float v = 1f;
            if (Glevel >= 10)
                v = 2.5f;
            else if (Glevel >= 7)
                v = 1.6f;
            else if (Glevel >= 4)
                v = 1.2f;

            //基础效果
            def.Value *= World.RandomRange(0.8f, 1.2f)*v;
            // The other stats vary between 0.5 and 1.5 times their template values, independent of
            // level.
            def.Value2 *= World.RandomRange(0.5f, 1.5f);
            def.CD *= World.RandomRange(0.5f, 1.5f);
            def.LingCost *= World.RandomRange(0.5f, 1.5f);
            def.SingTime *= World.RandomRange(0.5f, 1.5f);

            // Passes def and the level multiplier to the kind routine picked in the switch.
            sAction(def,v);
            return def;
        }

        private static void RandomDamageSkill(FightSkillDef def,float scale)
        {

        }
        private static void RandomHealthSkill(FightSkillDef def, float scale)
        {

        }
        private static void RandomFabaoSkill(FightSkillDef def, float scale)
        {

        }
        private static void RandomSkillSkill(FightSkillDef def, float scale)
        {

        }
        private static void RandomSheildSkill(FightSkillDef def, float scale)
        {

        }

        /// <summary>
        /// Maps each skill kind to the selector names it may use; the names are keys into
        /// FightDefine.SelectHelpers, and every kind the switch handles needs an entry here or the
        /// indexer lookup throws.
        /// </summary>
        private static Dictionary<g_emFightSkillKind, List<String>> Kind2SelectType = new Dictionary<g_emFightSkillKind, List<string>>
        {
            {g_emFightSkillKind.Damage,new List<string>{ "AllNpc","LowLing","Nearest" }},
            {g_emFightSkillKind.Health,new List<string>{"Self","SelectThing","AllNpc","LowLing","Nearest" } },
            {g_emFightSkillKind.Fabao,new List<string>{  "Self","AllNpc"} },
            {g_emFightSkillKind.Skill,new List<string>{ "Self","AllNpc"} },
            {g_emFightSkillKind.Sheild,new List<string>{  "Self","AllNpc"} },
        };
    }
}
