/*
 * Carries an item either from the item itself or toward a receiver. With the command on the item,
 * TargetID is the receiver, or 0 to use storage. With the command on a receiver, TargetID is the
 * item. OnInit sets the lock size to the number of units to carry. CouldBeFind checks reachability
 * and, for storage, puts the chosen space in WorkParam1.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //搬运物品：送到指定的物体（TargetID），没有指定时送进仓库
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandCarry : CommandMulCount
    {
        [JsonProperty] public int TargetID;
        [JsonProperty] public int GetingID;

        //参数：数量（int，0 为全部）、目标物体、求取单，按类型取
        protected override void OnInit(params object[] objs)
        {
            int count = 0;
            // Sorted by type: the first non-zero int is the count, the first Thing is the target
            // and the last request wins. The base OnInit is not called, so WorkParam1 to 3 are not
            // filled here.
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i] is int && count == 0) count = (int)objs[i];
                else if (objs[i] is Thing && TargetID == 0) TargetID = ((Thing)objs[i]).ID;
                else if (objs[i] is ThingsBag.GetingData) GetingID = ((ThingsBag.GetingData)objs[i]).ID;
            }
            // With no count, all units whose lock is free are carried: 20 free gives 20. With no
            // item, the count is 1.
            if (count == 0) count = Item != null ? Item.Lock.FreeCount : 1;
            TotalCount = count;
            // Replaces the single-slot lock from Init, so up to TotalCount units can be held at
            // once.
            m_cLock = new LockTool(TotalCount, this);
        }

        //要搬的物品：命令在物品上；命令在收货方身上时，物品是目标
        public ItemThing Item
        {
            get { return OwnerThing as ItemThing ?? (TargetID > 0 ? ThingMgr.Instance.FindThingByID(TargetID) as ItemThing : null); }
        }

        //送往的地方
        public Thing Destination
        {
            // With the command on an item, this is the target, or null for storage. Otherwise it
            // is the owner.
            get { return OwnerThing is ItemThing ? Target : OwnerThing; }
        }

        public Thing Target
        {
            get { return TargetID > 0 ? ThingMgr.Instance.FindThingByID(TargetID) : null; }
        }

        //送往背包时对应的求取单
        public ThingsBag.GetingData Geting
        {
            get
            {
                Thing target = Destination;
                return GetingID > 0 && target != null && target.Bag != null ? target.Bag.GetGetingData(GetingID) : null;
            }
        }

        protected override bool CheckRemoveAble()
        {
            // A missing target matters only when one was given. Storage carries skip this check.
            if (TargetID > 0)
            {
                Thing target = Target;
                if (target == null || !target.IsValid) return true;
            }
            return base.CheckRemoveAble();
        }

        protected override bool CouldBeFind(Npc npc)
        {
            if (!base.CouldBeFind(npc)) return false;
            ItemThing item = Item;
            if (item == null || !item.IsValid || !item.AtG || item.FreeCount <= 0 || FreeCount <= 0) return false;
            if (npc.map.CheckPath(npc, item.Key, g_emPathEndMode.Touch) <= 0) return false;
            // Cleared first, so a storage space from an earlier search is not left behind on a
            // failed or targeted check.
            WorkParam1 = null;
            if (TargetID > 0)
            {
                Thing target = Destination;
                if (target == null || !target.IsValid) return false;
                // A building needs a walkable grid next to it from the character's position. Any
                // other destination needs a path.
                if (target.ThingType == g_emThingType.Building)
                    return (target as BuildingThing).GetWalkAbleTouchGrid(npc.Key) > 0;
                return npc.map.CheckPath(npc, target.Key, g_emPathEndMode.Touch) > 0;
            }
            //找仓库空位
            SpaceThing space = AreaMgr.Instance.FindStorageSpace(item.Key, null, npc, 9999, FreeCount, item);
            if (space == null) return false;
            WorkParam1 = space;
            return true;
        }
    }
}
