/*
 * Casts a magic whose MagicDef is named by the command's WorkParam3. The def field is not saved,
 * so OnInit and OnAfterLoad both resolve it. OnCheckFaildCondition fails a single-thing cast whose
 * target vanished or turned invalid. GetToilList picks a close approach for single-object modes
 * and a ranged one otherwise, then always ends with ToilMagicNormal. OnEnterJob releases locks the
 * command holds on target NPCs, and OnLeaveJob finishes the command.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMagicNormal : JobBase
    {
        /// <summary>
        /// No JsonProperty, so the def is looked up again after a load.
        /// </summary>
        private MagicDef magic;
        public JobMagicNormal()
        {

        }

        protected override void OnInit(params object[] objs)
        {
            var cmd = CMD as CommandMagicNormal;
            magic = PracticeMgr.Instance.GetMagicDef((string)cmd.WorkParam3);
        }

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            var cmd = CMD as CommandMagicNormal;
            magic = PracticeMgr.Instance.GetMagicDef((string)cmd.WorkParam3);
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            CommandMagicNormal cmd = CMD as CommandMagicNormal;

            // Only magics that can target an Npc release NPC locks. Ids that no longer resolve to
            // an Npc are skipped.
            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                foreach (var k in cmd.keys)
                {
                    Npc n = ThingMgr.Instance.FindThingByID(k) as Npc;

                    if (null != n)
                        n.Lock.UnLockAllByOwner(CMD);
                }
            }
        }


        protected override bool OnCheckFaildCondition()
        {
            CommandMagicNormal cmd = CMD as CommandMagicNormal;

            // Only a single-thing target is checked. Multiple keys or a grid target never fail
            // here.
            if (null != cmd.keys && cmd.keys.Count == 1 && cmd.isthing)
            {
                Thing t = ThingMgr.Instance.FindThingByID(cmd.keys[0]);

                if (null == t || false == t.IsValid)
                    return false;
            }

            return true;
        }



        protected override List<ToilBase> GetToilList()
        {
            CommandMagicNormal cmd = CMD as CommandMagicNormal;
            List<ToilBase> toils = new List<ToilBase>();

            // Compares enum values as integers, so every select mode at or below OneObject is
            // treated as single-target and approaches to touch range, at least 1 away.
            if ((int)magic.SelectMode <= (int)g_emSelectMode.OneObject && null != cmd.keys)
            {
                if(cmd.isthing)
                {
                    Thing t = ThingMgr.Instance.FindThingByID(cmd.keys[0]);

                    // Adds no approach when the target is missing or is the caster itself.
                    if(t!=null && t!=Worker)
                    {
                        toils.Add(ToilGoto.GotoThing(t, g_emPathEndMode.Touch).SetMinDis(1));

                        if (t.ThingType == g_emThingType.Npc)
                        {
                            // Falls back to "dazuo" when the def gives no target animation. The
                            // 99999 length keeps the target in place for the cast.
                            string TargetAni = string.IsNullOrEmpty(magic.TargetAni)?"dazuo": magic.TargetAni;
                            toils.Add(new ToilFaceIdle(t.ID, Worker.ID, 99999, TFMgr.Get("被施法"), false, TargetAni));
                        }
                    }
                    
                }
                else
                {
                    toils.Add(ToilGoto.GotoGrid(cmd.keys[0], g_emPathEndMode.Touch).SetMinDis(1));
                }
            }
            else if(null != cmd.keys)
            {
                if (cmd.isthing)
                {
                    Thing t = ThingMgr.Instance.FindThingByID(cmd.keys[0]);

                    if (t != null && t != Worker)
                    {
                        toils.Add(ToilGoto.GotoThing(t, g_emPathEndMode.OnPos).SetMinDis(10));
                    }
                }
                else
                {
                    toils.Add(ToilGoto.GotoGrid(cmd.keys[0], g_emPathEndMode.Touch).SetMinDis(10));
                }
            }

            // Added even when no approach toil was added, such as with null keys.
            toils.Add(new ToilMagicNormal());


            return toils;
        }


        protected override void OnLeaveJob(KStateQUnit unit)
        {
            CMD.FinishCommand();
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }

        public override string GetDesc()
        {
            // Resolves the def again from WorkParam3 instead of reading the field.
            MagicDef magic = PracticeMgr.Instance.GetMagicDef((string)CMD.WorkParam3);
            return magic.DisplayName;
        }
    }
}
