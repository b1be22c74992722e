/*
 * One-shot toil: it puts an item into the NPC's bag, tries to equip it, drops it from the bag if
 * equipping fails, and finishes as a success on enter in either case.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilEquipItem : ToilBase
    {
        private ItemThing item;

        public ToilEquipItem()
        {
        }
        public ToilEquipItem(ItemThing t = null, bool d = false)
        {
            item = t;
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
            // Reads the ID from nP1; it stays null if no ItemThing has that ID.
            item = ThingMgr.Instance.FindThingByID(data.nP1) as ItemThing;
        }
        protected override void OnEnterToil(KStateQUnit unit)
        {
            npc.Bag.AddItem(item);

            if (!npc.EquipItem(item, g_emEquipType.None))
            {
                npc.Bag.DropItem(item);
            }
            // Marked as done whether or not the equip worked, since the item has been handled
            // either way.
            unit.IsFinished = true;
            m_bDid = true;
        }

        /// <summary>
        /// Empty so that the base default, which finishes on the first step, does not run.
        /// </summary>
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
        }
        
    }
}
