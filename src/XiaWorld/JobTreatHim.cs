/*
 * Makes a worker treat one wound on a patient NPC, the command's owner, optionally fetching a drug
 * first. The wound is looked up by WorkParam0 and the drug is taken from WorkParam1. The save
 * keeps only the patient and wound IDs, and OnAfterLoad restores only those two, leaving the drug
 * unset. The steps lock and pick up the drug, bring patient and worker together, treat, then move
 * the item into the bag.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobTreatHim : JobBase
    {

        private NpcBodyData.NpcDamage Damage;
        private ItemThing Drug;
        private Npc npc;
        public JobTreatHim()
        {
        }
        protected override void OnInit(params object[] objs)
        {
            npc = CMD.OwnerThing as Npc;
            Damage = npc.PropertyMgr.BodyData.GetDamage((int)CMD.WorkParam0);
            Drug = CMD.WorkParam1 as ItemThing;
        }
        protected override bool OnCheckFaildCondition()
        {
            Npc npc = CMD.OwnerThing as Npc;
            if (!npc.IsValid || npc.IsCorpse)
            {
                return false;
            }
            // A wound that is gone, or whose body part has zero integrity, fails the job.
            if (Damage == null || Damage.Part.Integrity == 0f)
            {
                return false;
            }
            return true;
        }
        protected override void OnGetSaveData(SaveLoad.SL_Job data)
        {
            if (npc != null)
            {
                data.nP1 = npc.ID;
            }
            if (Damage != null)
            {
                data.nP2 = Damage.ID;
            }
            else
            {
                // With no wound to save, the error is logged and the job is finished.
                KLog.Err("OnGetSaveData errr");
                FinishJob();
            }
        }
        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            npc = ThingMgr.Instance.FindThingByID(data.nP1) as Npc;
            Damage = npc.PropertyMgr.BodyData.GetDamage(data.nP2);
        }
        protected override System.Collections.Generic.List<ToilBase> GetToilList()
        {
            System.Collections.Generic.List<ToilBase> list = new System.Collections.Generic.List<ToilBase>();
            if (Drug != null)
            {
                list.Add(new ToilLockThing(Drug, 1, false, null));
            }
            // The walk is added only for a drug on the ground; the pickup's third argument is 1 in
            // that case and 0 otherwise.
            if (Drug != null && Drug.AtG)
            {
                list.Add(ToilGoto.GotoThing(Drug, g_emPathEndMode.Touch, 0, false, null));
            }
            if (Drug != null)
            {
                list.Add(new ToilLockThing(Drug, 1, true, null));
                list.Add(new ToilPickUp(Drug, 1, Drug.AtG ? 1 : 0, false, false));
            }
            bool flag = false;
            if (CMD.OwnerThing != Worker)
            {
                Npc npc = CMD.OwnerThing as Npc;
                if (npc.CanDoAction)
                {
                    // A patient who can act and has no job, or is in JobFree, waits facing the
                    // worker before the worker walks over. flag records this so the pose is not
                    // added twice.
                    if (npc.JobEngine.CurJob == null || npc.JobEngine.CurJob.jobdef == JobMgr.Instance.GetDef("JobFree"))
                    {
                        list.Add(new ToilFaceIdle(CMD.OwnerThing.ID, Worker.ID, 9999f, TFMgr.Get("接受治疗"), true, null, null));
                        flag = true;
                    }
                }
            }
            list.Add(ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch).SetMinDis(0.5f));
            // Otherwise the pose is added after arrival, but only for a patient not inside a
            // building. A worker treating itself gets no pose.
            if (!flag && CMD.OwnerThing != Worker)
            {
                Npc npc2 = CMD.OwnerThing as Npc;
                if (npc2.InBuilding == null)
                {
                    list.Add(new ToilFaceIdle(CMD.OwnerThing.ID, Worker.ID, 9999f, TFMgr.Get("接受治疗"), false, null, null));
                }
            }
            list.Add(new ToilTreat(Damage, null));
            list.Add(new ToilMoveItemToBag());
            return list;
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    }
}
