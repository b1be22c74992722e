/*
 * Makes the NPC eat or drink one item. On enter it uses the given item, the item in hand, or a
 * freshly made fallback (water for drinks, mud for food), plays the animation and waits 15 seconds
 * for bowl food or 1.5 seconds otherwise. On leave a finished meal is consumed through EatItem;
 * any other outcome drops what is in hand, and a remainder goes back to the bag.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilEatItem : ToilBase
    {
        /// <summary>
        /// Saved as an ID in nP1 and looked up directly in OnAfterLoad.
        /// </summary>
        private ItemThing item;

        [JsonProperty]
        private bool notfood;

        [JsonProperty]
        private bool drink;

        [JsonProperty]
        private bool clear;

        public ToilEatItem()
        {
        }
        /// <summary>
        /// A null item makes OnEnterToil choose one when the toil starts.
        /// </summary>
        public ToilEatItem(ItemThing t = null, bool d = false,bool c=false)
        {
            item = t;
            drink = d;
            clear = c;
        }

        public override string ToilAnimation
        {
            get
            {
                // Only drinking sets a toil animation, so LeaveToil resets to Idle only for
                // drinks; eating animations are played in OnEnterToil.
                if (drink) return "Drink";
                else return null;
            }
        }

        protected override void OnGetSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            if (item != null)
            {
                data.nP1 = item.ID;
            }
        }

        protected override void OnAfterLoad(XiaWorld.SaveLoad.SL_Toil data)
        {
            item = ThingMgr.Instance.FindThingByID(data.nP1) as ItemThing;
        }
        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (item == null)
                item = npc.ItemInHand;

            if (item == null)
            {
                if (drink)
                {
                    // clear picks clean water over dirty water.
                    item = npc.Bag.AddItem(clear ? "Item_Water" : "Item_DirtyWater", 1);
                    npc.PickItem(item, false);
                }
                else
                {
                    Debug.Log(TFMgr.Get("老子好饿，只能吃土了！"));
                    // Food fallback: an item is added to the bag and picked up, so the rest of the
                    // toil always has an item.
                    item = npc.Bag.AddItem("Item_GuanyinMud", 1);
                    npc.PickItem(item, false);
                    npc.PlayAnimation("EatSmall");
                    // Help, achievement and tracking calls happen only for player-owned NPCs who
                    // are not visitors.
                    if (npc.IsPlayerThing && !npc.IsVistor)
                    {
                        UILogicMgr.Instance.ShowMiniHelp(25);
                        GameWatch.Instance.Achievement.UnLockAchievement(2021);
                        GameWatch.Instance.BuryingPoint(BuryingPointType.Eat, 2);
                    }
                }
            }
            else if (item.TagData.CheckTag("BowlFood") > 0)
            {
                npc.PlayAnimation("Eat");
            }
            else
            {
                npc.PlayAnimation("EatSmall");
            }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // Example: bowl food with keeptime 3 gives progress 3 / 15 = 0.2.
            float needWork = item.TagData.CheckTag("BowlFood") > 0 ? 15.0f : 1.5f;
            SetProgress(unit.keeptime / needWork);

            if (unit.keeptime >= needWork)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // EatItem is called only after a finished toil, and the count drops only if it returns
            // true; otherwise whatever is in hand is dropped at the NPC's cell.
            if (m_bDid && npc.EatItem(item))
            {
                item.SubCount(1);
            }
            else
            {
                ItemThing item4Drop = npc.PutDownItem(0);
                npc.map.DropItem(item4Drop, npc.Key);
            }

            // Remaining units go back from the hand to the bag.
            if (item.FreeCount > 0)
            {
                npc.MoveItemInHand2Bag();
            }

           npc.JumpOutFromBuilding(false);
               
        }

        public override string GetToilKey()
        {
            if (drink)
            {
                return "drink";
            }
            return "eat";
        }

        protected override void OnNpcStoryTrigger()
        {
            if (drink)
            {
                NpcMgr.Instance.TriggerNpcStory("Drink", npc, null, item.GetName(), false, false);
            }
            else
            {
                NpcMgr.Instance.TriggerNpcStory("Eat", npc, null, item.GetName(), false, false);
            }
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("享用:{0}"), item.GetName());
        }
    }
}
