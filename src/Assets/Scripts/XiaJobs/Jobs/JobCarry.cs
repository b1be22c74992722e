/*
 * Carries an item to a target: a building's bag, a thing, or an empty grid space. OnInit picks the
 * item, target and count according to the command type, and stores them as IDs. The toils lock the
 * item (and a space target), go to it, pick it up, deliver it and put it down. OnLeaveJob releases
 * the locks and, on success, credits the command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    //搬运：拿起命令所在的物品，送到目标（建筑背包、物体）或仓库空位
    [JsonObject(MemberSerialization.OptIn)]
    public class JobCarry : JobBase
    {
        [JsonProperty]
        private int ItemID;

        [JsonProperty]
        private int TargetID;

        [JsonProperty]
        private int Count;

        /// <summary>
        /// The command's owner is the item by default. A bag command swaps in its item and uses the
        /// owning building as the target; a carry command uses its destination when TargetID is
        /// set, otherwise WorkParam1.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            ItemThing item = CMD.OwnerThing as ItemThing;
            Thing target = null;
            CommandBagCarryItem bagcmd = CMD as CommandBagCarryItem;
            if (bagcmd != null)
            {
                //搬进命令所在建筑的背包
                item = bagcmd.Item;
                target = CMD.OwnerThing;
                Count = bagcmd.FreeCount;
            }
            CommandCarry carry = CMD as CommandCarry;
            if (carry != null)
            {
                item = carry.Item;
                target = carry.TargetID > 0 ? carry.Destination : CMD.WorkParam1 as Thing;
                Count = carry.FreeCount;
            }
            GException.G_Assert(item != null, null);
            ItemID = item.ID;
            TargetID = target != null ? target.ID : 0;
            // Count is clamped to the item's free count, at least 1. Count 0 with FreeCount 7
            // gives 7; Count 10 with FreeCount 4 gives 4; FreeCount 0 gives 1.
            Count = Mathf.Max(1, Mathf.Min(Count > 0 ? Count : item.FreeCount, item.FreeCount));
        }

        private ItemThing Item
        {
            get { return ThingMgr.Instance.FindThingByID(ItemID) as ItemThing; }
        }

        protected override bool OnCheckFaildCondition()
        {
            Thing target = ThingMgr.Instance.FindThingByID(TargetID);
            // The job continues only while the target still exists and is valid.
            return target != null && target.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            ItemThing item = Item;
            Thing target = ThingMgr.Instance.FindThingByID(TargetID);
            if (item == null || target == null)
                return list;
            CommandCarry carry = CMD as CommandCarry;
            // Only carry commands pass bag request data to the put-down toil.
            ThingsBag.GetingData gd = carry != null ? carry.Geting : null;

            list.Add(new ToilLockThing(item, Count));
            if (target != null && target.ThingType == g_emThingType.Space)
                list.Add(new ToilLockThing(target, Count, false, item.def));
            list.Add(ToilGoto.GotoThing(item, g_emPathEndMode.Touch));
            list.Add(new ToilLockThing(item, Count, true));
            list.Add(new ToilPickUp(item, Count));
            // A space is a grid cell, so the worker walks onto it; any other target only has to be
            // touched.
            if (target.ThingType == g_emThingType.Space)
                list.Add(ToilGoto.GotoGrid(target.Key, g_emPathEndMode.OnPos));
            else
                list.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch));
            list.Add(new ToilPutDown(Count, target, gd));
            return list;
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            //整堆拿起时物品上的搬运命令随之移除（ItemThing.Split），拿在手上后不再需要它
            if (toil is ToilPickUp)
                NeedCMD = false;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            ItemThing item = Item;
            if (item != null && item.IsValid)
                item.Lock.UnLockAllByOwner(Worker);
            Thing target = ThingMgr.Instance.FindThingByID(TargetID);
            // Only space targets were locked by this job, so only they are unlocked.
            if (target != null && target.ThingType == g_emThingType.Space)
                target.Lock.UnLockAllByOwner(Worker);
            if (Did && CMD != null)
            {
                // A multi-count command is credited with Count; any other command is finished
                // outright.
                CommandMulCount mul = CMD as CommandMulCount;
                if (mul != null)
                    mul.FinishCount(Count);
                else
                    CMD.FinishCommand(false, false);
            }
        }

        public override string GetDesc()
        {
            ItemThing item = Item;
            return item != null ? string.Format(TFMgr.Get("搬运:{0}"), item.GetName()) : TFMgr.Get("搬运");
        }
    }
}
