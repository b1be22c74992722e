/*
 * Default mode that selects things and areas on the map. A left click runs SelectObj, which clears
 * the old selection and picks one target at the clicked grid. It first tries an attacking npc
 * under fog. Otherwise it tries the select categories starting from LastSort, so repeated clicks
 * on the same key rotate through npc, item, building, plant, areas and virtual buildings.
 * Ctrl-click toggles player npcs in a multi-selection, and a drag rectangle selects player npcs.
 * SelectThings, CurSelectType, CurSelectArea and CurSelectKey are shared through the static
 * Instance and reset by ClearSelect.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;

namespace XiaWorld
{
    //选择模式。不响应指令
    public class UILogicMode_Select : UILogicModeBase
    {
        private Vector3 dragbegin;
        private bool isdraging;
        /// <summary>
        /// World position where the drag began; OnDragEnd uses it as one corner of the npc
        /// selection rectangle.
        /// </summary>
        private Vector2 beginpos;
        private int beginkey;
        /// <summary>
        /// 0 means no restriction and -1 makes OnClickMap ignore clicks. Any other value is a thing
        /// ID: SelectObj then discards a result that is a different thing or any area.
        /// </summary>
        public int JustThing = 0;

        //选择规则
        //1. 规定按点击优先出现人物，再次点击 循环 建筑物，物品
        private g_emSelectThingSort LastSort = g_emSelectThingSort.Npc;
        /// <summary>
        /// The first element is CurSelectThing. The list may hold several player npcs after
        /// ctrl-click or a drag.
        /// </summary>
        public List<Thing> SelectThings = new List<Thing>();

        public UILogicMode_Select()
        {
            Mode = g_emUILogicMode.Select;
            // Set on construction and cleared in OnDestroy, so callers must handle a null
            // Instance.
            Instance = this;
        }

        public static UILogicMode_Select Instance { get; private set; }

        public g_emSelectThingSort CurSelectType { get; private set; }//当前选择类型

        public Thing CurSelectThing
        {
            get
            {

                if (SelectThings.Count > 0)
                {
                    return SelectThings[0];
                }
                return null;
            }
        }
        public AreaBase CurSelectArea { get; private set; }
        public int CurSelectKey { get; private set; }
        public override void OnModeEnter(params object[] objs)
        {
        }
        public override void OnDestroy()
        {
            Instance = null;
        }
        /// <summary>
        /// Only player npcs that are not puppets, corpses or zombies may join a multi-selection;
        /// null never qualifies.
        /// </summary>
        private bool CheckSelectPlayerNpc(Npc npc)
        {
            if (npc == null)
            {
                return false;
            }
            if (npc.IsPlayerThing && !npc.IsPuppet && !npc.IsCorpse && !npc.IsZombie)
            {
                return true;
            }

            return false;
        }
        private void SelectPlayerNpc(Npc npc)
        {


        }

        //选择方法。
        private bool SelectObj(Vector3 pos, int k)
        {
            // b1: key is valid; bg: key is dark; b2: the tile above is under fog, which enables
            // the fogged-npc check below.
            bool b1 = GridMgr.Inst.KeyVaild(k);
            bool b2 = false;
            bool bg = World.Instance.map.IsInDark(k, true);//因为有建筑
            int gu = GridMgr.Inst.GetGrid(k, g_emGridDir.Up);


            if (GridMgr.Inst.KeyVaild(gu))
            {
                b2 = MapRender.Instance.Fog.IsInDrak(gu);
            }

            // The previous selection is copied before ClearSelect so a ctrl-click can rebuild it.
            List<Thing> lastSelectThings = new List<Thing>();
            lastSelectThings.AddRange(SelectThings);
            ClearSelect();
            //清空

            // 优先检测带开了迷雾 遮罩之下的对象

            if (MapRender.Instance.Fog.IsInDrak(pos) && b2)
            {
                // Under fog only attacking npcs can be picked; this path returns without touching
                // LastSort or CurSelectKey.
                var col = Physics2D.OverlapPoint((Vector2)pos, 1024);
                if (col != null)
                {
                    var npc = col.GetComponentInParent<NpcView>().npc;
                    if (npc != null && npc.FightBody.IsAttacker
                        && npc.def.SelectAble > 0
                        && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSELECT))
                    {
                        SelectThings.Add(npc);
                        CurSelectType = g_emSelectThingSort.Npc;
                        return true;
                    }
                }
            }
            // Clicking a different key restarts the rotation at Npc.
            if (k != CurSelectKey)
            {
                LastSort = g_emSelectThingSort.Npc;
            }

            Map map = WorldMgr.Instance.curWorld.map;
            CurSelectKey = k;
            g_emSelectThingSort sort = g_emSelectThingSort.None;
            for (int i = 0; i < (int)g_emSelectThingSort.Count; i++)
            {
                int j = (int)LastSort + i;
                // An index past the end wraps to 1, not 0: the value Count becomes 1, and Count +
                // 1 becomes 2.
                if (j >= (int)g_emSelectThingSort.Count) j = j - (int)g_emSelectThingSort.Count + 1;
                switch ((g_emSelectThingSort)j)
                {
                    case g_emSelectThingSort.Npc:
                        var col = Physics2D.OverlapPoint((Vector2)pos, 1024);
                        if (col != null)
                        {
                            var npc = col.GetComponentInParent<NpcView>().npc;
                            if (npc == null || npc.def.SelectAble == 0 || npc.IsHide || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSELECT)) break;
                            // Ctrl-click toggles the npc within a player-npc multi-selection.
                            // ClearSelect deselected the old entries, so they are re-marked
                            // selected. Returning false stops OnClickMap from replacing the group
                            // view with single-thing info.
                            if (Input.GetKey(KeyCode.LeftControl) && lastSelectThings.Count > 0)
                            {
                                if (CheckSelectPlayerNpc(lastSelectThings[0] as Npc) && CheckSelectPlayerNpc(npc))
                                {
                                    SelectThings.AddRange(lastSelectThings);
                                    if (!SelectThings.Contains(npc))
                                    {
                                        SelectThings.Add(npc);
                                    }
                                    else
                                    {
                                        // Clicking an npc that is already in the group removes it
                                        // and clears its highlight.
                                        npc.Selected(false);
                                        SelectThings.Remove(npc);
                                    }
                                    foreach (Thing thing in SelectThings)
                                    {
                                        if (thing != null)
                                            thing.Selected(true);
                                    }
                                    Wnd_GameMain.Instance.ShowThings(SelectThings);
                                    return false;
                                }
                            }
                            SelectThings.Add(npc);
                        }
                        else
                        {
                            break;
                        }
                        sort = g_emSelectThingSort.Npc;
                        CurSelectType = g_emSelectThingSort.Npc;
                        goto done;


                    case g_emSelectThingSort.Item:
                        // Item, building and plant are skipped on an invalid or dark key. The grid
                        // lookup is added first and the list cleared if it is null, unselectable
                        // or hidden.
                        if (!b1 || bg) break;
                        SelectThings.Add(map.Things.GetThingAtGrid(k, g_emThingType.Item));
                        if (CurSelectThing == null || CurSelectThing.def.SelectAble == 0 || CurSelectThing.IsHide)
                        {
                            SelectThings.Clear();
                        }
                        else
                        {
                            sort = g_emSelectThingSort.Item;
                            CurSelectType = g_emSelectThingSort.Item;
                            goto done;
                        }
                        break;



                    case g_emSelectThingSort.Building:

                        if (!b1 || bg) break;
                        SelectThings.Add(map.Things.GetThingAtGrid(k, g_emThingType.Building));
                        if (CurSelectThing == null || CurSelectThing.def.SelectAble == 0 || CurSelectThing.IsHide)
                        {
                            SelectThings.Clear();
                        }
                        else
                        {
                            sort = g_emSelectThingSort.Building;
                            CurSelectType = g_emSelectThingSort.Building;
                            goto done;
                        }
                        break;

                    case g_emSelectThingSort.Plant:
                        if (!b1 || bg) break;
                        SelectThings.Add(map.Things.GetThingAtGrid(k, g_emThingType.Plant));
                        // Stumps cannot be selected.
                        if (CurSelectThing == null || CurSelectThing.def.SelectAble == 0 || (CurSelectThing as PlantThing).PlantState == g_emPlantState.stump || CurSelectThing.IsHide)
                        {
                            SelectThings.Clear();
                        }
                        else
                        {
                            sort = g_emSelectThingSort.Plant;
                            CurSelectType = g_emSelectThingSort.Plant;
                            goto done;
                        }
                        break;
                    case g_emSelectThingSort.PlantSpace:
                        if (!b1) break;
                        // Plant areas check the "Plant" area first, then "DisciplePlant".
                        CurSelectArea = AreaMgr.Instance.CheckArea(k, "Plant");
                        if (CurSelectArea == null)
                            CurSelectArea = AreaMgr.Instance.CheckArea(k, "DisciplePlant");
                        if (CurSelectArea == null)
                            break;
                        CurSelectType = g_emSelectThingSort.PlantSpace;
                        sort = CurSelectType;
                        goto done;
                    case g_emSelectThingSort.RoomSpace:
                        if (!b1) break;
                        CurSelectArea = AreaMgr.Instance.CheckArea(k, "Room");
                        if (CurSelectArea == null)
                            break;
                        CurSelectType = g_emSelectThingSort.RoomSpace;
                        sort = CurSelectType;
                        goto done;
                    case g_emSelectThingSort.TangSpace:
                        if (!b1) break;
                        CurSelectArea = AreaMgr.Instance.CheckArea(k, "Tang");
                        if (CurSelectArea == null)
                            break;
                        CurSelectType = g_emSelectThingSort.TangSpace;
                        sort = CurSelectType;
                        goto done;
                    case g_emSelectThingSort.StorageSpace:
                        if (!b1) break;
                        CurSelectArea = AreaMgr.Instance.CheckArea(k, "Storage");
                        if (CurSelectArea == null)
                            break;
                        CurSelectType = g_emSelectThingSort.StorageSpace;
                        sort = CurSelectType;
                        goto done;

                    // Takes the first selectable virtual building. It is reported as Building
                    // while sort stays VBuilding, so the next click continues after it.
                    case g_emSelectThingSort.VBuilding:
                        if (!b1) break;

                        var l = map.Things.GetVirtualBuildings(k);

                        if (l != null && l.Count > 0)
                        {
                            foreach (var v in l)
                            {
                                if (v.def.SelectAble > 0)
                                {
                                    SelectThings.Add(v);
                                    CurSelectType = g_emSelectThingSort.Building;
                                    sort = g_emSelectThingSort.VBuilding;
                                    goto done;
                                }
                            }
                        }

                        break;


                }
            }
        // The next click on the same key starts at the category after the one found; values
        // reaching Count restart at Npc.
        done: LastSort = (g_emSelectThingSort)((int)sort + 1);
            if (LastSort >= g_emSelectThingSort.Count) LastSort = g_emSelectThingSort.Npc;
            if (JustThing != 0 && ((CurSelectThing != null && CurSelectThing.ID != JustThing) || CurSelectArea != null))
                sort = g_emSelectThingSort.None;
            // With nothing found, or the result filtered out by JustThing, all state is cleared.
            // true is still returned, so OnClickMap shows empty info.
            if (sort == g_emSelectThingSort.None)
            {

                CurSelectArea = null;
                SelectThings.Clear();
                CurSelectType = g_emSelectThingSort.None;
            }
            return true;
        }
        /// <summary>
        /// The old selection is cleared only when the first player npc is met; with none in the
        /// list, the old selection stays.
        /// </summary>
        public void SelectNpcs(List<Thing> npcs)
        {
            bool flag = false;
            foreach (Npc npc in npcs)
            {
                if (npc.IsPlayerThing)
                {
                    if (!flag)
                    {
                        ClearSelect();
                        flag = true;
                    }
                    npc.Selected(true);
                    SelectThings.Add(npc);
                }
            }
            if (flag && SelectThings.Count > 0)
            {
                Wnd_GameMain.Instance.ShowThings(SelectThings);
            }
        }

        /// <summary>
        /// Ctrl-toggle for outside callers. It returns true when it handled the npc and false so
        /// the caller falls back to a normal selection. Each member is deselected then reselected
        /// to refresh its highlight.
        /// </summary>
        public bool SelectNpc(Npc npc)
        {
            if (Input.GetKey(KeyCode.LeftControl) && CheckSelectPlayerNpc(npc) && SelectThings.Count > 0)
            {
                if (CheckSelectPlayerNpc(SelectThings[0] as Npc) )
                {
                    if (!SelectThings.Contains(npc))
                    {
                        SelectThings.Add(npc);
                    }
                    else
                    {
                        npc.Selected(false);
                        SelectThings.Remove(npc);
                    }
                    foreach (Thing thing in SelectThings)
                    {
                        if (thing != null)
                        {
                            thing.Selected(false);
                            thing.Selected(true);
                        }
                    }
                    Wnd_GameMain.Instance.ShowThings(SelectThings);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Direct single selection. Thing types not listed keep the None type set by ClearSelect;
        /// only npcs fire the SelectNpc event.
        /// </summary>
        public void SelectThing(Thing t)
        {
            ClearSelect();
            CurSelectKey = t.Key;
            switch (t.ThingType)
            {
                case g_emThingType.Building:
                    CurSelectType = g_emSelectThingSort.Building;
                    break;
                case g_emThingType.Item:
                    CurSelectType = g_emSelectThingSort.Item;
                    break;
                case g_emThingType.Npc:
                    CurSelectType = g_emSelectThingSort.Npc;
                    break;
                case g_emThingType.Plant:
                    CurSelectType = g_emSelectThingSort.Plant;
                    break;
            }
            if (CurSelectType == g_emSelectThingSort.Npc)
            {
                SelectThings.Add(t);
                EventMgr.Instance.EventTrigger(g_emEvent.SelectNpc, CurSelectThing as Npc);
            }
            else
            {
                SelectThings.Add(t);
            }
            Wnd_GameMain.Instance.ShowThingInfo(t, null);
        }
        /// <summary>
        /// Deselects every entry, resets the area and type, releases the camera lock and clears the
        /// info window. CurSelectKey is left unchanged.
        /// </summary>
        public void ClearSelect()
        {
            foreach (Thing thing in SelectThings)
            {
                if (thing != null)
                {
                    thing.Selected(false);
                }
            }
            
            SelectThings.Clear();
            CurSelectArea = null;
            CurSelectType = g_emSelectThingSort.None;
            if (MapCamera.Instance != null)
                MapCamera.Instance.LockAtThing(null);
            Wnd_GameMain.Instance.ShowThingInfo(null, null);
            Wnd_GameMain.Instance.CancelSelect();
        }
        /// <summary>
        /// Only left clicks count, and not during a drag. If nothing is found, SelectObj runs again
        /// on the key below, which also moves CurSelectKey there.
        /// </summary>
        public override void OnClickMap(Vector3 v, int k, int bnt)
        {
            if (isdraging || bnt != 0) return;
            if (JustThing == -1) return;
            if (!SelectObj(v, k)) return;
            //树木特殊性优化
            if (CurSelectType == g_emSelectThingSort.None)
            {
                k = GridMgr.Inst.GetGrid(k, g_emGridDir.Down);
                if (GridMgr.Inst.KeyVaild(k))
                {
                    if (!SelectObj(v, k)) return;
                }
            }

            if (CurSelectType == g_emSelectThingSort.Npc)
            {
                EventMgr.Instance.EventTrigger(g_emEvent.SelectNpc, CurSelectThing as Npc);
            }
            Wnd_GameMain.Instance.ShowThingInfo(CurSelectThing, CurSelectArea);
        }

        /// <summary>
        /// The left button records the screen mouse position as the rectangle start; OnDragEnd
        /// clears it.
        /// </summary>
        public override void OnDragBegin(Vector3 pos, int key, int bnt)
        {
            if (bnt == 0)
            {
                MapCamera.Instance.DrawRectBegin = Input.mousePosition;
            }
            beginkey = key;
            beginpos = pos;
            base.OnDragBegin(pos, key, bnt);
        }
        public override void OnDraging(Vector3 pos, int key, int bnt)
        {

            base.OnDraging(pos, key, bnt);
        }
        public override void OnDragEnd(Vector3 pos, int key, int bnt)
        {
            MapCamera.Instance.DrawRectBegin = null;
            // In teach mode a drag does not select npcs.
            if (!GameMain.Instance.TeachMode)
            {
                SelectNpcs(beginpos, pos);
            }
            base.OnDragEnd(pos, key, bnt);


        }
        /// <summary>
        /// The old selection is cleared only once a qualifying npc is found, so an empty rectangle
        /// keeps what was selected.
        /// </summary>
        private void SelectNpcs(Vector2 pos1, Vector2 pos2)
        {
            bool flag = false;
            Collider2D[] cols = Physics2D.OverlapAreaAll(pos1, pos2, 1024);
            if (cols != null)
            {
                foreach (Collider2D col in cols)
                {
                    var c = col.GetComponentInParent<NpcView>();
                    var npc = c != null ? c.npc : null;
                    if (npc != null && npc.IsPlayerThing && !npc.IsPuppet && !npc.IsCorpse && !npc.IsZombie)
                    {
                        if (!flag)
                        {
                            ClearSelect();
                            flag = true;
                        }
                        npc.Selected(true);
                        SelectThings.Add(npc);
                    }
                }
            }

            if (flag && SelectThings.Count > 0)
            {
                Wnd_GameMain.Instance.ShowThings(SelectThings);
            }
        }

        /// <summary>
        /// Removes one thing from the selection. A single remaining entry is treated as an npc
        /// selection, and an empty list passes null to ShowThings.
        /// </summary>
        public void CancelSelect(Thing t)
        {
            if (SelectThings != null)
            {
                t.Selected(false);
                SelectThings.Remove(t);
            }
            if (SelectThings.Count > 0)
            {
                if (SelectThings.Count == 1)
                {
                    CurSelectType = g_emSelectThingSort.Npc;
                }
                Wnd_GameMain.Instance.ShowThings(SelectThings);
            }
            else
            {
                Wnd_GameMain.Instance.ShowThings(null);
            }
        }
    }
}
