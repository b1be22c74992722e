/*
 * Builds the step list for a worker absorbing from a target held by a CommandAbsorbLing. The
 * target, its grid key and age are copied from the command on init and again after load. Param 0
 * and 6 take the worker into a building target or onto the key's cell. Other params walk up to the
 * target, with lock steps placed around ToilAbsorbLing depending on Param.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobAbsorbLing : JobBase
    {

        Thing target = null;
        int key = 0;
        int age = 10;
        public JobAbsorbLing() { }

        protected override void OnInit(params object[] objs)
        {
            CommandAbsorbLing cmd = CMD as CommandAbsorbLing;
            key = cmd.targetkey;
            target = cmd.target;
            age = cmd.age;
        }
        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            CommandAbsorbLing cmd = CMD as CommandAbsorbLing;
            key = cmd.targetkey;
            target = cmd.target;
            age = cmd.age;
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            if (target != null) target.Lock.UnLockAllByOwner(CMD);

        }
        protected override bool OnCheckFaildCondition()
        {
            if (target != null )
            {
                if(!target.IsValid)
                    return false;
            }

            return true;
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            // For Param 0 or 6, the worker enters a target it is not already inside by claiming a
            // work-space slot, walking to that slot and jumping in. A null target, or one the
            // worker is already in, sends it to the grid cell key instead.
            if (CMD.def.Param == 0||CMD.def.Param==6)
            {
                var b = target as BuildingThing;
                if (target != null&&Worker.InBuilding != target)
                {
                    int h = 0;
                    {
                        h = b.CheckWorkSpace(false);
                    }
                    list.Add(new ToilLockWorkSpace(b, h,false));
                    list.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch, h));
                    list.Add(new ToilJump2Building(b, h,false));
                }
                else
                {
                    list.Add(ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos));
                }
                list.Add(new ToilAbsorbLing());
            }
            else
            {
                // Param 1 adds no locks, plus a facing pose on the target. Param 10 adds the lock
                // before absorbing but not the one after it. Every other param adds both, and each
                // lock is skipped when the target is the worker.
                if (CMD.def.Param != 1)
                {
                    if (target != Worker) list.Add(new ToilLockThing(target, 1, false));
                }

                list.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch).SetMinDis(1));
                if (CMD.def.Param == 1) list.Add(new ToilFaceIdle(target.ID, Worker.ID, 99999, TFMgr.Get("被吸灵"), anim: "dazuo"));
                list.Add(new ToilAbsorbLing(target));

                if (CMD.def.Param != 1&& CMD.def.Param!=10)
                {
                    if (target != Worker) list.Add(new ToilLockThing(target, 1, true));
                }
            }

            return list;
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
            MagicDef def = PracticeMgr.Instance.GetMagicDef((string)CMD.WorkParam3);
            return def.DisplayName;

        }
    }
}
