/*
 * Models an enclosed room: it gathers the things on its grids, the wall, door and room-making
 * plant cells around it, and the NPCs who own sleep buildings inside. From these it derives
 * beauty, impression, layout, feng shui rank and temperature. Changes are not recomputed at once:
 * OnThingEnter, OnThingLeave, OnBuildingFinished and neighboring rooms call UpdateData to raise
 * UpdateDataFlag, and the throttled Step runs DoUpdateData on its next pass. UpdateRoom clears and
 * rebuilds the contents and border from the room's grids. When the feng shui rank changes, the
 * change goes to SchoolMgr, to owners' modifiers and to tutorial and achievement checks.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.Fields)]
    public class AreaRoom : AreaBase
    {
        /// <summary>
        /// Everything currently in the room's grids. OnThingEnter adds a thing only once and
        /// OnThingLeave removes it; Step reads the list for heat and DoUpdateData reads it for the
        /// room values.
        /// </summary>
        public List<Thing> m_lisThingsInRoom = new List<Thing>();

        /// <summary>
        /// Border cells found by UpdateRoom: buildings that can make a room, doors included, plus
        /// room-making plants. They count toward RoomSize, beauty and wall heat.
        /// </summary>
        public List<Thing> m_lisWalls = new List<Thing>();
        /// <summary>
        /// Door buildings among the walls. With none, IsConnected is false and GetNearestEnterSpace
        /// returns 0.
        /// </summary>
        public List<Thing> m_lisDoors = new List<Thing>();
        public List<Npc> m_lisOwner = new List<Npc>(); //不持久化

        /// <summary>
        /// Pending refresh request that Step consumes. 0 means nothing is pending. 1 is a normal
        /// refresh that also asks neighboring rooms to refresh. 2 is a refresh requested by a
        /// neighbor and does not notify neighbors back, so two rooms sharing a door cannot keep
        /// re-triggering each other.
        /// </summary>
        private int UpdateDataFlag = 1;

        private float m_fTemperature;          //临时温度，与温度趋近值插值
        private float m_fTemperatureOffset;    //温度偏移
        /// <summary>
        /// Heat from wall materials. DoUpdateData rebuilds it and Step adds it to the offset
        /// target.
        /// </summary>
        private float m_fTemperatureWall;      //墙壁保温值

        public AreaRoom() : base(null)
        {
        }

        public bool IsConnected
        {
            get { return m_lisDoors.Count > 0; }
        }

        public float Temperature
        {
            get 
            {
                // Adds the heat offset to the ambient part and clamps the result to at least -273;
                // e.g. ambient -280 with offset 5 gives -275, which reads as -273.
                return Mathf.Max(-273,m_fTemperature+m_fTemperatureOffset); 
            }
        }

        public int RoomSize { get; private set; }
        public bool FengshuiOut { get; private set; }
        public float ImpressionValue { get; private set; }
        public float LayoutValue { get; private set; }
        public float BeautyValue { get; private set; }
        public float FengshuiValue { get; private set; }
        public g_emRoomKind RoomKind { get; private set; }
        /// <summary>
        /// Door-direction result for each room kind: 2 best, 1 normal, 0 bad. It is cleared on each
        /// refresh and stays empty when the room has no kind or has two or more outdoor doors.
        /// </summary>
        public Dictionary<g_emRoomKind, int> RoomFengshuiRs = new Dictionary<g_emRoomKind, int>();

        public g_emFengshuiRank FengShui
        {
            get { return GameDefine.GetRoomFengshui(FengshuiValue); }
        }

        /// <summary>
        /// Sets a default localized name only when none is set, so a saved or renamed name survives
        /// initialization.
        /// </summary>
        protected override void OnInit(AreaTypeDef def)
        {
            NeedUpdate = true;
            if (string.IsNullOrEmpty(Name))
            {
                Name = TFMgr.Get("房间");
            }
            HasHUD = true;
            UILogicMgr.Instance.ShowMiniHelp(19);
        }

        /// <summary>
        /// Searches only the things in this room and passes every filter on to the map's building
        /// search.
        /// </summary>
        public BuildingThing FindBuilding(Npc npc, int r, string tag, int okey = 0, bool needworkspace = false, bool issort = false, int tagmin = 0, int tagmax = 9999, System.Func<BuildingThing, bool> con = null, string thingname = null)
        {
            return map.Things.FindBuilding(m_lisThingsInRoom, npc, r, tag, okey, needworkspace, issort, tagmin, tagmax, con, thingname);
        }

        protected override void OnBuildingEnter(int key, BuildingThing thing)
        {

        }

        protected override void OnBuildingLeave(int key, BuildingThing thing)
        {

        }

        public int GetNearestEnterSpace(int okey)
        {
            // Returns 0 when there are no doors; 0 is also the result when no spot is found.
            if (m_lisDoors == null || m_lisDoors.Count == 0) return 0;
            int min = int.MaxValue;
            int s = 0;
            foreach (var d in m_lisDoors)
            {
                // For each door, picks a walkable grid within radius 3 that lies in no room, i.e.
                // on the door's outer side. A result of 0 means that door has no such grid.
                int rs = d.map.GetWalkableAround(d.Key, 3, true, 0,(node)=> 
                {
                    var area = AreaMgr.Instance.CheckArea(node, "Room");
                    return area == null;
                });
                if (rs>0)
                {
                    // Keeps the candidate with the smallest squared distance to okey; e.g.
                    // candidates at 9 and 4 yield the second.
                    int t = GridMgr.Inst.sqrDistance(okey, rs);
                    if (t<min)
                    {
                        s = rs;
                        min = t;
                    }
                }
            }
            return s;
        }

        public void AddOwner(Npc npc)
        {
            // Ignores null and duplicates, so each owner is listed once.
            if (npc == null || m_lisOwner.Contains(npc)) return;
            m_lisOwner.Add(npc);
            // While the world is loading, the owner is only recorded and no modifier is applied
            // here.
            if(!WorldMgr.Instance.IsLoading)
                UpdateFengshuiModifier(npc);
        }

        public void RemoveOwner(Npc npc)
        {
            m_lisOwner.Remove(npc);
            // Strips every feng shui modifier from the NPC, even if the NPC was not listed as an
            // owner.
            UpdateFengshuiModifier(npc, true);
        }

        //墙壁离开房间，需要重新拆分房间
        public void OnWallLeave(Thing t)
        {
            // Acts only for a wall that belongs to this room: its walls are unregistered and every
            // grid is dropped from the area.
            if(m_lisWalls.Contains(t))
            {
                AreaMgr.Instance.RegiestWall(this, m_lisWalls, true);
                RemoveAllGrid();
            }
        }

        protected override void OnRemoveGird(int key)
        {
            // Reverse of OnAddGird: things and living NPCs on the grid leave the room, then the
            // grid's life-area mark and room shadow are removed.
            var infoList = map.Things.GetThingsAtGrid(key);
            if(infoList != null)
            {
                for(int i=0;i<infoList.Count;i++)
                    ThingLeave(key, infoList[i]);
            }

            foreach(var v in map.Things.m_lisNpcs)
            {
                if(v.IsValid && v.Key == key)
                {
                    ThingLeave(key, v);
                }
            }
            map.RemoveLifeArea(key, true);
            
            MapRender.Instance.Shadow.RemoveGridShadow(key, ID);
        }

        protected override void OnAfterLoad()
        {
            // Re-runs grid attachment (life area, shadow, things) for each saved grid. UpdateRoom
            // then clears and rebuilds contents, walls, doors and owners.
            foreach (var v in m_lisGrids)
			{
				OnAddGird (v);
			}
            UpdateRoom();
        }

        protected override void OnAfterLoad2()
        {
            base.OnAfterLoad2();
            // Queues one more refresh; Step carries it out only after loading has finished.
            UpdateData();
        }

        protected override void OnAddGird(int key)
        {
            // Each thing and each living NPC on the new grid enters the room. The grid is then
            // marked as a life area and gets this room's shadow.
            var infoList = map.Things.GetThingsAtGrid(key);
			if(infoList != null)
			{
				for(int i=0;i<infoList.Count;i++)
					ThingEnter(key, infoList[i]);
			}

            foreach(var v in map.Things.m_lisNpcs)
            {
                if(v.IsValid && v.Key == key)
                {
                    ThingEnter(key, v);
                }
            }

            map.AddLifeArea(key, true);

            MapRender.Instance.Shadow.AddGridShadow(key, ID);
        }
        
		protected override void OnThingEnter(int key, Thing thing)
		{
            // Sleep-tagged buildings bring their owners in as room owners.
            if(thing.def.Type == g_emThingType.Building && thing.TagData.CheckTag("Sleep") > 0)
            {
                foreach(var v in (thing as BuildingThing).Owners)
                    AddOwner(v);
            }
            thing.EnterRoom(this);
            // The list and the refresh change only on a thing's first entry. A thing spanning
            // several grids repeats only EnterRoom and the owner check on later grids.
            if(!m_lisThingsInRoom.Contains(thing))
            {
                m_lisThingsInRoom.Add(thing);

                //隐藏在此房间内的Building

                if (thing.ThingType == g_emThingType.Building)
                {
                    BuildingThing building = (BuildingThing)thing;
                    // A building still under construction returns before its view is hidden and
                    // before any refresh; OnBuildingFinished requests that refresh later.
                    if (building.BuildingState < g_emBuildingState.Working) return;
                    if (building.View != null)
                    {
                        building.View.EnterRoom();
                    }
                }
                UpdateData();
            }
		}

        public void UpdateData(int flag = 1)
        {
            // Only records the request. Each call overwrites the pending value, and Step consumes
            // it.
            UpdateDataFlag = flag;
        }

        public void OnBuildingFinished(int key, BuildingThing building)
        {
            UpdateData();
        }
        
		protected override void OnThingLeave(int key, Thing thing)
		{
            // For a Sleep-tagged building, the owners are copied into a new list and each one in
            // the copy is removed as an owner.
            if (thing.def.Type == g_emThingType.Building && thing.TagData.CheckTag("Sleep") >= 0)
            {
                List<Npc> rm = new List<Npc>();
                rm.AddRange((thing as BuildingThing).Owners);
                foreach (var v in rm)
                    RemoveOwner(v);
            }
            thing.LeaveRoom();

            m_lisThingsInRoom.Remove(thing);

            if (thing.ThingType == g_emThingType.Building)
            {
                BuildingThing building = (BuildingThing)thing;
                // An unfinished building leaves without touching its view and returns before the
                // refresh request below.
                if (building.BuildingState < g_emBuildingState.Working) return;
                if (building.View != null)
                {
                    building.View.LeaveRoom();
                }
            }
            UpdateData();
        }

        public float GetBeautyEvaluate()
        {
            // Mathf.Lerp clamps its factor to 0..1, so this is BeautyValue/8 capped: 4 gives 0.5,
            // 12 or more gives 1, and negatives give 0.
            return Mathf.Lerp(0, 1, BeautyValue / 8);
        }

        public float GetCleanEvaluate()
        {
            // Cleanliness is not evaluated; it is always 1.
            return 1;
        }

        public float GetImpressionEvaluate()
        {
            // Uses the same scaling as beauty: an average impression of 2 gives 0.25.
            return Mathf.Lerp(0, 1, ImpressionValue / 8);
        }

        public float GetLayoutEvaluate()
        {
            // Returned raw: occupied cells per room grid from DoUpdateData, with no clamping.
            return LayoutValue;
        }

        public override void OnRemove()
        {
            // Drops this room's entry from the school feng shui registry.
            SchoolMgr.Instance.RemoveUnitFengshui(ID);
        }

        //计算房间温度
        float lastupdate = 0;
		/// <summary>
		/// Does nothing while the world loads. Heat is recalculated only after a random 0.1 to 0.5
		/// of dt has run down, not on every call. Pending refreshes from UpdateData also run here.
		/// </summary>
		public override void Step(float dt)
		{
            if (WorldMgr.Instance.IsLoading) return;

            if (lastupdate > 0)
            {
                lastupdate -= dt;
                return;
            }
            lastupdate = World.RandomRange(0.1f, 0.5f);

            float offset = 0;
            
            // Sums heat from every valid thing. A building counts only once built and, if it has a
            // drive machine, only while that machine is driving.
            for(int j=m_lisThingsInRoom.Count,i=0;i<j;i++)
            {
                Thing t = m_lisThingsInRoom[i];
                if(t == null || !t.IsValid) continue;
                if(t.ThingType == g_emThingType.Building)
                {
                    BuildingThing bt = t as BuildingThing;
                    if (bt.BuildingState < g_emBuildingState.Working) continue;
                    if (bt.DriveMachine != null && !bt.DriveMachine.Driving) continue;
                }

                if(t.def.Heat != null)
                {
                    HeatData hd = t.def.Heat;
                    // Heat from the def is spread over the room's grids and scaled by Failing
                    // squared; e.g. RoomValue 2, Failing 1 and 10 grids add 2*25/10 = 5.
                    offset += (hd.RoomValue * 25) / m_lisGrids.Count * hd.Failing * hd.Failing;
                }else if(t.StuffDef != null && t.StuffDef.Heat != null)
                {
                    HeatData hd = t.StuffDef.Heat;
                    // Material heat also scales with stuff count divided by 4, counting at least 1
                    // unit; e.g. RoomValue 2, count 8, Failing 1 and 10 grids add 2*25*8/4/10 =
                    // 10.
                    offset += (hd.RoomValue * 25 * Mathf.Max(1,(float)t.StuffCount)/4) / m_lisGrids.Count * hd.Failing * hd.Failing;
                }
            }
            // A stored temperature of exactly 0 counts as unset. Base and offset then jump
            // straight to their targets instead of easing.
            if (m_fTemperature == 0)
            {
                m_fTemperature = WorldMgr.Instance.curWorld.map.GetGlobleTemperature();
                m_fTemperatureOffset = offset + m_fTemperatureWall;
            }
            else
            {
                // Otherwise both ease toward their targets: the base toward the map's global
                // temperature with factor 0.05*dt, and the offset toward item plus wall heat with
                // factor 0.1*dt.
                m_fTemperature = Mathf.Lerp(m_fTemperature, WorldMgr.Instance.curWorld.map.GetGlobleTemperature(), 0.05f * dt);					//温度趋近值
                m_fTemperatureOffset = Mathf.Lerp(m_fTemperatureOffset, offset + m_fTemperatureWall, 0.1f * dt);
            }

            // The flag is cleared only after DoUpdateData, which reads it to decide whether to
            // notify neighbors.
            if (UpdateDataFlag > 0)
            {
                DoUpdateData();
                UpdateDataFlag = 0;
            }
        }

        //刷新npc风水buff
        private void UpdateFengshuiModifier(Npc npc,bool remove = false)
        {
            // Removes the modifier of every rank first, so nothing from an old rank remains. It
            // then adds the one matching the current rank, unless removing.
            foreach (var v in GameDefine.RoomFengshui2Npc)
            {
                npc.RemoveModifier(v.Value);
                if (!remove && FengShui == v.Key) 
                    npc.AddModifier(v.Value, 1, false, 1);
            }
        }

        //重新计算房间相关属性
        private void DoUpdateData()
        {
            // Recomputes every derived value from the current lists; only Step calls it, and only
            // when a refresh is pending. RoomKind is rebuilt from scratch as a set of bit flags.
            RoomKind = g_emRoomKind.None;
            RoomSize = m_lisGrids.Count + m_lisWalls.Count;
            float beaty = 0;
            int impre = 0, impreLen = 0;
            int layout = 0;
            float fengshui = 0;
            int fengshuiLen = 0;
            for (int i = 0; i < m_lisThingsInRoom.Count; i++)
            {
                Thing t = m_lisThingsInRoom[i];
                if(t == null || !t.IsValid) continue;
                //建造未完成的不加任何数值

                if (t.ThingType == g_emThingType.Building && ((BuildingThing)t).BuildingState < g_emBuildingState.Working) continue;
                // Unfinished buildings add nothing. Buildings without NoFengshui add their own
                // feng shui rank, converted through Building2RoomFengshui, to an average.
                if (t.ThingType == g_emThingType.Building && t.def.Building.NoFengshui <= 0)
                {
                    fengshui += GameDefine.Building2RoomFengshui[(int)GameDefine.GetBuildingFengshui((t as BuildingThing).FengShuiValue)];
                    fengshuiLen++;
                }
                // Impression is the mean Rate of buildings, items and plants; e.g. rates 2, 4 and
                // 6 give 12/3 = 4.
                if (t.def.Type == g_emThingType.Building || t.def.Type == g_emThingType.Item || t.def.Type == g_emThingType.Plant)
                {
                    impre += t.Rate;
                    impreLen++;
                }
                //布局
                if (t.def.Type == g_emThingType.Building || 
                    (t.def.Type == g_emThingType.Plant && (t.def.Plant.Kind == g_emPlantKind.HighPlant || t.def.Plant.Kind == g_emPlantKind.Mine)))
                {
                    // Layout counts occupied cells: a building, tall plant or mine adds one per
                    // obstacle key, or 1 if it has none.
                    var keys = t.GetObstacleKeys();
                    if (keys != null && keys.Count > 0)
                    {
                        layout +=t.GetObstacleKeys().Count;
                    }
                    else
                    {
                        layout++;
                    }
                    
                }

                // A building def with a room kind sets that kind's flag; several kinds combine in
                // RoomKind.
                if (t.def.Type == g_emThingType.Building && (int)t.def.Building.RoomKind > 0)
                {
                    AddRoomKind(t.def.Building.RoomKind);
                }
            }

            // Wall heat uses the same material formula that Step applies to things.
            m_fTemperatureWall = 0;
            //墙壁价值
            for(int i = 0; i < m_lisWalls.Count;i++)
            {
                // Wall beauty counts toward the room total.
                var t = m_lisWalls[i];
                beaty += t.Beauty;

                if(t.StuffDef != null && t.StuffDef.Heat != null)
                {
                    var hd = t.StuffDef.Heat;
                    m_fTemperatureWall += (hd.RoomValue * 25 * Mathf.Max(1, (float)t.StuffCount) / 4) / m_lisGrids.Count * hd.Failing * hd.Failing;
                }
            }
            //园艺美化
            for (int i = 0; i < m_lisGrids.Count; i++)
            {
                // Each grid adds its beauty effect, starting from the map's base beauty for that
                // cell.
                float effect = map.Effect.GetEffect(m_lisGrids[i], g_emMapEffectKind.Beauty, map.GetBaseBeauty(m_lisGrids[i]));
                beaty += effect;
            }

            // Beauty is averaged over grids plus walls; e.g. a total of 30 over 8 grids and 12
            // walls gives 1.5.
            BeautyValue = beaty / RoomSize;
            if (impreLen > 0)
            {
                ImpressionValue = (impre * 1.0f / impreLen);
            }
            else ImpressionValue = 0;
            
            //布局数值
            if (layout > 0)
            {
                // LayoutValue ends as occupied cells per grid; e.g. 6 cells in 12 grids give 0.5.
                // When layout is 0, the previous LayoutValue stays.
                if(layout <= 4)
                    LayoutValue = 1;
                LayoutValue = layout * 1.0f / m_lisGrids.Count;
            }
            // Keeps the rank from before this refresh so a change can be detected at the end.
            var curf = FengShui;
            if (fengshuiLen > 0)
            {
                // Feng shui is the average building score plus a layout bonus looked up in
                // LayoutValueLevel. With no contributing building it is set to -99999.
                FengshuiValue = fengshui / fengshuiLen;
                if(layout > 0)
                    FengshuiValue += GameDefine.GetValueByMap(GameDefine.LayoutValueLevel, LayoutValue);
            }
            else
            {
                FengshuiValue = -99999;
            }
            FengshuiOut = false;
            RoomFengshuiRs.Clear();
            //房间与户外的风向
            int l = 0;
            
            // Door pass. l stays 0 while no head door opens outdoors, holds the key of the first
            // outdoor door, and becomes -1 at a second. rooms collects the direction of each door
            // checked while l is not -1.
            g_emThingDir roomKindDir = g_emThingDir.None;
            List<g_emThingDir> rooms = new List<g_emThingDir>();
            foreach(BuildingThing v in m_lisDoors)
            {
                // Only head door cells are checked; the two cells beside the head across the
                // door's axis are tested for rooms.
                var door = v.Helper as BuildingHelperDoor;
                if (!door.IsHead) continue;
                int rs1 = 0, rs2 = 0;
                bool h;
                if (v.Dir == g_emThingDir.Up || v.Dir == g_emThingDir.Down)
                {
                    rs1 = GridMgr.Inst.GetGrid(v.Key, g_emGridDir.Left);
                    rs2 = GridMgr.Inst.GetGrid(v.Key, g_emGridDir.Right);
                    h = true;
                }
                else
                {
                    rs1 = GridMgr.Inst.GetGrid(v.Key, g_emGridDir.Up);
                    rs2 = GridMgr.Inst.GetGrid(v.Key, g_emGridDir.Down);
                    h = false;
                }
                var room = AreaMgr.Instance.CheckArea(rs1, "Room");
                var room2 = AreaMgr.Instance.CheckArea(rs2, "Room");
                // A neighboring room with no feng shui rank counts as outdoors.
                if (room != null && room != this && ((AreaRoom)room).FengShui == g_emFengshuiRank.None) 
                    room = null;
                if (room2 != null && room2 != this && ((AreaRoom)room2).FengShui == g_emFengshuiRank.None) 
                    room2 = null;

                // Only a normal refresh (flag 1) tells neighbor rooms to refresh, and it uses flag
                // 2.
                if (UpdateDataFlag == 1 && room != null && room != this) ((AreaRoom)room).UpdateData(2);
                if (UpdateDataFlag == 1 && room2 != null && room2 != this) ((AreaRoom)room2).UpdateData(2);

                if (l == -1) continue;
                var changeDir = g_emThingDir.Down;
                // changeDir is the direction the door leads away from this room, chosen by which
                // side this room is on.
                if (!h) changeDir = (room == this) ? g_emThingDir.Down : g_emThingDir.Up;
                else changeDir = (room == this) ? g_emThingDir.Right : g_emThingDir.Left;

                rooms.Add(changeDir);
                // A door with a side that is not a ranked room counts as an outdoor door.
                if (room == null || room2 == null)
                {
                    if (l == 0)
                    {
                        l = v.Key;
                        roomKindDir = changeDir;
                    }
                    else
                    {
                        l = -1;
                    }
                }
            }
            // With zero or one outdoor door, each room kind flag is scored against its preferred
            // direction. rsv keeps the worst result: 3 best, 0 normal, -3 bad.
            if(l >= 0)
            {
                if (RoomKind > 0)
                {
                    float rsv = 3;
                    foreach(var v in System.Enum.GetNames(typeof(g_emRoomKind)))
                    {
                        // Walks every enum name; names whose bit is not in RoomKind are skipped.
                        var key = (g_emRoomKind)System.Enum.Parse(typeof(g_emRoomKind), v);
                        if ((RoomKind & key) > 0)
                        {
                            var data = GameDefine.m_RoomKindData[key];
                            // With exactly one outdoor door, that door's direction decides, and
                            // matching the kind's direction is best.
                            if (l > 0)
                            {
                                if (roomKindDir == data.Dir)
                                {
                                    //最佳
                                    if(rsv > 3)
                                        rsv = 3;
                                    RoomFengshuiRs[key] = 2;
                                    continue;
                                }
                                // Direction values that sum to 4 or 6 score bad; any other
                                // mismatch scores normal.
                                if(((int)roomKindDir + (int)data.Dir == 4) || 
                                    ((int)roomKindDir + (int)data.Dir == 6))
                                {
                                    //不良
                                    if(rsv > -3)
                                        rsv = -3;
                                    RoomFengshuiRs[key] = 0;
                                    continue;
                                }
                                else
                                {
                                    //普通
                                    if(rsv > 0)
                                        rsv =0;
                                    RoomFengshuiRs[key] = 1;
                                    continue;
                                }
                            }
                            else
                            {
                                // With no outdoor door, the directions of doors to other rooms are
                                // used: any match is best, any direction not summing to 4 or 6
                                // with the preferred one is normal, and otherwise bad.
                                if(rooms.Contains(data.Dir))
                                {
                                    //最佳
                                    if(rsv > 3)
                                        rsv = 3;
                                    RoomFengshuiRs[key] = 2;
                                    continue;
                                }
                                else
                                {
                                    bool f = false;
                                    foreach(var r in rooms)
                                    {
                                        if((int)r + (int)data.Dir != 4 && 
                                            (int)r + (int)data.Dir != 6)
                                        {
                                            //有可能的方向 - 普通
                                            if(rsv > 0)
                                                rsv = 0;
                                            RoomFengshuiRs[key] = 1;
                                            f = true;
                                            break;
                                        }
                                    }
                                    if(f) continue;
                                    else
                                    {
                                        //不良
                                        if(rsv > -3)
                                            rsv = -3;
                                        RoomFengshuiRs[key] = 0;
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // Adds the worst kind result; a room with no kind gets +3 instead.
                    FengshuiValue +=  rsv;
                }
                else FengshuiValue += 3; //无特性房间 - 加最佳
            }
            else 
            {
                //出户开门，不良
                FengshuiValue -= 3;
                // Two or more outdoor doors cost 3 points, clear the per-kind results and set
                // FengshuiOut.
                RoomFengshuiRs.Clear();
                FengshuiOut = true;
            }

            //带矿墙
            if(m_bWallHasMine) 
                FengshuiValue += 1;

            // After the +1 for a plant wall, a changed rank updates the school registry, every
            // owner's modifier, the tutorial task and the achievement check.
            if (FengShui != curf)
            {
                // A rank of None removes the room from the school feng shui registry instead of
                // storing it.
                if(FengShui == g_emFengshuiRank.None) 
                    SchoolMgr.Instance.RemoveUnitFengshui(ID);
                else
                    SchoolMgr.Instance.SetUnitFengshui(ID, FengShui);

                //刷新风水buff
                foreach(var v in m_lisOwner)
                    UpdateFengshuiModifier(v);

                if (World.Instance.NewBee && World.Instance.Fengshui)
                {
                    if (FengShui == g_emFengshuiRank.VeryGood || FengShui == g_emFengshuiRank.Best)
                        TeachMgr.Instance.FinishTask(13);
                }

                GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.RoomFengshui, 0, FengShui.ToString());
            }
        }

        /// <summary>
        /// Set by UpdateRoom when a room-making plant forms part of the wall; it adds 1 to feng
        /// shui.
        /// </summary>
        bool m_bWallHasMine = false;
        private void AddRoomKind(g_emRoomKind k)
        {
            // Bit flags: adding a kind that is already set changes nothing.
            if ((RoomKind & k) > 0)
                return;
            RoomKind |= k;
        }

        /// <summary>
        /// Unregisters the old walls and clears all lists, then re-enters every thing on the room's
        /// grids. It then scans the cells around the room for walls and doors, reassigns door
        /// heads, registers the new walls and queues a refresh.
        /// </summary>
        public void UpdateRoom()
        {
            AreaMgr.Instance.RegiestWall(this, m_lisWalls, true);

            m_lisThingsInRoom.Clear();
            m_lisWalls.Clear();
            m_lisDoors.Clear();
            m_lisOwner.Clear();

            List<int> l = new List<int>();
            for(int i = 0;i < m_lisGrids.Count;i++)
            {
                int key = m_lisGrids[i];
                var infoList = map.Things.GetThingsAtGrid(key);
                if(infoList != null)
                {
                    for(int j=0;j<infoList.Count;j++)
                        ThingEnter(key, infoList[j]);
                }
                // Collects each bordering cell once, skipping cells that belong to the room.
                var grids = GridMgr.Inst.GetNeighbor(key);
                for(int j = 0;j < grids.Count;j++)
                {
                    int n = grids[j];
                    if (l.Contains(n)) continue;
                    if (m_lisGrids.Contains(n)) continue;
                    l.Add(n);
                }
            }

            m_bWallHasMine = false;
            for(int i = 0;i < l.Count;i++)
            {
                // A room-making building becomes a wall. A door also goes into m_lisDoors and gets
                // GrassRoof when it has no roof. If there is no such building, a room-making plant
                // can serve as the wall.
                var t = map.Things.GetThingAtGrid(l[i], g_emThingType.Building);
                if(t != null && t.def.Building.CanMakeRoom > 0) 
                {
                    //墙壁、门
                    if(t.def.Building.IsDoor > 0)
                    {
                        m_lisDoors.Add(t);
                        if(string.IsNullOrEmpty(t.RoofDef)) t.RoofDef = "GrassRoof";
                    }
                    m_lisWalls.Add(t);
                }
                
                else
                {
                    var t2 = map.Things.GetThingAtGrid(l[i], g_emThingType.Plant);
                    if(t2 != null && t2.def.Plant.CanMakeRoom > 0)
                    {
                        m_lisWalls.Add(t2);
                        m_bWallHasMine = true;
                    } 
                }
            }

            // All heads are cleared in one pass before any is made in the next, so no door keeps a
            // head mark from the previous layout while heads are reassigned.
            foreach(BuildingThing v in m_lisDoors)
            {
                var d = v.Helper as BuildingHelperDoor;
                d.ClearHead();
            }

            foreach(BuildingThing v in m_lisDoors)
            {
                var d = v.Helper as BuildingHelperDoor;
                d.MakeHead();
            }

            AreaMgr.Instance.RegiestWall(this, m_lisWalls, false);

            UpdateData();
        }
    }
}
