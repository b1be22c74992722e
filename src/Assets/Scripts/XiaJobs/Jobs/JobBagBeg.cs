/*
 * Fetches an item that a building's bag is asking for and puts it into that bag. OnInit records
 * the item and the count from the command parameters. OnEnterJob reserves that count on the bag's
 * request, and the toils lock the item, carry it over and put it down. OnLeaveJob releases both
 * reservations, whether the job ended in success or not.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    //把建筑背包求取的物品找来送进去
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBagBeg : JobBase
    {
        /// <summary>
        /// Saved as an ID and looked up again through ThingMgr on each access, so a destroyed item
        /// reads as null.
        /// </summary>
        [JsonProperty]
        private int ItemID;

        [JsonProperty]
        private int Count;

        protected override void OnInit(params object[] objs)
        {
            ItemThing item = CMD.WorkParam1 as ItemThing;
            GException.G_Assert(item != null, null);
            ItemID = item.ID;
            // The count is the int in WorkParam2, floored at 1: 0 gives 1, and a non-int value
            // gives 1.
            Count = Mathf.Max(1, CMD.WorkParam2 is int ? (int)CMD.WorkParam2 : 1);
        }

        private ItemThing Item
        {
            get { return ThingMgr.Instance.FindThingByID(ItemID) as ItemThing; }
        }

        /// <summary>
        /// The bag's pending request, taken from the command each time; the put-down toil fills it.
        /// </summary>
        private ThingsBag.GetingData Data
        {
            get { return (CMD as CommandBagBegItem).Data; }
        }

        protected override bool OnCheckFaildCondition()
        {
            ThingsBag.GetingData data = Data;
            // Returns true while the job may go on; the job stops once the request is gone or no
            // longer valid.
            return data != null && data.IsVaild;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            ThingsBag.GetingData data = Data;
            // Reserves Count on the request for this worker, so other workers see less left to
            // bring.
            if (data != null)
                data.locktool.Lock(Worker, Count);
        }

        protected override List<ToilBase> GetToilList()
        {
            // Lock the item, walk to it, lock it again with the extra flag, pick up Count, walk to
            // the building, put it down into the request.
            ItemThing item = Item;
            return new List<ToilBase>()
            {
                new ToilLockThing(item, Count),
                ToilGoto.GotoThing(item, g_emPathEndMode.Touch),
                new ToilLockThing(item, Count, true),
                new ToilPickUp(item, Count),
                ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch),
                new ToilPutDown(Count, CMD.OwnerThing, Data),
            };
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            ItemThing item = Item;
            // The item lock is released only while the item still exists.
            if (item != null && item.IsValid)
                item.Lock.UnLockAllByOwner(Worker);
            ThingsBag.GetingData data = Data;
            if (data != null)
                data.locktool.UnLockAllByOwner(Worker);
        }

        public override string GetDesc()
        {
            ItemThing item = Item;
            return item != null ? string.Format(TFMgr.Get("运送:{0}"), item.GetName()) : TFMgr.Get("运送");
        }
    }
}
