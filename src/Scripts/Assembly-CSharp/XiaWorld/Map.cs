using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    /// <summary>
    /// 一张地图：格子上的地形、物体、通行代价与各种环境数据，以及寻路
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class Map
    {
        /// <summary>
        /// A cell whose summed walk cost reaches this value is blocked. Any lower cost stays
        /// walkable and is added to the A* step cost.
        /// </summary>
        public const int BlockCost = 100;

        [JsonProperty]
        public int Size { get; private set; }
        [JsonProperty]
        public string Seed;
        [JsonProperty]
        public string BiomeName;
        [JsonProperty]
        public TerrainData Terrain { get; private set; }
        [JsonProperty]
        public LingMapData Ling { get; private set; }
        [JsonProperty]
        public SnowMapData Snow { get; private set; }
        [JsonProperty]
        public SpreadMapData Spread { get; private set; }
        [JsonProperty]
        public int BornCenter;
        [JsonProperty]
        public List<int> BornSpace = new List<int>();
        [JsonProperty]
        public int FirecrackerCount { get; private set; }
        [JsonProperty]
        private Dictionary<int, float> m_mapWorldProperty = new Dictionary<int, float>();
        [JsonProperty]
        private Dictionary<int, float> m_mapFertilityAddtion = new Dictionary<int, float>();
        [JsonProperty]
        private Dictionary<int, int> m_mapHotPoints = new Dictionary<int, int>();
        [JsonProperty]
        private List<AnimalCallData> m_lisAnimalCalls = new List<AnimalCallData>();

        public class AnimalCallData
        {
            public string Race;
            public int Key;
            public float Time;
        }

        public World World { get; set; }
        public ThingsData Things { get; private set; }
        public EffectMapData Effect { get; private set; }
        public PathFlagData pathTouch { get; private set; }
        public PathFlagData pathTouchFog { get; private set; }

        public GridManagerEx<LingMapData.LQData> GDM
        {
            get { return Ling.GDM; }
        }

        private BiomeDef m_cBiomedef;
        public BiomeDef Biomedef
        {
            get
            {
                // The lookup runs only while the cache is empty. SetBiome clears the cache so the
                // next read loads the new def.
                if (m_cBiomedef == null && !string.IsNullOrEmpty(BiomeName))
                {
                    m_cBiomedef = BiomenMgr.Instance.GetBiomenDef(BiomeName);
                }
                return m_cBiomedef;
            }
        }

        private int[] m_WalkCost;
        private float[] m_Beauty;
        private Dictionary<int, int> m_mapLifeArea = new Dictionary<int, int>();
        private HashSet<int> m_setWalkCache = new HashSet<int>();
        private bool m_bRenderInited;

        public Map()
        {
        }

        public Map(int size)
        {
            Size = size;
            GridMgr.Inst.Init(size);
            Terrain = new TerrainData();
            Terrain.Init(size, size);
            Ling = new LingMapData();
            Snow = new SnowMapData();
            Spread = new SpreadMapData();
            InitRuntime();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Keys are only meaningful after the grid is sized, so this runs before anything
            // below. Sections absent from the saved data come back null and are created fresh
            // before InitRuntime calls Init on them.
            GridMgr.Inst.Init(Size);
            if (Ling == null)
            {
                Ling = new LingMapData();
            }
            if (Snow == null)
            {
                Snow = new SnowMapData();
            }
            if (Spread == null)
            {
                Spread = new SpreadMapData();
            }
            InitRuntime();
        }

        private void InitRuntime()
        {
            // Walk cost and beauty are not serialized. They start at zero here, and everything
            // feeding them has to add its share again.
            int count = Size * Size;
            m_WalkCost = new int[count];
            m_Beauty = new float[count];
            Things = new ThingsData(this);
            Effect = new EffectMapData(Size, Size);
            pathTouch = new PathFlagData(this, false);
            pathTouchFog = new PathFlagData(this, true);
            Ling.Init(this);
            Snow.Init(this);
            Spread.Init(this);
        }

        /// <summary>
        /// 种子字符串的稳定散列（生成地图用）
        /// </summary>
        public int GetSeedValue()
        {
            int h = 17;
            if (!string.IsNullOrEmpty(Seed))
            {
                foreach (char c in Seed)
                {
                    // Integer overflow wraps, so the hash is the same on every run, unlike
                    // string.GetHashCode. For example, "ab" gives 17*31+97=624, then
                    // 624*31+98=19442. A null or empty seed gives 17.
                    h = h * 31 + c;
                }
            }
            return h;
        }

        public void SetBiome(string name)
        {
            BiomeName = name;
            m_cBiomedef = null;
        }

        public void AfterInit()
        {
            // Marks both connectivity tables dirty so they are rebuilt from the new walk costs.
            pathTouch.SetDirty();
            pathTouchFog.SetDirty();
        }

        public void AfterLoad()
        {
            Terrain.AfterLoad();
            pathTouch.SetDirty();
            pathTouchFog.SetDirty();
        }

        /// <summary>
        /// 表现初始化（只做一次），画出地形
        /// </summary>
        public void InitRender()
        {
            // The flag is set only once MapRender exists, so an early call without a renderer does
            // not block a later one.
            if (m_bRenderInited || MapRender.Instance == null)
            {
                return;
            }
            m_bRenderInited = true;
            MapRender.Instance.Init(Biomedef, Size);
        }

        public void Draw()
        {
            InitRender();
            if (MapRender.Instance != null)
            {
                MapRender.Instance.DrawTerrain(this, Terrain);
            }
        }

        public void Step(float dt)
        {
            Ling.Step(dt);
            Snow.Step(dt);
            Spread.Step(dt);
            StepAnimalCalls();
        }

        public void Destroy()
        {
            Things = null;
            m_WalkCost = null;
            m_Beauty = null;
        }

        #region 格子
        public bool KeyVaild(int key)
        {
            return GridMgr.Inst.KeyVaild(key);
        }

        public bool CheckKeyVaild(int key)
        {
            return KeyVaild(key);
        }
        #endregion

        #region 通行
        public void AddNodeWalkCost(int key, int v)
        {
            if (!KeyVaild(key) || v == 0)
            {
                return;
            }
            // Only crossing BlockCost changes which cells connect, so the connectivity flags are
            // marked dirty only then. Costs are additive, so several things on one cell stack.
            bool was = m_WalkCost[key] < BlockCost;
            m_WalkCost[key] += v;
            bool now = m_WalkCost[key] < BlockCost;
            if (was != now)
            {
                pathTouch.SetDirty();
                pathTouchFog.SetDirty();
            }
        }

        public int GetNodeWalkCost(int key, bool fog = false)
        {
            if (!KeyVaild(key))
            {
                // Invalid keys report as blocked.
                return BlockCost;
            }
            int cost = m_WalkCost[key];
            if (fog && IsInDark(key))
            {
                //黑暗中的格子按最普通的地面估计
                return 1;
            }
            return cost;
        }

        public bool CheckDatakeyWalkAble(int key)
        {
            return KeyVaild(key) && m_WalkCost[key] < BlockCost;
        }

        public bool CheckDatakeyWalkAbleFog(int key)
        {
            return KeyVaild(key) && (m_WalkCost[key] < BlockCost || IsInDark(key));
        }

        /// <summary>
        /// fog 为 true 时，迷雾中的格子视为可走（没见过的地方先当能走）
        /// </summary>
        public bool CheckGridWalkAble(int key, bool fog = false)
        {
            if (fog)
            {
                return CheckDatakeyWalkAbleFog(key);
            }
            return CheckDatakeyWalkAble(key);
        }

        /// <summary>
        /// 常有人站的格子：在寻找空地时优先避开
        /// </summary>
        public void AddWalkAbleCache(int key)
        {
            if (KeyVaild(key))
            {
                m_setWalkCache.Add(key);
            }
        }

        public int GetWalkableAround(int key, int r = 5, bool checkpath = false, int disr = 0, Func<int, bool> con = null)
        {
            if (!KeyVaild(key))
            {
                return 0;
            }
            // Callback indices below (2*disr+1)^2 are skipped. For example, disr 1 skips indices
            // 0–8 and disr 2 skips 0–24.
            int start = disr > 0 ? (2 * disr + 1) * (2 * disr + 1) : 0;
            int rs = 0;
            GridMgr.Inst.DoAroundKey(key, r, (i, node) =>
            {
                if (i < start || !CheckGridWalkAble(node))
                {
                    return true;
                }
                if (con != null && !con(node))
                {
                    return true;
                }
                // The centre cell needs no path check. The result stays 0 when no cell passes.
                if (checkpath && node != key && CheckPath(key, node, g_emPathEndMode.OnPos) <= 0)
                {
                    return true;
                }
                rs = node;
                return false;
            });
            return rs;
        }

        /// <summary>
        /// 最近的一个没有物品、可走的格子
        /// </summary>
        public int GetFreeKey(int key, int r = 10)
        {
            int rs = 0;
            GridMgr.Inst.DoAroundKey(key, r, (i, node) =>
            {
                if (!CheckGridWalkAble(node) || Things.GetThingAtGrid(node, g_emThingType.Item) != null || Things.GetThingAtGrid(node, g_emThingType.Building) != null)
                {
                    return true;
                }
                rs = node;
                return false;
            });
            return rs;
        }

        public int CheckPath(Thing from, int to, g_emPathEndMode mode = g_emPathEndMode.Touch, bool checkdis = false, bool fog = false)
        {
            if (from == null)
            {
                return 0;
            }
            Npc npc = from as Npc;
            if (npc != null && npc.IsFlying)
            {
                // Flying NPCs skip walls and connectivity, so any valid target counts as
                // reachable.
                return KeyVaild(to) ? to : 0;
            }
            // A squared distance of 2500 is 50 cells. Farther targets are refused without
            // searching.
            if (checkdis && GridMgr.Inst.sqrDistance(from.Key, to) > 2500)
            {
                return 0;
            }
            return CheckPath(from.Key, to, mode, fog);
        }

        public int CheckPath(int from, int to, g_emPathEndMode mode = g_emPathEndMode.Touch, bool fog = false)
        {
            return CheckPath(from, to, mode, false, fog);
        }

        /// <summary>
        /// 能否从 from 走到 to（按结束方式）：能则返回最后站的格子，不能返回 0
        /// </summary>
        public int CheckPath(int from, int to, g_emPathEndMode mode, bool checkdis, bool fog)
        {
            if (!KeyVaild(from) || !KeyVaild(to))
            {
                return 0;
            }
            if (checkdis && GridMgr.Inst.sqrDistance(from, to) > 2500)
            {
                return 0;
            }
            List<int> path = FindPath(from, to, mode, fog);
            if (path == null)
            {
                return 0;
            }
            // An empty path means from already counts as the end, so from is returned.
            return path.Count > 0 ? path[path.Count - 1] : from;
        }

        private bool IsPathEnd(int node, int target, g_emPathEndMode mode)
        {
            switch (mode)
            {
                case g_emPathEndMode.Touch:
                    // A squared distance of at most 2 covers the eight surrounding cells, with
                    // diagonals at 1+1.
                    return node == target || GridMgr.Inst.sqrDistance(node, target) <= 2;
                case g_emPathEndMode.TouchOnly:
                case g_emPathEndMode.AroundTouchOnly:
                    // These modes exclude the target cell itself. Path_EndByRadius below includes
                    // it, at distance 0.
                    return node != target && GridMgr.Inst.sqrDistance(node, target) <= 2;
                case g_emPathEndMode.Path_EndByRadius:
                    return GridMgr.Inst.sqrDistance(node, target) <= 2;
                case g_emPathEndMode.Path_EndByGroup:
                    return node == target || GridMgr.Inst.sqrDistance(node, target) <= 2;
                default:
                    return node == target;
            }
        }

        /// <summary>
        /// A* 寻路（四方向，代价为通行消耗），返回从起点后第一步到终点的格子，起点即终点时返回空表，走不到返回 null
        /// </summary>
        public List<int> FindPath(int from, int to, g_emPathEndMode mode = g_emPathEndMode.OnPos, bool fog = false, int maxnode = 20000)
        {
            if (!KeyVaild(from) || !KeyVaild(to))
            {
                return null;
            }
            // If from already satisfies the end mode, an empty list is returned, and CheckPath
            // then reports from.
            if (IsPathEnd(from, to, mode))
            {
                return new List<int>();
            }
            PathFlagData flags = fog ? pathTouchFog : pathTouch;
            //目标必须与起点连通（或与目标相邻的格子连通）
            int fg = flags.GetFlagNodeKey(from);
            if (fg != 0)
            {
                bool reach = flags.GetFlagNodeKey(to) == fg;
                // For modes that end beside the target, sharing a flag with any cell around to is
                // enough.
                if (!reach && mode != g_emPathEndMode.OnPos && mode != g_emPathEndMode.Immediately)
                {
                    foreach (int n in GridMgr.Inst.GetAroundGrid(to, 1, false))
                    {
                        if (flags.GetFlagNodeKey(n) == fg)
                        {
                            reach = true;
                            break;
                        }
                    }
                }
                if (!reach)
                {
                    return null;
                }
            }
            Dictionary<int, int> cost = new Dictionary<int, int>();
            Dictionary<int, int> parent = new Dictionary<int, int>();
            SortedSet<long> open = new SortedSet<long>();
            cost[from] = 0;
            // The start entry has cost 0, so its priority is just 10 times the distance, in the
            // same packed form as later entries.
            open.Add(Heuristic(from, to));
            int end = 0;
            int visited = 0;
            while (open.Count > 0)
            {
                long top = open.Min;
                open.Remove(top);
                // Open-set entries carry the priority above bit 28 and the cell key in the low 28
                // bits. Keys must stay below 2^28 or they mix into the priority. On equal
                // priority, the smaller key comes out first.
                int cur = (int)(top & 0xFFFFFFF);
                if (IsPathEnd(cur, to, mode))
                {
                    end = cur;
                    break;
                }
                // Hitting this cap returns null even when a longer search would have found a path.
                if (++visited > maxnode)
                {
                    break;
                }
                int cc = cost[cur];
                foreach (int n in GridMgr.Inst.GetNeighbor(cur))
                {
                    if (!CheckGridWalkAble(n, fog))
                    {
                        continue;
                    }
                    // Each step costs 10 plus the entered cell's walk cost, so a cell with cost 5
                    // adds 15. With fog on, a dark cell adds 11.
                    int nc = cc + 10 + GetNodeWalkCost(n, fog);
                    int old;
                    if (cost.TryGetValue(n, out old))
                    {
                        if (old <= nc)
                        {
                            continue;
                        }
                        // Replacing an entry means rebuilding the exact long that was added, from
                        // the old cost and the same distance term. Any change to the formula on
                        // the next Add must be made here as well, or stale entries stay in the
                        // set.
                        open.Remove(((long)(old + (int)(10 * GridMgr.Inst.Distance(n, to))) << 28) | (uint)n);
                    }
                    cost[n] = nc;
                    parent[n] = cur;
                    open.Add(((long)(nc + (int)(10 * GridMgr.Inst.Distance(n, to))) << 28) | (uint)n);
                }
            }
            // 0 means "nothing found" here. Running out of open nodes, passing maxnode, or ending
            // on key 0 all return null.
            if (end == 0)
            {
                return null;
            }
            List<int> path = new List<int>();
            int k = end;
            // parent is never set for from, so the walk back stops there. The list holds every
            // cell after from, ending at end.
            while (k != from)
            {
                path.Add(k);
                k = parent[k];
            }
            path.Reverse();
            return path;
        }

        private long Heuristic(int from, int to)
        {
            return ((long)(int)(10 * GridMgr.Inst.Distance(from, to)) << 28) | (uint)from;
        }

        /// <summary>
        /// 目标周围（含自身）一个能走到的格子
        /// </summary>
        public int GetWalkAbleTouchGrid(int from, int okey, bool fog = false)
        {
            // The target cell itself is preferred. Otherwise the nearest reachable cell around it
            // is used. The cheap distance test runs before the path check, so farther cells skip
            // pathfinding. Returns 0 when none is found.
            if (CheckGridWalkAble(okey, fog) && CheckPath(from, okey, g_emPathEndMode.OnPos, fog) > 0)
            {
                return okey;
            }
            int best = 0;
            int bestd = int.MaxValue;
            foreach (int n in GridMgr.Inst.GetAroundGrid(okey, 1, false))
            {
                if (!CheckGridWalkAble(n, fog))
                {
                    continue;
                }
                int d = GridMgr.Inst.sqrDistance(from, n);
                if (d < bestd && CheckPath(from, n, g_emPathEndMode.OnPos, fog) > 0)
                {
                    best = n;
                    bestd = d;
                }
            }
            return best;
        }
        #endregion

        #region 出生与生活区
        public int RandomBronGrid()
        {
            if (BornSpace != null && BornSpace.Count > 0)
            {
                for (int i = 0; i < 10; i++)
                {
                    int k = BornSpace[World.RandomRange(0, BornSpace.Count)];
                    if (CheckGridWalkAble(k))
                    {
                        return k;
                    }
                }
            }
            // After up to 10 random picks from BornSpace, the centre itself is tried, then a
            // walkable cell within 20. With no BornCenter the map middle is used; for Size 100
            // that is P2Key(50,50). The result can be 0.
            if (CheckGridWalkAble(BornCenter))
            {
                return BornCenter;
            }
            int c = BornCenter > 0 ? BornCenter : GridMgr.Inst.P2Key(Size / 2, Size / 2);
            return GetWalkableAround(c, 20);
        }

        public void AddLifeArea(int key, bool room = false)
        {
            if (!KeyVaild(key))
            {
                return;
            }
            int c;
            m_mapLifeArea.TryGetValue(key, out c);
            // Reference counted. The area is created only on the first add of a key.
            m_mapLifeArea[key] = c + 1;
            if (c == 0 && AreaMgr.Instance != null)
            {
                AreaMgr.Instance.CreateOrAddArea("Life", key, this);
            }
        }

        public void RemoveLifeArea(int key, bool room = false)
        {
            int c;
            if (!m_mapLifeArea.TryGetValue(key, out c))
            {
                return;
            }
            // The cell leaves the life area only when its count drops to 0.
            c--;
            if (c > 0)
            {
                m_mapLifeArea[key] = c;
                return;
            }
            m_mapLifeArea.Remove(key);
            if (AreaMgr.Instance != null)
            {
                AreaBase area = AreaMgr.Instance.CheckArea(key, "Life");
                if (area != null)
                {
                    area.RemoveGrid(key);
                }
            }
        }

        public int GetRandomWalkAbleKeyinLifeArea()
        {
            if (m_mapLifeArea.Count > 0)
            {
                List<int> keys = new List<int>(m_mapLifeArea.Keys);
                for (int i = 0; i < 20; i++)
                {
                    int k = keys[World.RandomRange(0, keys.Count)];
                    if (CheckGridWalkAble(k))
                    {
                        return k;
                    }
                }
            }
            return RandomBronGrid();
        }

        /// <summary>
        /// 活动范围：生活区，没有生活区时为出生点附近
        /// </summary>
        public List<int> GetActivityScope()
        {
            if (m_mapLifeArea.Count > 0)
            {
                return new List<int>(m_mapLifeArea.Keys);
            }
            List<int> rs = new List<int>();
            int c = BornCenter > 0 ? BornCenter : GridMgr.Inst.P2Key(Size / 2, Size / 2);
            GridMgr.Inst.DoAroundKey(c, 10, (i, node) =>
            {
                if (CheckGridWalkAble(node))
                {
                    rs.Add(node);
                }
                return true;
            });
            // With no walkable cell near the centre, the centre alone is returned, so the list is
            // never empty.
            if (rs.Count == 0)
            {
                rs.Add(c);
            }
            return rs;
        }

        public bool IsInActivityScope(int key)
        {
            if (m_mapLifeArea.Count > 0)
            {
                return m_mapLifeArea.ContainsKey(key);
            }
            // Without a life area, the scope list is rebuilt on every call.
            return GetActivityScope().Contains(key);
        }

        public void AddHotFreePoint(int key)
        {
            int c;
            m_mapHotPoints.TryGetValue(key, out c);
            m_mapHotPoints[key] = c + 1;
        }

        public void RemoveHotFreePoint(int key)
        {
            int c;
            if (!m_mapHotPoints.TryGetValue(key, out c))
            {
                return;
            }
            // Reference counted like the life area. The key is removed when its count would reach
            // 0.
            if (c <= 1)
            {
                m_mapHotPoints.Remove(key);
            }
            else
            {
                m_mapHotPoints[key] = c - 1;
            }
        }

        public bool IsHotPoint(int key)
        {
            return m_mapHotPoints.ContainsKey(key);
        }

        public void AddFirecrackerCount(int v)
        {
            // The count never goes below 0.
            FirecrackerCount = Mathf.Max(0, FirecrackerCount + v);
        }
        #endregion

        #region 房间
        private bool IsRoomWall(int key)
        {
            Thing t = Things.GetThingAtGrid(key, g_emThingType.Building);
            // Only working buildings with CanMakeRoom count as walls. Plants with CanMakeRoom
            // count as walls too.
            if (t != null && t.def.Building.CanMakeRoom > 0 && ((BuildingThing)t).BuildingState == g_emBuildingState.Working)
            {
                return true;
            }
            Thing p = Things.GetThingAtGrid(key, g_emThingType.Plant);
            return p != null && p.def.Plant.CanMakeRoom > 0;
        }

        /// <summary>
        /// 墙壁放下或拿起后，重新划分 key 附近的房间：被墙围住（不通到地图边）且不太大的区域是房间
        /// </summary>
        public void CheckRoom(int key, bool add)
        {
            List<int> starts = GridMgr.Inst.GetNeighbor(key);
            if (!add)
            {
                // When a wall is removed, its own cell becomes floor and joins the flood. When a
                // wall is placed, only the neighbours are flooded.
                starts.Insert(0, key);
            }
            HashSet<int> done = new HashSet<int>();
            foreach (int s in starts)
            {
                if (done.Contains(s) || IsRoomWall(s))
                {
                    continue;
                }
                List<int> region = new List<int>();
                bool closed = true;
                Queue<int> q = new Queue<int>();
                HashSet<int> seen = new HashSet<int>() { s };
                q.Enqueue(s);
                while (q.Count > 0)
                {
                    int k = q.Dequeue();
                    region.Add(k);
                    int x, y;
                    GridMgr.Inst.Key2P(k, out x, out y);
                    // A region touching the map's outer row or column, or growing past 1000 cells,
                    // is open and cannot be a room. The flood stops early there, so seen may hold
                    // cells never added to region.
                    if (x == 0 || y == 0 || x == Size - 1 || y == Size - 1 || region.Count > 1000)
                    {
                        closed = false;
                        break;
                    }
                    foreach (int n in GridMgr.Inst.GetNeighbor(k))
                    {
                        if (seen.Contains(n) || IsRoomWall(n))
                        {
                            continue;
                        }
                        seen.Add(n);
                        q.Enqueue(n);
                    }
                }
                // Every cell reached is marked done, so other start cells in the same region are
                // not flooded again.
                foreach (int k in seen)
                {
                    done.Add(k);
                }
                //拆掉旧的房间
                List<AreaRoom> olds = new List<AreaRoom>();
                // For an open region, seen is used because region was cut short. For a closed one,
                // both sets hold the same cells.
                foreach (int k in (closed ? region : new List<int>(seen)))
                {
                    AreaRoom old = AreaMgr.Instance.CheckArea(k, "Room") as AreaRoom;
                    if (old != null && !olds.Contains(old))
                    {
                        olds.Add(old);
                    }
                }
                // If the region matches exactly one existing room cell for cell, that room is kept
                // and only refreshed.
                if (closed && olds.Count == 1 && olds[0].m_lisGrids.Count == region.Count && region.TrueForAll(k => olds[0].m_lisGrids.Contains(k)))
                {
                    olds[0].UpdateRoom();
                    continue;
                }
                // Otherwise every room overlapping the region has its walls unregistered and its
                // cells cleared, even when the region turned out open.
                foreach (var old in olds)
                {
                    AreaMgr.Instance.RegiestWall(old, old.m_lisWalls, true);
                    old.RemoveAllGrid();
                }
                if (!closed)
                {
                    continue;
                }
                // The new room is created on the first cell, and the remaining cells are added one
                // by one.
                AreaRoom room = AreaMgr.Instance.CreateArea("Room", region[0], this) as AreaRoom;
                if (room == null)
                {
                    continue;
                }
                for (int i = 1; i < region.Count; i++)
                {
                    room.AddGrid(region[i]);
                }
                room.UpdateRoom();
            }
        }
        #endregion

        #region 环境
        public float GetWorldProperty(g_emMapProperty p)
        {
            float v;
            // Missing properties read as 0. AddWorldProperty therefore accumulates starting from
            // 0.
            m_mapWorldProperty.TryGetValue((int)p, out v);
            return v;
        }

        public void AddWorldProperty(g_emMapProperty p, float v)
        {
            m_mapWorldProperty[(int)p] = GetWorldProperty(p) + v;
        }

        public float GetGlobleTemperature()
        {
            if (World == null || World.Weather == null)
            {
                // 20 is used while there is no world or weather.
                return 20;
            }
            return World.Weather.GetBaseTemperature() + GetWorldProperty(g_emMapProperty.TempAddV);
        }

        public float GetTemperature(int key)
        {
            AreaRoom room = AreaMgr.Instance != null ? AreaMgr.Instance.CheckArea(key, "Room") as AreaRoom : null;
            // A room's temperature replaces the global one. Local effects are added on top either
            // way.
            float t = room != null ? room.Temperature : GetGlobleTemperature();
            return t + Effect.GetEffect(key, g_emMapEffectKind.Tempture);
        }

        public float GetSunLight(int key)
        {
            // There is no sunlight before the world starts, and none inside rooms.
            if (World == null || World.Weather == null || !World.IsStart)
            {
                return 0;
            }
            if (AreaMgr.Instance != null && AreaMgr.Instance.CheckArea(key, "Room") != null)
            {
                return 0;
            }
            return World.Weather.GetLight();
        }

        public float GetLight(int key)
        {
            return Mathf.Max(GetSunLight(key), Effect.GetEffect(key, g_emMapEffectKind.Light));
        }

        public bool IsInLight(int key)
        {
            // 30 is the light level counted as lit.
            return GetLight(key) >= 30;
        }

        /// <summary>
        /// 在迷雾中（没被看到）；building 为 true 时，玩家的建筑所在处不算
        /// </summary>
        public bool IsInDark(int key, bool building = false)
        {
            // With no fog of war active, nothing counts as dark.
            if (FoW.FogOfWar.current == null || !KeyVaild(key))
            {
                return false;
            }
            if (!FoW.FogOfWar.current.IsInDrak(GridMgr.Inst.Grid2Postion(key)))
            {
                return false;
            }
            // With building set, a cell under a player building counts as seen even inside the
            // fog.
            if (building)
            {
                Thing t = Things.GetThingAtGrid(key, g_emThingType.Building);
                if (t != null && t.IsPlayerThing)
                {
                    return false;
                }
            }
            return true;
        }

        public void AddBeauty(int key, float v)
        {
            if (KeyVaild(key))
            {
                m_Beauty[key] += v;
            }
        }

        public float GetBaseBeauty(int key)
        {
            return KeyVaild(key) ? m_Beauty[key] : 0;
        }

        public float GetBeauty(int key)
        {
            return Effect.GetEffect(key, g_emMapEffectKind.Beauty, GetBaseBeauty(key));
        }

        public void AddFertilityAddtion(int key, float v)
        {
            float old;
            m_mapFertilityAddtion.TryGetValue(key, out old);
            m_mapFertilityAddtion[key] = old + v;
        }

        public float GetFertility(int key)
        {
            TerrainDef td = Terrain.GetTerrain(key);
            float v = td != null ? td.Fertility : 0;
            float add;
            m_mapFertilityAddtion.TryGetValue(key, out add);
            v += add + Effect.GetEffect(key, g_emMapEffectKind.Fertility);
            // Computed as (terrain + addition + effect) * (1 + FertilityAddP), floored at 0. For
            // example, base 1, addition 0.5 and FertilityAddP 0.2 give 1.8.
            return Mathf.Max(0, v * (1 + GetWorldProperty(g_emMapProperty.FertilityAddP)));
        }

        public float GetLing(int key)
        {
            return Ling.GetLing(key) + Effect.GetEffect(key, g_emMapEffectKind.LingAddion) + GetWorldProperty(g_emMapProperty.LingAddtionAddV);
        }

        public float GetElementPower(int key, g_emElementKind kind)
        {
            if (kind < g_emElementKind.Jin || kind > g_emElementKind.Tu)
            {
                return 0;
            }
            // The effect and property kinds for elements must be laid out in the same order as
            // g_emElementKind, since each is reached by offset from the first element.
            float v = Effect.GetEffect(key, g_emMapEffectKind.Ganling + (int)kind - 1);
            return v * (1 + GetWorldProperty((g_emMapProperty)((int)g_emMapProperty.JinAddP + (int)kind - 1)));
        }

        //按五行下标(g_emElementKind)填入各行的强度
        public void GetElement(int key, ref float[] arr)
        {
            // Slots are filled by enum value, and the loop stops at arr's length.
            for (int i = (int)g_emElementKind.Jin; i < arr.Length && i <= (int)g_emElementKind.Earth; i++)
            {
                arr[i] = GetElementPower(key, (g_emElementKind)i);
            }
        }

        /// <summary>
        /// 五行的占比（按g_emElementKind下标，None到Chaos；五行之和为 1；都没有时全为 0）
        /// </summary>
        public float[] GetElementProportion(int key)
        {
            float[] arr = new float[(int)g_emElementKind.Chaos + 1];
            GetElement(key, ref arr);
            float sum = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                // Negatives are clamped to 0 before summing. For example, 2, 1, 1 become 0.5,
                // 0.25, 0.25. When the sum is 0, every slot stays 0 and no division happens.
                arr[i] = Mathf.Max(0, arr[i]);
                sum += arr[i];
            }
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = sum > 0 ? arr[i] / sum : 0;
            }
            return arr;
        }

        /// <summary>
        /// 新来的玩家角色也受当前天气的修饰
        /// </summary>
        public void ApplyGlobleModifier(Npc npc)
        {
            if (npc == null || World == null || World.Weather == null)
            {
                return;
            }
            // One modifier is added for each active weather whose def has a Modifier.
            foreach (var w in World.Weather.Weathers)
            {
                WeatherDef def = GameEventMgr.Instance.GeWeatherDef(w.Name);
                if (def != null && !string.IsNullOrEmpty(def.Modifier))
                {
                    npc.AddModifier(def.Modifier, 1f, false, 1);
                }
            }
        }

        /// <summary>
        /// 雷击一点：点燃、伤害该处的物体
        /// </summary>
        public void StrikePoint(int key, float damage = 100, float firerate = 0.5f)
        {
            if (!KeyVaild(key))
            {
                return;
            }
            if (MapRender.Instance != null)
            {
                MapRender.Instance.Strike(key);
            }
            List<Thing> ts = Things.GetThingsAtGrid(key);
            if (ts != null)
            {
                // Copies are iterated because if damage removes a thing from the grid list,
                // enumerating the live list would throw.
                foreach (Thing t in new List<Thing>(ts))
                {
                    if (t.IsValid && t.ThingType != g_emThingType.Space && t.ThingType != g_emThingType.CMD)
                    {
                        t.ReduceDamage(damage, null, g_emElementKind.Jin, g_emDamageSource.None);
                    }
                }
            }
            List<Npc> ns = Things.GetNpcByKey(key);
            if (ns != null)
            {
                foreach (Npc n in new List<Npc>(ns))
                {
                    n.ReduceDamage(damage, null, g_emElementKind.Jin, g_emDamageSource.None);
                }
            }
            // Independently of the damage, fire starts with chance firerate, 0.5 by default.
            if (World.RandomRate(firerate))
            {
                Spread.AddFireAtKey(key, 1, true);
            }
        }
        #endregion

        #region 掉落
        /// <summary>
        /// 把物品放到地上：spiltPile 时按堆叠上限分堆；checkEmpty 时找没有别的物品的格子（同类可叠）；
        /// addcarry 时挂上搬运命令，carrydelay 秒后才能被搬
        /// </summary>
        public void DropItem(ItemThing item, int key, bool spiltPile = true, bool checkEmpty = true, bool addcarry = false, bool needwalkable = true, float carrydelay = 0)
        {
            if (item == null || !item.IsValid)
            {
                return;
            }
            if (item.AtG)
            {
                item.PickUp();
            }
            if (spiltPile && item.def.MaxStack > 0)
            {
                // Full piles are split off and dropped separately without further splitting. For
                // example, Count 250 with MaxStack 100 drops two piles of 100, and this call
                // places the remaining 50.
                while (item.Count > item.def.MaxStack)
                {
                    ItemThing part = item.Split(item.def.MaxStack);
                    DropItem(part, key, false, checkEmpty, addcarry, needwalkable, carrydelay);
                }
            }
            int target = key;
            // target has three states: 0 means no cell found, so the item falls back to key; -1
            // means it merged into an existing pile, so no position is set; >0 means it is placed
            // there.
            if (checkEmpty || needwalkable)
            {
                target = 0;
                GridMgr.Inst.DoAroundKey(key, 20, (i, node) =>
                {
                    if (needwalkable && !CheckGridWalkAble(node))
                    {
                        return true;
                    }
                    if (checkEmpty)
                    {
                        ItemThing other = Things.GetThingAtGrid(node, g_emThingType.Item) as ItemThing;
                        if (other != null)
                        {
                            //同类的堆放到一起
                            if (other.def == item.def && other.StuffDef == item.StuffDef && other.Count + item.Count <= other.def.MaxStack && !other.IsFaBao && !item.IsFaBao)
                            {
                                other.ChangeCount(other.Count + item.Count);
                                other.AddLing(item.LingV);
                                ThingMgr.Instance.RemoveThing(item);
                                // From here on item refers to the merged pile, so the carry
                                // command below goes on it.
                                item = other;
                                target = -1;
                                return false;
                            }
                            return true;
                        }
                    }
                    target = node;
                    return false;
                });
                if (target == 0)
                {
                    target = key;
                }
            }
            if (target > 0)
            {
                item.SetPostion(target);
            }
            if (addcarry && item.IsValid)
            {
                Command c = item.AddCommandIfNotExist("Carry");
                if (c != null && carrydelay > 0)
                {
                    c.RefushCreateTime(carrydelay);
                }
            }
        }

        public List<ItemThing> DropItems(string name, string stuff, int count, int key, bool spiltPile = true, bool checkEmpty = true, float carrydelay = 0, float quality = -1, bool addcarry = false)
        {
            List<ItemThing> rs = new List<ItemThing>();
            if (string.IsNullOrEmpty(name) || count <= 0)
            {
                return rs;
            }
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, name);
            if (def == null)
            {
                return rs;
            }
            // Piles are made MaxStack at a time. For example, 250 with MaxStack 100 gives 100,
            // 100, 50. Each is already within the limit, so DropItem gets spiltPile false.
            int max = spiltPile && def.MaxStack > 0 ? def.MaxStack : count;
            while (count > 0)
            {
                int c = Mathf.Min(max, count);
                count -= c;
                ItemThing item = ThingMgr.Instance.AddItemThing(0, name, this, c);
                if (!string.IsNullOrEmpty(stuff))
                {
                    item.InheritDataFromMade(ThingMgr.Instance.GetDef(g_emThingType.Item, stuff), 1, 0);
                }
                if (quality >= 0)
                {
                    item.SetQuality(quality);
                }
                DropItem(item, key, false, checkEmpty, addcarry, true, carrydelay);
                // Pieces no longer valid after dropping are left out, so the list can be shorter
                // than the number of pieces made.
                if (item.IsValid)
                {
                    rs.Add(item);
                }
            }
            return rs;
        }

        /// <summary>
        /// 掉落一组物品（如宰杀所得），数量乘以 scale，按概率掉落
        /// </summary>
        public List<ItemThing> DropItems(List<DropItemData> items, Npc worker, int key, float scale = 1, bool spiltPile = true, bool checkEmpty = true, float carrydelay = 0, float quality = -1, bool addcarry = false)
        {
            List<ItemThing> rs = new List<ItemThing>();
            if (items == null)
            {
                return rs;
            }
            foreach (DropItemData d in items)
            {
                // Each entry rolls its own Rate independently.
                if (string.IsNullOrEmpty(d.ThingDef) || !World.RandomRate(d.Rate))
                {
                    continue;
                }
                // The count is scaled and rounded. For example, Count 3 with scale 0.3 gives 1,
                // and Count 1 with scale 0.4 gives 0, so that entry is skipped.
                int c = Mathf.RoundToInt(d.Count * scale);
                if (c <= 0)
                {
                    continue;
                }
                rs.AddRange(DropItems(d.ThingDef, d.Stuff, c, key, spiltPile, checkEmpty, carrydelay, quality, addcarry));
            }
            return rs;
        }

        /// <summary>
        /// 拆回原材料本身（不带材质）
        /// </summary>
        public List<ItemThing> DropOriginalItems(string name, int count, int key, bool spiltPile = true, bool checkEmpty = true)
        {
            // Originals always get a carry command, with no stuff and no quality set.
            return DropItems(name, null, count, key, spiltPile, checkEmpty, 0, -1, true);
        }
        #endregion

        #region 来客
        /// <summary>
        /// 地图边上一个可走的格子
        /// </summary>
        public int RandomSideKey(g_emThingDir dir)
        {
            for (int i = 0; i < 50; i++)
            {
                // The cell is taken one step in from the chosen edge, at a random position along
                // it. After 50 failed tries, a walkable cell within 30 of the map centre is used.
                int p = World.RandomRange(1, Size - 1);
                int k = 0;
                switch (dir)
                {
                    case g_emThingDir.Up: k = GridMgr.Inst.P2Key(p, Size - 2); break;
                    case g_emThingDir.Down: k = GridMgr.Inst.P2Key(p, 1); break;
                    case g_emThingDir.Left: k = GridMgr.Inst.P2Key(1, p); break;
                    default: k = GridMgr.Inst.P2Key(Size - 2, p); break;
                }
                if (CheckGridWalkAble(k))
                {
                    return k;
                }
            }
            return GetWalkableAround(GridMgr.Inst.P2Key(Size / 2, Size / 2), 30);
        }

        private Npc SpawnNpc(string race, int key, g_emFightCamp camp, int level = 0, g_emNpcRichLable lable = g_emNpcRichLable.Normal)
        {
            Npc npc = ThingMgr.Instance.CallNpc(race, lable, level);
            if (npc == null)
            {
                return null;
            }
            return NpcMgr.Instance.AddNpc(npc, GetWalkableAround(key, 5), this, camp);
        }

        /// <summary>
        /// 从某一边来一批敌人（数量按 count，或按等级与 min/max 随机）
        /// </summary>
        public bool AddEnemyAtSide(string race, g_emThingDir dir, int level, g_emNpcRichLable lable, float min, float max, int count = 0, int seed = 0)
        {
            if (count <= 0)
            {
                // Without a count, the random value from min to max is divided by 60, rounded, and
                // at least 1. For example, 200 gives 3.
                count = Mathf.Max(1, Mathf.RoundToInt(World.RandomRange(min, max) / 60f));
            }
            int key = RandomSideKey(dir);
            if (key <= 0)
            {
                return false;
            }
            int added = 0;
            for (int i = 0; i < count; i++)
            {
                Npc npc = SpawnNpc(race, key, g_emFightCamp.Enemy, level, lable);
                if (npc != null)
                {
                    // Only the NPC spawned on the first loop pass is the Attacker. The rest are
                    // Joiners, all placed around the same side cell.
                    npc.EnemyType = i == 0 ? g_emEnemyType.Attacker : g_emEnemyType.Joiner;
                    npc.FightBody.IsAttacker = true;
                    added++;
                }
            }
            return added > 0;
        }

        /// <summary>
        /// 过路人或访客
        /// </summary>
        public void AddWalker(string race, int count, string tag, int type, int eventid, string param, float staytime = 5, int seed = 0)
        {
            int key = RandomSideKey((g_emThingDir)World.RandomRange(1, 5));
            for (int i = 0; i < count; i++)
            {
                Npc npc = SpawnNpc(race, key, g_emFightCamp.Friend);
                if (npc != null)
                {
                    //过客：按type等待帮助(1)或收留(2,3)等，之后离开地图
                    npc.ChangeRank(g_emNpcRank.Joiner);
                    if (type < 10)
                        npc.AddSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                    npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobWaitHelp", null, type, tag, eventid));
                }
            }
        }

        /// <summary>
        /// 前来投奔的人
        /// </summary>
        public void AddJoiner(string race, int count, int face, int eventid)
        {
            int key = RandomSideKey((g_emThingDir)World.RandomRange(1, 5));
            for (int i = 0; i < count; i++)
            {
                Npc npc = SpawnNpc(race, key, g_emFightCamp.Friend);
                if (npc != null)
                {
                    //投奔者：在门前等待收留，未被收入门下时会自行离开
                    npc.ChangeRank(g_emNpcRank.Joiner);
                    npc.AddSpecialFlag(g_emNpcSpecailFlag.WaitHelping);
                    npc.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobWaitHelp", null, 2, null, eventid));
                }
            }
        }

        public bool AddGodAnimal(string race, float lv)
        {
            int key = RandomSideKey((g_emThingDir)World.RandomRange(1, 5));
            Npc npc = SpawnNpc(race, key, g_emFightCamp.Enemy, (int)lv);
            if (npc == null)
            {
                return false;
            }
            npc.EnemyType = g_emEnemyType.Attacker;
            return true;
        }

        /// <summary>
        /// 动物离去或死去后，过一天在原出生处再来一只
        /// </summary>
        public void AddAnimalCall(string race, int key)
        {
            if (string.IsNullOrEmpty(race))
            {
                return;
            }
            // The spawn comes due 600 seconds of World.TolSecond after the call. With no world,
            // the time counts from 0.
            m_lisAnimalCalls.Add(new AnimalCallData() { Race = race, Key = key, Time = (World != null ? World.TolSecond : 0) + 600 });
        }

        private void StepAnimalCalls()
        {
            if (World == null || m_lisAnimalCalls.Count == 0)
            {
                return;
            }
            // The list is walked backwards so RemoveAt does not skip the next entry. An entry is
            // removed before spawning, so it fires only once.
            for (int i = m_lisAnimalCalls.Count - 1; i >= 0; i--)
            {
                AnimalCallData c = m_lisAnimalCalls[i];
                if (World.TolSecond < c.Time)
                {
                    continue;
                }
                m_lisAnimalCalls.RemoveAt(i);
                // A stored key that is no longer valid is replaced by a random edge cell.
                int key = KeyVaild(c.Key) ? c.Key : RandomSideKey((g_emThingDir)World.RandomRange(1, 5));
                ThingMgr.Instance.AddNpc(c.Race, GetWalkableAround(key, 10), this, g_emFightCamp.None);
            }
        }

        /// <summary>
        /// 多年以后：荒废门派的储物区和农田
        /// </summary>
        public void RandomKillSchool()
        {
            AreaMgr.Instance.RandomKillSchool();
            Terrain.RandomKillSchool();
        }
        #endregion
    }
}
