/*
 * Lets a map mode select grid cells by click or drag and run an action on them. Subclasses supply
 * GetThingType, CheckThing and Apply2Thing, and DoCheckThing wraps CheckThing with a fog test. A
 * click acts on one cell, or on the NPC under the cursor. A drag records beginkey in OnDragBegin,
 * recomputes the shape into LastGrid in OnDraging each time the cursor enters a new cell and
 * previews it, and OnDragEnd applies the action to each cell in LastGrid. Both paths finish with
 * OnApplyFinish, and OnModeEnter must run first so that azu holds the current map.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace XiaWorld
{
    public abstract class UILogicMode_SelectThingsBase : UILogicModeBase
    {
        /// <summary>
        /// Set by an accepted left-button drag start and cleared at drag end or mode leave. While
        /// it is set, clicks are ignored.
        /// </summary>
        protected bool IsDraging;
        protected int beginkey;

        /// <summary>
        /// When false, checks and actions receive only the cell key and never a Thing.
        /// </summary>
        protected bool SelectThing = true;
        /// <summary>
        /// Modes at or below One turn off drag selection completely.
        /// </summary>
        protected g_emSelectMode SelectMode = g_emSelectMode.Rect;
        protected bool CheckFog = true;
        protected bool CheckMapVaild = true;
        /// <summary>
        /// Tile drawn on the SelectUI layer for the preview in modes other than Command. It is
        /// reset to -1 on every mode enter.
        /// </summary>
        protected int TiledID = -1;

        /// <summary>
        /// Last drag shape smaller than MaxArea. It is kept when a bigger shape is rejected, and
        /// OnDragEnd acts on this list.
        /// </summary>
        protected List<int> LastGrid = new List<int>();
        protected Map azu;
        protected Map CurMap { get { return azu; } }
        protected Vector3 beginpos;
        int lastcount = 0;
        /// <summary>
        /// Cell of the last preview. Resetting it to 0 at drag begin makes the first OnDraging
        /// always compute a shape.
        /// </summary>
        int lastkey = 0;

        /// <summary>
        /// Shapes with MaxArea or more cells are rejected. OnModeLeave restores 9999, so a lower
        /// limit set during a mode does not carry over.
        /// </summary>
        protected int MaxArea = 9999;

        #region 子类覆盖

        protected abstract bool CheckThing(int key, Thing t = null);
        protected abstract void Apply2Thing(int key, Thing t = null);
        protected abstract g_emThingType GetThingType();

        #endregion

        #region 生命周期

        public override void OnModeEnter(params object[] objs)
        {
            // Drops the previous mode's selection and icons, and binds azu to the current world
            // map.
            LastGrid.Clear();
            RenderPool.Instance.RemoveALLUIIcon();
            azu = WorldMgr.Instance.curWorld.map;
            TiledID = -1;
        }

        public override void OnDestroy()
        {
            
        }

        public override void OnModeLeave()
        {
            MaxArea = 9999;
            
            if (Wnd_TipMouse.Instance != null)
                Wnd_TipMouse.Instance.Hide();
            IsDraging = false;

            RenderPool.Instance.RemoveALLUIIcon();
            MapCamera.Instance.DrawRectBegin = null;
            MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
        }

        #endregion

        public override void OnClickMap(Vector3 v, int key, int bnt)
        {
            if (IsDraging)
                return;

            // Only button 0 selects, and clicks that arrive during a drag are ignored.
            if (bnt != 0)
                return;

            if (CheckMapVaild && !azu.CheckKeyVaild(key))
                return;

            bool did = false;
            if (SelectThing)
            {
                g_emThingType type = GetThingType();
                switch (type)
                {
                    // Unknown type acts on the cell itself without a Thing.
                    case g_emThingType.Unknown:
                        {
                            if (DoCheckThing(key))
                            {
                                did = true;
                                Apply2Thing(key);
                            }
                        }
                        break;
                    case g_emThingType.Npc:
                        {
                            // Hit-tests colliders at the clicked world point with mask 1024 and
                            // takes the NPC from the collider's parent NpcView. The NPC must be
                            // selectable by def and must not carry FLAG_CANTSELECT.
                            Collider2D collider = Physics2D.OverlapPoint(v, 1024);
                            if (collider != null)
                            {
                                var npc = collider.GetComponentInParent<NpcView>().npc;
                                if (npc.def.SelectAble > 0 && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSELECT))
                                {
                                    if (DoCheckThing(key, npc))
                                    {
                                        did = true;
                                        Apply2Thing(key, npc);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        {
                            // Other types take the thing of that type on the clicked cell, and it
                            // must exist and be valid.
                            var t = azu.Things.GetThingAtGrid(key, GetThingType());
                            if (t != null && t.IsValid)
                            {
                                if (DoCheckThing(key, t))
                                {
                                    did = true;
                                    Apply2Thing(key, t);
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                if (DoCheckThing(key))
                {
                    did = true;
                    Apply2Thing(key);
                }
            }

            OnApplyFinish(did);
        }

        protected bool DoCheckThing(int key, Thing t = null)
        {
            // A cell is rejected only when both it and the cell above it are dark. If the cell
            // above has an invalid key, upin stays false, so a dark cell on the top edge still
            // passes.
            if (CheckFog)
            {
                bool upin = false;
                int upkey = GridMgr.Inst.GetGrid(key, g_emGridDir.Up, false);
                if (GridMgr.Inst.KeyVaild(upkey))
                    upin = azu.IsInDark(upkey);

                if (azu.IsInDark(key) && upin)
                    return false;
            }

            return CheckThing(key, t);
        }

        public override void OnDragBegin(Vector3 pos, int key, int bnt)
        {
            // A left drag in Command mode starts the screen rectangle even when the checks below
            // end the selection drag early.
            if (bnt == 0 && this.Mode == g_emUILogicMode.Command)
            {
                MapCamera.Instance.DrawRectBegin = Input.mousePosition;
            }

            if (bnt != 0)
                return;
            // Keys of zero or less are not treated as valid start cells.
            if (key <= 0)
                return;
            if (SelectMode <= g_emSelectMode.One)
                return;
            IsDraging = true;
            beginpos = pos + new Vector3(0.5f, 0.5f, 0);
            beginkey = key;
            lastkey = 0;
        }

        public override void OnDraging(Vector3 pos, int key, int bnt)
        {
            if (bnt != 0)
                return;
            if (SelectMode <= g_emSelectMode.One)
                return;
            // Uses the same half-cell offset as OnDragBegin and OnDragEnd before converting the
            // position to a key.
            Vector3 end = pos + new Vector3(0.5f, 0.5f, 0);
            int endkey = GridMgr.Inst.Postion2Key(end);
            // The shape is recomputed only when the cursor enters a new cell.
            if (endkey == lastkey)
                return;
            lastkey = endkey;

            int[] bp = GridMgr.Inst.Key2P(beginkey);
            // The size tip uses the key argument's cell, while the shape uses endkey. For example,
            // a begin of (3,5) and a key of (7,2) show "5x4".
            int[] ep = GridMgr.Inst.Key2P(key);

            int[] endp = GridMgr.Inst.Key2P(endkey);

            List<int> tmp = GridMgr.Inst.GetShape(bp[0], bp[1], endp[0], endp[1], SelectMode);
            // An oversized shape is discarded, and the previous accepted shape is previewed again.
            if (tmp.Count < MaxArea)
            {
                LastGrid = tmp;
            }
            else
            {
                tmp = LastGrid;
            }

            Wnd_TipMouse.Instance.Show(string.Format("{0}x{1}", Mathf.Abs(bp[0] - ep[0]) + 1, Mathf.Abs(bp[1] - ep[1]) + 1));

            // Clears the old preview before the shape is drawn.
            MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            RenderPool.Instance.RemoveALLUIIcon();

            for (int i = 0; i < tmp.Count; i++)
            {
                int k = tmp[i];
                if (CheckMapVaild && !azu.CheckKeyVaild(k))
                    continue;
                var t = azu.Things.GetThingAtGrid(k, GetThingType());
                if (DoCheckThing(k, t))
                {
                    // Command mode marks each passing cell with the mode's icon, unless the icon
                    // is empty or ends in "icon_ban". Other modes paint TiledID on the SelectUI
                    // tile layer.
                    if (Mode == g_emUILogicMode.Command)
                    {
                        if (!string.IsNullOrEmpty(icon) && !icon.EndsWith("icon_ban"))
                        {
                            RenderPool.Instance.AddUIIcon(k, icon);
                        }
                    }
                    else
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.SelectUI, k, 0, TiledID);
                    }
                }
            }

            lastcount = tmp.Count;
        }

        /// <summary>
        /// Hook for subclasses, called after a click or drag. did is true if Apply2Thing ran at
        /// least once.
        /// </summary>
        protected virtual void OnApplyFinish(bool did)
        {

        }

        public override void OnDragEnd(Vector3 pos, int key, int bnt)
        {
            // The tip is hidden and the rectangle cleared on every drag end, even when no
            // selection drag was active.
            if (Wnd_TipMouse.Instance != null)
                Wnd_TipMouse.Instance.Hide();
            if (bnt == 0)
            {
                MapCamera.Instance.DrawRectBegin = null;
            }
            if (!IsDraging)
                return;
            if (SelectMode <= g_emSelectMode.One)
                return;

            RenderPool.Instance.RemoveALLUIIcon();
            IsDraging = false;
            MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            Vector3 end = pos + new Vector3(0.5f, 0.5f, 0);
            int[] bp = GridMgr.Inst.Key2P(this.beginkey);
            int endkey = GridMgr.Inst.Postion2Key(end);
            int[] ep = GridMgr.Inst.Key2P(endkey);
            // Acts on the last accepted shape from OnDraging rather than recomputing it from the
            // release position.
            List<int> tmp = LastGrid;
            bool did = false;
            for (int i = 0; i < tmp.Count; i++)
            {
                int k = tmp[i];
                if (CheckMapVaild && !azu.CheckKeyVaild(k))
                    continue;
                if (this.SelectThing)
                {
                    g_emThingType type = this.GetThingType();
                    if (type == g_emThingType.Unknown)
                    {
                        if (DoCheckThing(k))
                        {
                            did = true;
                            Apply2Thing(k);
                        }
                    }
                    // 特殊处理
                    else if (type == g_emThingType.Npc)
                    {
                        // Unlike a click, which takes only the collider hit, a drag checks and
                        // applies every valid NPC on each cell.
                        var npcs = azu.Things.GetNpcByKey(k);
                        if (npcs != null)
                        {
                            foreach (var npc in npcs)
                            {
                                if (npc != null && npc.IsValid)
                                {
                                    if (DoCheckThing(k, npc))
                                    {
                                        did = true;
                                        Apply2Thing(k, npc);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        var t = azu.Things.GetThingAtGrid(k, type);
                        if (t != null && t.IsValid)
                        {
                            if (DoCheckThing(k, t))
                            {
                                did = true;
                                Apply2Thing(k, t);
                            }
                        }
                    }
                }
                else
                {
                    if (DoCheckThing(k))
                    {
                        did = true;
                        Apply2Thing(k);
                    }
                }
            }

            OnApplyFinish(did);
        }

    }

}
