/*
 * Runs one sitting-meditation session. The session lasts a random 480 to 720 seconds and ends
 * early once the Practice need level reaches 3. On entry it sets the practice behaviour, flags, a
 * fixed ling absorb speed, an optional god modifier and an element effect. Each step lowers the
 * Practice need, advances practice and tree experience, and once a second at night rolls for an
 * injury in a room with bad feng shui. Leaving undoes the entry changes and clears the practice
 * mood groups.
 */
using UnityEngine;
using KTool;
using Newtonsoft.Json;

namespace XiaWorld
{
[JsonObject(MemberSerialization.OptIn)]
    public class ToilPractice : ToilBase
    {
        // 保存
        [JsonProperty]
        float keeptime;

        public ToilPractice()
        {
            keeptime = World.RandomRange(0.8f, 1.2f) * 600;
        }
        public override string ToilAnimation { get { return "dazuo"; } }
        GameObject effectobj;
        /// <summary>
        /// Time since the last feng shui roll. It is not saved, so the roll timer starts again
        /// after a load.
        /// </summary>
        float damagecheck;
        /// <summary>
        /// Effect ids indexed by the gong's ElementKind as an int, where a 0 entry means no effect
        /// is bound.
        /// </summary>
        static int[] Fazhen = new int[]{
            0,
            90020,
            90021,
            90022,
            90023,
            90024,
            0
        };
        void AddEffect()
        {
            int idx = (int)npc.PropertyMgr.Practice.Gong.ElementKind;
            int eid = Fazhen[idx];
            if (eid == 0)
            {
                return;
            }
            effectobj = EffectPool.Instance.BindEffect(eid, npc, "RotHandle");
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // 控制修行行为
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.Practice);
            npc.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING);
            // Fixes LingAbsorbSpeed at 1 while meditating, and OnLeaveToil removes the override.
            npc.PropertyMgr.SetPropertyOverwrite("LingAbsorbSpeed", 1f);
            npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.AddSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
            // The god modifier is added only when GodCount is positive, and leave checks the same
            // condition before removing it.
            if (npc.PropertyMgr.Practice.GodCount > 0)
            {
                npc.AddModifier("SysGodPractice", 1f);
            }
            AddEffect();
            
        }

        /// <summary>
        /// The effect object is not serialized, so a running toil binds it again after a load.
        /// </summary>
        protected override void OnAfterLoad(SaveLoad.SL_Toil data)
        {
            if (State == g_emJobToilState.Runing)
            {
                AddEffect();
            }
            base.OnAfterLoad(data);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // A Practice need at level 3 or higher ends the session early as a success.
            if (npc.Needs.GetNeedLevel(g_emNeedType.Practice)>=3)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
            // One roll per second, with any leftover over 1 dropped. The injury chance per roll is
            // 0.0001 for Bad, 0.0002 for VeryBad and 0.0005 for Worst, so 600 night seconds in a
            // Worst room average 0.3 injuries.
            damagecheck += dt;
            if (damagecheck > 1)
            {
                damagecheck = 0;
                if (npc.AtRoom!=null && World.Instance.IsNight())
                {
                    float kfs = 0;
                    g_emFengshuiRank rk = npc.AtRoom.FengShui;


                    if (rk == g_emFengshuiRank.Bad) kfs = 0.0001f;
                    if (rk == g_emFengshuiRank.VeryBad) kfs = 0.0002f;
                    if (rk == g_emFengshuiRank.Worst) kfs = 0.0005f;
                    if (kfs > 0f)
                    {
                        if (World.RandomRate(kfs))
                        {
                            var dmg = npc.PropertyMgr.BodyData.RandomDamage(1f, "LingSpillsInjury", g_emBodyPartKind.Meridian);
                            dmg.From = TFMgr.Get("凶宅");
                        }
                    }
                }
            }

            // The Practice need falls by 0.2 per second, which is 120 over a 600-second session.
            npc.Needs.AddNeedValue(g_emNeedType.Practice, -0.2f*dt);
            npc.PropertyMgr.Practice.DoPractice(dt);
            npc.PropertyMgr.Practice.AddTreeExp(dt*1f);
            // Progress is elapsed time over the rolled session length.
            SetProgress( unit.keeptime / keeptime);

            if (unit.keeptime >= keeptime)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Practice", npc);
        }

        /// <summary>
        /// Reverses every change made on entry and also clears the three practice mood groups.
        /// </summary>
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTIVING);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_NOCOMMUNICATE);
            npc.SubSpecialFlag(g_emNpcSpecailFlag.LostEye, 2);
            npc.PropertyMgr.RemovePropertyOverwrite("LingAbsorbSpeed");
            npc.PropertyMgr.MoodData.RemoveMoodByGroup("SitCrosslegged");
            npc.PropertyMgr.MoodData.RemoveMoodByGroup("PracticeLing");
            npc.PropertyMgr.MoodData.RemoveMoodByGroup("PracticeElement");
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.None);
            if (npc.PropertyMgr.Practice.GodCount > 0)
            {
                npc.RemoveModifier("SysGodPractice");
            }

            if (effectobj != null)
            {
                ResourceLoader.Inst.Recycle(effectobj);
                effectobj = null;
            }
        }
        public override string GetToilKey()
        {
            return "practice";
        }
        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("打坐修行"));
        }
    }







}
