/*
 * Keeps a terrain record for each map cell, stored in a grid keyed by cell key: a top terrain
 * definition, an optional under terrain kept beneath overlay terrain, an optional material name
 * and a direction. SetTerrain changes a cell by taking the old definition's walk cost, beauty,
 * Ling addition and element effects off the map and adding the new one's, and can redraw tiles and
 * the minimap; FullTerrain and RemoveTerrain are built on it. FindTerrain and RandomTerrain search
 * nearby cells with a caller predicate. GetSaveData groups cell keys by top, under, material and
 * direction, and LoadSaveData rebuilds the records from those groups. AfterLoad must run after
 * loading to put each cell's contributions back on the map, and Init must run before any other
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// Opt-in serialization means Json.NET writes only members marked for it; the grid is saved
    /// through GetSaveData and LoadSaveData.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TerrainData : SaveLoad.SLClassDataAddion<SaveLoad.SL_TerrainData>
    {
        /// <summary>
        /// Stays null until Init or LoadSaveData runs, and every method that reads cells
        /// dereferences it.
        /// </summary>
        GridManagerEx<TerrainDataUnit> m_Data = null;
        public TerrainData()  {} 
        
        /// <summary>
        /// Top is the visible terrain and Under is the base kept beneath an overlay. Stuff names an
        /// item definition whose material tints floors and adds element power. Only directions
        /// other than Down are saved.
        /// </summary>
        class TerrainDataUnit
        {
            public string Stuff = null;
            public TerrainDef Top = null;
            public TerrainDef Under = null;
            public g_emThingDir dir = g_emThingDir.Down;
        }

        /// <summary>
        /// Read from the World singleton on each access, so it always points at the current map.
        /// </summary>
        Map map { get { return World.Instance.map; } }

        /// <summary>
        /// Both sizes are ignored. Any existing grid is replaced, which discards every cell record.
        /// </summary>
        public void Init(int x, int y)
        {
            m_Data = new GridManagerEx<TerrainDataUnit>();
        }

        /// <summary>
        /// Adds the value for one element kind, or subtracts it when remove is set, so a later call
        /// with the same arguments undoes an earlier one. A Null kind is ignored.
        /// </summary>
        void SetElement(int key, g_emElementKind kind, float value, bool remove = false)
        {
	        if (kind == g_emElementKind.Null)
	        {
		        return;
	        }
	
	        // Element kind 1 maps to effect kind 7, kind 2 to 8, and so on, so the effect kinds
	        // must follow the element kinds in the same order.
	        g_emMapEffectKind eKind = (g_emMapEffectKind)(7 + (int)kind - 1);
	        if (!remove)
	        {
		        map.Effect.AddEffect(key, eKind, value);
	        }
	        else
	        {
		        map.Effect.AddEffect(key, eKind, -value);
	        }
        }
	
        /// <summary>
        /// Entries with a Null kind or zero power are skipped. With remove set, each power is
        /// negated, which cancels an earlier add of the same list.
        /// </summary>
        void SetElements(int key, List<TerrainDef.TerrainElement> elements, bool remove = false)
        {
	        if (elements == null)
	        {
		        return;
	        }
	
	        foreach (var item in elements)
	        {
		        if (item.Kind == g_emElementKind.Null || item.Power == 0)
		        {
			        continue;
		        }
                
		        g_emMapEffectKind kind = (g_emMapEffectKind)(7 + (int)item.Kind - 1);
		        if (!remove)
		        {
			        map.Effect.AddEffect(key, kind, item.Power);
		        }
		        else
		        {
			        map.Effect.AddEffect(key, kind, -item.Power);
		        }
	        }
        }
        
        /// <summary>
        /// Redraws the floor tile from the stored top terrain. When a material is set, its floor
        /// colour replaces the terrain's own colour. Cells without a record are left as they are.
        /// </summary>
        public void RefuseFloor(int key)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
            {
                return;
            }

            Color? color = data.Top.Color;
            if (!string.IsNullOrEmpty(data.Stuff))
            {
                color = ThingMgr.Instance.GetDef(g_emThingType.Item, data.Stuff).Item.BeMaterial.ColorWhenBeFloor;
            }
            MapRender.Instance.SetTileData(g_emTileMapType.Floor, key, 0, data.Top.TiledID, data.dir, color);
        }

        /// <summary>
        /// Each cell that has both a top and an under terrain has a 70% chance to lose its overlay
        /// and fall back to its base.
        /// </summary>
        public void RandomKillSchool()
        {
            var grids = m_Data.GetExistDataKeys();
            foreach (var item in grids)
            {
                var data = m_Data.GetGridData(item);
                if (data.Top ==null || data.Under == null) continue;

                if (World.RandomRate(0.7f))
                {
                    RemoveTerrain(item);
                }
            }
        }

        /// <summary>
        /// Makes the stored base the new top by calling SetTerrain. Does nothing when the cell has
        /// no record or no base.
        /// </summary>
        public void RemoveTerrain(int key, bool draw = true)
        {
            TerrainDataUnit data = m_Data.GetGridData(key);
            if (data == null)
            {
                return;
            }

            if (data.Under != null)
            {
                SetTerrain(key, data.Under, draw);
            }
        }

        /// <summary>
        /// Records the material only. It does not change map effects or redraw anything, and it
        /// creates the cell record if none exists.
        /// </summary>
        public void SetTerrainStuff(int key, string stuff)
        {
	        var data = m_Data.GetGridData(key);
            if (data == null)
            {
                data = new TerrainDataUnit();
            }
            data.Stuff = stuff;
            m_Data.SetGridData(key, data);
        }
        
        /// <summary>
        /// Clears the material name without removing its element bonus from the map.
        /// </summary>
        public void RemoveTerrainStuff(int key)
        {
            var data = m_Data.GetGridData(key);
            if (data == null)
            {
                return;
            }

            data.Stuff = null;
        }

        /// <summary>
        /// Paints def on the cell, keeping any floor, then looks at nearby cells and replaces those
        /// of another layer with def.OutFix to blend the edge. It returns early when the cell's
        /// base, or its top if it has no base, is already def.
        /// </summary>
        public void FullTerrain(int key, string defname)
        {
            TerrainDef def = TerrainMgr.Instance.GetTerraniDef(defname);
            if (GetTerrainUnder2Top(key) == def) return;

            int dis = def.GetLayer() == 1 ? 2 : 2;
            if(def.NextBase >0) dis = 2;

            // Layer 1 terrain first clears the centre cell's layer 2 rendering.
            if(def.GetLayer() == 1)  MapRender.Instance.ClearTerrain(key, 2);

            SetTerrain(key, def, true, null, g_emThingDir.Down, -1, true);

            // The search radius, dis, ends up as 2 whichever branch above ran.
            List<int> lnk = GridMgr.Inst.GetAroundGrid(key, dis, false);
            foreach (var item in lnk)
            {
                // Neighbours with sqrDistance at most 2 also lose their layer 2 rendering, but
                // only when NextBase is 0.
                if (def.GetLayer() == 1 && def.NextBase == 0 && GridMgr.Inst.sqrDistance(key, item) <= 2)
                {
                    MapRender.Instance.ClearTerrain(item, 2);
                }
                var old = GetTerrainUnder2Top(item);
                if (old == def) continue;
                string rs = old != null ? old.Name : null;
                // A neighbour is rewritten only when OutFix is set, the neighbour has terrain, its
                // layer differs from def's and it is not already OutFix. Neighbours on the same
                // layer are left alone.
                if (!string.IsNullOrEmpty(def.OutFix) && old != null && old.GetLayer() != def.GetLayer() && old.Name != def.OutFix)
                {
                    rs = def.OutFix;
                    //抹平
                    SetTerrain(item, rs, true, null, g_emThingDir.Down, -1, true);
                }
            }
        }

        /// <summary>
        /// Looks up the definition by name. A name that resolves to null is logged and ignored by
        /// the other overload.
        /// </summary>
        public void SetTerrain(int key, string defname, bool draw = false, string stuff = null, g_emThingDir dir = g_emThingDir.Down, int brsuhindex = -1, bool keepfloor = false)
        {
	        SetTerrain(key, TerrainMgr.Instance.GetTerraniDef(defname), draw, stuff, dir, brsuhindex, keepfloor);
        }

        /// <summary>
        /// Fetches or creates the record and captures the previous top. It then decides the base,
        /// optionally redraws, moves the map contributions from the old terrain to the new one and
        /// stores the result. Overlay definitions (OverLayer above 0) keep or create a base. Other
        /// definitions clear the base and keep it in underDef for later steps.
        /// </summary>
        public void SetTerrain(int key, TerrainDef def, bool draw = false, string stuff = null, g_emThingDir dir = g_emThingDir.Down, int brsuhindex = -1, bool keepfloor = false)
        {
	        if (def == null)
	        {
		        KLog.Err("SetTerrain null");
		        return;
	        }

	        var data = m_Data.GetGridData(key);
	        if (data == null)
	        {
		        data = new TerrainDataUnit();
	        }
	        TerrainDef preDef = data.Top;
	        // Captured before the record changes, so the removal uses the old material's bonus and
	        // not the new one.
	        List<TerrainDef.TerrainElement> preElements = GetElements(preDef, data.Stuff);
            TerrainDef underDef = null;

            if (def.OverLayer > 0)
            {
                //如果现在没有基础地貌
                //如果之前的地面不行走 放无 改成 土地
                if(data.Under == null)
                {
                    // For example, a previous top with PathCost 50 becomes the base. A previous
                    // top with PathCost 100 or more, or no previous top, gives Sand instead.
                    if (preDef != null && preDef.PathCost < 100)
                        data.Under = preDef;
                    else data.Under = TerrainMgr.Sand;
                }
            }
            else {
                // underDef keeps the cleared base. It decides the keepfloor handling and whether
                // def's elements are applied again.
                underDef = data.Under;
                data.Under = null;
            }

	        // The redraw depends on whether the previous top is a floor.
	        if (draw)
	        {
                if (preDef.IsFloor > 0)
                {
                    if (!keepfloor) MapRender.Instance.RemoveFloor(key);
                    // Edge tiles: water over a floor clears the edge (tile 0, no colour). A floor
                    // over a water base draws the edge tinted by the new material. With keepfloor,
                    // water tints the edge with the stored material, and non-water clears it.
                    if (def.IsWater && !keepfloor)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, 0, g_emThingDir.Down, null);
                    }
                    else if (def.IsFloor > 0 && data.Under!=null && data.Under.IsWater)
                    {
                        ThingDef _dd = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42, g_emThingDir.Down, _dd.Item.BeMaterial.ColorWhenBeFloor);
                    }
                    else if(def.IsWater && keepfloor && underDef!=null)
                    {
                        ThingDef _dd = ThingMgr.Instance.GetDef(g_emThingType.Item, data.Stuff);
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42, g_emThingDir.Down, _dd.Item.BeMaterial.ColorWhenBeFloor);
                    }
                    else if(!def.IsWater && keepfloor && underDef != null)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, 0, g_emThingDir.Down, null);
                    }
                    // With keepfloor and a non-floor def, the terrain is drawn under the kept
                    // floor. The last argument tells the renderer whether the old and new terrain
                    // share a render layer.
                    if (keepfloor && def.IsFloor <=0)
                    {
		                MapRender.Instance.DrawTerrain(key, def, true, brsuhindex, preDef.RenderLayer == def.RenderLayer);
                        if (preDef.IsWater && def.IsFloor > 0)
                        {
                            ThingDef _dd = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
                            MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42, g_emThingDir.Down, _dd.Item.BeMaterial.ColorWhenBeFloor);
                        }
                    }

                }else
                {
		            // When the previous top is not a floor, the terrain is drawn directly.
		            // Replacing water with a floor also draws an edge tinted by the new material.
		            MapRender.Instance.DrawTerrain(key, def, true, brsuhindex, preDef.RenderLayer == def.RenderLayer);
                    if (preDef.IsWater && def.IsFloor > 0)
                    {
                        ThingDef _dd = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
                        MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42, g_emThingDir.Down, _dd.Item.BeMaterial.ColorWhenBeFloor);
                    }
                }
                

	        }
	        // Contributions change only when the definition or the material changes. A cell with
	        // no previous top gets def's values added in full.
	        if (preDef != null)
	        {
		        if (preDef != def || stuff != data.Stuff)
		        {
			        if (def.AddionLing != 0)
			        {
				        map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, def.AddionLing);
			        }
			
                    // When keepfloor is set over a floor, the floor stays on top, so the removed
                    // base's values are swapped out instead of the floor's. For example, a base
                    // with PathCost 10 under a def with PathCost 30 adds 20 to the walk cost.
                    if (underDef!=null && keepfloor && preDef.IsFloor > 0)
			        {
				        map.AddNodeWalkCost(key, -underDef.PathCost + def.PathCost);
				        map.AddBeauty(key, -underDef.Beauty + def.Beauty);
				        if (underDef.AddionLing != 0)
				        {
					        map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, -underDef.AddionLing);
				        }
				        SetElements(key, underDef.Elements, true);
			        }
			        else
			        {
				        if (preElements != null)
				        {
					        map.AddNodeWalkCost(key, -preDef.PathCost + def.PathCost);
					        map.AddBeauty(key, -preDef.Beauty + def.Beauty);
					        if (preDef.AddionLing != 0)
					        {
						        map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, -preDef.AddionLing);
					        }
					        // When the previous top has just become the base, its elements stay on
					        // the map because the base still supplies them, but its walk cost,
					        // beauty and Ling are still swapped.
					        if (data.Under != preDef)
					        {
						        SetElements(key, preElements, true);
					        }
				        }
			        }

			        // When def is the base that was just cleared, its elements are already applied
			        // from its time as the base, so they are not added again.
			        if (def != underDef)
			        {
				        List<TerrainDef.TerrainElement> elements = GetElements(def, stuff);
				        SetElements(key, elements);
			        }
		        }
	        }
	        else
	        {
                // A first-time cell adds def's own elements without any material bonus, plus its
                // walk cost, beauty and Ling.
                if (def.Elements != null)
                {
                    SetElements(key, def.Elements);
                }
                map.AddNodeWalkCost(key, def.PathCost);
		        map.AddBeauty(key, def.Beauty);
		        if (def.AddionLing != 0)
		        {
			        map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, def.AddionLing);
		        }
	        }

		        data.dir = dir;
                // In the keepfloor case, with an existing top and a removed base, the floor stays
                // on top and def becomes the new base. Otherwise def and the material become the
                // top. The direction is updated in both cases.
                if (keepfloor && data.Top != null && underDef != null)
                {
                    data.Under = def;
                }
                else
                {
                    data.Stuff = stuff;
                    data.Top = def;
                }
                // Writes the record back, so a record created above is stored.
                m_Data.SetGridData(key, data);

		        if (draw)
		        {
			        // The minimap is refreshed only when drawing.
			        MapRender.Instance.MiniMap.UpdateTerrain(key);
		        }
        }
        
        /// <summary>
        /// Returns true when the cell lacks a base or a top, when its top is not named name, or
        /// when its stored material is set and differs from stuff. A cell without a base always
        /// returns true, even when its top matches.
        /// </summary>
        public bool CheckTerrain(int key, string name, string stuff)
        {
	        if (GetTerrainUnder(key) == null)
	        {
		        return true;
	        }
            
	        TerrainDef terrain = GetTerrain(key);
	        if (terrain == null)
	        {
		        return true;
	        }
	        if (terrain.Name != name)
	        {
		        return true;
	        }
	        var data = m_Data.GetGridData(key);
	        // data is non-null here, because a non-null base implies a record exists.
	        if (!string.IsNullOrEmpty(data.Stuff) && data.Stuff != stuff)
	        {
		        return true;
	        }

	        return false;
        }

        /// <summary>
        /// With down set, returns the base's display name, or null when there is no base or the
        /// base equals the top. Otherwise returns the top's display name, prefixed by the
        /// material's NamePrefix when a material is set.
        /// </summary>
        public string GetTerrainName(int key, bool down = false)
        {
	        var data = m_Data.GetGridData(key);
	        if (data == null)
	        {
		        return null;
	        }

	        if (down)
	        {
		        if (data.Under == null || data.Under == data.Top)
		        {
			        return null;
		        }
	        }
	
	        if (down)
	        {
		        return data.Under.DisplayName;
	        }
            
	        string suffix = data.Top.DisplayName;
	        if (!string.IsNullOrEmpty(data.Stuff))
	        {
                suffix = ThingMgr.Instance.GetDef(g_emThingType.Item, data.Stuff).Item.BeMaterial.NamePrefix + suffix;
            }
	        return suffix;
        }

        public TerrainDef GetTerrain(int key)
        {
	        var data = m_Data.GetGridData(key);
	        if (data == null)
	        {
		        return null;
	        }
	        return data.Top;
        }

        /// <summary>
        /// When there is no record, stuff and dir keep their defaults of null and Down.
        /// </summary>
        public TerrainDef GetTerrain(int x, int y, out string stuff, out g_emThingDir dir)
        {
	        stuff = null;
	        dir = g_emThingDir.Down;
	        int key = GridMgr.Inst.P2Key(x, y);
	        var data = m_Data.GetGridData(key);
	        if (data == null)
	        {
		        return null;
	        }

	        stuff = data.Stuff;
	        dir = data.dir;
	        return data.Top;
        }

        public TerrainDef GetTerrainUnder(int key)
        {
	        var data = m_Data.GetGridData(key);
	        if (data == null)
	        {
		        return null;
	        }
	        return data.Under;
        }

        public TerrainDef GetTerrainUnder(int x, int y)
        {
	        int key = GridMgr.Inst.P2Key(x, y);
	        var data = m_Data.GetGridData(key);
	        if (data == null)
	        {
		        return null;
	        }
	        return data.Under;
        }

        public TerrainDef GetTerrainUnder2Top(int x, int y)
        {
	        return GetTerrainUnder2Top(GridMgr.Inst.P2Key(x, y)) ;
        }
        
        /// <summary>
        /// Returns the base when one exists, otherwise the top, so an overlay cell reports what
        /// lies beneath it.
        /// </summary>
        public TerrainDef GetTerrainUnder2Top(int key)
        {
	        var data = m_Data.GetGridData(key);
	        if (data == null)
	        {
		        return null;
	        }
	        if (data.Under != null)
	        {
		        return data.Under;
	        }
	
	        return data.Top;
        }
        

        /// <summary>
        /// Visits cells around okey (key by default) out to disr + r, with disr capped at 50 and r
        /// defaulting to 50. Callback indices below start are skipped; for example, disr 2 gives
        /// start 25, the size of a 5 by 5 block. The first cell with terrain that passes con and
        /// the path check is returned, and returning false stops the scan. The result is -1 when
        /// nothing matches.
        /// </summary>
        public int FindTerrain(int key, Func<TerrainDef, int, bool> con, g_emPathEndMode endmode=g_emPathEndMode.OnPos, int disr= 0, int r = 0, int okey=0)
        {
	        GridManagerEx<LingMapData.LQData> gdm = map.GDM;
	        if (disr >= 50)
	        {
		        disr = 50;
	        }
	        if(okey == 0)  okey = key;
	        int start = (2 * disr + 1) * (2 * disr + 1); 
	        if (disr == 0)
	        {
		        start = 0;
	        }
	
	        if (r == 0)
	        {
		        r = 50;
	        }
	
	        int rs = -1;
	        GridMgr.Inst.DoAroundKey(okey, disr + r, (i, node) =>
	        {
		        if ( i < start)
		        {
			        return true;
		        }
		        TerrainDef td = GetTerrain(node);
		        if (td == null)
		        {
			        return true;
		        }

		        if (con(td, node) == false)
		        {
			        return true;
		        }

		        // Reachability is checked from key, not okey. A NULL end mode skips the check.
		        if (endmode != g_emPathEndMode.NULL)
		        {
			        if (map.CheckPath(key, node, endmode) == 0)
			        {
				        return true;
			        }
		        }

		        rs = node;

		        return false;
	        });
	        return rs;
        }

        /// <summary>
        /// Takes one random sample between the inner square and the outer limit and returns 0 when
        /// it fails, with no retry. For example, disr 1 and r 2 give start 9 and end at most 49.
        /// </summary>
        public int RandomTerrain(int key, Func<TerrainDef,int, bool> con, bool walkable = true, int disr = 0, int r = 0)
        {
	        GridManagerEx<LingMapData.LQData> gdm = map.GDM;
	        if (disr > 50)
	        {
		        disr = 50;
	        }
	        int start = (2 * disr + 1) * (2 * disr + 1); 
	        int end = GridMgr.Inst.baseAround50.Count;
	        if (r > 0)
	        {
		        end = Mathf.Min(end, (2 * (disr + r) + 1) * (2 * (disr + r) + 1));
	        }
	
	        int rd = World.RandomRange(start, end);
	        int ret = GridMgr.Inst.Base50ToKey(key, rd);
	        // Rejects a sampled key outside the map grid before reading its terrain.
	        if (gdm.IsVaild(ret) == false)
	        {
		        return (0);
	        }
	        TerrainDef td = GetTerrain(ret);
	        if (td == null)
	        {
		        return (0);
	        }
	        if (con != null)
	        {
                if (!con(td, ret))
		        {
			        return (0);
		        }
	        }

	        if (walkable)
	        {
		        // With walkable set, the sample must have a positive path result from key.
		        if (map.CheckPath(key, ret, g_emPathEndMode.OnPos) <= 0)
		        {
			        return (0);
		        }
	        }
	        return (ret);
        }

        /// <summary>
        /// Turns the grid into maps from a name, or a direction, to the list of cell keys that use
        /// it. Down directions are left out because a new record defaults to Down.
        /// </summary>
        public override SaveLoad.SL_TerrainData GetSaveData()
        {
            SaveLoad.SL_TerrainData data = new SaveLoad.SL_TerrainData();
            data.Size = GridMgr.Inst.Size;
            var gridDatas = m_Data.GetExistDataKeys();
            foreach (var item in gridDatas)
	        {
		        var gd = m_Data.GetGridData(item);
		        if (gd.Top != null)
		        {
			        List<int> list = null;
			        if (!data.Top.TryGetValue(gd.Top.Name, out list))
			        {
				        data.Top[gd.Top.Name] = new List<int>();
			        }
			        data.Top[gd.Top.Name].Add(item);
		        }
		        
		        if (gd.Under != null)
		        {
			        List<int> list = null;
			        if (!data.Under.TryGetValue(gd.Under.Name, out list))
			        {
				        data.Under[gd.Under.Name] = new List<int>();
			        }
			        data.Under[gd.Under.Name].Add(item);
		        }
		        
		        if (!string.IsNullOrEmpty(gd.Stuff))
		        {
			        List<int> list = null;
			        if (!data.Stuff.TryGetValue(gd.Stuff, out list))
			        {
				        data.Stuff[gd.Stuff] = new List<int>();
			        }
			        data.Stuff[gd.Stuff].Add(item);
		        }
		        
		        if (gd.dir != g_emThingDir.Down)
		        {
			        List<int> list = null;
			        if (!data.Dir.TryGetValue(gd.dir, out list))
			        {
				        data.Dir[gd.dir] = new List<int>();
			        }
			        data.Dir[gd.dir].Add(item);
		        }
	        }
	        return data;
        }

        /// <summary>
        /// Initializes the grid manager at the saved size and runs PreRun before rebuilding the
        /// records. The Top pass must come first, because it stores new records that would
        /// overwrite fields set by the later passes. Later passes merge into existing records. No
        /// map contributions are applied here; AfterLoad does that.
        /// </summary>
        public override void LoadSaveData(SaveLoad.SL_TerrainData data)
        {
	        GridMgr.Inst.Init(data.Size);
	        MainManager.Instance.PreRun();

	        Init(data.Size, data.Size);
	        foreach (var item in data.Top)
	        {
		        TerrainDef td = TerrainMgr.Instance.GetTerraniDef(item.Key);
		        foreach (var i in item.Value)
		        {
			        m_Data.SetGridData(i, new TerrainDataUnit()
			        {
				        Top = td
			        });
		        }
	        }
	        foreach (var item in data.Under)
	        {
		        TerrainDef td = TerrainMgr.Instance.GetTerraniDef(item.Key);
		        foreach (var i in item.Value)
		        {
			        TerrainDataUnit tdu = m_Data.GetGridData(i, new TerrainDataUnit());
			        tdu.Under = td;
			        m_Data.SetGridData(i, tdu);
		        }
	        }
	        
	        foreach (var item in data.Stuff)
	        {
		        string s = item.Key;
		        foreach (var i in item.Value)
		        {
			        TerrainDataUnit tdu = m_Data.GetGridData(i, new TerrainDataUnit());
			        tdu.Stuff = s;
			        m_Data.SetGridData(i, tdu);
		        }
	        }
	        
	        foreach (var item in data.Dir)
	        {
		        g_emThingDir dir = item.Key;
		        foreach (var i in item.Value)
		        {
			        TerrainDataUnit tdu = m_Data.GetGridData(i, new TerrainDataUnit());
			        tdu.dir = dir;
			        m_Data.SetGridData(i, tdu);
		        }
	        }
        }

        /// <summary>
        /// Copies def's elements, so the material bonus never changes the definition itself. With a
        /// material, an empty list gets one element of the material's kind. Otherwise the
        /// material's power is added to every element; for example, powers 3 and 2 with a material
        /// power of 1 become 4 and 3.
        /// </summary>
        List<TerrainDef.TerrainElement> GetElements(TerrainDef def, string stuff)
        {
	        if (def == null)
	        {
		        return null;
	        }
	        List<TerrainDef.TerrainElement> elements = new List<TerrainDef.TerrainElement>();
	        if (def.Elements != null)
	        {
		        foreach (var e in def.Elements)
		        {
			        elements.Add(new TerrainDef.TerrainElement() { Kind = e.Kind, Power = e.Power });
		        }
	        }

	        if (!string.IsNullOrEmpty(stuff))
	        {
		        ThingDef sd = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
		        if (elements.Count == 0)
		        {
			        elements.Add(new TerrainDef.TerrainElement()
			        {
				        Kind = sd.ElementKind, Power = sd.Item.BeMaterial.ElementPowerWhenBeMain
			        });
		        }
		        else
		        {
			        foreach (var item in elements)
			        {
				        item.Power += sd.Item.BeMaterial.ElementPowerWhenBeMain;
			        }
		        }
	        }
	        return elements;
        }

        /// <summary>
        /// For each cell with a top, adds the top's elements with the material bonus, the base's
        /// elements without it, and the top's Ling, walk cost and beauty. It also draws the floor
        /// edge for floors over water. Every step adds, so calling it twice doubles each
        /// contribution.
        /// </summary>
        public void AfterLoad()
        {
            foreach (var i in m_Data.GetExistDataKeys())
	        {
                var data = m_Data.GetGridData(i);
                if (data.Top == null) continue;

                TerrainDef terrainDef = data.Top;
                int key = i;
                SetElements(key, GetElements(terrainDef, data.Stuff));
                if (data.Under != null)
                {
                    SetElements(key, GetElements(data.Under, null));
                }

		        if (terrainDef.AddionLing != 0)
		        {
			        map.Effect.AddEffect(key, g_emMapEffectKind.LingAddion, terrainDef.AddionLing);
		        }
		        map.AddNodeWalkCost(key, terrainDef.PathCost);
		        map.AddBeauty(key, terrainDef.Beauty);

                if (data.Under !=null && data.Under.IsWater == true && data.Top.IsFloor>0)
                {
                    ThingDef _dd = ThingMgr.Instance.GetDef(g_emThingType.Item, data.Stuff);
                    MapRender.Instance.SetTileData(g_emTileMapType.FloorEdge, key, 0, -42, g_emThingDir.Down, _dd.Item.BeMaterial.ColorWhenBeFloor);
                }

	        }
        }
    }
}
