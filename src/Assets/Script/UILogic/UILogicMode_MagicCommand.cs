/*
 * Lets the player pick a target for a magic spell cast by a bound Thing, then issues the cast.
 * OnModeEnter reads the magic name and caster, looks up the magic definition, derives the
 * selection flags, pauses the game and shows the target prompt. Each frame, OnModeStep draws a
 * line from the caster to the hovered thing or the mouse, green when CheckThing accepts the spot
 * and red otherwise. A left click (OnClickMap) or a drag (OnDragEnd) gathers targets that pass
 * DoCheckThing and hands them to DidApply. A successful apply switches to Select mode, and
 * OnModeLeave clears the prompt, line and marker and resumes play.
 */
using UnityEngine;
using System.Collections.Generic;
using XiaWorld.Magic;
namespace XiaWorld
{
    public class UILogicMode_MagicCommand : UILogicMode_SelectThingsBase
    {
        /// <summary>
        /// Magic name used to look up the definition and the magic class, and passed along with
        /// every issued command.
        /// </summary>
        private string magicname;
        private MagicDef magic;
        /// <summary>
        /// Instance kept for the whole mode and used only by CheckThing to run the magic's own
        /// TargetCheck.
        /// </summary>
        private XiaWorld.Magic.MagicBase MagicClass;
        /// <summary>
        /// Caster: the line starts at it, and DidApply sends the cast to it.
        /// </summary>
        private Thing bind;
        /// <summary>
        /// Hover marker, created lazily on the first OnModeStep and reused afterwards; hidden again
        /// in OnModeLeave.
        /// </summary>
        private GameObject SelectObj;
        public UILogicMode_MagicCommand()
        {
            Mode = g_emUILogicMode.MagicCommand;

        }

        /// <summary>
        /// objs[0] must be the magic name string and objs[1] the casting Thing; the casts throw on
        /// anything else.
        /// </summary>
        public override void OnModeEnter(params object[] objs)
        {
            base.OnModeEnter(objs);
            magicname = (string)objs[0];
            bind = (Thing)objs[1];
            magic = PracticeMgr.Instance.GetMagicDef(magicname);
            // A Point-target magic needs no thing under the cursor, so thing selection is turned
            // off; every other target kind selects things.
            SelectThing = !magic.CheckTarget(g_emMagicTarget.Point);
            SelectMode = magic.SelectMode;
            CheckFog = magic.CheckTarget(g_emMagicTarget.InLight);
            MagicClass = PracticeMgr.Instance.GetMagicClass(magicname);
            // From here on, clicks and drag cells on keys that CurMap.CheckKeyVaild rejects are
            // skipped.
            CheckMapVaild = true;
            MaxArea = magic.MaxArea;
            // The game stays paused while a target is chosen; OnModeLeave resumes it with Play(0,
            // true).
            MainManager.Instance.Pause(true);
            Wnd_GameMain.Instance.BeginHeadMsg(magic.TargetDesc);
        }
        /// <summary>
        /// Wraps a non-empty message in a red font tag when it marks an error; null passes through
        /// unchanged, which clears the prompt.
        /// </summary>
        private void SetHeadMsg(string msg, bool error = true)
        {
            if (error && !string.IsNullOrEmpty(msg))
            {
                msg = "<font color=#FF0000>" + msg + "</font>";
            }
            Wnd_GameMain.Instance.ChangeHeadMsg(msg);
        }
        public override void OnClickMap(Vector3 v, int key, int bnt)
        {
            // Only a left-button click that is not the end of a drag casts.
            if (IsDraging || bnt != 0)
            {
                return;
            }
            if (CheckMapVaild && !CurMap.CheckKeyVaild(key))
            {
                return;
            }

            bool did = false;
            if (SelectThing)
            {

                // Npc targets are found by a physics overlap at the click point, using the same
                // layer mask as OnModeStep; other thing types are found by grid key.
                var type = GetThingType();
                if (type != g_emThingType.None)
                {
                    if (type == g_emThingType.Npc)
                    {

                        var col = Physics2D.OverlapPoint((Vector2)v, 1024);
                        if (col != null)
                        {
                            var c = col.GetComponentInParent<NpcView>();
                            Npc npc = c.npc;
                            if (npc.def.SelectAble > 0
                                && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTSELECT)
                                && DoCheckThing(key, npc))
                            {
                                did = true;
                                Apply2Thing(key, npc);
                            }
                        }
                    }
                    else
                    {
                        var t = CurMap.Things.GetThingAtGrid(key, GetThingType());
                        if (t != null && t.IsValid && DoCheckThing(key, t))
                        {
                            did = true;
                            Apply2Thing(key, t);
                        }
                    }
                }
                else
                {
                    if (DoCheckThing(key, null))
                    {
                        did = true;
                        Apply2Thing(key, null);
                    }
                }
            }
            else
            {
                if (DoCheckThing(key, null))
                {
                    did = true;
                    Apply2Thing(key, null);
                }
            }
        }

        /// <summary>
        /// Per-frame preview. The marker is hidden first and shown again only when a visible target
        /// thing is found, so it never lingers on a cell the cursor has left.
        /// </summary>
        public override void OnModeStep(int key, float dt)
        {
            var t = bind;
            Npc np = t as Npc;
            MapRender.Instance.LineView.SetLineBegin(999, t);
            if (SelectObj == null)
            {
                SelectObj = UnityEngine.Object.Instantiate(Resources.Load("SelectObj")) as GameObject;
            }

            SelectObj.SetActive(false);

            bool can = false;
            var type = GetThingType();
            Thing t1 = null;
            SetHeadMsg(null);
            // In fog-checked mode, a dark key skips every lookup: can stays false and t1 stays
            // null, so the line falls through to the mouse in red.
            if (CheckFog && World.Instance.map.IsInDark(key, true)) goto L1;
            if (type == g_emThingType.Npc)
            {
                var col = Physics2D.OverlapPoint((Vector2)UI_WorldLayer.Instance.MousePostion, 1024);
                if (col != null)
                {
                    var c = col.GetComponentInParent<NpcView>();
                    Npc npc = c.npc;
                    if (npc.def.SelectAble > 0)
                    {
                        t1 = npc;
                        can = CheckThing(key, t1);
                    }
                }
            }
            else if (GridMgr.Inst.KeyVaild(key))
            {
                t1 = World.Instance.map.Things.GetThingAtGrid(key, type);
                can = CheckThing(key, t1);
            }

            // For Item and Npc targets the line snaps to the hovered thing even when the check
            // failed, and the colour then shows red; other types snap only when the check passed.
            L1: if (can || type == g_emThingType.Item || type == g_emThingType.Npc)
            {
                if (t1 != null)
                {
                    if (!t1.IsHide)
                    {
                        MapRender.Instance.LineView.LinkTarget(t1, 999);
                        SelectObj.transform.position = t1.Pos;
                        SelectObj.SetActive(true);
                        goto L2;
                    }

                }

            }
            // No visible target was linked, so the line points at the raw mouse position.
            MapRender.Instance.LineView.LinkTarget(UI_WorldLayer.Instance.MousePostion, 999);
            // A magic that expects a thing type shows red when no thing was linked, even if
            // CheckThing passed with a null thing; type None keeps the check result.
            if (type != g_emThingType.None)
                can = false;
            L2: MapRender.Instance.LineView.SetColor(can ? Color.green : Color.red, 999);

            SetHeadMsg(magic.TargetDesc, !can);


        }

        public override void OnModeLeave()
        {
            Wnd_GameMain.Instance.EndHeadMsg();
            MapRender.Instance.LineView.SetLine(999);
            if (SelectObj != null)
            {
                SelectObj.SetActive(false);
            }
            MainManager.Instance.Play(0, true);
            base.OnModeLeave();
        }

        /// <summary>
        /// Acts only in single-target select modes (up to Thing); wider modes cast through
        /// OnDragEnd. A hit thing is sent by ID with isthing true, otherwise the grid key with
        /// false.
        /// </summary>
        protected override void Apply2Thing(int key, Thing t)
        {
            if (magic.SelectMode <= g_emSelectMode.Thing)
            {
                if (t != null)
                    DidApply(new List<int>() { t.ID }, true);
                else
                {
                    DidApply(new List<int>() { key }, false);
                }
                OnApplyFinish(true);
            }

        }
        /// <summary>
        /// Returns to Select mode only after a successful apply; a failed drag keeps this mode open
        /// for another try.
        /// </summary>
        protected override void OnApplyFinish(bool did)
        {
            if (did)
            {
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
            }
        }
        /// <summary>
        /// Area cast for select modes above Thing. Each cell in LastGrid is checked: list2 collects
        /// accepted keys and list3 the IDs of accepted things. Things take priority. For example,
        /// dragging over 3 cells where 2 hold valid targets sends those 2 IDs with isthing true,
        /// and the keys are dropped.
        /// </summary>
        public override void OnDragEnd(Vector3 pos, int key, int bnt)
        {
            if (Wnd_TipMouse.Instance != null) Wnd_TipMouse.Instance.Hide();
            if (bnt == 0)
            {
                MapCamera.Instance.DrawRectBegin = null;
            }
            if (!IsDraging) return;
            if (SelectMode <= g_emSelectMode.Thing) return;
            RenderPool.Instance.RemoveALLUIIcon();
            IsDraging = false;
            MapRender.Instance.CleanTileData(g_emTileMapType.SelectUI);
            // The drop position is shifted by half a tile before it is converted to a grid key.
            Vector3 v = pos + new Vector3(0.5f, 0.5f, 0);
            int[] beginGrid = GridMgr.Inst.Key2P(beginkey);
            int endKey = GridMgr.Inst.Postion2Key(v);
            int[] endGrid = GridMgr.Inst.Key2P(endKey);
            List<int> list = LastGrid;
            List<int> list2 = new List<int>();
            List<int> list3 = new List<int>();
            bool did = false;
            for (int i = 0; i < list.Count; i++)
            {
                int key1 = list[i];
                if (CheckMapVaild && !CurMap.CheckKeyVaild(key1))
                {
                    continue;
                }

                if (SelectThing)
                {

                    var type = GetThingType();
                    if (type != g_emThingType.None)
                    {
                        var t = CurMap.Things.GetThingAtGrid(key1, GetThingType());
                        if (t != null && t.IsValid && DoCheckThing(key1, t))
                        {
                            did = true;
                            list2.Add(key1);
                            list3.Add(t.ID);
                        }
                    }
                    else
                    {
                        if (DoCheckThing(key1, null))
                        {
                            did = true;
                            list2.Add(key1);

                        }
                    }
                }
                else
                {
                    if (DoCheckThing(key1, null))
                    {
                        did = true;
                        list2.Add(key1);
                    }
                }
            }
            // Nothing is applied when no cell passed, but OnApplyFinish(false) still runs and
            // leaves the mode as it is.
            if (list3.Count > 0)
            {
                DidApply(list3, true);
            }
            else if (list2.Count > 0)
            {
                DidApply(list2, false);
            }
            OnApplyFinish(did);
        }
        /// <summary>
        /// An Npc caster gets a queued "MagicNormal" command carrying the targets, isthing and the
        /// magic name (also stored in WorkParam3), so the cast happens through its command flow.
        /// Any other caster gets a fresh magic instance that is bound, entered, left and destroyed
        /// at once, in that order.
        /// </summary>
        private void DidApply(List<int> keys, bool isthing)
        {
            if (bind.ThingType == g_emThingType.Npc)
            {
                Npc np = bind as Npc;
                Command cmd = np.AddCommand("MagicNormal",keys,isthing,magicname);
                cmd.WorkParam3 = magicname;
            }
            else
            {
                XiaWorld.Magic.MagicBase m = PracticeMgr.Instance.NewMagicClass(magicname);
                m.Set("bind", bind);
                m.MagicEnter(keys,isthing);
                m.MagicLeave();
                m.Destory();
                m = null;
            }

        }
        /// <summary>
        /// Rejects hidden or unselectable things first. Each target flag on the magic definition
        /// then adds one more condition, and only a spot that passes them all reaches the magic
        /// class's own TargetCheck.
        /// </summary>
        protected override bool CheckThing(int key, Thing t)
        {
            Map map = World.Instance.map;
            if (t != null)
            {
                if (t.IsHide) return false;
                if (t.def.SelectAble == 0) return false;
            }
            // Walkable requires the grid itself to be walkable, whether or not a thing is given.
            if (magic.CheckTarget(g_emMagicTarget.Walkable) && !map.CheckGridWalkAble(key))
            {
                return false;
            }
            if (magic.CheckTarget(g_emMagicTarget.PlayerThing) && t != null && !t.IsPlayerThing)
            {
                return false;
            }
            if (magic.CheckTarget(g_emMagicTarget.NoBuilding) && map.Things.GetThingAtGrid(key, g_emThingType.Building) != null)
            {
                return false;
            }
            if (magic.CheckTarget(g_emMagicTarget.NoItem) && map.Things.GetThingAtGrid(key, g_emThingType.Item) != null)
            {
                return false;
            }
            if (magic.CheckTarget(g_emMagicTarget.NoPlant) && map.Things.GetThingAtGrid(key, g_emThingType.Plant) != null)
            {
                return false;
            }
            if (magic.CheckTarget(g_emMagicTarget.Npc) && (t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
            {
                return false;
            }
            if (magic.CheckTarget(g_emMagicTarget.Npc) && ((t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck) || (t as Npc).HasSpecialFlag(g_emNpcSpecailFlag.MapExploring)))
            {
                return false;
            }
            // Item needs an actual item with FreeCount not below 0, and Building needs a building
            // whose state is past Used_Begin.
            if (magic.CheckTarget(g_emMagicTarget.Item) && (t == null || (t as ItemThing).FreeCount < 0))
            {
                return false;
            }
            if (magic.CheckTarget(g_emMagicTarget.Building) && (t == null || (t as BuildingThing).BuildingState <= g_emBuildingState.Used_Begin))
            {
                return false;
            }
            // PathFind requires CheckPath from the caster to the key to return a positive value.
            if (magic.CheckTarget(g_emMagicTarget.PathFind) && map.CheckPath(bind, key) <= 0)
            {
                return false;
            }
            // bind and magic are set just for this call and reset to null afterwards, so the
            // shared instance holds no references between checks.
            MagicClass.Set("bind", bind);
            MagicClass.Set("magic", magic);
            bool b = MagicClass.TargetCheck(key, t);
            MagicClass.Set("bind", null);
            MagicClass.Set("magic", null);
            return b;
        }
        /// <summary>
        /// The flags are tested in order Npc, Building, Item, Plant, so a magic flagging several of
        /// them is treated as the first one.
        /// </summary>
        protected override g_emThingType GetThingType()
        {
            if (magic.CheckTarget(g_emMagicTarget.Npc))
            {
                return g_emThingType.Npc;
            }
            else if (magic.CheckTarget(g_emMagicTarget.Building))
            {
                return g_emThingType.Building;
            }
            else if (magic.CheckTarget(g_emMagicTarget.Item))
            {
                return g_emThingType.Item;
            }
            else if (magic.CheckTarget(g_emMagicTarget.Plant))
            {
                return g_emThingType.Plant;
            }
            else
            {
                return g_emThingType.None;
            }
        }
    }
}
