/*
 * Models one cell of a zone that holds at most one thing, referenced by ID. Items put in merge
 * into a matching stack up to Capacity, or are dropped nearby. The first item fixes which item def
 * the cell accepts. UpdateLock sets the Lock total to the room left, so workers can reserve
 * incoming space. Init, load, bind and pick-out each recompute that total.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 格位：区域（仓库、农田）的一格，或挂命令的格子。记着放在上面的物体，锁的是还能放进来的数量
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class SpaceThing : Thing
    {
        [JsonProperty]
        public int Index { get; set; }
        /// <summary>
        /// Only the ID is stored; CurThing resolves it on every read.
        /// </summary>
        [JsonProperty]
        private int m_nCurThingID;
        [JsonProperty]
        private string m_sLockThingDef;

        /// <summary>
        /// Not serialized under OptIn; it is rebuilt from the stored def name on the first read of
        /// LockThingDef.
        /// </summary>
        private ThingDef m_cLockThingDef;

        public SpaceThing()
        {
        }

        public SpaceThing(Map _map, g_emThingType type) : base(type, _map)
        {
        }

        public Thing CurThing
        {
            get
            {
                if (m_nCurThingID <= 0)
                {
                    return null;
                }
                Thing t = ThingMgr.Instance.FindThingByID(m_nCurThingID);
                // A missing, invalid, off-ground or moved thing reads as null. The stored ID stays
                // until PickOutThing clears it.
                if (t == null || !t.IsValid || !t.AtG || t.Key != Key)
                {
                    return null;
                }
                return t;
            }
        }

        /// <summary>
        /// 这一格只收这一种物品（第一个要放进来的决定）
        /// </summary>
        public ThingDef LockThingDef
        {
            get
            {
                if (m_cLockThingDef == null && !string.IsNullOrEmpty(m_sLockThingDef))
                {
                    m_cLockThingDef = ThingMgr.Instance.GetDef(g_emThingType.Item, m_sLockThingDef);
                }
                return m_cLockThingDef;
            }
            set
            {
                m_cLockThingDef = value;
                m_sLockThingDef = value != null ? value.Name : null;
            }
        }

        public int Capacity
        {
            get
            {
                // Uses the cell's own MaxStack, or 1 if unset, further limited by the accepted
                // item's MaxStack.
                int max = def.MaxStack > 0 ? def.MaxStack : 1;
                if (LockThingDef != null && LockThingDef.MaxStack > 0)
                {
                    max = Mathf.Min(max, LockThingDef.MaxStack);
                }
                return max;
            }
        }

        public void BindThing(Thing t)
        {
            if (t == null)
            {
                return;
            }
            m_nCurThingID = t.ID;
            t.SpaceThing = this;
            // Only items fix the accepted def, and only when none is set yet.
            if (t.ThingType == g_emThingType.Item && LockThingDef == null)
            {
                LockThingDef = t.def;
            }
            UpdateLock();
        }

        /// <summary>
        /// 物品放进格位：同类的叠上去，放不下的就近掉在地上
        /// </summary>
        public void PutInThing(ItemThing item)
        {
            if (item == null || !item.IsValid)
            {
                return;
            }
            ItemThing cur = CurThing as ItemThing;
            // Stacks merge only when def and StuffDef match and neither item is IsFaBao.
            if (cur != null && cur.def == item.def && cur.StuffDef == item.StuffDef && !cur.IsFaBao && !item.IsFaBao)
            {
                int room = Mathf.Max(0, Capacity - cur.Count);
                int put = Mathf.Min(room, item.Count);
                if (put > 0)
                {
                    // Ling moves in proportion to the count moved. For 10 items with LingV 50,
                    // moving 4 carries 20 across and leaves 30.
                    float ling = item.Count > 0 ? item.LingV * put / item.Count : 0;
                    cur.ChangeCount(cur.Count + put);
                    cur.AddLing(ling);
                    if (put >= item.Count)
                    {
                        // A fully merged item is removed. Any leftover falls to the map at this
                        // cell's key through DropItem.
                        ThingMgr.Instance.RemoveThing(item);
                        item = null;
                    }
                    else
                    {
                        item.AddLing(-ling);
                        item.ChangeCount(item.Count - put, true);
                    }
                }
                if (item != null)
                {
                    map.DropItem(item, Key);
                }
                UpdateLock();
                return;
            }
            // A different thing already occupies the cell, so the item is dropped instead.
            if (cur != null)
            {
                map.DropItem(item, Key);
                return;
            }
            if (item.AtG)
            {
                // Picked up first so it leaves its old tile before being placed here.
                item.PickUp();
            }
            item.SetPostion(Key);
            BindThing(item);
        }

        /// <summary>
        /// 放在格位上的物体被拿走了 count 个
        /// </summary>
        public void PickOutThing(int count)
        {
            Thing cur = ThingMgr.Instance.FindThingByID(m_nCurThingID);
            // The cell is cleared when this take empties the stack or more, or when the thing is
            // gone. The accepted def is kept while reservations are pending, so incoming items
            // still match.
            if (cur == null || !cur.IsValid || cur.Count - count <= 0 || !cur.AtG)
            {
                m_nCurThingID = 0;
                if (Lock.LockCount == 0)
                {
                    LockThingDef = null;
                }
            }
            UpdateLock();
        }

        /// <summary>
        /// 可以再放进来的数量
        /// </summary>
        public void UpdateLock()
        {
            // Only plain Space cells track room; other types built on this class leave their lock
            // untouched.
            if (ThingType != g_emThingType.Space)
            {
                return;
            }
            Thing cur = CurThing;
            int count = cur != null ? cur.Count : 0;
            if (cur != null && cur.ThingType != g_emThingType.Item)
            {
                // A non-item occupant leaves no room. keep is true, so existing reservations
                // survive even when they exceed the new total.
                Lock.ChangeTotalCount(0, true);
                return;
            }
            // Capacity 20 with 15 present gives a total of 5.
            Lock.ChangeTotalCount(Mathf.Max(0, Capacity - count), true);
        }

        public Command AddSpaceCommand(string name, params object[] objs)
        {
            return AddCommand(name, objs);
        }

        public override void OnInit(ThingDef def, bool load = false)
        {
            if (!load)
            {
                UpdateLock();
            }
        }

        protected override void OnAfterLoad(SaveLoad.SL_Thing data)
        {
            Thing cur = CurThing;
            if (cur != null)
            {
                // Re-links the occupant's back reference after loading, then recomputes the room
                // left.
                cur.SpaceThing = this;
            }
            UpdateLock();
        }

        public override bool CheckWorkingAfterPutdown()
        {
            return false;
        }

        public override string GetDebugLog()
        {
            return base.GetDebugLog() + string.Format(" Cur:{0} Lock:{1}/{2}", m_nCurThingID, Lock.LockCount, Lock.ToltalCount);
        }
    }
}
