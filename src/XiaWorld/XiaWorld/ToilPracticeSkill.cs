/*
 * Drives an NPC through one timed skill-practice session whose behaviour is picked by kind: a
 * fabao aimed at a practice building or at the NPC itself, a shield that flashes with hits, or a
 * chain of random cast animations and effects. OnEnterToil rolls the duration, sets up the kind's
 * visuals and adds the map point and NPC flags. OnStepToil runs each tick. It grants tree
 * experience, drains the practice need, updates progress and runs the hit or cast countdowns, then
 * finishes on a full need or on timeout. OnLeaveToil undoes what entry added, using the saved
 * fabao ID to recall the fabao.
 */
using UnityEngine;
using KTool;
using Newtonsoft.Json;
using XiaWorld.Fight;
using System;

namespace XiaWorld
{
    /// <summary>
    /// Only fields marked JsonProperty are saved, so the castskill and hit countdowns are not kept
    /// in saves.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilPracticeSkill : ToilBase
    {
        /// <summary>
        /// Target duration, compared against the unit's elapsed keeptime.
        /// </summary>
        [JsonProperty]
        float keeptime;
        [JsonProperty]
        // 修行类型1法宝 2术法 3护体
        int kind;
        /// <summary>
        /// Stays 0 when no fabao was created, which makes OnLeaveToil skip the recall.
        /// </summary>
        [JsonProperty]
        int fabaoid;

        /// <summary>
        /// With kind left at 0, no kind branch runs, GetToilKey falls back to practiceskill1 and
        /// GetDesc returns an empty string.
        /// </summary>
        public ToilPracticeSkill() { }
        public ToilPracticeSkill(int k)
        {
            kind = k;
        }
        protected override void OnEnterToil(KStateQUnit unit)
        {
            // A roll of 0.9 gives 540; the range is 480 to 720.
            keeptime = World.RandomRange(0.8f, 1.2f) * 600;
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.Skill);

            if (kind == 1)
            {
                ItemThing atkfabao = npc.Equip.GetEquip(g_emEquipType.AtkFabao);
                if (atkfabao != null)
                {
                    FabaoBase fabao = FightMgr.Instance.FabaoMgr.CreateFaBao(atkfabao, npc, 0, g_emFaBaoMode.Practice);
                    BuildingThing target = null;
                    // There is a 30% chance to search for an AtkPractice building; if the roll
                    // fails or nothing is found, the fabao targets the NPC's own FightBody.
                    if (World.RandomRate(0.3f))
                    {
                        target = npc.map.Things.FindBuilding(npc, 30, "AtkPractice");
                    }
                    if (target != null)
                    {
                        fabao.SetTarget(target.FightBody);
                    }
                    else
                    {
                        fabao.SetTarget(npc.FightBody);
                    }
                    fabaoid = fabao.ID;
                }

                // This animation plays even when no attack fabao is equipped.
                npc.PlayAnimation("Fabao");
            }
            else if (kind == 3)
            {
                if (npc.view != null)
                {
                    npc.view.OpenShield();
                }
                npc.PlayAnimation("chuangong1");
            }
            else if (kind == 2)
            {
                // A tiny positive value makes the first cast fire on the first step.
                castskill = 0.01f;
            }
            // Each addition here is reversed in OnLeaveToil with the same arguments, including the
            // count of 2 for LostEye.
            npc.map.AddHotFreePoint(npc.Key);

            npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.AddSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);


        }

        protected override void OnAfterLoad(SaveLoad.SL_Toil data)
        {
        }
        string[] CastAni = new string[]{
            "LJjineng7","LJjineng8",
            "LJjineng9","LJjineng10",
            "LJjineng11"
        };
        /// <summary>
        /// Countdown to the next cast, used only by kind 2.
        /// </summary>
        float castskill;
        /// <summary>
        /// Countdown to the next shield hit; it starts at 0, so kind 3 flashes on the first step.
        /// </summary>
        float hit;
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // A practice need level of 3 or more ends the session early.
            if (npc.Needs.GetNeedLevel(g_emNeedType.Practice) >= 3)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }

            // With dt 0.5, this adds 1.5 tree experience and lowers the need by 0.1.
            npc.PropertyMgr.Practice.AddTreeExp(dt*3f);
            npc.Needs.AddNeedValue(g_emNeedType.Practice, -0.2f * dt);

            // 270 elapsed out of a keeptime of 540 gives progress 0.5.
            SetProgress( unit.keeptime / keeptime);

            if (kind == 3)
            {

                if (hit >= 0)
                {
                    hit -= dt;
                    if (hit <= 0)
                    {
                        if (npc.view != null)
                        {
                            npc.view.OpenShield();
                            npc.view.ShieldHit();
                        }

                        // After each flash, the next one is scheduled 0.2 to 1 seconds later.
                        hit = World.RandomRange(0.2f, 1f);
                    }
                }
            }
            else if (kind == 2)
            {
                if (castskill >= 0)
                {
                    castskill -= dt;
                    if (castskill <= 0)
                    {
                        string ani = CastAni[World.RandomRange(0, CastAni.Length)];
                        npc.PlayAnimation(ani);

                        int eid = 0;
                        // An AOE effect has a 1% chance, otherwise a single-target effect is used;
                        // both match the element of the NPC's gong.
                        if (World.RandomRate(0.01f))
                        {
                            eid = EffectPool.Instance.RandomEffect(g_emSkillShape.Aoe, g_emFightSkillTargetTeam.None,
                                npc.PropertyMgr.Practice.Gong.ElementKind);
                        }
                        else
                        {
                            eid = EffectPool.Instance.RandomEffect(g_emSkillShape.Single, g_emFightSkillTargetTeam.None,
                                npc.PropertyMgr.Practice.Gong.ElementKind);
                        }
                        GameObject obj = EffectPool.Instance.GetEffect(eid, npc.ViewHitPos,5f);
                        if (npc.view != null)
                        {
                            // Parenting the effect to RotHandle makes it follow the view's
                            // rotation.
                            obj.transform.SetParent(npc.view.RotHandle);
                        }
                        // The next cast waits for the chosen animation's length, so casts play
                        // back to back.
                        castskill = NpcMgr.Instance.AniData.GetAnimationData(ani).length;
                    }
                }
            }


            if (unit.keeptime >= keeptime)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {

            // The recall runs only when a fabao was created on entry and can still be found.
            if (fabaoid > 0)
            {
                FabaoBase fabao = FightMgr.Instance.FabaoMgr.GetFaBao(fabaoid);
                if (fabao != null)
                {
                    fabao.Recall(false);
                }
            }
            if (kind == 3)
            {
                if (npc.view != null)
                {
                    npc.view.CloseShield();
                }
            }
            npc.map.RemoveHotFreePoint(npc.Key);
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.None);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
        }
        /// <summary>
        /// Kinds map crosswise to keys: 2 gives skill1, 3 gives skill2, 1 gives skill3.
        /// </summary>
        public override string GetToilKey()
        {
            if (kind == 2)
            {
                return "practiceskill1";
            }
            else if (kind == 3)
            {
                return "practiceskill2";
            }
            else if (kind == 1)
            {
                return "practiceskill3";
            }
            return "practiceskill1";
        }
        public override string GetDesc()
        {
            if (kind == 2)
            {
                return TFMgr.Get("术法");
            }
            else if (kind == 3)
            {
                return TFMgr.Get("护体");
            }
            else if (kind == 1)
            {
                return TFMgr.Get("御物");
            }
            return string.Empty;
        }

    }

}
