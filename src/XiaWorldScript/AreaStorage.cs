/*
 * Defines a storage zone whose filters decide which items may be kept there: element, item label,
 * a rate range and a quality band. CheckItemVaild applies the filters, and CleanExcludeItems asks
 * for items that fail them to be carried away. OnAfterLoad converts an older label list and
 * restores missing arrays. Buildings entering or leaving a grid take its space out of, or back
 * into, the free list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    //储物区域
    [JsonObject(MemberSerialization = MemberSerialization.Fields)]
    public class AreaStorage : AreaBase
    {
        public AreaStorage():base("StorageSpace")
        {
        }

        protected override int TiledID
        {
            get { return (int)g_emMapVegetationKind.Area; }
        }

        protected override void OnInit(AreaTypeDef def)
        {
            if (string.IsNullOrEmpty(Name))
            {
                Name = TFMgr.Get("仓库");
            }
            HasHUD = true;
            if (!WorldMgr.Instance.IsLoading)
            {
                // Only a freshly created zone excludes tools and gets priority 1; loaded zones
                // keep their saved settings.
                ExcludeItemLable.Add((int)g_emItemLable.Tool);
                Priority = 1;
            }
        }

        /// <summary>
        /// Older form of the excluded labels. OnAfterLoad copies it into ExcludeItemLable and then
        /// sets it to null.
        /// </summary>
        [JsonProperty]
        public List<g_emItemLable> ExcludeItemLables;

        [JsonProperty]
        public int Priority = 0;

        /// <summary>
        /// Accepted rate range, exclusive at x and inclusive at y: with 0 and 12, rates 1 to 12
        /// pass.
        /// </summary>
        [JsonProperty]
        public Vector2 IncludeItemRate = new Vector2(0, 12);

        /// <summary>
        /// One switch per element kind, indexed by the item's ElementKind.
        /// </summary>
        [JsonProperty]
        public bool[] IncludeElement = new bool[] { true, true, true, true, true ,true};


        [JsonProperty]
        public List<int> ExcludeItemLable = new List<int>();

        /// <summary>
        /// One switch per quality band, chosen in CheckItemVaild.
        /// </summary>
        [JsonProperty]
        public bool[] IncludeItemQ = new bool[] {true,true,true,true,true };


        /// <summary>
        /// Gives a Carry command to each stored item that fails the filters, or to every item when
        /// all is true, and calls ClearCreateTime on the returned command.
        /// </summary>
        public void CleanExcludeItems(bool all = false)
        {
            for (int i = 0; i < m_lisSpace.Count; i++)
            {
                SpaceThing t = m_lisSpace[i];
                if (t.CurThing != null && t.CurThing.IsValid)
                {
                    if (all || !CheckItemVaild(t.CurThing as ItemThing))
                    {
                        var cmd = t.CurThing.AddCommandIfNotExist("Carry");
                        if (cmd != null)
                        {
                            cmd.ClearCreateTime();
                        }
                    }
                }
            }
        }

        public bool CheckItemVaild(ItemThing thing)
        {
            if (thing == null) 
                return false;

            if (!IncludeElement[(int)thing.ElementKind])
                return false;
            if (ExcludeItemLable.Contains((int)thing.def.Item.Lable))
                return false;
            if (thing.Rate <= IncludeItemRate.x || thing.Rate > IncludeItemRate.y)
                return false;
            // Quality -1 uses band 0. Otherwise the bands split at 0.3, 0.6 and 0.9; e.g. 0.45
            // uses IncludeItemQ[2] and 0.95 uses [4].
            float v = thing.GetQuality();
            if (v == -1) return IncludeItemQ[0];
            if (v < 0.3f) return IncludeItemQ[1];
            if (v < 0.6f) return IncludeItemQ[2];
            if (v < 0.9f) return IncludeItemQ[3];
            else return IncludeItemQ[4];
        }

        protected override void OnAfterLoad()
        {
            foreach (var v in m_lisGrids)
            {
                OnAddGird(v);
            }

            //兼容当时最早数据
            if (ExcludeItemLables != null)
            {
                ExcludeItemLable = new List<int>();
                foreach (var v in ExcludeItemLables)
                    ExcludeItemLable.Add((int)v);
                ExcludeItemLables = null;
            }

            if (IncludeItemQ == null)
                IncludeItemQ = new bool[] { true, true, true, true, true };
            if (IncludeElement == null)
                IncludeElement = new bool[] { true, true, true, true, true, true };
        }

        protected override void OnRemoveGird(int key)
        {
            map.RemoveLifeArea(key);

            // An item on a removed grid is queued for carrying and detached from its space.
            var s = m_lisSpace.Find(t => t.Key == key);
            if (s != null && s.CurThing != null && s.CurThing.IsValid)
            {
                s.CurThing.AddCommandIfNotExist("Carry");
                s.CurThing.SpaceThing = null;
            }
        }



        protected override void OnAddGird(int key)
        {
            map.AddLifeArea(key);
        }

        protected override void OnBuildingEnter(int key, BuildingThing thing)
        {
            // A building on a grid takes that space out of the free list; OnBuildingLeave puts it
            // back.
            var s = m_lisSpace.Find(t => t.Key == key);
            m_lisFreeSpace.Remove(s);
        }

        protected override void OnBuildingLeave(int key, BuildingThing thing)
        {
            var s = m_lisSpace.Find(t => t.Key == key);
            m_lisFreeSpace.Add(s);
        }
    }
}
