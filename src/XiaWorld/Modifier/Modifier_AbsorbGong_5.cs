/*
 * Once per second of step time, feeds practice and tree experience to a linked disciple NPC,
 * scaled by the owner's charisma and by how far its mood sits outside a middle band. Once per new
 * in-game day it also adds a modifier to that NPC. The modifier ends itself when the NPC is
 * missing or dead, when AtG is false, when the NPC is not a disciple, or when the owner's own rank
 * is Disciple.
 */
using Newtonsoft.Json;
using UnityEngine;
namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_AbsorbGong_5 : ModifierBase
    {
        [JsonProperty] public int npcid;

        [JsonProperty] public int day = 0;
        /// <summary>
        /// t starts at 1, so the first step already reaches the threshold; it is not serialized, so
        /// a reload also fires at once.
        /// </summary>
        private float t = 1;
        

        protected override void OnEnter()
        {
        }

        protected override void OnLeave()
        {
        }

        protected override void OnStep(float dt)
        {
            t += dt;
            if (t >= 1)
            {
                t = 0;
                var npc = ThingMgr.Instance.FindThingByID(npcid) as Npc;
                if (npc == null || npc.IsDeath || npc.AtG == false || !npc.IsDisciple ||
                    Mgr.me.Rank == g_emNpcRank.Disciple)
                {
                    IsVaild = false;
                    return;
                }

                if (!npc.IsHide)
                {
                    // The mood factor is the largest of mood-160, 60-mood and 1. Mood 100 gives
                    // max(-60,-40,1)=1, and mood 200 gives 40, so with charisma 5 that is add =
                    // 5*40*0.007 = 1.4.
                    float add = Mgr.me.PropertyMgr.Charisma *
                                Mathf.Max( Mgr.me.PropertyMgr.MoodData.RealMoodValue-160,60 - Mgr.me.PropertyMgr.MoodData.RealMoodValue,1)*
                                0.007f;
                    npc.PropertyMgr.Practice.AddPractice(add);

                    npc.PropertyMgr.Practice.AddTreeExp(add);
                }

                // A day of 0 means none has been recorded yet, so the first tick only records the
                // day and the self modifier starts on later day changes.
                if (day == 0)
                {
                    day = Mgr.me.world.DayCount;
                }
                else if (day != Mgr.me.world.DayCount)
                {
                    day = Mgr.me.world.DayCount;
                    npc.AddModifier("Gong_TaHua_Self1", 1, false, 1);
                }
            }
        }
    }
}
