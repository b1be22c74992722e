/*
 * Feeds the NPC that owns the command. Food is chosen when the toil list is built: first from the
 * worker's bag, otherwise an item found on the map by FindItem. Its ID is kept so that leaving can
 * release the worker's locks on it. The worker fetches one unit (locking and walking only when the
 * food lies on the ground), walks to the NPC, and after a 3-second action _OnFeed hands the food
 * over.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //给不能行动的人喂饭
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFeedHim : JobBase
    {
        [JsonProperty]
        private int FoodID;

        private Npc Him
        {
            get { return CMD.OwnerThing as Npc; }
        }

        private ItemThing Food
        {
            get { return ThingMgr.Instance.FindThingByID(FoodID) as ItemThing; }
        }

        protected override void OnInit(params object[] objs)
        {
            FoodID = 0;
        }

        protected override bool OnCheckFaildCondition()
        {
            Npc him = Him;
            return him != null && him.IsValid && !him.IsDeath;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            // Only items whose food data has positive nutrition qualify; the map search also needs
            // a free count above zero, so fully locked stacks are skipped.
            ItemThing food = Worker.Bag.FindItemByTag(null, true, 0, 9999, (ItemThing it) => it.def.Item.Food != null && it.def.Item.Food.Nutrition > 0);
            if (food == null)
            {
                food = Worker.map.Things.FindItem(Worker, 9999, null, 0, true, null, 0, 9999,
                    (ItemThing it) => it.def.Item != null && it.def.Item.Food != null && it.def.Item.Food.Nutrition > 0 && it.FreeCount > 0);
            }
            // With no food anywhere, the list is empty and FoodID stays 0.
            if (food == null)
                return list;
            FoodID = food.ID;
            if (food.AtG)
            {
                list.Add(new ToilLockThing(food, 1));
                list.Add(ToilGoto.GotoThing(food, g_emPathEndMode.Touch));
                list.Add(new ToilLockThing(food, 1, true));
            }
            list.Add(new ToilPickUp(food, 1));
            list.Add(ToilGoto.GotoThing(Him, g_emPathEndMode.Touch).SetMinDis(1));
            list.Add(new ToilDo("_OnFeed", 3f, TFMgr.Get("喂食"), "gain"));
            return list;
        }

        private static void _OnFeed(ToilDo data, bool did)
        {
            JobFeedHim job = data.Job as JobFeedHim;
            Npc him = job.Him;
            ItemThing item = data.npc.ItemInHand;
            if (!did || him == null || item == null)
                return;
            // One unit is taken out of the hand. If the NPC eats it, that unit's count drops by
            // one; otherwise it is dropped at the worker's grid.
            ItemThing one = data.npc.PutDownItem(1);
            if (him.EatItem(one))
                one.SubCount(1);
            else
                data.npc.map.DropItem(one, data.npc.Key);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            ItemThing food = Food;
            if (food != null && food.IsValid)
                food.Lock.UnLockAllByOwner(Worker);
        }

        public override string GetDesc()
        {
            Npc him = Him;
            return him != null ? string.Format(TFMgr.Get("喂食:{0}"), him.GetName()) : TFMgr.Get("喂食");
        }
    }
}
