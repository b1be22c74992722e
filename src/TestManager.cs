/*
 * Debug tooling with three parts. Init builds a menu tree in Roots from the item definitions and
 * hands it to Wnd_GM. GameStart seeds a new test map with buildings, fully grown plants and full
 * stacks of items, and OnGUI draws an overlay of world data and data for the grid under the mouse
 * when debug display is on. ShowMenu renders Roots as IMGUI buttons; it runs a node's Action or,
 * when the node has none, toggles its children through ShowChild. CurMenuData and CurMenuDataIndex
 * hold the expanded node and are shared by those two methods.
 */
using UnityEngine;
using FMODUnity;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using THEDARK;
using XLua;

namespace XiaWorld


{
    public class TestManager : IManagerModule
    {


        /// <summary>
        /// Handed to Wnd_GM.Instance.Roots in Init after InitMenu fills it.
        /// </summary>
        public List<GM_MenuData> Roots = new List<GM_MenuData>();
        private ItemThing item;
        private PlantThing grass;
        private AreaBase area;
        private BuildingThing building;
        private Npc npc;
        private Npc npc2;
        private Npc npc3;
        private Npc npc4;
        private Thing atktarget;
        private GM_MenuData CurMenuData;
        private int CurMenuDataIndex;
        private bool showdebug;
        private Vector2 Scroll;
        private NpcBodyData.NpcDamage d1;
        private NpcBodyData.NpcDamage d2;
        private string lastplace;
        private string laststory;
        

        /// <summary>
        /// Each entry is an item name, optionally followed by a colon and a count.
        /// </summary>
        private string[] BeginItems = new string[]
        {
            "Item_RoughWoodBlock",
            "Item_IronBlock:20",
            "Item_Water:40",
            "Item_Cake:40",
            "Item_GrayRock:20",
            "Item_Healroot:10"
        };
        private string[] TestBuilding = new string[]
        {
        };
        private string[] TestPlant = new string[]
        {
        };
        /// <summary>
        /// Toggles the open submenu. Selecting the open node again closes it and resets the index
        /// to 0; any other node opens, and obj, which must be a boxed int, becomes the index.
        /// </summary>
        void ShowChild(GM_MenuData md, object obj)

        {
            if (CurMenuData == md)

            {
                CurMenuData = null;
                CurMenuDataIndex = 0;

            }

            else

            {
                CurMenuData = md;
                CurMenuDataIndex = (int)obj;

            }

        }
        public override void Init()
        {
            // InitMenu reads ThingMgr's item definitions, so those must be loaded before this
            // module's Init.
            InitMenu();
            Wnd_GM.Instance.Roots = Roots;
            GM_MenuData item = new GM_MenuData("刷道具");
        }
        public void GameStart()
        {
            var curWorld = WorldMgr.Instance;;

            // Seeding only happens on a new game with TestMap enabled.
            if (!GameMain.Instance.LoadGame && GameMain.Instance.TestMap&& !GameMain.Instance.LoadGame)
            
            {
                
                foreach (string s in TestBuilding)
                    
                {
                    // Each building is placed at a random spawn grid and finished at once, with no
                    // construction step.
                    var bo = ThingMgr.Instance.AddBuildingThing(curWorld.curWorld.map.RandomBronGrid(), s, curWorld.curWorld.map);
                        bo.BuildFinish(false);
                }
                
                 foreach (string s in TestPlant)
                    
                {
                    var plan = ThingMgr.Instance.AddPlantThing( curWorld.curWorld.map.RandomBronGrid(), s, curWorld.curWorld.map);
                        // Each plant is forced to full growth with harvest progress at 99, then
                        // redrawn so the change shows.
                        plan.GrowProgress = 100;
                         plan.HarvestProgress = 99;
                        plan.Draw();
                }
                
                
                if(GameMain.Instance.TestItem)
                {
                var itemList = ThingMgr.Instance.m_mapThingDefs[(int)g_emThingType.Item];
                foreach( var index in itemList)
                
                {
                    var td = index.Value;
                    
                    // Definitions whose name ends in "Base" are skipped. For example, a def named
                    // "Item_FoodBase" would not be dropped, while every other item drops one full
                    // MaxStack at its own random spawn grid.
                    if(td.Name.EndsWith("Base")==false)
                    
                    {
                    var kind = ThingMgr.Instance.GetDef( g_emThingType.Item,td.Name);
                    int Num = kind.MaxStack;
                            
                    WorldMgr.Instance.curWorld.map.DropItems(td.Name, null, Num, WorldMgr.Instance.curWorld.map.RandomBronGrid());
                        
                    
                    }
                    
                }
                    
                
                }
                
            }
            
        }
        public override void Destroy()
        {
        }
        void ShowMenu()

        {
            // Root buttons form a column at x 200, each 80 by 20 and 25 apart, so root i=2 sits at
            // y 50.
            float x = 200;
            float y = 0;
            for (int i = 0; i < Roots.Count; i++)

            {
                GM_MenuData md = Roots[i];
                if (GUI.Button(new Rect(x, y + i * 25, 80, 20), md.name))

                {
                    if (md.Action != null)

                    {
                        md.Action(md);

                    }

                    else

                    {
                        ShowChild(md, i);
                    }

                }

            }
            // Children of the expanded node are listed in a scroll view, and its offset is kept in
            // Scroll between frames.
            if (CurMenuData != null && CurMenuData.Childs != null)

            {
                Scroll = GUILayout.BeginScrollView(Scroll);
                for (int i = 0; i < CurMenuData.Childs.Count; i++)

                {
                    GM_MenuData md = CurMenuData.Childs[i];
                    if (GUILayout.Button(md.name))

                    {
                        if (md.Action != null)

                        {
                            md.Action(md);

                        }

                        else

                        {
                            // A nested node without an Action replaces the open node rather than
                            // opening beneath it, because ShowChild holds only one open node.
                            ShowChild(md, i);

                        }

                    }

                }
                GUILayout.EndScrollView();
            }
        }

        public void OnGUI()

        {
            

            if (GameMain.Instance.ShowDebug)

            {
                // All labels sit in a 500 by 500 area at x 200; details for a grid appear only
                // when the key under the mouse is a valid map key.
                var key = UI_WorldLayer.Instance.MouseGridKey;
                var map = WorldMgr.Instance.curWorld.map;
                GUILayout.BeginArea(new Rect(200, 0, 500, 500));
                GUILayout.Label("Days:" + WorldMgr.Instance.curWorld.DayCount + " Hour:" + WorldMgr.Instance.curWorld.DayHour+"Frame:"+WorldMgr.Instance.curWorld.FrameCount);


                if (map.KeyVaild(key))

                {
                    GUILayout.Label(  GameMain.Instance.GetFPS().ToString()+ " LockScore:" + SchoolMgr.Instance.UnLockScore+" Food:"+World.Instance.Warehouse.FoodCount );

                    
                    GUILayout.Label(key.ToString() + " W:" +
                                map.CheckGridWalkAble(key, false) + " FW:" + map.CheckGridWalkAble(key, true) +" Cost:"+map.GetNodeWalkCost(key,false)+" FCost:"+map.GetNodeWalkCost(key,true)+" Lock:"+map.Effect.GetEffect(key,g_emMapEffectKind.MoveLock));

                    GUILayout.Label(
                        "PathFlag:"+map.pathTouchFog.GetFlagNodeKey(key)+map.CheckDatakeyWalkAbleFog(key)+","+map.pathTouch.GetFlagNodeKey(key)+map.CheckDatakeyWalkAble(key));
                    

                    GUILayout.Label( GridMgr.Inst.Key2P(key)[0] + "," + GridMgr.Inst.Key2P(key)[1]);

                    GUILayout.Label(string.Format("季节:{0} 温度:{1:N2} 光照:{2}%",map.World.Weather.GetSeason().ToString(), map.GetTemperature(key), map.GetLight(key)));
                    GUILayout.Label(
                        string.Format("美观:{0:N2} 平美:{1:N2} 雪:{2} HOT:{3}", map.GetBaseBeauty(key),
                            map.GetBeauty(key), map.Snow.GetSnow(key), map.IsHotPoint(key)));
                    GUILayout.Label(MapRender.Instance.Fog.GetFogValue(UI_WorldLayer.Instance.MousePostion).ToString());
                    string s = string.Empty;
                    // arr is sized by FsmConst.Elements and filled by GetElement, then indexed by
                    // the int value of each element kind.
                    float[] arr = new float[FsmConst.Elements];
                    map.GetElement(key, ref arr);
                    float[] pro = map.GetElementProportion(key);
                    // The loop runs from None through Earth inclusive. Each entry prints the
                    // proportion and the power as percentages with two decimals, plus the raw
                    // value, so a proportion of 0.25 shows as 25.00%.
                    for (g_emElementKind i = g_emElementKind.None; i <= g_emElementKind.Earth; i++)
                    {
                        float power = map.GetElementPower(key, i);
                        s += string.Format("{0}:{1:N2}% {2:N2}% {3}|", i, pro[(int)i] * 100, power * 100, arr[(int) i]);
                    }

                    GUILayout.Label(string.Format("地表:{3}\n肥沃:{0} 灵气:{1} LA:{4}\n五行:{2}",
                        map.GetFertility(key), map.GetLing(key), s,map.Terrain.GetTerrain(key).Name,map.Effect.GetEffect(key,g_emMapEffectKind.LingAddion)));
                    // The room line only shows when the grid lies in a "Room" area that is an
                    // AreaRoom.
                    var area = AreaMgr.Instance.CheckArea(key, "Room") as AreaRoom;
                    if (area != null)
                    {
                        GUILayout.Label(string.Format("房间: ID:{0} 大小:{1} 墙:{2} 门:{3} 美观:{4} 室温:{5}", area.ID, area.m_lisGrids.Count, area.m_lisWalls.Count, area.IsConnected,area.BeautyValue,area.Temperature));
                    }

                    GUILayout.Label(World.Instance.Warehouse.GetGroundDEBUG());
                }
                GUILayout.EndArea();
            }
        }

        public override void Step(float dt)
        {
            base.Step(dt);
            
            
        }

        private void InitMenu()
        {
            GM_MenuData items = new GM_MenuData("刷道具");
            foreach (var index in ThingMgr.Instance.m_mapThingDefs[(int)g_emThingType.Item])
            {
                if (index.Value.Name.EndsWith("Base") == false)
                {
                    // Each child is named after its def, and its action looks that name up again
                    // to drop one full MaxStack at a random spawn grid.
                    items.AddChild(index.Value.Name, md => WorldMgr.Instance.curWorld.map.DropItems(md.name, null, ThingMgr.Instance.GetDef(g_emThingType.Item, md.name).MaxStack, WorldMgr.Instance.curWorld.map.RandomBronGrid()), null, index.Value.ThingName);
                }
            }
            // Only this one root menu is added.
            Roots.Add(items);
        }
    }

}
