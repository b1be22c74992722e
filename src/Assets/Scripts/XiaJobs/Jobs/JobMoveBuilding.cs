/*
 * Moves a building to the spot named by the command's MoveToID. For a placed building, the worker
 * packs it during a timed idle. The "Pick" handler then removes it from the map, creates an
 * Item_BuildingBox that records its ID, and puts the box in the worker's hands. For an item owner,
 * the worker locks it, walks to it and picks up one. Both paths end at the MoveToID thing, where
 * the "Put" handler removes that thing, moves the packed building to its key and discards the box.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveBuilding: JobBase
    {
        /// <summary>
        /// Neither field is a JSON property. OnGetSaveData stores their IDs in nP1 and nP2, and
        /// OnAfterLoad resolves them; an ID of 0 leaves the field null.
        /// </summary>
        private BuildingThing Building;
        private ItemThing Item;

        public JobMoveBuilding()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            // Each cast yields null when the owner thing is not of that type. The toil list is
            // built only for whichever is set.
            this.Building = this.CMD.OwnerThing as BuildingThing;
            this.Item = this.CMD.OwnerThing as ItemThing;
        }

        protected override void OnGetSaveData(SL_Job data)
        {
            if (this.Building != null)
                data.nP1 = this.Building.ID;
            if (this.Item != null)
                data.nP2 = this.Item.ID;
        }
        protected override void OnAfterLoad(SL_Job data)
        {
            if (data.nP1 > 0)
                this.Building = ThingMgr.Instance.FindThingByID(data.nP1) as BuildingThing;
            if (data.nP2 > 0)
                this.Item = ThingMgr.Instance.FindThingByID(data.nP2) as ItemThing;
        }

        protected override bool OnCheckFaildCondition()
        {
            // The job fails when the MoveToID thing is gone or reports not valid.
            Thing t = ThingMgr.Instance.FindThingByID((CMD as CommandMoveBuilding).MoveToID);
            if (t == null || !t.IsValid)
                return false;

            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();
            if (Building != null)
            {
                toils.Add(ToilGoto.GotoThing(Building, g_emPathEndMode.Touch));
                // Packing time defaults to 5. When the building has a BeMade, it is WorkToMake
                // divided by efficiency times BuildingRemoveSpeed; 100 / (2 × 1) gives 50.
                float wt = 5;
                if (Building.def.Building.BeMade != null)
                {
                    wt = Building.def.Building.BeMade.WorkToMake / (Worker.GetWorkEfficiency(this) * Worker.GetProperty("BuildingRemoveSpeed"));
                }
                toils.Add(new ToilIdle(wt, false, TFMgr.Get("打包建筑"), "assemble").SetFlag("Pick"));
            }


            if (Item != null)
            {
                // The item is locked, reached with a move lock, locked again with the third
                // argument true, and then one is picked up.
                toils.Add(new ToilLockThing(Item, 0));
                toils.Add(ToilGoto.GotoGrid(Item.Key, g_emPathEndMode.Touch).SetMoveLock(true));
                toils.Add(new ToilLockThing(Item, 0, true));
                toils.Add(new ToilPickUp(Item, 1));
            }

            // The target is looked up again here without a null check. OnCheckFaildCondition is
            // what requires it to exist.
            Thing t = ThingMgr.Instance.FindThingByID((CMD as CommandMoveBuilding).MoveToID);
            toils.Add(ToilGoto.GotoThing(t, g_emPathEndMode.Touch));
            toils.Add(new ToilSetupBuilding((CMD as CommandMoveBuilding).MoveToID).SetFlag("Put"));
            return toils;
        }


        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state == g_emJobToilState.Succeeded)
            {
                if (toil.Flag == "Pick")
                {
                    // NeedCMD is cleared once the building is packed, before it leaves the map.
                    NeedCMD = false;

                    Building.PickUp();

                    ItemThing item = ThingMgr.Instance.AddItemThing(0, "Item_BuildingBox", Worker.map);
                    item.PackBuilding = Building.ID;
                    item.SetName(Building.GetName() + TFMgr.Get("打包"));
                    Worker.PickItem(item);
                }
                else if (toil.Flag == "Put")
                {
                    // Put runs in this order: read the target's key, remove the target, position
                    // the packed building at that key, notify its Helper, enter its room if it has
                    // one, then QuitWaitMove.
                    Thing t = ThingMgr.Instance.FindThingByID((CMD as CommandMoveBuilding).MoveToID);
                    int key = t.Key;
                    t.PickUp();
                    ThingMgr.Instance.RemoveThing(t, true, false);

                    // The building is found through the held box's PackBuilding, which the "Pick"
                    // handler set.
                    BuildingThing building = ThingMgr.Instance.FindThingByID(Worker.ItemInHand.PackBuilding) as BuildingThing;
                    building.SetPostion(key);
                    if ( building.Helper != null)
                    {
                        building.Helper.OnPutDown();
                    }
                    if (building.AtRoom != null)
                        building.View.EnterRoom();
                    building.QuitWaitMove();

                    ItemThing item = Worker.PutDownItem(0);
                    // PackBuilding is cleared before the box is removed, so the box no longer
                    // points at the placed building.
                    item.PackBuilding = 0;
                    ThingMgr.Instance.RemoveThing(item, false, false);
                }
            }
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The command is finished on every leave, whether the job completed or not.
            if (CMD != null)
            {
                CMD.FinishCommand(false, false);
            }
        }

    }
}
