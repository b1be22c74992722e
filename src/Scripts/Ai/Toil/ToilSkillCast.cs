/*
 * Casting for an NPC in a fight. The toil only waits until the NPC's FightBody has neither a skill
 * waiting nor one being cast, or until there is no FightBody. Cast picks targets for the skill
 * being cast through its SelectType helper. Fire hands missile-shaped skills to MissileMgr and
 * hits with the rest at once. Hit applies the effect to a fabao, to each fitting body in a radius,
 * or to one target; MissileMgr also calls Hit when a missile arrives.
 */
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    /// <summary>
    /// 施法：等NPC的战斗体把待施放的技能吟唱并放出。
    /// Cast 放出正在吟唱的技能：按技能的选择方式定目标,投射物交给MissileMgr,其余立即命中
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilSkillCast : ToilBase
    {
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            FightBody body = npc.FightBody;
            // A missing FightBody also ends the toil as done.
            if (body == null || (body.WaitCast == null && body.Casting == null))
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        public override string GetDesc()
        {
            return TFMgr.Get("施法");
        }

        //fabaoid: 技能打向的法宝(劫云)
        public static void Cast(Npc npc, int fabaoid = 0)
        {
            FightBody body = npc.FightBody;
            SkillCastData cast = body != null ? body.Casting : null;
            if (cast == null)
            {
                return;
            }
            FightSkillDef skill = FightMgr.Instance.GetSkillDef(cast.Skill);
            if (skill == null)
            {
                return;
            }
            // A given fabao overrides target selection. A fabaoid that cannot be found falls back
            // to normal targeting.
            FabaoBase fabao = fabaoid > 0 ? FightMgr.Instance.FabaoMgr.GetFaBao(fabaoid) : null;
            if (fabao != null)
            {
                Fire(npc, skill, null, 0, fabao);
                return;
            }
            FightDefine.SelectHelper helper = null;
            if (!string.IsNullOrEmpty(skill.SelectType))
            {
                FightDefine.SelectHelpers.TryGetValue(skill.SelectType, out helper);
            }
            // An empty or unknown SelectType falls back to Target.
            g_emFightSkillTargetType type = helper != null ? helper.Type : g_emFightSkillTargetType.Target;
            switch (type)
            {
                case g_emFightSkillTargetType.Self:
                    Fire(npc, skill, npc, npc.Key, null);
                    break;
                case g_emFightSkillTargetType.AllNpc:
                case g_emFightSkillTargetType.AutoThing:
                    {
                        FightBody best = null;
                        float bestv = 0f;
                        foreach (var t in GetCandidates(npc, skill))
                        {
                            // A Con score of 0 or less skips the body, and with no Con every body
                            // scores 1.
                            float v = helper.Con != null ? helper.Con(body, t) : 1f;
                            if (v <= 0f)
                            {
                                continue;
                            }
                            // AllNpc fires at every passing body, while AutoThing fires once at
                            // the best score. Only a strictly higher score replaces the best, so
                            // with scores 2, 5, 5 the second body is chosen.
                            if (type == g_emFightSkillTargetType.AllNpc)
                            {
                                Fire(npc, skill, t.BindThing, t.BindThing.Key, null);
                            }
                            else if (v > bestv)
                            {
                                bestv = v;
                                best = t;
                            }
                        }
                        if (best != null)
                        {
                            Fire(npc, skill, best.BindThing, best.BindThing.Key, null);
                        }
                    }
                    break;
                default:
                    {
                        // Other types use the cast's own thing, and only the Target type falls
                        // back to the body's current target. The key comes from the cast either
                        // way.
                        Thing target = cast.Thing;
                        if (target == null && type == g_emFightSkillTargetType.Target)
                        {
                            target = body.Target;
                        }
                        Fire(npc, skill, target, cast.TargetKey, null);
                    }
                    break;
            }
        }

        //与技能目标阵营相符的战斗体
        private static System.Collections.Generic.List<FightBody> GetCandidates(Npc npc, FightSkillDef skill)
        {
            var list = new System.Collections.Generic.List<FightBody>();
            for (g_emFightCamp camp = g_emFightCamp.Player; camp <= g_emFightCamp.Enemy; camp++)
            {
                // A Friendly skill takes only the caster's own camp. Any other setting takes the
                // camps that IsEnemyCamp accepts.
                bool fit = skill.TargetCamp == g_emFightSkillTargetTeam.Friendly ? camp == npc.Camp : FightBody.IsEnemyCamp(npc.Camp, camp);
                if (!fit)
                {
                    continue;
                }
                var bodys = FightMgr.Instance.GetFightBodys(camp);
                if (bodys == null)
                {
                    continue;
                }
                foreach (var b in bodys)
                {
                    if (b.BindThing != null && b.FB_IsVaild())
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        private static void Fire(Npc npc, FightSkillDef skill, Thing target, int key, FabaoBase fabao)
        {
            if (skill.Shape == g_emSkillShape.Missile)
            {
                FightMgr.Instance.MissileMgr.Shoot(npc, skill, target, key, fabao);
                return;
            }
            // The hit position comes from the fabao, then from the target's view position, then
            // from the grid key's position.
            Vector3 pos = fabao != null ? fabao.Pos : target != null ? target.ViewPos : GridMgr.Inst.Grid2Postion(key);
            Hit(npc, skill, pos, target, fabao);
        }

        //技能命中：打法宝(劫云)减其灵气,有半径则作用于范围内符合阵营的战斗体,否则作用于目标
        public static void Hit(Npc caster, FightSkillDef skill, Vector3 pos, Thing target, FabaoBase fabao)
        {
            if (fabao != null)
            {
                if (skill.Kind == g_emFightSkillKind.Damage)
                {
                    // Only Damage skills affect a fabao. Value is raised by the caster's
                    // NpcFight_SpellPowerAddP, so Value 100 with 0.5 deals 150.
                    fabao.BeHit(skill.Value * (1f + caster.GetProperty("NpcFight_SpellPowerAddP")));
                }
                return;
            }
            // With a radius, the given target is ignored. Bodies of each camp around pos are
            // filtered through FightDefine.FitFightRelation.
            if (skill.Radius > 0f)
            {
                if (skill.BombEffect > 0)
                {
                    EffectPool.Instance.GetEffect(skill.BombEffect, pos, 5f);
                }
                for (g_emFightCamp camp = g_emFightCamp.Player; camp <= g_emFightCamp.Enemy; camp++)
                {
                    foreach (var body in FightMgr.Instance.GetFightBodyByRadius(camp, pos, skill.Radius))
                    {
                        if (FightDefine.FitFightRelation(caster, body.BindThing, skill))
                        {
                            FightMgr.Instance.SkillDamageApply(body, caster, skill);
                        }
                    }
                }
                return;
            }
            // Without a radius, only a valid fight body on the target is affected. A null target,
            // such as a grid-only cast, does nothing here.
            if (target != null && target.FightBody != null && target.FightBody.FB_IsVaild())
            {
                FightMgr.Instance.SkillDamageApply(target.FightBody, caster, skill);
            }
        }
    }
}
