/*
 * Models a building placed on the map and moves it through its lifecycle: waiting for materials,
 * consuming them while NPCs do build work, finishing, working, being moved, and being picked up,
 * dismantled or destroyed. Material requests go into the building's Bag. Bag change events advance
 * the state and queue a Build command. Build accumulates work until BuildFinish turns the thing
 * into a working building and registers it with terrain, roofs, rooms, life area and the
 * warehouse. Work spaces are grid cells from the collider data, stored by grid key, that NPCs or
 * blocking things lock, and WorkerCount tracks how many of those locks Npcs hold. Optional helper,
 * produce and drive objects and a lazily created BuildingView receive save, load, step, draw and
 * pick-up calls in the order this class makes them.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
public class BuildingThing : Thing
    {
        /// <summary>
        /// Build work accumulated so far. Build treats a value of exactly 0 as the start of
        /// construction and consumes the bag contents at that point, so resetting it to 0 restarts
        /// the material step as well as the progress.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private float m_fBuildWorkValue;
        /// <summary>
        /// Sum of LingV times LingNumberRate over the materials consumed by Build, handed to
        /// InheritDataFromMade in BuildFinish and zeroed afterwards.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private float m_fBuildTempLing;
        /// <summary>
        /// Name and count of each cost item consumed by Build, kept and saved until BuildFinish
        /// passes it to InheritDataFromMade; BuildFinish then clears the list and sets it to null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private List<ItemGroup> m_lisBuildTempCost = new List<ItemGroup>();
        [Newtonsoft.Json.JsonProperty]
        public string ExDesc;
        [Newtonsoft.Json.JsonProperty]
        public float Incense = 0;
        /// <summary>
        /// Set only on the replacement building that OnDeath spawns, recording the damage source
        /// that destroyed the original.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public g_emDamageSource DieSource;

        // --------------------------------------------------
        public class BuildingWorkSpace
        {
            /// <summary>
            /// Position of this space in ColliderData.Workspaces, used to find the matching
            /// per-space offset and angle in def.Collider.WorkOffset.
            /// </summary>
            public int Index;
            /// <summary>
            /// ID of the thing occupying the space, with 0 meaning free. Only this ID and ChairID
            /// are serialized; the Thing properties below resolve them through ThingMgr on every
            /// read.
            /// </summary>
            public int LockID;
            public int ChairID;

            [Newtonsoft.Json.JsonIgnore]
            // --------------------------------------------------
            public Thing ThingLock
            {
                get
                {
                    // No reference is cached, so each read does a fresh ID lookup, and IDs of 0 or
                    // less short-circuit to null without asking ThingMgr.
                    return LockID > 0 ? ThingMgr.Instance.FindThingByID(LockID) : null;
                }
                set
                {
                    // Assigning null frees the space by storing 0; any other value stores its ID.
                    if (value == null)
                    {
                        LockID = 0;
                    }
                    else
                    {
                        LockID = value.ID;
                    }
                }
            }

            [Newtonsoft.Json.JsonIgnore]
            // --------------------------------------------------
            public Thing Chair
            {
                get
                {
                    return ChairID > 0 ? ThingMgr.Instance.FindThingByID(ChairID) : null;
                }
                set
                {
                    if (value == null)
                    {
                        ChairID = 0;
                    }
                    else
                    {
                        ChairID = value.ID;
                    }
                }
            }
        }
        /// <summary>
        /// Current lifecycle stage. Several checks in this class cast it to int and test for 6 or
        /// 7, using that same range in load, dismantle, pick-up and put-down decisions.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public g_emBuildingState BuildingState { get; private set; }
        [Newtonsoft.Json.JsonProperty]
        public float BuildPercentage { get; protected set; }
        [Newtonsoft.Json.JsonProperty]
        public BuildingDrive DriveMachine { get; private set; }
        [Newtonsoft.Json.JsonProperty]
        public float PracticeEffectiveness { get; private set; }
        [Newtonsoft.Json.JsonProperty]
        public float RestEffectiveness { get; private set; }
        /// <summary>
        /// Number of work spaces locked by an Npc. Only LockWorkSpace and FixBed change it, and
        /// CheckWorkSpace compares it with def.Building.MaxWorker.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int WorkerCount { get; private set; }
        [Newtonsoft.Json.JsonProperty]
        public g_emBuildingPermission Permission { get; set; }
        /// <summary>
        /// ID of the building this one is being moved from, set by WaitMoveHere.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int MoveFrom { get; set; } = 0;

        /// <summary>
        /// Not serialized as objects: OnGetSaveData writes owner IDs and OnAfterLoad rebuilds this
        /// list from them.
        /// </summary>
        public List<Npc> Owners { get; protected set; }
        public BuildingHelperBase Helper { get; private set; }
        public BuildingProduce ProduceMachine { get; private set; }
        public BuildingView View { get; private set; }
        /// <summary>
        /// Area created by InitWorkSpace that covers all work-space grids and points back to this
        /// building.
        /// </summary>
        public AreaBuildingWorkSpace AreaWorkSpace { get; private set; }
        public bool IsVirtualBuilding { get; private set; } = false;

        [Newtonsoft.Json.JsonProperty]
        private Dictionary<int, BuildingWorkSpace> m_mapWorkSpace = new Dictionary<int, BuildingWorkSpace>();

        /// <summary>
        /// Average element power over the building's cells, recomputed on each working step by
        /// CalculateFengshui; the map constructor starts it at 1.
        /// </summary>
        public float FengShuiValue { get; private set; }
        public g_emFengshuiRank FengShui
        {
            get
            {
                // Buildings flagged NoFengshui report no rank whatever FengShuiValue holds.
                if (def.Building.NoFengshui > 0)
                {
                    return g_emFengshuiRank.None;
                }
                return GameDefine.GetBuildingFengshui(FengShuiValue);
            }
        }

        public override Vector3 ViewPos
        {
            get
            {
                // Until OnDraw creates the view, falls back to the logical position Pos.
                if (View == null)
                {
                    return Pos;
                }
                return View.transform.position;
            }
        }

        public override float MaxHp
        {
            get
            {
                // Buildings flagged NoFight get a fixed max HP of 1, and OnInit gives them no
                // FightBody.
                if (def.Building.NoFight > 0)
                {
                    return 1;
                }
                return base.MaxHp;
            }
        }

        // --------------------------------------------------
        protected override void OnGetSaveData(SL_Thing rs)
        {
            // Helper and ProduceMachine write into the same SL_Building record. Owners are stored
            // as IDs, and the list stays null when there are none, which OnAfterLoad checks for.
            rs.Building = new SL_Building();
            SL_Building data = rs.Building;
            if (Helper != null)
            {
                Helper.OnGetSaveData(data);
            }
            if (ProduceMachine != null)
            {
                ProduceMachine.OnGetSaveData(data);
            }
            if (Owners.Count > 0)
            {
                data.Owners = new List<int>();
                foreach (Npc n in Owners)
                {
                    data.Owners.Add(n.ID);
                }
            }
        }

        // --------------------------------------------------
        public BuildingThing()
        {
            // Only creates the owner list; unlike the map constructor it leaves StuffDef unset and
            // FengShuiValue at 0.
            Owners = new List<Npc>();
        }

        // --------------------------------------------------
        public BuildingThing(Map _map, string stuff = null, g_emThingDir _dir = g_emThingDir.Down) : base(g_emThingType.Building, _map, _dir)
        {
            if (!string.IsNullOrEmpty(stuff))
            {
                // The stuff name is looked up as an Item def, which later supplies the name
                // prefix, cost count and build rate.
                StuffDef = ThingMgr.Instance.GetDef(g_emThingType.Item,stuff);
            }
            Owners = new List<Npc>();
            // Same neutral value that CalculateFengshui returns when it cannot compute one.
            FengShuiValue = 1;
        }

        // --------------------------------------------------
        public bool IsWorkBuilding()
        {
            // True once InitWorkSpace has added at least one grid, or the loaded map holds
            // entries.
            return m_mapWorkSpace.Count > 0;
        }

        // --------------------------------------------------
        protected override void OnLoadSaveData(SL_Thing rs)
        {
            // Restores helper and produce data only; owners are rebuilt in OnAfterLoad by ID
            // lookup.
            SL_Building data = rs.Building;
            if(Helper != null)
            {
                Helper.OnLoadSaveData(data);
            }
            if (ProduceMachine != null)
            {
                ProduceMachine.OnLoadSaveData(data);
            }
        }

        // --------------------------------------------------
        protected override void OnAfterLoad(SL_Thing data)
        {
            // Owner IDs that no longer resolve to an Npc are dropped, so the rebuilt list can be
            // shorter than the saved one.
            if (data.Building.Owners != null)
            {
                foreach(int id in data.Building.Owners)
                {
                    Npc n = ThingMgr.Instance.FindThingByID(id) as Npc;
                    if(n != null)
                    {
                        Owners.Add( (Npc)ThingMgr.Instance.FindThingByID(id));
                    }
                }
            }

            //set events
            Bag.EventOnItemChange += OnBagItemChange;
            // The bag handler is attached here on load because OnInit attaches it only for a new
            // building (load false).
            if (ProduceMachine != null)
            {
                ProduceMachine.OnAfterLoad(data.Building);
            }
            if (AtG)
            {
                // A building loaded in state 6 or 7 runs BuildFinish again to restore terrain,
                // roof, life area and warehouse effects; while loading, BuildFinish skips material
                // inheritance, room checks and ClearArea. Other states from 3 upward only recreate
                // the build animation.
                if ((int)BuildingState >= 6 && (int)BuildingState < 8)
                {
                    BuildFinish();
                }
                else if ((int)BuildingState >= 3)
                {
                    View.CreateBuildAni();
                }
                if(DriveMachine != null)
                {
                    DriveMachine.AfterLoad();
                }
                if(Helper != null)
                {
                    Helper.OnAfterLoad(data.Building);
                }
                if(View != null)
                {
                    View.ChangeState(BuildingState);
                }
                
                // The view is told work has begun once if any space is held by an Npc; the loop
                // stops at the first one.
                foreach(var ws in m_mapWorkSpace)
                {
                    if(ws.Value != null && ws.Value.ThingLock != null && ws.Value.ThingLock.ThingType == g_emThingType.Npc)
                    {
                        if (View != null)
                        {
                            View.OnWorkBegin();
                        }
                        break;
                    }
                }

                ShowRoof();
            }
        }

        // --------------------------------------------------
        public bool HaveFreeOwner()
        {
            // An OwnerCount of 0 is treated as no limit here.
            return def.Building.OwnerCount == 0 || Owners.Count < def.Building.OwnerCount;
        }

        // --------------------------------------------------
        public void AddOwner(Npc npc)
        {
            // The add is silently ignored once Owners.Count reaches the configured OwnerCount.
            if (Owners.Count >= def.Building.OwnerCount)
            {
                return;
            }
            Owners.Add(npc);
        }

        // --------------------------------------------------
        public void RemoveOwner(Npc npc)
        {
            Owners.Remove(npc);
        }

        // --------------------------------------------------
        public bool CheckOwner(Npc npc)
        {
            return Owners.Contains(npc);
        }


        // --------------------------------------------------
        public override void OnInit(ThingDef def, bool load = false)
        {
            // On load the name, state, Bag and its event come from save data, so only a new
            // building gets them here.
            if (!load)
            {
                if (StuffDef != null)
                {
                    m_szName = StuffDef.Item.BeMaterial.NamePrefix + def.ThingName;
                }

                // Goes through ChangeState so an existing view is notified; a new building starts
                // by waiting for materials.
                ChangeState(g_emBuildingState.WaitMats);
                Bag = new ThingsBag(this);
                Bag.EventOnItemChange += OnBagItemChange;
            }

            //createHelper
            if (!string.IsNullOrEmpty(def.Building.HelperClass))
            {
                // Resolved by name inside the XiaWorld namespace with throwOnError and ignoreCase
                // both true, so a HelperClass with no matching type throws here instead of leaving
                // Helper null.
                System.Type bType = System.Type.GetType("XiaWorld." + def.Building.HelperClass, true, true);
                Helper = (BuildingHelperBase)System.Activator.CreateInstance(bType);
                Helper.Init(this);
            }
            //Data
            BuildPercentage = 0;

            if (def.Building.ProduceKind != g_emProduceKind.None)
            {
                ProduceMachine = new BuildingProduce(this, def.Building.Produces);
            }

            if (def.Building.Drive != null)
            {
                // Only a new building creates a DriveMachine; both paths then call Init to bind it
                // to this building.
                if (!load)
                {
                    DriveMachine = new BuildingDrive();
                }
                DriveMachine.Init(this);
            }
            IsVirtualBuilding = def.Building.IsVirtualBuilding > 0;

            // Virtual buildings and NoFight buildings never get a FightBody.
            if(!IsVirtualBuilding && def.Building.NoFight <= 0)
            {
                if (!WorldMgr.Instance.IsLoading)
                {
                    FightBody = new FightBody();
                    FightBody.Init(this, g_emFightBodyType.Building);
                    FightBody.SetCamp(Camp, false);
                }
                else
                {
                    // A loaded building is expected to bring its FightBody from the save. If it is
                    // missing, an error is logged and a new one is made; here the camp is set
                    // before Init, on the live path after it.
                    if(FightBody == null)
                    {
                        KLog.Err("FightBody disappear");
                        FightBody = new FightBody();
                        FightBody.SetCamp(Camp, false);
                    }
                    FightBody.Init(this, g_emFightBodyType.Building);
                }
            }
        }

        // --------------------------------------------------
        public void StopWork()
        {
            // Assigns the property directly, so unlike ChangeState the view is not updated.
            BuildingState = g_emBuildingState.Stoped;
        }

        // --------------------------------------------------
        protected override void OnEnterRoom(AreaRoom room)
        {
            if(View != null)
            {
                // Entering a room removes this building's own fengshui entry from SchoolMgr, and
                // OnLeaveRoom adds it back, so only buildings outside rooms are tracked one by
                // one.
                View.RefushSpr();
            }
            SchoolMgr.Instance.RemoveUnitFengshui(ID);
        }

        // --------------------------------------------------
        protected override void OnLeaveRoom()
        {
            if (View != null)
            {
                View.RefushSpr();
            }
            if (def.Building.NoFengshui <= 0)
            {
                SchoolMgr.Instance.SetUnitFengshui(ID, FengShui);
            }
        }

        // --------------------------------------------------
        protected override void OnInheritFromStuff(ThingDef stuff, int stuffcount, List<ItemGroup> costitem, bool makeart = true)
        {
            // The name gets the material prefix. Practice and rest effectiveness are the def's
            // base plus the material's main-stuff bonus, e.g. base 1.0 plus 0.2 gives 1.2; without
            // stuff only the base is used.
            m_szName = (stuff != null ? stuff.Item.BeMaterial.NamePrefix:string.Empty) + def.ThingName;
            PracticeEffectiveness = def.Building.PracticeEffectiveness + (stuff != null?stuff.Item.BeMaterial.PracticeEffectivenessWhenBeMain : 0);
            RestEffectiveness = def.Building.RestEffectiveness + (stuff != null ? stuff.Item.BeMaterial.RestEffectivenessWhenBeMain : 0);
        }

        // --------------------------------------------------
        public void WaitMove(BuildingThing to, bool juststate = false)
        {
            // With juststate true only the state changes, and no MoveBuilding command carrying the
            // target's ID is queued.
            BuildingState = g_emBuildingState.WaitMove;
            if (!juststate)
            {
                AddCommand("MoveBuilding", to.ID);
            }
        }

        // --------------------------------------------------
        public void QuitWaitMove()
        {
            BuildingState = g_emBuildingState.Working;
        }

        // --------------------------------------------------
        public void WaitMoveHere( BuildingThing from)
        {
            // Marks this building as a move destination and records the source ID; OnPutToGround
            // skips material and build setup for this state.
            BuildingState = g_emBuildingState.WaitMoveHere;
            MoveFrom = from.ID;
        }

        // --------------------------------------------------
        public void NpcJumpIn(Npc npc,int index)
        {
            // The int is used as the work-space key; 0 or less means no space and the call does
            // nothing.
            if(index <= 0)
            {
                return;
            }
            LockWorkSpace(npc, index);
            if (Helper != null)
            {
                Helper.OnNpcJumpIn(npc);
            }
            // Logs only when the space has a chair, with the text taken from TFMgr.Get.
            if(m_mapWorkSpace[index].Chair != null)
            {
                Debug.Log(npc.ID + TFMgr.Get(" 坐了下来"));
            }
            if(View != null)
            {
                View.OnWorkBegin();
            }
        }

        // --------------------------------------------------
        public void NpcJumpOut(Npc npc, int index)
        {
            if (index <= 0)
            {
                return;
            }
            // Unlock clears the space only if this npc still holds it, which keeps WorkerCount in
            // step with NpcJumpIn.
            LockWorkSpace(npc, index, true);
            if (Helper != null)
            {
                Helper.OnNpcJumpOut(npc);
            }
            if (View != null)
            {
                View.OnWorkEnd();
            }
        }

        /// <summary>
        /// Builds the work-space map from the collider's workspace offsets relative to Key and
        /// registers every grid in one AreaBuildingWorkSpace. It runs from OnPutToGround during
        /// load as well, where only the area part runs because the map comes from save data.
        /// </summary>
        private void InitWorkSpace()
        {
            if (ColliderData.Workspaces.Count > 0)
            {
                for (int i = 0; i < ColliderData.Workspaces.Count; i++)
                {

                    // The building's own Key is passed in, so each workspace offset becomes an
                    // absolute grid key; keys of 0 or less are not added to the map.
                    int key = ColliderData.GetKey(Key,ColliderData.Workspaces[i]);
                    if (!WorldMgr.Instance.IsLoading)
                    {
                        if (key > 0)
                        {
                            // 脚底碰撞块
                            var ws = new BuildingWorkSpace()
                            {
                                ThingLock = null
                            };
                            // Scans the things on that grid: a building tagged Sitable becomes the
                            // chair, while a building other than this one, or a high or mine
                            // plant, locks the space. With several matches the last one wins.
                            List<Thing> ts = map.Things.GetThingsAtGrid(key);

                            if (ts != null)
                            {
                                for (int j = 0; j < ts.Count; j++)
                                {
                                    Thing t = ts[j];
                                    if (t.ThingType == g_emThingType.Building && t.TagData.CheckTag("Sitable") > 0)
                                    {
                                        ws.Chair = t;
                                    }
                                    else if (t != this)
                                    {
                                        if (t.ThingType == g_emThingType.Building || (t.ThingType == g_emThingType.Plant && (t.def.Plant.Kind == g_emPlantKind.HighPlant || t.def.Plant.Kind == g_emPlantKind.Mine)))
                                        {
                                            ws.ThingLock = t;
                                        }
                                    }
                                }
                            }
                            ws.Index = i;
                            // Dictionary.Add throws when the key already exists, so the map must
                            // be empty here; OnPickUp clears it before the building can be placed
                            // again.
                            m_mapWorkSpace.Add(key, ws);
                        }
                        
                    }
                    
                    // The first workspace creates the area and each later one adds its grid to it.
                    if(AreaWorkSpace == null)
                    {
                        AreaWorkSpace = (AreaBuildingWorkSpace)AreaMgr.Instance.CreateArea("BuildingWorkSpace", key, map);
                        AreaWorkSpace.Building = this;
                    }
                    else
                    {
                        AreaWorkSpace.AddGrid(key);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the grids but keeps the area object, so a later InitWorkSpace adds to it instead
        /// of creating a new one.
        /// </summary>
        private void RemoveWorkSpace()
        {
            if (AreaWorkSpace != null)
            {
                AreaWorkSpace.RemoveAllGrid();
            }
        }

        /// <summary>
        /// Collects the Npcs currently locking work spaces; locks held by plants or buildings are
        /// skipped.
        /// </summary>
        public List<Npc> NpcsInBuilding()
        {
            List<Npc> lis = new List<Npc>();
            foreach (KeyValuePair<int, BuildingWorkSpace> pair in m_mapWorkSpace)
            {
                Npc n = pair.Value.ThingLock as Npc;
                if (n != null)
                {
                    lis.Add(n);
                }
            }
            return lis;
        }

        // --------------------------------------------------
        public void SetWorkSpaceChair(int key, Thing t)
        {
            // Keys of 0 or less are ignored; any other key must be in the map or the indexer
            // throws KeyNotFoundException.
            if (key <= 0)
            {
                return;
            }
            m_mapWorkSpace[key].Chair = t;
        }
        // --------------------------------------------------
        public bool WorkSpaceHaveChair(int index)
        {
            if (index <= 0)
            {
                return false;
            }
            // A chair counts only while it still resolves and reports IsValid.
            return m_mapWorkSpace[index].Chair != null && m_mapWorkSpace[index].Chair.IsValid;
        }


        // --------------------------------------------------
        public void FixBed()
        {
            // Releases stale locks: an Npc whose InBuilding is no longer this building is freed
            // and WorkerCount lowered, as an unlock through LockWorkSpace would.
            foreach (KeyValuePair<int, BuildingWorkSpace> pair in m_mapWorkSpace)
            {
                BuildingWorkSpace ws = pair.Value;
                if (ws.ThingLock != null && ws.ThingLock.ThingType == g_emThingType.Npc)
                {
                    if ((ws.ThingLock as Npc).InBuilding != this)
                    {
                        ws.ThingLock = null;
                        WorkerCount--;
                    }
                }
            }
        }
        public bool CheckWorkSpaceOK()
        {
            // True when there are no spaces, or at least one space is free or held by an Npc;
            // false only when every space is blocked by a non-Npc thing such as the plants or
            // buildings that InitWorkSpace records.
            if (m_mapWorkSpace == null || m_mapWorkSpace.Count == 0)
            {
                return true;
            }
            foreach (KeyValuePair<int, BuildingWorkSpace> pair in m_mapWorkSpace)
            {
                BuildingWorkSpace ws = pair.Value;
                if (ws.ThingLock == null || ws.ThingLock.ThingType == g_emThingType.Npc)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns a free work-space key or -1. A full building (WorkerCount at MaxWorker, where 0
        /// means no cap) returns -1 at once. A free space with a chair is taken at once; one
        /// without is taken when check is true or on a 50% roll, and if every roll fails the last
        /// free key seen is returned. Example: A and B free without chairs and both rolls failing
        /// gives B.
        /// </summary>
        public int CheckWorkSpace(bool check = false)
        {
            int lockindex = -1;
            if (def.Building.MaxWorker > 0 && WorkerCount >= def.Building.MaxWorker)
            {
                return lockindex;
            }
            foreach (KeyValuePair<int, BuildingWorkSpace> pair in m_mapWorkSpace)
            {
                BuildingWorkSpace ws = pair.Value;
                //不替换了，已经到位的人就不动了
                if (ws.ThingLock == null || !ws.ThingLock.IsValid)
                {
                    lockindex = pair.Key;
                    if (ws.Chair != null)
                    {
                        return lockindex;
                    }
                    else if (check || World.RandomRate(0.5f))
                    {
                        return lockindex;
                    }
                }
            }
            return lockindex;
        }
        // --------------------------------------------------
        public override void OnSelected(bool select = true)
        {
            // The view is updated first; buildings with a TileID leave the highlight to the base
            // class and return.
            if(View != null)
            {
                View.OnSelected(select);
            }
            if (def.TileID != 0)
            {
                base.OnSelected(select);
                return;
            }
            if (select)
            {
                // The BuildingShow layer is cleaned first so tiles from an earlier selection do
                // not linger. Footprint grids, or just Key when GetObstacle is empty, get tile 2
                // in green; work-space grids outside the footprint get tile 3 in translucent white
                // when free or yellow when LockID is set.
                Color gingsGirdColor = new Color(0, 1f, 0, 0.5f);
                Color gingsGirdColor2 = Color.yellow;
                Color gingsGirdColor3 = new Color(1f, 1f, 1f, 0.5f);
                MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShow);
                List<int> mapping = GetObstacle();
                if (mapping.Count > 0)
                {
                    foreach (int key in mapping)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, key, 0, 2, g_emThingDir.Down, gingsGirdColor);
                    }
                }
                else
                    MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, Key, 0, 2, g_emThingDir.Down, gingsGirdColor);
                foreach (KeyValuePair<int, BuildingWorkSpace> pair in m_mapWorkSpace)
                {
                    if (!mapping.Contains(pair.Key))
                        MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, pair.Key, 0, 3, g_emThingDir.Down, pair.Value.LockID == 0 ? gingsGirdColor3 : gingsGirdColor2);
                }
            }
            else
            {
                MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShow);
            }
            // Set for both the highlight and the clear path; the TileID path returns earlier and
            // leaves it to the base call.
            IsSelected = select;
        }
        /// <summary>
        /// Grid position of the key plus the configured offset whose Index matches this space; the
        /// key must be in the map.
        /// </summary>
        public Vector3 GetWorkSpacePos(int key)
        {
            int index = m_mapWorkSpace[key].Index;
            Vector3 pos = GridMgr.Inst.Grid2Postion(key);
            if (def.Collider.WorkOffset != null)
            {
                //配置要调整位置
                ThingColliderData.WorkOffsetData v = def.Collider.WorkOffset.Find((ThingColliderData.WorkOffsetData data) => {
                    return data.Index == index;
                });
                if (v != null)
                {
                    pos += new Vector3(v.X, v.Y, v.Z);
                }
            }
            return pos;
        }
        /// <summary>
        /// Facing angle from the matching WorkOffset entry, or 0 when no entry matches or none is
        /// configured.
        /// </summary>
        public float GetWorkSpaceAng(int key)
        {
            int index = m_mapWorkSpace[key].Index;
            if (def.Collider.WorkOffset != null)
            {
                //配置要调整位置
                ThingColliderData.WorkOffsetData v = def.Collider.WorkOffset.Find((ThingColliderData.WorkOffsetData data) => {
                    return data.Index == index;
                });
                if (v != null)
                {
                    return v.Ang;
                }
            }
            return 0f;
        }
        public bool CheckWorkSpaceVaild(int key)
        {
            // True when the space is free: no lock, or a lock that is no longer valid. Unknown
            // keys make the indexer throw.
            return m_mapWorkSpace[key].ThingLock == null || !m_mapWorkSpace[key].ThingLock.IsValid;
        }
        public bool IsAnyWorkSpaceLock()
        {
            // Only Npc locks count; spaces blocked by plants or other buildings do not.
            foreach (KeyValuePair<int, BuildingWorkSpace> pair in m_mapWorkSpace)
            {
                Thing t = pair.Value.ThingLock;
                if(t != null && t.ThingType == g_emThingType.Npc)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The ID is resolved through ThingMgr first; the Thing overload reads its ThingType when
        /// it changes a lock, so the ID needs to resolve.
        /// </summary>
        public void LockWorkSpace(int id, int key, bool unlock = false)
        {
            Thing t = ThingMgr.Instance.FindThingByID(id);
            LockWorkSpace(t, key, unlock);
        } 
            // --------------------------------------------------
        public void LockWorkSpace(Thing t, int key, bool unlock = false)
        {
            // Ignored once this building is invalid, and for keys that are not work spaces.
            if (!IsValid)
            {
                return;
            }
            if (!m_mapWorkSpace.ContainsKey(key))
            {
                return;
            }
            // WorkerCount moves only when the lock really changes and only for Npcs. Example: an
            // Npc locks key 120, count goes to 1; the same Npc locks again, still 1; an unlock by
            // a different thing leaves the lock and the count as they are.
            if (unlock)
            {
                if (m_mapWorkSpace[key].ThingLock == t)
                {
                    m_mapWorkSpace[key].ThingLock = null;
                    if (t.ThingType == g_emThingType.Npc)
                    {
                        WorkerCount--;
                    }
                }
            }
            else
            {
                if(m_mapWorkSpace[key].ThingLock != t)
                {
                    m_mapWorkSpace[key].ThingLock = t;
                    if (t.ThingType == g_emThingType.Npc)
                    {
                        WorkerCount++;
                    }
                }
            }
        }

        // --------------------------------------------------
        public void AddMatNeed()
        {
            // No requests for buildings in the Init or Destroied state.
            if (BuildingState == g_emBuildingState.Init || BuildingState == g_emBuildingState.Destroied)
            {
                return;
            }
            // Requests the stuff amount after the material's GetCostCount adjustment plus each
            // listed cost item; OnBagItemChange advances the state as they arrive.
            ThingBeMadeData made = def.Building.BeMade;
            if (StuffDef != null)
            {
                int realcount = StuffDef.Item.BeMaterial.GetCostCount(made.CostStuffCount);
                Bag.AddBegItem(StuffDef.Name, realcount);
            }
            if (made.CostItems != null)
            {
                for (int i = 0; i < made.CostItems.Count; i++)
                {
                    ItemCostData cost = made.CostItems[i];
                    if (cost != null)
                    {
                        Bag.AddBegItem(cost.name, cost.count);
                    }
                }
            }
        }

        // --------------------------------------------------
        public void DoDismantle()
        {
            // Refunds apply only in state 6 or 7 with a positive RemovePriceFactor, each amount
            // rounded up: 10 stuff at factor 0.5 gives 5, and 3 of an item gives CeilToInt(1.5) =
            // 2. The building is removed either way.
            if ((int)BuildingState >= 6 && (int)BuildingState < 8 && def.Building.RemovePriceFactor > 0)
            {
                //回地面材料
                ThingBeMadeData made = def.Building.BeMade;
                if (StuffDef != null)
                {
                    int realcount = StuffDef.Item.BeMaterial.GetCostCount(made.CostStuffCount);
                    map.DropOriginalItems(StuffDef.Name, Mathf.CeilToInt(realcount* def.Building.RemovePriceFactor), Key,true,true);
                }
                if (made.CostItems != null)
                {
                    for (int i = 0; i < made.CostItems.Count; i++)
                    {
                        ItemCostData cost = made.CostItems[i];
                        map.DropItems(cost.name, null, Mathf.CeilToInt(cost.count* def.Building.RemovePriceFactor), Key, true, true);
                    }
                }
            }
            ThingMgr.Instance.RemoveThing(this);
        }

        // --------------------------------------------------
        void OnBagItemChange(ItemThing t, bool f)
        {
            // Any bag change during WaitMats moves to WaitingMats, and the second check runs in
            // the same call, so a change that also fills the last request goes straight on to
            // WaitBuild and queues Build.
            if (BuildingState == g_emBuildingState.WaitMats)
            {
                ChangeState(g_emBuildingState.WaitingMats);
            }
            if (BuildingState == g_emBuildingState.WaitingMats && !Bag.AngBegExist)
            {
                ChangeState(g_emBuildingState.WaitBuild);
                AddCommand("Build");
            }
        }

        // --------------------------------------------------
        void GetMatItemFinished(bool f)
        {
        }

        // --------------------------------------------------
        public override void Render(float dt)
        {
            // The view renders only while on the ground and not hidden; the helper renders in
            // every case.
            if (View != null && AtG && !IsHide)
            {
                View.Render(dt);
            }
            if(Helper != null)
            {
                Helper.OnRender(dt);
            }
        }

// --------------------------------------------------
protected override void OnPutToGround()
        {
            // While loading, the state comes from save data, so only a live placement decides how
            // construction starts; InitWorkSpace runs in both cases.
            if (!WorldMgr.Instance.IsLoading)
            {
                if (BuildingState != g_emBuildingState.Destroied)
                {
                    //需求新建的
                    if (BuildingState == g_emBuildingState.Init || def.Building.BeMade == null || ((GameMain.Instance.QuickBuild && BuildingState != g_emBuildingState.WaitMoveHere) || (def.Building.BeMade.CostStuffCount <= 0 && def.Building.BeMade.CostItems == null && def.Building.BeMade.WorkToMake == 0)))
                    {
                        // Finishes at once for the Init state, a def without BeMade, QuickBuild
                        // unless this is a move destination, or a recipe with no stuff, no items
                        // and zero work.
                        BuildFinish(true);
                    }
                    else if (BuildingState != g_emBuildingState.WaitMoveHere)
                    {
                        // With no materials but some work the bag is skipped and Build is queued
                        // at once; otherwise materials are requested. Both branches zero the work
                        // so Build starts with the material step.
                        if (def.Building.BeMade.CostStuffCount <= 0 && def.Building.BeMade.CostItems == null)
                        {
                            m_fBuildWorkValue = 0;
                            ChangeState(g_emBuildingState.WaitBuild);
                            AddCommand("Build");
                        }
                        else
                        {
                            m_fBuildWorkValue = 0;
                            ChangeState(g_emBuildingState.WaitMats);
                            AddMatNeed();
                        }
                    }
                }
            }
            InitWorkSpace();
        }

        // --------------------------------------------------
        protected override void OnPickUp()
        {
            // Virtual buildings only undo their tile effects, and only when not yet Working; they
            // skip the bag, rooms and work spaces entirely.
            if (IsVirtualBuilding)
            {
                if (BuildingState != g_emBuildingState.Working)
                {
                    //Floor
                    if (def.Building.IsRoof > 0)
                    {
                        // Clears the roof tile, then asks any real building on the same grid to
                        // redraw its own roof.
                        MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, Key, 0, 0);
                        //刷新插入
                        Thing t2 = map.Things.GetThingAtGrid(Key, g_emThingType.Building);
                        if (t2 != null)
                        {
                            t2.ShowRoof();
                        }
                    }
                    if (!string.IsNullOrEmpty(def.Building.FloorDefName))
                    {
                        TerrainDef origTile = map.Terrain.GetTerrain(Key);
                        // When the original terrain is not a floor (IsFloor below 0) the floor
                        // tile is just cleared; otherwise RefuseFloor is called on the terrain at
                        // Key.
                        if(origTile.IsFloor < 0)
                        {
                            MapRender.Instance.SetTileData(g_emTileMapType.Floor, Key, 0, 0);
                        }
                        else
                        {
                            map.Terrain.RefuseFloor(Key);
                        }
                    }
                    
                }
                return;
            }
            if (Helper != null)
            {
                Helper.OnPickUp();
            }
            if (Bag != null)
            {
                // Outstanding material requests are cancelled; the bag contents are dropped only
                // when BagDrop is set.
                Bag.RemoveBeg();
                if(def.Building.BagDrop > 0)
                {
                    Bag.DropAll();
                }
            }
            if ((int)BuildingState >= 6 && (int)BuildingState < 8)
            {
                // For state 6 or 7 the room around Key is rechecked, the life area removed, and
                // roof virtual buildings on Key are removed.
                map.CheckRoom(Key, false);

                RemoveLifeArea();

                //有地板，顺带移除屋顶
                List<BuildingThing> lisr = map.Things.GetVirtualBuildings(Key);
                if (lisr != null)
                {
                    // Iterates over a copy so removals do not touch the list being walked.
                    BuildingThing[] lisr2 = new BuildingThing[lisr.Count];
                    lisr.CopyTo(lisr2);
                    foreach (BuildingThing b in lisr2)
                    {
                        if (b.def.Building.IsRoof > 0)
                        {
                            ThingMgr.Instance.RemoveThing(b);
                        }
                    }
                }
                // Outside a room the building's own fengshui entry is removed here; inside one,
                // OnEnterRoom already removed it.
                if (AtRoom == null)
                {
                    SchoolMgr.Instance.RemoveUnitFengshui(ID);
                }
            }
            //工作站脱离
            List<Npc> lis = new List<Npc>();
            List<int> liski = new List<int>();
            // Npcs and their keys are gathered first so job interruption and NpcJumpOut run
            // outside this enumeration; NpcJumpOut needs the key present, so all of this comes
            // before Clear.
            foreach (KeyValuePair<int, BuildingWorkSpace> pair in m_mapWorkSpace)
            {
                if (pair.Value.ThingLock != null && pair.Value.ThingLock.ThingType == g_emThingType.Npc)
                {
                    lis.Add(pair.Value.ThingLock as Npc);
                    liski.Add(pair.Key);
                }
            }
            for (int i = 0; i < lis.Count; i++)
            {
                lis[i].JobEngine.InterruptJob("BuildingPickUp");
                NpcJumpOut(lis[i], liski[i]);
            }

            m_mapWorkSpace.Clear();
            //Destroy data
            RemoveWorkSpace();
            // Mirrors AddNewBuilding in BuildFinish: buildings in state 6 or 7 or in Init are
            // taken out of the warehouse count.
            if (((int)BuildingState >= 6 && (int)BuildingState < 8) || BuildingState == g_emBuildingState.Init)
            {
                //世界移除
                world.Warehouse.RemoveBuilding(def);
            }
            if (View != null)
            {
                View.PickUp();
            }
        }
        // --------------------------------------------------
        public override bool CheckWorkingAfterPutdown()
        {
            if (IsVirtualBuilding)
            {
                return false;
            }
            // Virtual buildings never count; others count in state 6 or 7 or while waiting to
            // move.
            return ((int)BuildingState >= 6 && (int)BuildingState < 8) || BuildingState == g_emBuildingState.WaitMove;
        }


        // --------------------------------------------------
        public bool CanWork()
        {
            // Requires being on the ground and exactly in the Working state.
            return AtG && BuildingState == g_emBuildingState.Working;
        }


        // --------------------------------------------------
        public void ChangeState(g_emBuildingState state)
        {
            // Setting the current state again is a no-op, so the view is not notified twice.
            if(BuildingState == state)
            {
                return;
            }
            BuildingState = state;
            if (View != null)
            {
                View.ChangeState(state);
            }
        }


        // --------------------------------------------------
        public bool Build(float WorkEfficiency, float dt,float sucess = 1)
        {
            // First call of a construction (work at 0): sums the Ling of every consumed material
            // into m_fBuildTempLing, records cost items in m_lisBuildTempCost, sets StuffCount,
            // then deletes all bag contents. The assertions require the bag to hold what was
            // requested.
            if (m_fBuildWorkValue == 0)
            {
                //开始建造
                m_fBuildTempLing = 0;
                ThingBeMadeData made = def.Building.BeMade;
                int lastnumber = 0;
                if (made.CostStuffCount > 0 && made.StuffCategories != null && made.StuffCategories.Count > 0)
                {
                    // StuffCount gets the same adjusted count that AddMatNeed requested.
                    int realcount = StuffDef.Item.BeMaterial.GetCostCount(made.CostStuffCount);
                    StuffCount = realcount;
                    List<ItemThing> lis = Bag.FindItem(StuffDef.Name, realcount, out lastnumber);
                    GException.G_Assert(lis != null, null);
                    for (int i = 0; i < lis.Count; i++)
                    {
                        m_fBuildTempLing += lis[i].LingV * lis[i].def.Item.BeMaterial.LingNumberRate;
                    }
                }
                if (made.CostItems != null)
                {
                    for (int i = 0; i < made.CostItems.Count; i++)
                    {
                        ItemCostData cost = made.CostItems[i];
                        List<ItemThing> lis = Bag.FindItem(cost.name, cost.count, out lastnumber);
                        GException.G_Assert(lis != null, null);
                        for (int j = 0; j < lis.Count; j++)
                        {
                            m_fBuildTempLing += lis[j].LingV * lis[j].def.Item.BeMaterial.LingNumberRate;
                            m_lisBuildTempCost.Add(new ItemGroup() { Name = lis[j].def.Name, Count = lis[j].Count });
                        }
                    }
                }
                Bag.DelAll();
            }

            // Required work scales with the material's WorktoBuildRate. Example: WorkToMake 100 at
            // rate 1.5 gives 150; efficiency 10 with dt 0.5 adds 5 per call, so BuildPercentage
            // reaches 1 after 30 calls.
            float worktomake = def.Building.BeMade.WorkToMake * (StuffDef != null ? StuffDef.Item.BeMaterial.WorktoBuildRate : 1);

            m_fBuildWorkValue += WorkEfficiency * dt;
            BuildPercentage = m_fBuildWorkValue / worktomake;
            if (BuildPercentage >= 1)
            {
                // The roll uses sucess as a probability. On failure the consumed materials are
                // gone, progress resets and the building returns to WaitMats with new requests;
                // true is returned either way once the work is done.
                if (World.RandomRate(sucess))
                {
                    BuildFinish();
                }
                else
                {
                    KLog.Log(KLogLevel.System, "Build Faild!");
                    BuildPercentage = 0;
                    m_fBuildWorkValue = 0;
                    ChangeState(g_emBuildingState.WaitMats);
                    if (View != null)
                    {
                        View.BuildFailed();
                    }
                    AddMatNeed();
                }
                return true;
            }
            return false;
        }

        protected override void OnAddHp(float value)
        {
            // A negative change that leaves HP below max queues one FixBuilding command unless one
            // already exists.
            if(value < 0 &&  Hp < MaxHp)
            {
                //修复
                AddCommandIfNotExist("FixBuilding");
            }
        }
        // --------------------------------------------------
        // 建成的瞬间
        public void BuildFinish(bool putdown = false)
        {
            // Floor buildings set the terrain at Key, passing StuffDef's name and the direction.
            if (!string.IsNullOrEmpty(def.Building.FloorDefName))
            {
                map.Terrain.SetTerrain(Key, TerrainMgr.Instance.GetTerraniDef(def.Building.FloorDefName), true, StuffDef.Name, Dir);
            }
            // Roofs attach to the building on Key, or else the plant there, storing this def and
            // the stuff name when InheritStuffTileID is set; otherwise a FillTarrain def converts
            // the terrain, and any other building removes plants from its footprint cells.
            if (def.Building.IsRoof > 0)
            {
                Thing t = map.Things.GetThingAtGrid(Key,g_emThingType.Building);
                if(t != null)
                {
                    t.RoofDef = def.Name;
                    if (def.Building.BeMade.InheritStuffTileID != 0)
                    {
                        t.RoofStuff = StuffDef.Name;
                    }
                    else
                    {
                        t.RoofStuff = null;
                    }
                    t.ShowRoof();
                }
                else
                {
                    t = map.Things.GetThingAtGrid(Key,g_emThingType.Plant);
                    if (t != null)
                    {
                        t.RoofDef = def.Name;
                        if (def.Building.BeMade.InheritStuffTileID != 0)
                        {
                            t.RoofStuff = StuffDef.Name;
                        }
                        else
                        {
                            t.RoofStuff = null;
                        }
                        t.ShowRoof();
                    }
                }

            }
            else if (!string.IsNullOrEmpty(def.Building.FillTarrain))
            {
                //转换一个地形
                map.Terrain.FullTerrain(Key, def.Building.FillTarrain);
            }
            else
            {
                List<int> mapleft = GetObstacle();
                if(mapleft != null)
                {
                    foreach (int c in mapleft)
                    {
                        Thing tcc = map.Things.GetThingAtGrid(c, g_emThingType.Plant);
                        if (tcc != null)
                        {
                            ThingMgr.Instance.RemoveThing(tcc);
                        }
                    }
                }
            }
            // Virtual buildings stop here: they become Working and, unless DontRemoveVirtual is
            // set, remove themselves, with QuickBuild also removing plants and items on the grid
            // through a copied list.
            if (IsVirtualBuilding)
            {
                //设定工作状态
                ChangeState(g_emBuildingState.Working);
                if (def.Building.DontRemoveVirtual <= 0)
                {
                    ThingMgr.Instance.RemoveThing(this);
                    if (GameMain.Instance.QuickBuild)
                    {
                        List<Thing> lisat = map.Things.GetThingsAtGrid(Key);
                        if (lisat != null)
                        {
                            List<Thing> clone = new List<Thing>(lisat);
                            foreach (Thing t in clone)
                            {
                                if(t.ThingType == g_emThingType.Plant || t.ThingType == g_emThingType.Item)
                                {
                                    ThingMgr.Instance.RemoveThing(t);
                                }
                            }
                        }
                    }
                }
                return;
            }

            if (def.Name == "FengShui")
            {
                UILogicMgr.Instance.ShowMiniHelp(9, true);
            }
            else if(def.Name == "RefiningCushion")
            {
                UILogicMgr.Instance.ShowMiniHelp(10, true);
            }
            else if (def.Name == "DanStove")
            {
                UILogicMgr.Instance.ShowMiniHelp(11, true);
            }
            if (world.NewBee && def.Name == "Well")
            {
                TeachMgr.Instance.FinishTask(4);
            }
            if (def.Building.ProduceKind != g_emProduceKind.None)
            {
                UILogicMgr.Instance.ShowMiniHelp(18, true);
            }

            // Without putdown the building leaves the map's thing registry here and is added back
            // below after its state changes.
            if (!putdown)
            {
                map.Things.RemoveThing(this);
            }

            if (!WorldMgr.Instance.IsLoading)
            {
                // Only live builds that are not in Init inherit from their materials, and the
                // temporary Ling and cost list are used once and then reset.
                if (BuildingState != g_emBuildingState.Init)
                {
                    int realcount = 0;
                    if (StuffDef != null)
                    {
                        realcount = StuffDef.Item.BeMaterial.GetCostCount(def.Building.BeMade.CostStuffCount);
                    }
                    InheritDataFromMade(StuffDef, realcount, m_fBuildTempLing, m_lisBuildTempCost);
                    m_fBuildTempLing = 0;
                    if (m_lisBuildTempCost != null)
                    {
                        m_lisBuildTempCost.Clear();
                        m_lisBuildTempCost = null;
                    }
                }
            }
  
            DoPreWorking();

            // Init buildings refresh their produce and drive machines through UpdateAfterMove.
            if (BuildingState == g_emBuildingState.Init)
            {
               if(ProduceMachine != null)
                {
                    ProduceMachine.UpdateAfterMove();
                }
               if(DriveMachine != null)
                {
                    DriveMachine.UpdateAfterMove();
                }
            }
            // Both branches end in Working; only a direct putdown from Init skips AddThing.
            if (!putdown || BuildingState != g_emBuildingState.Init)
            {
                ChangeState(g_emBuildingState.Working);
                map.Things.AddThing(this);
            }
            else
            {
                ChangeState(g_emBuildingState.Working);
            }


            // Marks the life area around Key; OnPickUp removes the same range for buildings in
            // state 6 or 7.
            AddLifeArea();

            if (Helper != null)
            {
                Helper.OnPutDown();
            }
            //刷新地图房间
            if (!WorldMgr.Instance.IsLoading)
            {
                map.CheckRoom(Key, true);
            }

            // Notifies the room containing Key, if there is one.
            AreaRoom roomdata = AreaMgr.Instance.CheckArea(Key, "Room") as AreaRoom;
            if (roomdata != null)
            {
                roomdata.OnBuildingFinished(Key, this);
            }
            
            // Counted in the warehouse here; OnPickUp takes it out again.
            world.Warehouse.AddNewBuilding(def);
            if (!WorldMgr.Instance.IsLoading)
            {
                ClearArea();
            }
        }

        /// <summary>
        /// Takes each footprint grid out of storage, plant and disciple plant zones; with
        /// QuickBuild it also removes plants and items on that grid, iterating over a copy of the
        /// list.
        /// </summary>
        private void ClearArea()
        {
            List<int> ks = GetObstacleKeys();
            foreach (int key in ks)
            {
                AreaBase ba = AreaMgr.Instance.CheckArea(key, "Storage");
                if (ba != null)
                {
                    ba.RemoveGrid(key);
                }
                ba = AreaMgr.Instance.CheckArea(key, "Plant");
                if (ba != null)
                {
                    ba.RemoveGrid(key);
                }
                ba = AreaMgr.Instance.CheckArea(key, "DisciplePlant");
                if (ba != null)
                {
                    ba.RemoveGrid(key);
                }
                //清理花草树木和物品
                if (GameMain.Instance.QuickBuild)
                {
                    List<Thing> lisat = map.Things.GetThingsAtGrid(key);
                    if (lisat != null)
                    {
                        List<Thing> clone = new List<Thing>(lisat);
                        foreach (Thing t in clone)
                        {
                            if (t.ThingType == g_emThingType.Plant || t.ThingType == g_emThingType.Item)
                            {
                                ThingMgr.Instance.RemoveThing(t);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds every node within range 5 of Key to the map's life area; the callback returns true
        /// for each node.
        /// </summary>
        private void AddLifeArea()
        {
            GridMgr.Inst.DoAroundKey(Key, 5, (int i,int node) => {
                map.AddLifeArea(node);
                return true;
            });
        }

        /// <summary>
        /// Undoes AddLifeArea over the same range around Key.
        /// </summary>
        private void RemoveLifeArea()
        {
            GridMgr.Inst.DoAroundKey(Key, 5, (int i, int node) => {
                map.RemoveLifeArea(node);
                return true;
            });
        }

        /// <summary>
        /// Finds a walkable grid touching the building from okey, or 0 when none exists or the room
        /// is not connected. Without footprint cells it paths to Key; otherwise each cell is tried
        /// and the end with the lowest squared distance plus 2 per thing on it wins. Example: an
        /// end at distance 9 with 2 things scores 13, one at 10 with none scores 10 and wins.
        /// </summary>
        public int GetWalkAbleTouchGrid(int okey, bool nobase = false, bool onlycheck= false, bool fogfind = true)
        {
            if(AtRoom != null && !AtRoom.IsConnected)
            {
                return 0;
            }
            List<int> mapping = GetObstacle();
            if (mapping == null || mapping.Count == 0)
            {
                // nobase selects ending by group instead of by radius, and onlycheck passes false
                // as the fourth CheckPath argument.
                int okeyt1 = map.CheckPath(okey, Key, nobase?g_emPathEndMode.Path_EndByGroup:g_emPathEndMode.Path_EndByRadius, !onlycheck, fogfind);
                if (okeyt1 > 0)
                {
                    return okeyt1;
                }
                return 0;
            }
            else
            {
                int tryednum = 0;
                float tryed = float.MaxValue;
                for (int i = 0; i < mapping.Count; i++)
                {
                    int node = mapping[i];
                    int okeyt1 = map.CheckPath(okey, node,nobase?g_emPathEndMode.Path_EndByGroup:g_emPathEndMode.Path_EndByRadius, !onlycheck, fogfind);
                    if (okeyt1 != 0)
                    {
                        // A check-only call, or an end on okey itself, returns the first hit
                        // without comparing scores.
                        if(onlycheck || okeyt1 == okey)
                        {
                            //不需要比较直接返回
                            return okeyt1;
                        }
                        int newvalue = GridMgr.Inst.sqrDistance(okey, okeyt1);
                        List<Thing> lis = map.Things.GetThingsAtGrid(okeyt1);
                        if (lis != null)
                        {
                            newvalue += lis.Count * 2;
                        }
                        if (newvalue < tryed)
                        {
                            tryed = newvalue;
                            tryednum = okeyt1;
                        }
                    }
                }
                return tryednum;
            }
        }

        /// <summary>
        /// Averages the map's element power for this building's element over m_lisLastObstacle, or
        /// takes Key alone when that list is empty. Returns 1 off the ground, for element None, or
        /// with NoFengshui. Example: powers 1, 2, 3 and 2 over four cells give 8 / 4 = 2.
        /// </summary>
        public float CalculateFengshui()
        {
            float value = 1;
            g_emElementKind tobecalc = ElementKind;
            if (AtG && tobecalc != g_emElementKind.None && def.Building.NoFengshui <= 0)
            {
                float flag = 0;
                if (m_lisLastObstacle != null && m_lisLastObstacle.Count > 0)
                {
                    foreach (int i in m_lisLastObstacle)
                    {
                        flag += map.GetElementPower(i, tobecalc);
                    }
                }
                else
                {
                    flag += map.GetElementPower(Key, tobecalc);
                }
                // Max(1, ...) keeps the single-Key case from dividing by zero.
                value = flag / Mathf.Max(1, (m_lisLastObstacle != null ? m_lisLastObstacle.Count : 0) * 1.0f);
            }
            return value;
        }
        // --------------------------------------------------
        protected override void OnStep(float dt)
        {
            // The bag steps in every state; produce, drive and fengshui only while Working, and
            // the helper always.
            Bag.Step(dt);
            if (BuildingState == g_emBuildingState.Working)
            {
                if (ProduceMachine != null)
                {
                    ProduceMachine.Step(dt);
                }
                if (DriveMachine != null)
                {
                    DriveMachine.Step(dt);
                }
                if (def.Building.NoFengshui <= 0)
                {
                    float oldvalue = FengShuiValue;
                    FengShuiValue = CalculateFengshui();
                    // Room and school data are pushed only when the value changes, so a stable
                    // building costs only the calculation.
                    if (oldvalue != FengShuiValue)
                    {
                        if (AtRoom != null)
                        {
                            AtRoom.UpdateData(1);
                        }
                        SchoolMgr.Instance.SetUnitFengshui(ID, FengShui);
                    }
                }
            }
            if (Helper != null)
            {
                Helper.OnStep(dt);
            }
        }

        // --------------------------------------------------
        public override void OnRot(g_emThingDir dir)
        {
            if (View != null)
            {
                // After rotating, the building is drawn again with frist false.
                View.Rot(dir);
                OnDraw(false);
            }
        }

        // --------------------------------------------------
        protected override void OnDeath(g_emDamageSource source)
        {
            // Key is read before base.OnDeath runs, and that saved value places the replacement
            // building, which is created from the same def, stuff, direction and camp and records
            // the damage source.
            int key = Key;
            Bag.RemoveBeg();
            Bag.DelAll();
            base.OnDeath(source);

            BuildingThing b = ThingMgr.Instance.AddBuildingThing(0, def.Name, map, StuffDef != null ? StuffDef.Name : null, Dir, Camp);
            b.DieSource = source;
            b.SetPostion(key);
        }

        // --------------------------------------------------
        protected override void OnDestroy()
        {
            // Cancels material requests and deletes the bag contents, as OnDeath does before its
            // base call.
            Bag.RemoveBeg();
            Bag.DelAll();
        }
        // --------------------------------------------------
        public override void OnDraw(bool frist)
        {
            // The view is created on first draw with a valid Key, from the def's prefab when that
            // resource path exists or the generic template otherwise, then set to the current
            // state.
            if (Key > 0 && View == null)
            {
                string path = "Building/BuildingTemplate";
                if (!string.IsNullOrEmpty(def.Building.Perfab) && ResourceLoader.Inst.CheckPath(def.Building.Perfab))
                {
                    path = def.Building.Perfab;
                }
                GameObject o = ResourceLoader.Inst.NewGameObject(path);
                View = o.GetComponent<BuildingView>();
                View.Init(this);
                View.Enter();
                View.ChangeState(BuildingState);
            }
            if (View != null)
            {
                // The view position is refreshed on every draw call.
                View.SetPostion(Pos);
            }
            if (Helper != null)
            {
                Helper.OnDraw(frist);
            }
        }

        public override void OnShowRoof(bool v)
        {
            if (View != null)
            {
                View.OnShowRoof(v);
            }
        }
        // --------------------------------------------------
        public override void OnClearDraw()
        {
            //有些是从道具转换过来的，看清是不是没地图
            if (Key > 0 && View != null)
            {
                // The reference is cleared after Leave so the next OnDraw builds a fresh view.
                View.Leave();
                View = null;
            }
        }

        // --------------------------------------------------
        public override string GetDebugLog()
        {
            string basic = base.GetDebugLog();
            // Appends the lifecycle state to the base debug text.
            return basic + string.Format("\nState:{0}", BuildingState);
        }

    }
}
