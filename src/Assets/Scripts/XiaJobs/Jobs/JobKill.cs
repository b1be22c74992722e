/*
 * Walks a worker to a target NPC and, unless the target is already a corpse, plays a kill action.
 * The static _Kill callback looks the NPC up again by its saved ID and kills it. The command is
 * finished when the job leaves with Did set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobKill : JobBase
    {
        /// <summary>
        /// Only Npcid is serialized. The npc reference is set in OnInit, and GetToilList builds
        /// from it.
        /// </summary>
        [JsonProperty]
        public int Npcid;
        Npc npc;

        public JobKill()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            // objs[0] must be an Npc; otherwise npc is null and reading its ID throws.
            npc = objs[0] as Npc;
            Npcid = npc.ID;
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase> ();

            ToilGoto toilGoto = ToilGoto.GotoThing(npc, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往"));
            toils.Add(toilGoto);

            // The corpse check runs once, when the toil list is built, so a corpse gets only the
            // walk.
            if (!npc.IsCorpse)
                toils.Add(new ToilDo("_Kill", 1.1f, TFMgr.Get("击杀"), "kszdpugong4"));

            return toils;
        }

        public static void _Kill(ToilDo data, bool did)
        {
            // The target is resolved from the serialized Npcid rather than a held reference.
            // Nothing happens if that ID no longer names an Npc.
            Npc npc = ThingMgr.Instance.FindThingByID((data.Job as JobKill).Npcid) as Npc;
            if (npc != null)
            {
                // LastHit and DieCause are filled in first, because Kill is then called with a
                // null cause.
                npc.FightBody.LastHit = data.npc.ID;
                npc.DieCause = string.Format(TFMgr.Get("被{0}击杀"), data.Job.Worker.GetName());
                npc.PropertyMgr.BodyData.Kill(null, false);
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && this.CMD != null)
            {
                CMD.FinishCommand(false, false);
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            
        }
    }
}
