/*
 * Has a worker paint a charm. GetToilList locks the source item (ItemId), walks to it, locks it
 * again, picks one up and idles 10 flagged Doing. A successful pickup puts the item down from hand
 * slot 0 and removes it from the world. Doing subtracts 200 ling and fires a story event.
 * OnLeaveJob keeps and rewards the charm (CharmItemId) if the job completed and deletes it
 * otherwise, then finishes the command.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobPaintCharm : JobBase
    {
        public JobPaintCharm()
        {

        }

        protected override void OnInit(params object[] objs)
        {

        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            // Releases locks this command holds on the source item before the toils lock it again.
            ItemThing item = ThingMgr.Instance.FindThingByID(((CommandPaintCharm)CMD).ItemId) as ItemThing;

            if (null != item)
                item.Lock.UnLockAllByOwner(CMD);
        }

        protected override List<ToilBase> GetToilList()
        {
            ItemThing item = ThingMgr.Instance.FindThingByID(((CommandPaintCharm)CMD).ItemId) as ItemThing;

            return new List<ToilBase>(){
                new ToilLockThing(item, 1, false),
                ToilGoto.GotoGrid(item.Key, g_emPathEndMode.Touch),
                new ToilLockThing(item, 1, true),
                new ToilPickUp(item, 1, 0, false, false).SetFlag("Pick"),
                new ToilIdle(10, false, TFMgr.Get("绘制"), "shuhua1", false, 0).SetFlag("Doing")
            };  
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (toil.Flag == "Pick" && state == g_emJobToilState.Succeeded)
            {
                // The picked-up material is consumed: taken from slot 0 and removed.
                ItemThing t = Worker.PutDownItem(0);
                ThingMgr.Instance.RemoveThing(t);
            }
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            if(toil.Flag == "Doing")
            {
                // The ling cost is paid when painting starts, not when it succeeds.
                Worker.AddLing(-200);
                ItemThing charm = ThingMgr.Instance.FindThingByID(((CommandPaintCharm)CMD).CharmItemId) as ItemThing;

                NpcMgr.Instance.TriggerNpcStory("PaintCharm", Worker, null, charm.GetName());
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            ItemThing charm = ThingMgr.Instance.FindThingByID(((CommandPaintCharm)CMD).CharmItemId) as ItemThing;

            if(Did)
            { 
                charm.NeedClick = true;

                // A quality above 0.95 unlocks achievement 2002.
                if (charm.GetQuality() > 0.95f)
                    GameWatch.Instance.Achievement.UnLockAchievement(2002);

                Worker.Bag.DropItem(charm);

                
                // Experience is the charm's Rate times 50; for example, Rate 0.8 gives 40.
                Worker.PropertyMgr.Practice.AddTreeExp(charm.Rate * 50);
                SchoolMgr.Instance.AddSchoolData( g_emSchoolData.Fu, 1);
                GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Fu_Count, 1);

                NpcMgr.Instance.TriggerNpcStory("PaintCharmSucceed", Worker, null, charm.GetName());
            }
            else
            {
                // If the charm sits in a bag, it is dropped before being removed.
                if (charm.InWhoseBag > 0)
                    Worker.Bag.DropItem(charm);

                ThingMgr.Instance.RemoveThing(charm);
            }


            if (null != CMD)
                CMD.FinishCommand();

            // On every exit, whatever is left in hand slot 0 is removed.
            ItemThing it = Worker.PutDownItem(0);
            if (null != it)
                ThingMgr.Instance.RemoveThing(it);

        }

       
    }
}
