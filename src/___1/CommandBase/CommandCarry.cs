using Newtonsoft.Json;

namespace XiaWorld
{
    //搬运物品：送到指定的物体（TargetID），没有指定时送进仓库
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandCarry : CommandMulCount
    {
        [JsonProperty] public int TargetID;
        [JsonProperty] public int GetingID;

        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            if (objs.Length > 1 && objs[1] != null)
            {
                Thing target = objs[1] as Thing;
                TargetID = target != null ? target.ID : (int)objs[1];
            }
            ThingsBag.GetingData gd = objs.Length > 2 ? objs[2] as ThingsBag.GetingData : null;
            GetingID = gd != null ? gd.ID : 0;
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
                Thing target = Target;
                return GetingID > 0 && target != null && target.Bag != null ? target.Bag.GetGetingData(GetingID) : null;
            }
        }

        protected override bool CheckRemoveAble()
        {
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
            ItemThing item = OwnerThing as ItemThing;
            if (item == null || !item.AtG || item.FreeCount <= 0 || FreeCount <= 0) return false;
            if (npc.map.CheckPath(npc, item.Key, g_emPathEndMode.Touch) <= 0) return false;
            WorkParam1 = null;
            if (TargetID > 0)
            {
                Thing target = Target;
                if (target == null || !target.IsValid) return false;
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
