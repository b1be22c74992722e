/*
 * Takes a worker off the map. When created as a robbery, it may first walk to a building outside
 * any room and set it on fire. It may also lock part of an item outside rooms, hesitate next to it
 * and pick it up. It then picks an exit node near a map edge, falling back to the worker's born
 * grid or, failing that, a digging idle. OnToilFinish reacts to the flagged toils with fire and
 * messages. OnLeaveJob destroys the worker after a completed job and releases any lock on the
 * robbed item.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobLeaveMap : JobBase
    {
        /// <summary>
        /// BuildingId and ItemID are serialized, so OnToilFinish and OnLeaveJob can find the fire
        /// target and the locked item by ID. Rob is not serialized.
        /// </summary>
        [JsonProperty]
        private int BuildingId;

        [JsonProperty]
        private int ItemID;

        bool Rob;

        public JobLeaveMap()
        {
        }

        /// <summary>
        /// objs is optional. With no arguments Rob stays false; otherwise objs[0] must be a bool.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            this.Rob = false;
            if (objs.Length > 0)
                this.Rob = (bool)objs[0];
        }

        protected override bool OnCheckFaildCondition()
        {
            if (!this.Worker.CanDoAction)
            {
                return false;
            }
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            if (Rob)
            {
                // A RandomRate(0.3f) roll gates the fire step, and the building filter makes a
                // second 0.3 roll for each candidate outside a room. Many robberies therefore set
                // no fire.
                if (World.RandomRate(0.3f))
                {
                    BuildingThing tf = Worker.map.Things.FindBuilding(Worker, 20, null, 0, false, false, 0, 9999,(BuildingThing b)=> { return b.AtRoom == null && World.RandomRate(0.3f); }, null, true);
                    if (tf != null)
                    {
                        BuildingId = tf.ID;
                        list.Add(ToilGoto.GotoThing(tf, g_emPathEndMode.Touch).SetFlag("Fire"));

                    }
                }
                // Candidate items must lie outside any room and carry no "_StoneBox" tag.
                ItemThing it = Worker.map.Things.FindItem(Worker, 100, null, 0, true, "_Rate", 0, 9999, (ItemThing candidate)=> { return candidate.AtRoom == null && candidate.TagData.CheckTag("_StoneBox") <= 0; });
                if (it != null)
                {
                    ItemID = it.ID;
                    // The amount is the smallest of 30, the item's free count and the worker's
                    // carry count; free 12 and carry 50 gives 12. The lock is taken now, while the
                    // list is built, and OnLeaveJob releases it.
                    int num = Mathf.Min(new int[]
                    {
                    30,
                    it.FreeCount,
                    this.Worker.GetCarryCount(it.def)
                    });
                    it.Lock.Lock(Worker, num);
                    list.Add(ToilGoto.GotoGrid(it.Key, g_emPathEndMode.Touch).SetFlag("RobingItem"));

                    // Between reaching the item and locking and picking it up, the worker idles
                    // for 5 with the hesitation text.
                    list.Add(new ToilIdle(5, false, TFMgr.Get("犹豫不决"), "ksLRDL"));
                    list.Add(new ToilLockThing(it, num));
                    list.Add(new ToilPickUp(it, num).SetFlag("RobItem"));
                }
            }

            // key starts at 0 and is set only when a pass finds a reachable node. A later
            // successful pass overwrites an earlier one, so the last pass with a reachable node
            // wins.
            int key = 0;
            int x = World.RandomRange((int)(GridMgr.Inst.Size * 0.3f), (int)(GridMgr.Inst.Size * 0.6f));
            int side = World.RandomRange(0, 4);
            // This uses the same edge mapping as the exploration job: side + i values 4, 5 and 6
            // become cases 1, 2 and 3, and offset x + i moves one step per pass. Each pass
            // searches only with range 3 around its edge key.
            for (int i = 0; i < 4; i++)
            {
                int iside = side + i;
                if (iside >= 4)
                    iside -= 3;

                int k = 0;
                switch (iside)
                {
                    case 0:
                        k = GridMgr.Inst.P2Key(0, x + i, false);
                        break;
                    case 1:
                        k = GridMgr.Inst.P2Key(GridMgr.Inst.Size - 1, x + i, false);
                        break;
                    case 2:
                        k = GridMgr.Inst.P2Key(x + i, 0, false);
                        break;
                    case 3:
                        k = GridMgr.Inst.P2Key(x + i, GridMgr.Inst.Size - 1, false);
                        break;
                }

                GridMgr.Inst.DoAroundKey(k, 3, (int index, int node) =>
                {
                    if (Worker.map.CheckPath(Worker, node, g_emPathEndMode.OnPos) > 0)
                    {
                        key = node;
                        return false;
                    }
                    return true;
                });
            }

            // A key of 0 means no pass found a reachable node near the edge.
            if (key > 0)
            {
                var gotoToil = ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos);
                list.Add(gotoToil);
                gotoToil.FogFind = false;
            }
            else
            {
                // The fallback is the worker's BornGrid, if a path reaches it. Otherwise the
                // worker idles 5 with the "wakeng" animation and no movement toil at all.
                key = this.Worker.BornGrid;
                if (Worker.map.CheckPath(Worker, key, g_emPathEndMode.OnPos) > 0)
                {
                    var gotoToil = ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos);
                    list.Add(gotoToil);
                    gotoToil.FogFind = false;
                }
                else
                {
                    list.Add(new ToilIdle(5, false, TFMgr.Get("挖地离开"), "wakeng"));
                }
            }

            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The worker is removed from the world only when the job ends with Did set.
            if (Did)
            {
                Worker.DestroySelf();
            }
            // The item lock is released whether or not Did is set, so an interrupted robbery also
            // frees the reserved amount.
            if (this.ItemID != 0)
            {
                Thing t = ThingMgr.Instance.FindThingByID(this.ItemID);
                if (t != null)
                {
                    t.Lock.UnLockAllByOwner(this.Worker);
                }
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state == g_emJobToilState.Succeeded)
            {
                // The fire starts at the building's current key after the worker touches it.
                // Nothing happens if the ID no longer resolves.
                if ( toil.Flag == "Fire")
                {
                    Thing t = ThingMgr.Instance.FindThingByID(BuildingId);
                    if ( t != null )
                    {
                        Worker.map.Spread.AddFireAtKey(t.Key, 1, false);
                    }
                }else if ( toil.Flag == "RobingItem")
                {
                    // One message is posted on arriving at the item, and a second, naming the held
                    // item, after the pickup succeeds.
                    if (MessageMgr.UseOldMessage)
                        MsgMgr.Instance.AddMsg(53, Worker, null, 0);
                    else
                        MessageMgr.Instance.AddMessage(10, new List<Thing>() { Worker });
                }
                else if (toil.Flag == "RobItem")
                {
                    if (Worker.ItemInHand != null)
                    {
                        if (MessageMgr.UseOldMessage)
                            MsgMgr.Instance.AddMsg(44, Worker, Worker.ItemInHand.GetName());
                        else
                            MessageMgr.Instance.AddMessage(11, new List<Thing>() { Worker }, Worker.ItemInHand.GetName());
                    }
                }
            }
        }
    }
}
