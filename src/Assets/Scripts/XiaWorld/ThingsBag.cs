/*
 * Holds the items a character or building carries and its open requests (GetingData) for items to
 * be brought to it by commands. AddItem checks each new item against the open requests, lowers the
 * matching request's count, and finishes the request when nothing is left. FinishGeting marks a
 * request removed, drops it from the list and ends its command if that is still running. Step
 * clears out invalid requests, reissues commands for requests whose command is gone, and purges
 * invalid or empty items. Items are saved only as an ID list, so AfterLoad must be called after
 * loading to turn the IDs back into items and to set the owner.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 背包：角色或建筑装着的物品，以及它在向外求取的物品（求取单，由搬运命令送来）
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ThingsBag
    {
        /// <summary>
        /// The kind is stored on each request and passed to the command. RemoveBeg filters by it,
        /// with None meaning every kind.
        /// </summary>
        public enum emBegType
        {
            None = 0,
            Build,
            Drive,
            MakeItem,
        }

        /// <summary>
        /// 一张求取单：要什么（名字或品类、标签）、还差多少；locktool 记着搬运者认领了多少
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class GetingData
        {
            /// <summary>
            /// Unique only within this bag, taken from m_nGetingID.
            /// </summary>
            [JsonProperty] public int ID;
            [JsonProperty] public int OwnerID;
            [JsonProperty] public string name;
            [JsonProperty] public List<g_emItemLable> lables;
            [JsonProperty] public int count;
            [JsonProperty] public string tag;
            [JsonProperty] public int tagmin;
            /// <summary>
            /// With the default range of tagmin 0 to 9999, any level up to 9999 passes.
            /// </summary>
            [JsonProperty] public int tagmax = 9999;
            [JsonProperty] public emBegType BegType;
            [JsonProperty] public g_emBehaviourWorkKind WorkKind;
            [JsonProperty] public int TaskID;
            /// <summary>
            /// When above 0, the request accepts only the item with this ID.
            /// </summary>
            [JsonProperty] public int ItemID;
            [JsonProperty] public int CmdID;
            /// <summary>
            /// Created with the requested count. AddItem lowers its total as items arrive.
            /// </summary>
            [JsonProperty] public LockTool locktool;
            [JsonProperty] public bool Removed;
            //按品类求取时，只收这些名字的物品（空为不限）
            [JsonProperty] public List<string> restricts;

            /// <summary>
            /// Looked up by ID on every access, so this is null when CmdID is 0 or the command can
            /// no longer be found.
            /// </summary>
            public Command Cmd
            {
                get { return CmdID > 0 ? CommandMgr.Instance.FindCommandByID(CmdID) : null; }
            }

            public CommandBagBegItem cmd
            {
                get { return Cmd as CommandBagBegItem; }
            }

            /// <summary>
            /// A request stays valid only while it is not removed and still has a positive count
            /// outstanding.
            /// </summary>
            public bool IsVaild
            {
                get { return !Removed && count > 0; }
            }

            /// <summary>
            /// 这件物品能不能满足这张单
            /// </summary>
            public bool CheckItem(ItemThing item)
            {
                if (item == null)
                {
                    return false;
                }
                // A request pinned to an item compares IDs only and skips every other filter.
                if (ItemID > 0)
                {
                    return item.ID == ItemID;
                }
                if (!string.IsNullOrEmpty(name) && item.def.Name != name)
                {
                    return false;
                }
                // A null or empty label list accepts any label.
                if (lables != null && lables.Count > 0 && !lables.Contains(item.def.Item.Lable))
                {
                    return false;
                }
                if (restricts != null && restricts.Count > 0 && !restricts.Contains(item.def.Name))
                {
                    return false;
                }
                // Uses the ranged CheckTag, so an item tagged at level 0 passes when 0 lies in the
                // range.
                if (!string.IsNullOrEmpty(tag) && item.TagData.CheckTag(tag, tagmin, tagmax) <= 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// One planned take: Count units from Item, which may be less than the whole stack.
        /// </summary>
        public class ItemPackage
        {
            public ExParam Item;
            public int Count;
        }

        public Thing Owner { get; private set; }

        /// <summary>
        /// Not serialized itself. OnSerializing writes its IDs into m_lisItemIDs instead.
        /// </summary>
        public List<ItemThing> m_lisItems = new List<ItemThing>();

        [JsonProperty]
        public List<GetingData> m_lisGetingList = new List<GetingData>();

        /// <summary>
        /// Filled only while serializing and consumed by AfterLoad.
        /// </summary>
        [JsonProperty]
        private List<int> m_lisItemIDs;

        /// <summary>
        /// Starts at 1 so no request gets ID 0, which RemoveBeg treats as meaning "no ID given".
        /// </summary>
        [JsonProperty]
        private int m_nGetingID = 1;

        /// <summary>
        /// The flag is true when an item enters the bag and false when it leaves.
        /// </summary>
        public event Action<ItemThing, bool> EventOnItemChange;

        public ThingsBag()
        {
        }

        public ThingsBag(Thing owner)
        {
            Owner = owner;
        }

        public ThingsBag(Thing owner, int maxcount)
        {
            Owner = owner;
            MaxCount = maxcount;
        }

        //能装的物品堆数，0 为不限
        [JsonProperty]
        public int MaxCount { get; private set; }

        /// <summary>
        /// Counts stacks, not units: with MaxCount 3, three stacks of any size make the bag full.
        /// AddItem does not consult this.
        /// </summary>
        public bool IsFull
        {
            get { return MaxCount > 0 && m_lisItems.Count >= MaxCount; }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Rebuilt on every save so it matches the current items.
            m_lisItemIDs = new List<int>();
            foreach (var v in m_lisItems)
            {
                m_lisItemIDs.Add(v.ID);
            }
        }

        public void AfterLoad(Thing owner)
        {
            Owner = owner;
            if (m_lisItemIDs != null)
            {
                m_lisItems.Clear();
                foreach (int id in m_lisItemIDs)
                {
                    ItemThing it = ThingMgr.Instance.FindThingByID(id) as ItemThing;
                    // IDs that no longer resolve to a valid item are dropped silently. Surviving
                    // items are pointed back at the owner.
                    if (it != null && it.IsValid)
                    {
                        it.InWhoseBag = owner.ID;
                        m_lisItems.Add(it);
                    }
                }
                // Nulled so a later AfterLoad without a fresh load does not rebuild the list from
                // stale IDs.
                m_lisItemIDs = null;
            }
            // Guards against a saved bag whose request list came back null.
            if (m_lisGetingList == null)
            {
                m_lisGetingList = new List<GetingData>();
            }
        }

        /// <summary>
        /// True as soon as any request is still valid.
        /// </summary>
        public bool AngBegExist
        {
            get
            {
                foreach (var v in m_lisGetingList)
                {
                    if (v.IsVaild)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #region 物品
        public void AddItem(ItemThing item, GetingData gd = null)
        {
            if (item == null || !item.IsValid)
            {
                return;
            }
            // An item lying on the ground is picked up before it enters the bag.
            if (item.AtG)
            {
                item.PickUp();
            }
            // Adding an item that is already present does not duplicate it, though request
            // matching and the event still run.
            if (!m_lisItems.Contains(item))
            {
                m_lisItems.Add(item);
            }
            item.InWhoseBag = Owner != null ? Owner.ID : 0;
            if (gd == null)
            {
                // When no request is given, the first valid request the item satisfies is used.
                gd = m_lisGetingList.Find(g => g.IsVaild && g.CheckItem(item));
            }
            if (gd != null && gd.IsVaild)
            {
                // For a request for 5 and a stack of 3, 2 remain. A stack of 8 clamps the count to
                // 0 and finishes the request.
                gd.count = Mathf.Max(0, gd.count - item.Count);
                gd.locktool.ChangeTotalCount(gd.count, false);
                if (gd.count <= 0)
                {
                    FinishGeting(gd);
                }
            }
            if (EventOnItemChange != null)
            {
                EventOnItemChange(item, true);
            }
        }

        public ItemThing AddItem(string name, int count)
        {
            if (count <= 0)
            {
                return null;
            }
            // The new item is created on the owner's map, or on the world map when there is no
            // owner.
            ItemThing item = ThingMgr.Instance.AddItemThing(0, name, Owner != null ? Owner.map : World.Instance.map, count);
            AddItem(item);
            return item;
        }

        public void RemoveItem(ItemThing item)
        {
            // Items not in the bag are ignored and raise no event.
            if (item == null || !m_lisItems.Remove(item))
            {
                return;
            }
            // InWhoseBag is cleared only if it still points to this owner.
            if (Owner != null && item.InWhoseBag == Owner.ID)
            {
                item.InWhoseBag = 0;
            }
            if (EventOnItemChange != null)
            {
                EventOnItemChange(item, false);
            }
        }

        public void DropItem(ItemThing item, int key = 0)
        {
            if (item == null || !m_lisItems.Contains(item))
            {
                return;
            }
            RemoveItem(item);
            // An invalid item leaves the bag but is not placed on the map.
            if (!item.IsValid)
            {
                return;
            }
            Map map = Owner != null ? Owner.map : World.Instance.map;
            // A key above 0 is used as given. Otherwise the owner's Key, or 0 without an owner, is
            // passed to the map.
            map.DropItem(item, key > 0 ? key : (Owner != null ? Owner.Key : 0));
        }

        public void DropAll()
        {
            // Iterates over a copy because DropItem removes entries from m_lisItems.
            foreach (var v in new List<ItemThing>(m_lisItems))
            {
                DropItem(v);
            }
        }

        /// <summary>
        /// 背包里的东西全部用掉（销毁）
        /// </summary>
        public void DelAll()
        {
            // Works on a copy because RemoveItem changes the list. Each item is taken out of the
            // bag before the manager removes it.
            foreach (var v in new List<ItemThing>(m_lisItems))
            {
                RemoveItem(v);
                ThingMgr.Instance.RemoveThing(v);
            }
        }

        public bool ItemInBag(ItemThing item)
        {
            return item != null && m_lisItems.Contains(item);
        }

        public int GetItemCount(string name)
        {
            int c = 0;
            foreach (var v in m_lisItems)
            {
                // Sums units across every valid stack with that definition name.
                if (v.IsValid && v.def.Name == name)
                {
                    c += v.Count;
                }
            }
            return c;
        }

        private bool CheckItem(ItemThing v, string name, string tag, int tagmin, int tagmax, int ratemin)
        {
            if (v == null || !v.IsValid)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(name) && v.def.Name != name)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(tag) && v.TagData.CheckTag(tag, tagmin, tagmax) <= 0)
            {
                return false;
            }
            // FindItemByTag passes int.MinValue here so that rate never excludes an item.
            return v.Rate >= ratemin;
        }

        /// <summary>
        /// 找一件符合的物品（lastnumber 为还差的数目）
        /// </summary>
        public ItemThing FindItem(string name, int count, out int lastnumber, bool freeonly, string tag, int tagmin, int tagmax)
        {
            // Returns only the first match. lastnumber still reports the shortfall against count.
            List<ItemThing> lis = FindItem(name, count, out lastnumber, freeonly, tag, tagmin, tagmax, -9999);
            return lis != null ? lis[0] : null;
        }

        /// <summary>
        /// 找够 count 个：lastnumber 为还差的数目；一个都没有时返回 null。freeonly 时只算没被锁的
        /// </summary>
        public List<ItemThing> FindItem(string name, int count, out int lastnumber, bool freeonly = false, string tag = null, int tagmin = 0, int tagmax = 9999, int ratemin = -9999)
        {
            List<ItemThing> rs = new List<ItemThing>();
            lastnumber = count;
            foreach (var v in m_lisItems)
            {
                // Stops once enough units are counted, so the last stack may overshoot. With count
                // 5 and stacks of 3 and 4, both stacks are returned and lastnumber ends at 0 after
                // clamping.
                if (lastnumber <= 0)
                {
                    break;
                }
                if (!CheckItem(v, name, tag, tagmin, tagmax, ratemin))
                {
                    continue;
                }
                // With freeonly, only the unlocked part of each stack counts.
                int c = freeonly ? v.FreeCount : v.Count;
                if (c <= 0)
                {
                    continue;
                }
                rs.Add(v);
                lastnumber -= c;
            }
            lastnumber = Mathf.Max(0, lastnumber);
            // Returns null when nothing matches, and also when count is 0 or less, because the
            // loop then stops before adding anything.
            return rs.Count > 0 ? rs : null;
        }

        public ItemThing FindItemByTag(string tag, bool freeonly = false, int tagmin = 0, int tagmax = 9999, Func<ItemThing, bool> con = null)
        {
            foreach (var v in m_lisItems)
            {
                // Name is null and rate is int.MinValue, so only the tag range filters.
                if (!CheckItem(v, null, tag, tagmin, tagmax, int.MinValue))
                {
                    continue;
                }
                if (freeonly && v.FreeCount <= 0)
                {
                    continue;
                }
                if (con != null && !con(v))
                {
                    continue;
                }
                return v;
            }
            return null;
        }

        /// <summary>
        /// 按品类凑够 count 个（同一种物品），凑不够返回 null
        /// </summary>
        public List<ItemPackage> FindItemsByLables(List<g_emItemLable> lables, int count, string name = null, string tag = null, int tagmin = 0, int tagmax = 9999, int elementkind = 0, int ratemin = -9999, Func<ItemThing, bool> con = null)
        {
            if (lables == null)
            {
                return null;
            }
            // Items are grouped by definition name so that one result never mixes item kinds.
            Dictionary<string, List<ItemThing>> groups = new Dictionary<string, List<ItemThing>>();
            foreach (var v in m_lisItems)
            {
                if (!CheckItem(v, name, tag, tagmin, tagmax, ratemin) || !lables.Contains(v.def.Item.Lable))
                {
                    continue;
                }
                if (elementkind > 0 && (int)v.ElementKind != elementkind)
                {
                    continue;
                }
                if (con != null && !con(v))
                {
                    continue;
                }
                List<ItemThing> l;
                if (!groups.TryGetValue(v.def.Name, out l))
                {
                    l = new List<ItemThing>();
                    groups[v.def.Name] = l;
                }
                l.Add(v);
            }
            // The first group in dictionary enumeration order that reaches count wins.
            foreach (var g in groups)
            {
                int left = count;
                List<ItemPackage> rs = new List<ItemPackage>();
                foreach (var v in g.Value)
                {
                    // With count 5 and stacks of 3 and 4, the result is two packages: 3 from the
                    // first stack and 2 from the second.
                    int c = Mathf.Min(v.Count, left);
                    rs.Add(new ItemPackage() { Item = ExParam.Create(v), Count = c });
                    left -= c;
                    if (left <= 0)
                    {
                        return rs;
                    }
                }
            }
            // Reached when no single name reaches count, even if several names together would.
            return null;
        }

        /// <summary>
        /// 用掉 count 个，不够时什么也不用，返回 false
        /// </summary>
        public bool CostItem(string name, int count, string tag = null, int tagmin = 0, int tagmax = 9999)
        {
            int last;
            List<ItemThing> lis = FindItem(name, count, out last, false, tag, tagmin, tagmax, -9999);
            // Checks that the whole amount is available first, so nothing is used up on a
            // shortfall.
            if (lis == null || last > 0)
            {
                return false;
            }
            int left = count;
            foreach (var v in lis)
            {
                int c = Mathf.Min(v.Count, left);
                left -= c;
                // A stack used up entirely leaves the bag before SubCount. With count 5 and stacks
                // of 3 and 4, the first stack is removed and the second keeps 2.
                if (c >= v.Count)
                {
                    RemoveItem(v);
                }
                v.SubCount(c);
                if (left <= 0)
                {
                    break;
                }
            }
            return true;
        }
        #endregion

        #region 求取
        private GetingData NewGeting(int count, emBegType type, g_emBehaviourWorkKind kind)
        {
            GetingData gd = new GetingData();
            // Post-increment, so the next request gets the following ID.
            gd.ID = m_nGetingID++;
            gd.OwnerID = Owner != null ? Owner.ID : 0;
            gd.count = count;
            gd.BegType = type;
            gd.WorkKind = kind;
            gd.locktool = new LockTool(count, Owner);
            m_lisGetingList.Add(gd);
            return gd;
        }

        private void AddBegCommand(GetingData gd)
        {
            // Without an owner no command is made. The request stays in the list, and Step tries
            // again.
            if (Owner == null)
            {
                return;
            }
            Command c = Owner.AddCommand("BagBegItem", gd, gd.BegType);
            if (c != null)
            {
                gd.CmdID = c.ID;
            }
        }

        public GetingData AddBegItem(string name, int count, emBegType type = emBegType.None, string tag = null, int tagmin = 0, int tagmax = 9999, g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.None)
        {
            GetingData gd = NewGeting(count, type, kind);
            gd.name = name;
            gd.tag = tag;
            gd.tagmin = tagmin;
            gd.tagmax = tagmax;
            AddBegCommand(gd);
            return gd;
        }

        public GetingData AddBegItemByLables(List<g_emItemLable> lables, int count, emBegType type = emBegType.None, string name = null, string tag = null, int tagmin = 0, int tagmax = 9999, g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.None)
        {
            GetingData gd = NewGeting(count, type, kind);
            // Copies the labels so that later changes to the caller's list do not alter the
            // request.
            gd.lables = lables != null ? new List<g_emItemLable>(lables) : null;
            gd.name = name;
            gd.tag = tag;
            gd.tagmin = tagmin;
            gd.tagmax = tagmax;
            AddBegCommand(gd);
            return gd;
        }

        /// <summary>
        /// 求取一件指定的物品，由 cmdname 命令（如 PutCarry）送来
        /// </summary>
        public GetingData AddBegItem(ItemThing item, int count, string cmdname)
        {
            if (item == null || Owner == null)
            {
                return null;
            }
            // Pinned to this exact item through ItemID, so Step will not reissue its command.
            GetingData gd = NewGeting(count, emBegType.None, g_emBehaviourWorkKind.Carry);
            gd.name = item.def.Name;
            gd.ItemID = item.ID;
            Command c = Owner.AddCommand(cmdname, gd, item);
            if (c != null)
            {
                gd.CmdID = c.ID;
            }
            return gd;
        }

        public GetingData GetGetingData(int id)
        {
            return m_lisGetingList.Find(g => g.ID == id);
        }

        private void FinishGeting(GetingData gd)
        {
            // Marked removed as well as unlisted, so anyone still holding this request sees it as
            // invalid.
            gd.Removed = true;
            m_lisGetingList.Remove(gd);
            Command c = gd.Cmd;
            if (c != null && !c.m_bFinished)
            {
                c.FinishCommand(false);
            }
        }

        /// <summary>
        /// 取消求取：type 为 None 时取消全部，id 大于 0 时只取消那一张
        /// </summary>
        public void RemoveBeg(emBegType type = emBegType.None, int id = 0)
        {
            foreach (var gd in new List<GetingData>(m_lisGetingList))
            {
                // A positive id overrides type. RemoveBeg(Build, 3) cancels only request 3,
                // whatever its kind.
                if (id > 0 && gd.ID != id)
                {
                    continue;
                }
                if (id <= 0 && type != emBegType.None && gd.BegType != type)
                {
                    continue;
                }
                FinishGeting(gd);
            }
        }

        public void Step(float dt)
        {
            foreach (var gd in new List<GetingData>(m_lisGetingList))
            {
                if (!gd.IsVaild)
                {
                    FinishGeting(gd);
                    continue;
                }
                //单还在、命令没了（被取消或完成）：补一个
                Command c = gd.Cmd;
                // Only requests not pinned to an item get a replacement command.
                if (gd.ItemID == 0 && (c == null || c.m_bFinished))
                {
                    AddBegCommand(gd);
                }
            }
            // Runs backwards so that RemoveAt does not skip the next entry.
            for (int i = m_lisItems.Count - 1; i >= 0; i--)
            {
                if (!m_lisItems[i].IsValid || m_lisItems[i].Count <= 0)
                {
                    ItemThing it = m_lisItems[i];
                    m_lisItems.RemoveAt(i);
                    if (EventOnItemChange != null)
                    {
                        EventOnItemChange(it, false);
                    }
                }
            }
        }
        #endregion
    }
}
