/*
 * An NPC action that moves ling into the NPC each tick, at a rate of at most 50 per second and up
 * to its MaxLing. It drains a target that is not a building and not the NPC itself; otherwise it
 * drains the map's ling at the NPC's grid. It stops after 60 seconds, when the NPC is full, or
 * when nothing was gained after the first second.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    //吸灵：从目标（物品、建筑、角色、遗体）或脚下的地脉吸取灵气，直到吸干、吸满或到时
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilAbsorbLing : ToilBase
    {
        private const float MaxTime = 60f;
        private const float Speed = 50f;

        [JsonProperty]
        private int TargetID;

        public ToilAbsorbLing()
        {
        }

        public ToilAbsorbLing(Thing target)
        {
            // A null target stores 0, which makes every step draw from the ground.
            TargetID = target != null ? target.ID : 0;
        }

        public override string ToilAnimation
        {
            get { return "dazuo"; }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            SetProgress(unit.keeptime / MaxTime);
            // Example: with dt 0.1 the NPC wants up to 5, but with MaxLing 100 and LingV 98 only 2
            // is taken.
            float want = Mathf.Min(Speed * dt, Mathf.Max(0f, npc.MaxLing - npc.LingV));
            Thing target = TargetID > 0 ? ThingMgr.Instance.FindThingByID(TargetID) : null;
            float got;
            if (target != null && target != npc && !(target is BuildingThing))
            {
                // An invalid target ends the toil at once. It passes whether any time had already
                // been spent.
                if (!target.IsValid)
                {
                    FinishToil(unit.keeptime > 0);
                    return;
                }
                got = Mathf.Min(want, target.LingV);
                target.AddLing(-got);
            }
            else
            {
                //从脚下地脉吸取
                got = Mathf.Min(want, npc.map.GetLing(npc.Key));
                npc.map.Ling.AddLing(npc.Key, -got);
            }
            npc.AddLing(got);

            // Gaining 0 ends the toil only after the first second, so an early empty tick does not
            // stop it.
            if (unit.keeptime >= MaxTime || npc.LingV >= npc.MaxLing || (got <= 0f && unit.keeptime > 1f))
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        public override string GetDesc()
        {
            return TFMgr.Get("吸取灵气");
        }
    }
}
