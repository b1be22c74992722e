/*
 * Keeps a zone made of map grid keys, saved with Json.NET, and when a space definition name is
 * given it places one space thing on each grid so that items (storage zones) or plants (plant
 * zones) standing there get bound to it. Grids are added and removed only through AddGrid and
 * RemoveGrid, which call the owner's callbacks and the virtual hooks; while foreaching is true
 * these requests are queued and DoForeachAdd replays them later. ThingEnter and ThingLeave send
 * arriving and leaving things to subclass hooks, and buildings decide whether a grid's space
 * counts as free. A new zone needs the constructor and then Init; a loaded one needs LoadInit,
 * AfterLoad and AfterLoad2, in that order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 区域：一组格子。带格位定义的区域（仓库、农田）每格有一个格位物体，放在格上的物品或植物归到格位上
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class AreaBase
    {
        [JsonProperty]
        public int ID;
        [JsonProperty]
        [JsonConverter(typeof(JsonConver.AreaDefConverter))]
        public AreaTypeDef def;
        [JsonProperty]
        public string Name;
        [JsonProperty]
        public List<int> m_lisGrids = new List<int>();
        [JsonProperty]
        public Color ShowColor = Color.clear;

        [JsonIgnore]
        [NonSerialized]
        public List<SpaceThing> m_lisSpace = new List<SpaceThing>();
        [JsonIgnore]
        [NonSerialized]
        public List<SpaceThing> m_lisFreeSpace = new List<SpaceThing>();
        [JsonIgnore]
        [NonSerialized]
        public bool NeedUpdate;
        [JsonIgnore]
        [NonSerialized]
        public bool foreaching;
        [JsonIgnore]
        [NonSerialized]
        protected bool HasHUD;

        [JsonIgnore]
        [NonSerialized]
        private string m_sSpaceDef;
        [JsonIgnore]
        [NonSerialized]
        private Action<AreaBase, int> m_fAddGrid;
        [JsonIgnore]
        [NonSerialized]
        private Action<AreaBase, int, bool> m_fRemoveGrid;
        [JsonIgnore]
        [NonSerialized]
        private List<KeyValuePair<int, bool>> m_lisForeachOps = new List<KeyValuePair<int, bool>>();
        [JsonIgnore]
        [NonSerialized]
        private bool m_bShowing;
        [JsonIgnore]
        [NonSerialized]
        private ThingHUD m_cHud;

        [JsonIgnore]
        public Map map
        {
            get { return World.Instance.map; }
        }

        protected virtual int TiledID
        {
            get { return -1; }
        }

        public AreaBase(string spacedef)
        {
            m_sSpaceDef = spacedef;
            // Zones without a space definition have no spaces, so nothing per space needs
            // updating.
            NeedUpdate = !string.IsNullOrEmpty(spacedef);
        }

        public void Init(AreaTypeDef _def, int id, Action<AreaBase, int> add, Action<AreaBase, int, bool> remove)
        {
            def = _def;
            ID = id;
            m_fAddGrid = add;
            m_fRemoveGrid = remove;
            OnInit(def);
            CreateHUD();
        }

        /// <summary>
        /// Load path, used instead of Init because ID, def and the grids come from the save. It
        /// only restores the callbacks and creates again any unsaved list that is null; AfterLoad
        /// creates the HUD.
        /// </summary>
        public void LoadInit(Action<AreaBase, int> add, Action<AreaBase, int, bool> remove)
        {
            m_fAddGrid = add;
            m_fRemoveGrid = remove;
            if (m_lisSpace == null)
            {
                m_lisSpace = new List<SpaceThing>();
            }
            if (m_lisFreeSpace == null)
            {
                m_lisFreeSpace = new List<SpaceThing>();
            }
            if (m_lisForeachOps == null)
            {
                m_lisForeachOps = new List<KeyValuePair<int, bool>>();
            }
            OnInit(def);
        }

        public void ChangeName(string name)
        {
            Name = name;
            // Listeners receive the zone itself, so they can read the new Name.
            EventMgr.Instance.EventTrigger(g_emEvent.AreaUpdate, null, this);
        }

        public void AddGrid(int key)
        {
            // The request is only queued here; checks and effects happen when DoForeachAdd replays
            // it.
            if (foreaching)
            {
                m_lisForeachOps.Add(new KeyValuePair<int, bool>(key, true));
                return;
            }
            // Invalid keys and keys already in the zone are ignored, so adding twice has no
            // effect.
            if (!GridMgr.Inst.KeyVaild(key) || m_lisGrids.Contains(key))
            {
                return;
            }
            m_lisGrids.Add(key);
            // The owner's callback runs before the space exists and before OnAddGird.
            if (m_fAddGrid != null)
            {
                m_fAddGrid(this, key);
            }
            if (!string.IsNullOrEmpty(m_sSpaceDef))
            {
                SpaceThing st = ThingMgr.Instance.AddSpaceThing(key, m_sSpaceDef, map);
                AddSpace(st);
            }
            OnAddGird(key);
            //格位收下格上已有的物品、植物；其他区域自己在 OnAddGird 里处理格上已有的东西
            List<Thing> ts = map.Things.GetThingsAtGrid(key);
            if (ts != null && !string.IsNullOrEmpty(m_sSpaceDef))
            {
                // Loops over a copy, so changes to the map's list during ThingEnter cannot break
                // the loop.
                foreach (Thing t in new List<Thing>(ts))
                {
                    ThingEnter(key, t);
                }
            }
            if (m_bShowing)
            {
                ShowGrid(key, true);
            }
        }

        private void AddSpace(SpaceThing st)
        {
            // Index is the list position when added; for example the third space gets 2.
            st.Index = m_lisSpace.Count;
            m_lisSpace.Add(st);
            // A space only counts as free when its grid has no building.
            if (map.Things.GetThingAtGrid(st.Key, g_emThingType.Building) == null)
            {
                m_lisFreeSpace.Add(st);
            }
        }

        public void RemoveGrid(int key)
        {
            if (foreaching)
            {
                m_lisForeachOps.Add(new KeyValuePair<int, bool>(key, false));
                return;
            }
            // Keys not in the zone are ignored. The steps below run while the key is still in
            // m_lisGrids, so OnRemoveGird can still see it.
            if (!m_lisGrids.Contains(key))
            {
                return;
            }
            OnRemoveGird(key);
            // NPCs standing on the grid get both leave hooks, the same as walking out of the zone.
            List<Npc> ns = map.Things.GetNpcByKey(key);
            if (ns != null)
            {
                foreach (Npc n in new List<Npc>(ns))
                {
                    NpcLeaveArea(n, key);
                }
            }
            SpaceThing st = m_lisSpace.Find(s => s.Key == key);
            if (st != null)
            {
                m_lisSpace.Remove(st);
                m_lisFreeSpace.Remove(st);
                Thing cur = st.CurThing;
                // The thing is unbound only when it is bound to this space, then the space thing
                // itself is destroyed.
                if (cur != null && cur.SpaceThing == st)
                {
                    cur.SpaceThing = null;
                }
                ThingMgr.Instance.RemoveThing(st, true);
            }
            if (m_bShowing)
            {
                ShowGrid(key, false);
            }
            m_lisGrids.Remove(key);
            if (m_fRemoveGrid != null)
            {
                // The flag is true when this call removed the last grid, for example removing the
                // only grid of a one-grid zone.
                m_fRemoveGrid(this, key, m_lisGrids.Count == 0);
            }
        }

        public void RemoveAllGrid()
        {
            // Loops over a copy because RemoveGrid changes m_lisGrids. While foreaching is set,
            // every key is only queued.
            foreach (int key in new List<int>(m_lisGrids))
            {
                RemoveGrid(key);
            }
        }

        public void DoForeachAdd()
        {
            if (m_lisForeachOps.Count == 0)
            {
                return;
            }
            // The queue is copied and cleared first, so a replayed request that gets queued again
            // goes into a fresh list. Order is kept, so an add and then a remove of the same key
            // ends with the key gone.
            var ops = new List<KeyValuePair<int, bool>>(m_lisForeachOps);
            m_lisForeachOps.Clear();
            foreach (var op in ops)
            {
                if (op.Value)
                {
                    AddGrid(op.Key);
                }
                else
                {
                    RemoveGrid(op.Key);
                }
            }
        }

        /// <summary>
        /// 物体来到区域内的格子：建筑通知；物品、植物归入该格的格位
        /// </summary>
        public void ThingEnter(int key, Thing t)
        {
            // Space and CMD things never count as arrivals.
            if (t.ThingType == g_emThingType.Space || t.ThingType == g_emThingType.CMD)
            {
                return;
            }
            if (t.ThingType == g_emThingType.Building)
            {
                // The grid's space stops being free, but the building still reaches OnThingEnter
                // further down.
                SpaceThing bs = m_lisSpace.Find(s => s.Key == key);
                if (bs != null)
                {
                    m_lisFreeSpace.Remove(bs);
                }
                OnBuildingEnter(key, (BuildingThing)t);
            }
            else if ((t.ThingType == g_emThingType.Item && def.IsStorage > 0) || (t.ThingType == g_emThingType.Plant && def.IsPlant > 0))
            {
                //仓库的格位收物品，农田的格位收植物
                SpaceThing st = m_lisSpace.Find(s => s.Key == key);
                // Binds only when the thing is unbound and really sits on this key, so a thing
                // already held by a space is not taken over.
                if (st != null && t.SpaceThing == null && t.Key == key)
                {
                    st.BindThing(t);
                }
            }
            if (t.ThingType == g_emThingType.Npc)
            {
                // Returns so that OnThingEnter is not called a second time; the default OnNpcEnter
                // calls it itself.
                OnNpcEnter(key, (Npc)t);
                return;
            }
            OnThingEnter(key, t);
        }

        public void ThingLeave(int key, Thing t)
        {
            if (t.ThingType == g_emThingType.Space || t.ThingType == g_emThingType.CMD)
            {
                return;
            }
            if (t.ThingType == g_emThingType.Building)
            {
                SpaceThing bs = m_lisSpace.Find(s => s.Key == key);
                // The check stops the same space from being added to the free list twice.
                if (bs != null && !m_lisFreeSpace.Contains(bs))
                {
                    m_lisFreeSpace.Add(bs);
                }
                OnBuildingLeave(key, (BuildingThing)t);
            }
            if (t.ThingType == g_emThingType.Npc)
            {
                OnNpcLeave(key, (Npc)t);
                return;
            }
            OnThingLeave(key, t);
        }

        /// <summary>
        /// An NPC entering the zone gets both the per-grid hook and the zone hook.
        /// </summary>
        public void NpcEnterArea(Npc npc, int key)
        {
            OnNpcEnter(key, npc);
            OnNpcEnterArea(npc, key);
        }

        public void NpcLeaveArea(Npc npc, int key)
        {
            OnNpcLeave(key, npc);
            OnNpcLeaveArea(npc, key);
        }

        /// <summary>
        /// 区域内一个能走到的随机格子
        /// </summary>
        public int RandomGridWableAble(Npc npc)
        {
            // Returns 0 both for an empty zone and when no grid qualifies.
            if (m_lisGrids.Count == 0)
            {
                return 0;
            }
            // The scan starts at a random position and wraps around, so each grid is tested at
            // most once; with 5 grids and start 3 the order is 3, 4, 0, 1, 2.
            int start = World.RandomRange(0, m_lisGrids.Count);
            for (int i = 0; i < m_lisGrids.Count; i++)
            {
                int key = m_lisGrids[(start + i) % m_lisGrids.Count];
                if (!map.CheckGridWalkAble(key))
                {
                    continue;
                }
                // With a null npc only walkability is checked; a path result of 0 or less counts
                // as unreachable.
                if (npc != null && map.CheckPath(npc, key, g_emPathEndMode.OnPos) <= 0)
                {
                    continue;
                }
                return key;
            }
            return 0;
        }

        public int RandomGrid()
        {
            if (m_lisGrids.Count == 0)
            {
                return 0;
            }
            return m_lisGrids[World.RandomRange(0, m_lisGrids.Count)];
        }

        public void AfterLoad()
        {
            //格位物体由物体存档恢复，这里重新挂上
            if (!string.IsNullOrEmpty(m_sSpaceDef))
            {
                // Rebuilds the space lists from the grids. A space thing already on the grid is
                // reused only when its definition name matches; otherwise a new one is created.
                m_lisSpace.Clear();
                m_lisFreeSpace.Clear();
                foreach (int key in m_lisGrids)
                {
                    SpaceThing st = map.Things.GetThingAtGrid(key, g_emThingType.Space) as SpaceThing;
                    if (st == null || st.def.Name != m_sSpaceDef)
                    {
                        st = ThingMgr.Instance.AddSpaceThing(key, m_sSpaceDef, map);
                    }
                    // AddSpace works out again whether each space is free, based on the buildings
                    // loaded on its grid.
                    AddSpace(st);
                }
            }
            OnAfterLoad();
            CreateHUD();
        }

        public void AfterLoad2()
        {
            OnAfterLoad2();
        }

        public virtual void Step(float dt)
        {
            if (m_lisSpace.Count == 0)
            {
                return;
            }
            // Loops over a copy so that SpaceStep can change m_lisSpace; spaces that are no longer
            // valid are skipped.
            foreach (SpaceThing st in new List<SpaceThing>(m_lisSpace))
            {
                if (st.IsValid)
                {
                    SpaceStep(dt, st);
                }
            }
        }

        public virtual void SpaceStep(float dt, SpaceThing t)
        {
        }

        /// <summary>
        /// 在地图上标出区域的格子
        /// </summary>
        public virtual void Show(bool show, bool clean = true)
        {
            if (MapRender.Instance == null)
            {
                return;
            }
            // Cleaning wipes the whole SelectUI layer, marks of other zones included, before this
            // zone is drawn.
            if (clean)
            {
                MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            }
            m_bShowing = show;
            if (ShowColor == Color.clear)
            {
                ShowColor = UnityEngine.Random.ColorHSV();
            }
            foreach (int key in m_lisGrids)
            {
                ShowGrid(key, show);
            }
        }

        private void ShowGrid(int key, bool show)
        {
            if (MapRender.Instance == null)
            {
                return;
            }
            // Shown grids get TiledID and hidden ones get 0; the colour is only set when showing.
            MapRender.Instance.SetTileData(g_emTileMapType.SelectUI, key, 0, show ? TiledID : 0, g_emThingDir.Down);
            if (show)
            {
                MapRender.Instance.SetTileColor(g_emTileMapType.SelectUI, key, 0, ShowColor);
            }
        }

        private void CreateHUD()
        {
            // Makes the HUD at most once, only when a subclass sets HasHUD and the game window
            // exists.
            if (!HasHUD || m_cHud != null || Wnd_GameMain.Instance == null)
            {
                return;
            }
            m_cHud = Wnd_GameMain.Instance.CreateThingHUD(null, this);
        }

        public virtual void OnRemove()
        {
            if (m_cHud != null && Wnd_GameMain.Instance != null)
            {
                Wnd_GameMain.Instance.RemoveHUD(m_cHud);
            }
            // The reference is cleared even when the window is gone, so the zone no longer holds
            // the HUD.
            m_cHud = null;
        }

        protected virtual void OnInit(AreaTypeDef def)
        {
        }

        protected virtual void OnAfterLoad()
        {
        }

        protected virtual void OnAfterLoad2()
        {
        }

        protected virtual void OnAddGird(int key)
        {
        }

        protected virtual void OnRemoveGird(int key)
        {
        }

        protected virtual void OnThingEnter(int key, Thing thing)
        {
        }

        protected virtual void OnThingLeave(int key, Thing thing)
        {
        }

        protected virtual void OnBuildingEnter(int key, BuildingThing thing)
        {
        }

        protected virtual void OnBuildingLeave(int key, BuildingThing thing)
        {
        }

        protected virtual void OnNpcEnter(int key, Npc thing)
        {
            // By default NPC arrival and departure go to the general thing hooks.
            OnThingEnter(key, thing);
        }

        protected virtual void OnNpcLeave(int key, Npc thing)
        {
            OnThingLeave(key, thing);
        }

        protected virtual void OnNpcEnterArea(Npc npc, int key)
        {
        }

        protected virtual void OnNpcLeaveArea(Npc npc, int key)
        {
        }
    }
}
