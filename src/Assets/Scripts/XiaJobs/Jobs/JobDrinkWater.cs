/*
 * Drinks at a well, at a water cell, or where the worker stands. OnInit reads an optional well
 * from objs[0] and an optional grid key from objs[1]. A well is preferred, and its validity is
 * checked each step.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //喝水：到井边喝清水，或到水边喝生水
    [JsonObject(MemberSerialization.OptIn)]
    public class JobDrinkWater : JobBase
    {
        [JsonProperty]
        private int WellID;

        /// <summary>
        /// Grid key of the water cell; 0 means none.
        /// </summary>
        [JsonProperty]
        private int WaterKey;

        protected override void OnInit(params object[] objs)
        {
            BuildingThing well = objs.Length > 0 ? objs[0] as BuildingThing : null;
            WellID = well != null ? well.ID : 0;
            WaterKey = objs.Length > 1 && objs[1] != null ? (int)objs[1] : 0;
        }

        protected override bool OnCheckFaildCondition()
        {
            // Only a chosen well can fail the job; drinking at a water cell never fails here.
            if (WellID > 0)
            {
                Thing well = ThingMgr.Instance.FindThingByID(WellID);
                return well != null && well.IsValid;
            }
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            BuildingThing well = WellID > 0 ? ThingMgr.Instance.FindThingByID(WellID) as BuildingThing : null;
            // If neither a well nor a water key is given, there is no walking toil and the worker
            // drinks in place.
            if (well != null)
                list.Add(ToilGoto.GotoThing(well, g_emPathEndMode.Touch));
            else if (WaterKey > 0)
                list.Add(ToilGoto.GotoGrid(WaterKey, g_emPathEndMode.Touch));
            // The last argument records whether the worker is at a well.
            list.Add(new ToilEatItem(null, true, well != null));
            return list;
        }

        public override string GetDesc()
        {
            return TFMgr.Get("喝水");
        }
    }
}
