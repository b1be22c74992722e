/*
 * Runs a production building's ordered task queue, where only the head task (index 0) is active.
 * UpdateTaskBeg asks the building's bag for the head's stuff and cost items. Step posts the
 * "MakeItem" command once no request is outstanding and, for drive-bound buildings, the drive is
 * running. Making adds work until progress reaches 1, then empties the bag and drops the products.
 * FinishTask removes the head or sends a looping one to the back, then requests materials for the
 * new head. Removing or displacing an unstarted head withdraws the command, cancels requests and
 * drops gathered items.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// 生产建筑的任务队列：按顺序做，第一件任务的材料由背包求取，材料齐了挂出“制作”命令，做完产出物品
    /// </summary>
    public class BuildingProduce
    {
        /// <summary>
        /// Only [JsonProperty] members are written. thingDef and StuffDef are stored as names and
        /// resolved again on deserialization.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class BuildingProduceData
        {
            public ThingDef thingDef;
            public ThingDef StuffDef;
            [JsonProperty]
            public string name;
            [JsonProperty]
            public float Count = 1;
            //还要循环几次，-1 为无限
            [JsonProperty]
            public int Loop;
            [JsonProperty]
            public int Maker;
            [JsonProperty]
            public string Param;
            /// <summary>
            /// getting means materials were requested for this task, progress is work divided by
            /// WorkToMake clamped to 0..1, and work is the accumulated work.
            /// </summary>
            [JsonProperty]
            public bool getting;
            [JsonProperty]
            public float progress;
            [JsonProperty]
            public float work;
            [JsonProperty]
            private string DefName;
            [JsonProperty]
            private string StuffName;

            [OnSerializing]
            private void OnSerializing(StreamingContext context)
            {
                // The names are taken right before writing, so the saved names match the current
                // def references.
                DefName = thingDef != null ? thingDef.Name : null;
                StuffName = StuffDef != null ? StuffDef.Name : null;
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                // Both names are looked up as Item defs, and an unknown name yields null;
                // OnLoadSaveData then drops tasks whose thingDef is null.
                thingDef = string.IsNullOrEmpty(DefName) ? null : ThingMgr.Instance.GetDef(g_emThingType.Item, DefName);
                StuffDef = string.IsNullOrEmpty(StuffName) ? null : ThingMgr.Instance.GetDef(g_emThingType.Item, StuffName);
            }
        }

        public BuildingThing Building { get; private set; }
        public List<BuildingProduceData> m_lisProduceList = new List<BuildingProduceData>();
        public List<BuildingProduceMenuData> m_lisProduceMenu = new List<BuildingProduceMenuData>();

        public BuildingProduce(BuildingThing b, List<BuildingProduceMenuData> produces)
        {
            Building = b;
            if (produces != null)
            {
                m_lisProduceMenu.AddRange(produces);
            }
        }

        public int GetTaskCount()
        {
            return m_lisProduceList.Count;
        }

        public BuildingProduceData GetTask(int index)
        {
            if (index < 0 || index >= m_lisProduceList.Count)
            {
                return null;
            }
            return m_lisProduceList[index];
        }

        public void AddProduce(BuildingProduceData data)
        {
            // Tasks without a def are ignored, and a missing name defaults to the def's ThingName.
            if (data == null || data.thingDef == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(data.name))
            {
                data.name = data.thingDef.ThingName;
            }
            m_lisProduceList.Add(data);
            // Only a task added to an empty queue requests materials at once; later tasks wait
            // until they reach the head.
            if (m_lisProduceList.Count == 1)
            {
                UpdateTaskBeg(data);
            }
        }

        /// <summary>
        /// 按名字加一件任务（数量取菜单里的，没有则为 1）
        /// </summary>
        public BuildingProduceData AddTask(string name, ThingDef stuff = null, int maker = 0)
        {
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, name);
            if (def == null)
            {
                return null;
            }
            // The menu entry is matched by comparing its ThingDef string with the requested name.
            // With no match, Count is 1.
            BuildingProduceMenuData menu = m_lisProduceMenu.Find(m => m.ThingDef == name);
            BuildingProduceData data = new BuildingProduceData();
            data.thingDef = def;
            data.name = def.ThingName;
            data.Count = menu != null ? menu.Count : 1;
            data.StuffDef = stuff;
            data.Maker = maker;
            AddProduce(data);
            return data;
        }

        public void RemoveTask(int index)
        {
            BuildingProduceData data = GetTask(index);
            if (data == null)
            {
                return;
            }
            // Removing the head withdraws the command, cancels pending MakeItem requests and drops
            // everything gathered in the bag before the next task starts requesting.
            if (index == 0)
            {
                InterruptCurJob();
                Building.Bag.RemoveBeg(ThingsBag.emBegType.MakeItem);
                Building.Bag.DropAll();
            }
            m_lisProduceList.RemoveAt(index);
            if (index == 0 && m_lisProduceList.Count > 0)
            {
                UpdateTaskBeg(m_lisProduceList[0]);
            }
        }

        public void UpTask(int index)
        {
            // Index 0 cannot move up, and index 1 cannot pass a head that already has progress.
            if (index <= 0 || index >= m_lisProduceList.Count || (index == 1 && m_lisProduceList[0].progress > 0))
            {
                return;
            }
            BuildingProduceData data = m_lisProduceList[index];
            m_lisProduceList.RemoveAt(index);
            m_lisProduceList.Insert(index - 1, data);
            // Example: queue [A, B] with A.progress 0. UpTask(1) gives [B, A], clears A.getting,
            // drops A's gathered materials and makes B request its own.
            if (index - 1 == 0 && m_lisProduceList[1].progress == 0)
            {
                //换了打头的任务：重新求取材料
                InterruptCurJob();
                m_lisProduceList[1].getting = false;
                Building.Bag.RemoveBeg(ThingsBag.emBegType.MakeItem);
                Building.Bag.DropAll();
                UpdateTaskBeg(data);
            }
        }

        public void LoopTask(int index, int loop)
        {
            BuildingProduceData data = GetTask(index);
            if (data != null)
            {
                // Loop 0 runs once, n > 0 repeats n more times, and a negative value repeats
                // forever. E.g. Loop 2 runs, goes to the back with 1, runs, goes back with 0, runs
                // and is then removed, three runs in all.
                data.Loop = loop;
            }
        }

        private ThingBeMadeData GetMade(BuildingProduceData data)
        {
            return data.thingDef != null && data.thingDef.Item != null ? data.thingDef.Item.BeMade : null;
        }

        /// <summary>
        /// 为打头的任务向背包求取材料（改了材料后重新求取）
        /// </summary>
        public void UpdateTaskBeg(BuildingProduceData data)
        {
            // Requests are made only for the current head and only before any work is done, so a
            // started task keeps what it gathered.
            if (data == null || m_lisProduceList.Count == 0 || m_lisProduceList[0] != data || data.progress > 0)
            {
                return;
            }
            // Old MakeItem requests are cancelled first, so repeated calls do not stack.
            Building.Bag.RemoveBeg(ThingsBag.emBegType.MakeItem);
            data.getting = false;
            ThingBeMadeData made = GetMade(data);
            if (made == null)
            {
                return;
            }
            // Run multiplier: Count 2.3 becomes 3, and a Count of 0 or below becomes 1.
            int count = Mathf.Max(1, Mathf.CeilToInt(data.Count));
            if (made.CostStuffCount > 0 && made.StuffCategories != null && made.StuffCategories.Count > 0)
            {
                if (data.StuffDef != null)
                {
                    // A chosen stuff is requested by name, in the amount its material's
                    // GetCostCount gives for CostStuffCount, times the multiplier. Without a
                    // chosen stuff, any item carrying one of the StuffCategories labels counts, in
                    // the amount CostStuffCount times the multiplier.
                    Building.Bag.AddBegItem(data.StuffDef.Name, data.StuffDef.Item.BeMaterial.GetCostCount(made.CostStuffCount) * count, ThingsBag.emBegType.MakeItem);
                }
                else
                {
                    List<g_emItemLable> lables = new List<g_emItemLable>();
                    foreach (var s in made.StuffCategories)
                    {
                        lables.Add(s.name);
                    }
                    Building.Bag.AddBegItemByLables(lables, made.CostStuffCount * count, ThingsBag.emBegType.MakeItem);
                }
                // getting becomes true only if something was requested; a recipe with neither
                // stuff nor cost items leaves it false.
                data.getting = true;
            }
            if (made.CostItems != null)
            {
                foreach (ItemCostData c in made.CostItems)
                {
                    // Each cost item is requested at its count times the multiplier, with its tag
                    // and level limits; e.g. 2 per run with multiplier 3 asks for 6.
                    Building.Bag.AddBegItem(c.name, c.count * count, ThingsBag.emBegType.MakeItem, c.tag, c.minlevel, c.maxlevel);
                }
                data.getting = true;
            }
        }

        /// <summary>
        /// 做工：返回进度 0~1，做完时按成功率产出，失败返回 -1
        /// </summary>
        public float Making(float work, Npc npc, g_emProduceKind kind, float successchance = 1, float plus = 1)
        {
            BuildingProduceData data = GetTask(0);
            if (data == null)
            {
                return -1;
            }
            ThingBeMadeData made = GetMade(data);
            // With no positive WorkToMake, one unit of work completes the task. E.g. WorkToMake 10
            // with 4 work per call gives progress 0.4, then 0.8, then 1 on the third call.
            float need = made != null && made.WorkToMake > 0 ? made.WorkToMake : 1;
            data.work += work;
            data.progress = Mathf.Clamp01(data.work / need);
            // Until the task is complete, the current progress is returned and nothing is
            // consumed.
            if (data.progress < 1)
            {
                return data.progress;
            }
            // Success is rolled before consumption, so a failed roll still uses up the materials
            // and finishes the task.
            bool success = World.RandomRate(successchance);
            //用掉材料
            ThingDef stuff = data.StuffDef;
            float ling = 0;
            // Sums the LingV of everything in the bag. When no stuff was chosen, the first bag
            // item whose label matches a stuff category becomes the product's stuff.
            foreach (var it in Building.Bag.m_lisItems)
            {
                ling += it.LingV;
                if (stuff == null && made != null && made.StuffCategories != null && made.StuffCategories.Exists(s => s.name == it.def.Item.Lable))
                {
                    stuff = it.def;
                }
            }
            // The bag is emptied and the task finished (removed or requeued) before any product is
            // dropped.
            Building.Bag.DelAll();
            FinishTask(data);
            if (!success)
            {
                return -1;
            }
            // Output count example: Count 2 with plus 1.6 gives round(3.2) = 3; the count is never
            // below 1.
            int count = Mathf.Max(1, Mathf.RoundToInt(data.Count * plus));
            List<ItemThing> items = Building.map.DropItems(data.thingDef.Name, null, count, Building.Key, true, true, 0, -1, true);
            foreach (ItemThing it in items)
            {
                // The gathered ling is split evenly across the dropped items, e.g. 30 ling over 3
                // items gives 10 each. The maker's name becomes each item's Author.
                it.InheritDataFromMade(stuff, made != null ? made.CostStuffCount : 0, ling / Mathf.Max(1, items.Count));
                if (npc != null)
                {
                    it.Author = npc.GetName();
                }
            }
            return 1;
        }

        /// <summary>
        /// 打头的任务完成：循环的放回队尾，否则移除；下一件开始求取材料
        /// </summary>
        private void FinishTask(BuildingProduceData data)
        {
            // Work, progress and getting are reset, so a requeued looping task starts fresh.
            m_lisProduceList.Remove(data);
            data.work = 0;
            data.progress = 0;
            data.getting = false;
            if (data.Loop != 0)
            {
                if (data.Loop > 0)
                {
                    data.Loop--;
                }
                m_lisProduceList.Add(data);
            }
            // The command is removed even when tasks remain; Step posts it again once the new
            // head's requests are met.
            Building.RemoveCommand("MakeItem");
            if (m_lisProduceList.Count > 0)
            {
                UpdateTaskBeg(m_lisProduceList[0]);
            }
        }

        /// <summary>
        /// 打断正在做的工作（命令收回，进度保留）
        /// </summary>
        public void InterruptCurJob()
        {
            Building.RemoveCommand("MakeItem");
        }

        /// <summary>
        /// 材料齐了就挂出制作命令
        /// </summary>
        public void Step(float dt)
        {
            BuildingProduceData data = GetTask(0);
            if (data == null)
            {
                return;
            }
            // Requests materials again for an unstarted head that has no requests when nothing is
            // pending and the bag is empty.
            if (!data.getting && data.progress == 0 && !Building.Bag.AngBegExist && Building.Bag.m_lisItems.Count == 0)
            {
                UpdateTaskBeg(data);
            }
            // No command is posted while any request is outstanding.
            if (Building.Bag.AngBegExist)
            {
                return;
            }
            // Buildings whose drive def sets DriveJustProdece above 0 also need their drive
            // machine to be driving.
            if (Building.DriveMachine != null && Building.def.Building.Drive != null && Building.def.Building.Drive.DriveJustProdece > 0 && !Building.DriveMachine.Driving)
            {
                return;
            }
            Building.AddCommandIfNotExist("MakeItem");
        }

        public void UpdateAfterMove()
        {
            // After a move, every task loses its getting flag and MakeItem requests are cancelled;
            // progress and bag contents are left as they are.
            InterruptCurJob();
            foreach (var v in m_lisProduceList)
            {
                v.getting = false;
            }
            Building.Bag.RemoveBeg(ThingsBag.emBegType.MakeItem);
        }

        public void OnGetSaveData(SL_Building data)
        {
            // Stores a new list holding the same task objects, whose OnSerializing turns their
            // defs into names.
            data.Produces = new List<BuildingProduceData>(m_lisProduceList);
        }

        public void OnLoadSaveData(SL_Building data)
        {
            m_lisProduceList.Clear();
            if (data != null && data.Produces != null)
            {
                // Tasks whose def could not be resolved are dropped here.
                m_lisProduceList.AddRange(data.Produces.FindAll(d => d.thingDef != null));
            }
        }

        public void OnAfterLoad(SL_Building data)
        {
            BuildingProduceData first = GetTask(0);
            // After load, an unstarted head without requests asks for its materials again.
            if (first != null && !first.getting && first.progress == 0)
            {
                UpdateTaskBeg(first);
            }
        }
    }
}
