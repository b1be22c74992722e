/*
 * Eats one piece of food given in objs[0]. The food is locked and fetched when it lies on the
 * ground, or picked up directly otherwise, and then eaten. With no food there is only the eat
 * toil. The food reference is not serialized, so its ID travels in SL_Job.nP1 and is looked up
 * again after load.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    //吃饭：取来食物（地上或背包里），吃掉；没有食物时只能吃土
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEatFood : JobBase
    {
        private ItemThing Food;

        protected override void OnInit(params object[] objs)
        {
            Food = objs.Length > 0 ? objs[0] as ItemThing : null;
        }

        protected override void OnGetSaveData(SL_Job data)
        {
            // Without food nothing is written, and nP1 stays at its default.
            if (Food != null)
                data.nP1 = Food.ID;
        }

        protected override void OnAfterLoad(SL_Job data)
        {
            // Only a positive saved ID is looked up, so a missing food loads as null.
            Food = data.nP1 > 0 ? ThingMgr.Instance.FindThingByID(data.nP1) as ItemThing : null;
        }

        protected override bool OnCheckFaildCondition()
        {
            ToilBase toil = GetCurToil();
            // Once the eat toil is current, the food is no longer checked. Before that, the job
            // fails if the food is invalid, or has no free count and is not locked by this worker;
            // with FreeCount 0 but this worker's lock, it continues.
            if (Food != null && !(toil is ToilEatItem) && (!Food.IsValid || Food.FreeCount <= 0 && !Food.Lock.IsLockedBy(Worker)))
                return false;
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            if (Food != null)
            {
                // Food on the ground is locked, walked to and locked again; food not on the ground
                // is picked up directly.
                if (Food.AtG)
                {
                    list.Add(new ToilLockThing(Food, 1));
                    list.Add(ToilGoto.GotoThing(Food, g_emPathEndMode.Touch));
                    list.Add(new ToilLockThing(Food, 1, true));
                }
                list.Add(new ToilPickUp(Food, 1));
            }
            list.Add(new ToilEatItem(null));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Releases any food lock held by this worker, whether the meal finished or not.
            if (Food != null && Food.IsValid)
                Food.Lock.UnLockAllByOwner(Worker);
        }

        public override string GetDesc()
        {
            return TFMgr.Get("吃饭");
        }
    }
}
