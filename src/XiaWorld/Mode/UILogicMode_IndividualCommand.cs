/*
 * Runs an interactive targeting mode in which one bound thing (or, for a multi-attack, a list of
 * units) picks a map target for one individual command, such as a breakthrough, spirit absorption,
 * equipping, attacking or casting a skill. OnModeEnter reads the command type and its arguments
 * from the object array, sets the selection and fog flags, pauses the game and shows a prompt.
 * OnModeStep runs per frame: it hit-tests the cursor for the kind GetThingType names, validates
 * the hit with CheckThing and colours guide lines green or red. Apply2Thing turns a chosen target
 * into commands, jobs or direct effects, often behind a confirmation dialog. OnApplyFinish and
 * OnModeLeave return control and undo the pause, lines and prompt.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Fight;
using XiaWorld.UI.InGame;

namespace XiaWorld
{
    //处理某个单位的额外行为
    //点击每个按钮时产生活动模式，具体的操作和建筑类似
    public class UILogicMode_IndividualCommand : UILogicMode_SelectThingsBase
    {
        /// <summary>
        /// The thing that issues the command. It is usually an Npc, but for JiangDao, Guanding,
        /// KaiGuang and CuiTi it is a building, and for ShelfMove it is an item. Entry sets it to
        /// null only for MulAttack, where things holds the issuers instead.
        /// </summary>
        private Thing BindThing;

        /// <summary>
        /// Attacking units for MulAttack, and null for every other type. Whether it is null decides
        /// how guide lines are drawn: one line per unit with ids 999 + i, or a single line with id
        /// 999.
        /// </summary>
        private List<Thing> things;

        /// <summary>
        /// Command chosen on entry from objs[1]. It decides which kind of thing is hit-tested,
        /// which checks CheckThing runs and what Apply2Thing does.
        /// </summary>
        private g_emIndividualCommandType Type;
        /// <summary>
        /// String read from objs[2] for CastSkill, RefiningDan and the types from AbsorbLing up to
        /// _MAGIC_END. For CastSkill it is the skill name. For RefiningDan it is the formula name.
        /// Several Apply2Thing cases use it as the command name passed to RemoveCommand and
        /// AddCommand.
        /// </summary>
        private string szParam;
        /// <summary>
        /// Integer read from objs[2] for RefiningFabao. Apply2Thing adds it to the Weapon item
        /// label to choose the refining label.
        /// </summary>
        private int param1;

        private bool oldplay;

        /// <summary>
        /// Special flag read from objs[3] for magic types, and reset to None on every entry. When
        /// it is not None, the Npc-family and DieStay checks reject any target that already carries
        /// it.
        /// </summary>
        private g_emNpcSpecailFlag flag;
        /// <summary>
        /// Magic name read from objs[4] when more than three arguments are given. Entry never
        /// clears it. Most commands created in Apply2Thing copy it into WorkParam3.
        /// </summary>
        private string magicname;
        /// <summary>
        /// Target marker. It is created from the SelectObj resource on the first step, hidden at
        /// the start of each step and shown on a qualifying target. It is kept across entries,
        /// which is why OnModeLeave hides it rather than destroying it.
        /// </summary>
        private GameObject SelectObj;
        /// <summary>
        /// Tags the instance with the IndividualCommand mode id.
        /// </summary>
        public UILogicMode_IndividualCommand()
        {
            Mode = g_emUILogicMode.IndividualCommand;
        }

        /// <summary>
        /// Expected arguments: objs[0] is the issuer (a Thing, or a List&lt;Thing&gt; for
        /// MulAttack) and objs[1] is the command type. objs[2] is a string or int for some types,
        /// and objs[3] and objs[4] are an optional flag and magic name. Defaults are set first and
        /// later blocks relax them per type, so the order of the blocks matters.
        /// </summary>
        public override void OnModeEnter(params object[] objs)
        {
            base.OnModeEnter(objs);

            // Defaults: a single thing is picked, and fog and map validity are checked. The type
            // blocks below switch these off where needed.
            SelectThing = true;
            flag = g_emNpcSpecailFlag.None;
            SelectMode = g_emSelectMode.Single;

            CheckFog = true;
            CheckMapVaild = true;
            Type = (g_emIndividualCommandType)objs[1];

            // These line resets look at things before this entry assigns it a few lines below, so
            // they act on the ids left by the previous use of the mode.
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Inst.LineView.SetLine(999 + i);
                }
            }
            else
            {
                MapRender.Inst.LineView.SetLine(999);
            }

            // MulAttack brings a list of attackers and no single issuer. Every other type binds
            // one thing and clears the list, which switches all later line drawing to the single
            // id 999.
            if (Type == g_emIndividualCommandType.MulAttack)
            {
                things = (List<Thing>)objs[0];
                BindThing = null;
            }
            else
            {
                things = null;
                BindThing = (Thing)objs[0];
            }

            // Skill casting ignores fog, so targets in darkness can be picked. szParam holds the
            // skill name that GetSkillDef looks up in CheckThing, GetThingType and Apply2Thing.
            if (Type == g_emIndividualCommandType.CastSkill)
            {
                CheckFog = false;
                szParam = (string)objs[2];
            }

            //突破
            if (Type == g_emIndividualCommandType.RefiningDan) szParam = (string)objs[2];

            //AbsorbLing
            if (Type >= g_emIndividualCommandType.AbsorbLing
                && Type < g_emIndividualCommandType._MAGIC_END)
            {
                // Every type in the range from AbsorbLing up to, but not including, _MAGIC_END
                // reads a command name. The flag and magic name are read only when more than three
                // arguments exist, so a caller passing the flag must also pass objs[4].
                szParam = (string)objs[2];
                if (objs.Length > 3)
                {
                    flag = (g_emNpcSpecailFlag)objs[3];
                    magicname = (string)objs[4];
                }
            }

            if (Type == g_emIndividualCommandType.RefiningFabao)
            {
                // Unlike the other types, RefiningFabao passes an int at objs[2].
                param1 = (int)objs[2];
            }

            // These location-based types pick a grid cell rather than a thing, so SelectThing is
            // turned off. GetThingType also returns None for all of them.
            if (Type == g_emIndividualCommandType.BrokenNeck
                || Type == g_emIndividualCommandType.BrokenGodNeck
                || Type == g_emIndividualCommandType.AbsorbLing
                || Type == g_emIndividualCommandType.MoveNpc
                || Type == g_emIndividualCommandType.AbsorbLing
                || Type == g_emIndividualCommandType.JiangDao)
            {
                SelectThing = false;
            }

            // Attacks skip the map-validity and fog checks, so a unit in darkness can still be
            // targeted.
            if (Type == g_emIndividualCommandType.Attack
                || Type == g_emIndividualCommandType.MulAttack)
            {
                CheckMapVaild = false;
                CheckFog = false;
            }

            // The pause taken here is released by Play in OnModeLeave, so entry and leave must
            // stay paired. CloseDoor pauses and resumes again inside its own dialog flow.
            MainManager.Instance.Pause(true);
            // Listeners get the command type on entry. IndividualUpdate fires every step,
            // IndividualApply fires on use, and IndividualLeave fires on exit.
            EventMgr.Instance.EventTrigger(g_emEvent.IndividualEnter, null, Type);
            ShowHeadMsg();
        }

        /// <summary>
        /// Chooses the localized prompt for the current Type and opens it with BeginHeadMsg.
        /// SetHeadMsg later swaps its text during validation, and EndHeadMsg in OnModeLeave closes
        /// it.
        /// </summary>
        private void ShowHeadMsg()
        {
            // Generic prompt. It stays in place for any type without a case below, for example
            // AbsorbLing_Body's siblings that share a case use their own, but a type missing from
            // the switch keeps this one.
            var msg = TFMgr.Get("选择一个目标");

            switch (Type)
            {
                case g_emIndividualCommandType.JiangDao:
                    {
                        msg = TFMgr.Get("请选择一个合适的讲道地点");
                        break;
                    }

                case g_emIndividualCommandType.BrokenNeck:
                    {
                        msg = TFMgr.Get("请选择一个合适的突破地点");
                        break;
                    }
                case g_emIndividualCommandType.BrokenGodNeck:
                    {
                        msg = TFMgr.Get("请选择一个合适的飞升地点");
                        break;
                    }
                case g_emIndividualCommandType.CloseDoor:
                    {
                        msg = TFMgr.Get("请选择一个合适的入定地点");
                        break;
                    }
                case g_emIndividualCommandType.AbsorbLing:
                    {
                        msg = TFMgr.Get("请选择一个合适的吸灵地点");
                        break;
                    }
                case g_emIndividualCommandType.AbsorbLing_Live:
                    {
                        msg = TFMgr.Get("请选择一个无修为的生物");
                        break;
                    }
                case g_emIndividualCommandType.DieStay:
                    {
                        msg = TFMgr.Get("请选择一个弥留的角色");
                        break;
                    }
                // Cases that share one prompt fall through to a common block.
                case g_emIndividualCommandType.AbsorbLing_Body:
                case g_emIndividualCommandType.MakePuppet:
                    {
                        msg = TFMgr.Get("请选择一具死去的身体");
                        break;
                    }
                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                    {
                        msg = TFMgr.Get("请选择一个可以幽淬的物品");
                        break;
                    }
                case g_emIndividualCommandType.KaiGuang:
                    {
                        msg = TFMgr.Get("请选择一个物品");
                        break;
                    }
                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                    {
                        msg = TFMgr.Get("请选择一个可以灵淬的物品");
                        break;
                    }
                case g_emIndividualCommandType.AbsorbLing_Thing:
                    {
                        msg = TFMgr.Get("请选择一个物体(植物、矿物、建筑)");
                        break;
                    }
                case g_emIndividualCommandType.BuildPuppet:
                    {
                        msg = TFMgr.Get("请选择一个可以赋灵的物品");
                        break;
                    }

                case g_emIndividualCommandType.AbsorbLing_Item:
                    {
                        msg = TFMgr.Get("请选择一个物品");
                        break;
                    }
                case g_emIndividualCommandType.RebornSelf:
                    {
                        msg = TFMgr.Get("请选择一个玄牝珠");
                        break;
                    }
                case g_emIndividualCommandType.Plant:
                    {
                        msg = TFMgr.Get("请选择一株植物");
                        break;
                    }
                case g_emIndividualCommandType.MoveNpc:
                    {
                        msg = TFMgr.Get("请选择合适的摆放地点");
                        break;
                    }
                case g_emIndividualCommandType.ShelfMove:
                    {
                        msg = TFMgr.Get("请选择一个置物台");
                        break;
                    }
                case g_emIndividualCommandType.EquipItem:
                    {
                        msg = TFMgr.Get("请选择要穿上的装备");
                        break;
                    }
                case g_emIndividualCommandType.EatItem:
                    {
                        msg = TFMgr.Get("请选择要吃掉的道具");
                        break;
                    }
                case g_emIndividualCommandType.RefiningFabao:
                    {
                        msg = TFMgr.Get("请选择要炼制的道具");
                        break;
                    }
                case g_emIndividualCommandType.ItemShelf:
                    {
                        msg = TFMgr.Get("请选择一个道具");
                        break;
                    }
                case g_emIndividualCommandType.ItemShelfFabo:
                    {
                        msg = TFMgr.Get("请选择一个法宝");
                        break;
                    }
                case g_emIndividualCommandType.PaintCharm:
                    {
                        msg = TFMgr.Get("请选择一张符纸");
                        break;
                    }
                case g_emIndividualCommandType.NormalNpcRace:
                    {
                        msg = TFMgr.Get("请选择一个无修为的同种族角色");
                        break;
                    }
                case g_emIndividualCommandType.NormalRaceSexNpc:
                    {
                        msg = TFMgr.Get("请选择一个无修为的异性同种族角色");
                        break;
                    }
                // NpcWithSelf, Npc and CuiTi share the plain pick-a-character prompt, even though
                // their CheckThing rules differ.
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.Npc:
				case g_emIndividualCommandType.CuiTi:
                    {
                        msg = TFMgr.Get("请选择一个角色");
                        break;
                    }
                case g_emIndividualCommandType.MakeSoulCrystal:
                    {
                        msg = TFMgr.Get("请选择一个无修为或者弥留中的角色");
                        break;
                    }
                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                case g_emIndividualCommandType.NormalNpc:
                    {
                        msg = TFMgr.Get("请选择一个无修为的角色");
                        break;
                    }
                case g_emIndividualCommandType.Attack:
                case g_emIndividualCommandType.MulAttack:
                    {
                        msg = TFMgr.Get("请选择一个要攻击角色");
                        break;
                    }
                case g_emIndividualCommandType.Teach:
                    {
                        msg = TFMgr.Get("请选择一个要传授的徒弟");
                        break;
                    }

                case g_emIndividualCommandType.CastSkill:
                    {
                        msg = TFMgr.Get("请选择一个释放的目标");
                        break;
                    }
                case g_emIndividualCommandType.Bury:
                    {
                        msg = TFMgr.Get("请选择一个空的墓地");
                        break;
                    }
                case g_emIndividualCommandType.RefiningDan:
                    {
                        msg = TFMgr.Get("请选择一个空闲的丹炉");
                        break;
                    }
                case g_emIndividualCommandType.Guanding:
                    {
                        msg = TFMgr.Get("请选择需要灌顶的内门弟子");
                        break;
                    }
            }

            Wnd_GameMain.Instance.BeginHeadMsg(msg);
        }

        /// <summary>
        /// Replaces the prompt text. With error true (the default) a non-empty message is wrapped
        /// in a red font tag. A null or empty message is passed on unchanged, and OnModeStep and
        /// CheckThing send it to reset the text. Example: SetHeadMsg(x) shows x in red, while
        /// SetHeadMsg(x, false) shows it plain.
        /// </summary>
        private void SetHeadMsg(string msg, bool error = true)
        {
            if (error && !string.IsNullOrEmpty(msg))
            {
                msg = "<font color=#FF0000>" + msg + "</font>";
            }

            Wnd_GameMain.Instance.ChangeHeadMsg(msg);
        }

        /// <summary>
        /// Per-frame update for the cursor cell key. It finds a candidate target, validates it,
        /// places the marker, colours the lines and broadcasts the verdict. For thing-based types
        /// checkok ends true only when a visible target exists and CheckThing accepted it. For
        /// grid-only types (None) it is CheckThing's verdict on the cell.
        /// </summary>
        public override void OnModeStep(int key, float dt)
        {
            Npc npc = BindThing as Npc;

            // Line start points are re-anchored to each source thing on every frame.
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Inst.LineView.SetLineBegin(999 + i, things[i]);
                }
            }
            else
            {
                MapRender.Inst.LineView.SetLineBegin(999, BindThing);
            }

            // The marker prefab is loaded and instantiated once, and the same instance is reused
            // afterwards.
            if (SelectObj == null)
            {
                SelectObj = Resources.Load("SelectObj") as GameObject;
                SelectObj = GameObject.Instantiate(SelectObj);
            }

            // Hidden up front, so it only shows on a frame where a target qualifies below.
            SelectObj.SetActive(false);

            bool checkok = false;

            g_emThingType thingtype = GetThingType();

            Thing t = null;

            // Resets the prompt before validation, so the text left at the end of the frame comes
            // only from this frame's CheckThing call.
            SetHeadMsg(null, true);

            // With CheckFog on, a dark cell skips the lookup entirely, leaving t null and checkok
            // false.
            if (!CheckFog || !World.Inst.map.IsInDark(key))
            {
                // Npc targets are found by a 2D physics overlap at the mouse position with layer
                // mask 1024, not by grid cell. Among them only units whose definition has
                // SelectAble above zero become candidates.
                if (thingtype == g_emThingType.Npc)
                {
                    Collider2D c = Physics2D.OverlapPoint(UI_WorldLayer.Instance.MousePostion, 1024);

                    if (c != null)
                    {
                        Npc _s = c.GetComponentInParent<NpcView>().npc;

                        if (_s.def.SelectAble > 0)
                        {
                            t = _s;
                            checkok = CheckThing(key, t);
                        }
                    }
                }
                else
                {
                    // Other kinds are looked up at the grid cell only when the key is valid. For
                    // grid-only types thingtype is None, and CheckThing judges the cell itself,
                    // with t possibly null.
                    if (GridMgr.Inst.KeyVaild(key))
                    {
                        t = World.Inst.map.Things.GetThingAtGrid(key, thingtype);
                        checkok = CheckThing(key, t);
                    }
                }
            }

            // Item and Npc targets are linked and marked even when CheckThing rejected them, so
            // the user still sees what is under the cursor, and the red colour below signals the
            // rejection. Other kinds are linked only when accepted. A null or hidden thing is
            // never linked.
            if ((checkok
                || thingtype == g_emThingType.Item
                || thingtype == g_emThingType.Npc) && t != null
                && !t.IsHide)
            {
                if (things != null)
                {
                    for (int i = 0; i < things.Count; i++)
                    {
                        MapRender.Inst.LineView.LinkTarget(t, 999 + i);
                    }
                }
                else
                {
                    MapRender.Inst.LineView.LinkTarget(t, 999);
                }
                SelectObj.transform.position = t.Pos;
                SelectObj.SetActive(true);
            }
            else
            {
                // Without a usable target, the lines end at the mouse position instead.
                if (things != null)
                {
                    for (int i = 0; i < things.Count; i++)
                    {
                        MapRender.Inst.LineView.LinkTarget(UI_WorldLayer.Instance.MousePostion, 999 + i);
                    }
                }
                else
                {
                    MapRender.Inst.LineView.LinkTarget(UI_WorldLayer.Instance.MousePostion, 999);
                }

                // A thing-based type without a linked target always counts as failure. A grid-only
                // type keeps CheckThing's verdict even though t is null.
                if (thingtype != g_emThingType.None)
                {
                    checkok = false;
                }
            }

            // Green means the current target would be accepted and red means it would not. The
            // same verdict is sent with IndividualUpdate below.
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Inst.LineView.SetColor(checkok ? Color.green : Color.red, 999 + i);
                }
            }
            else
            {
                MapRender.Inst.LineView.SetColor(checkok ? Color.green : Color.red, 999);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.IndividualUpdate, null, Type, key, checkok);
        }

        /// <summary>
        /// Undoes OnModeEnter. It resets the line ids, hides the marker, resumes the game with Play
        /// and fires IndividualLeave, then closes the prompt before the base class leaves.
        /// </summary>
        public override void OnModeLeave()
        {
            Npc npc = BindThing as Npc;
            if (things != null)
            {
                for (int i = 0; i < things.Count; i++)
                {
                    MapRender.Inst.LineView.SetLine(999 + i);
                }
            }
            else
            {
                MapRender.Inst.LineView.SetLine(999);
            }

            // SelectObj is still null if the mode is left before any step has run.
            if (SelectObj != null)
            {
                SelectObj.SetActive(false);
            }

            MainManager.Instance.Play(0f, true);

            EventMgr.Instance.EventTrigger(g_emEvent.IndividualLeave, null, Type);

            Wnd_GameMain.Instance.EndHeadMsg();

            base.OnModeLeave();
        }

        /// <summary>
        /// Carries out the command for cell key and thing t. Most cases call RemoveCommand before
        /// AddCommand, so a new pick replaces any pending command of the same name. EatItem and
        /// EquipItem skip the removal while Shift is held. Confirmation dialogs run their work in
        /// callbacks after this method returns. ThingUpdate for the issuer fires at the end in
        /// every case, even when only a dialog was opened.
        /// </summary>
        protected override void Apply2Thing(int key, Thing t)
        {
            switch (Type)
            {
                case g_emIndividualCommandType.BrokenNeck:
                    {
                        // A breakthrough interrupts the current job, so it waits for confirmation,
                        // and the callback acts only on the result "1". CanDoMagic is tested at
                        // confirmation time. Any building on the cell is attached to the command,
                        // and the job starts immediately instead of being queued.
                        Wnd_Message.Show(TFMgr.Get("这将会打断当前工作，确认立即进行突破吗？"), 2, (rs) =>
                        {
                            if (rs == "1")
                            {
                                if ((BindThing as Npc).CanDoMagic())
                                {
                                    Thing bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                                    BindThing.RemoveCommand("BrokenNeck");
                                    Command cmd = BindThing.AddCommand("BrokenNeck", key, bd);
                                    JobBase job = JobMgr.Instance.CreateJob("JobBrokenNeck", cmd);
                                    (BindThing as Npc).JobEngine.BeginJobImmediately(job);
                                }
                                // IndividualApply fires on confirmation even when CanDoMagic
                                // failed and no job was started.
                                EventMgr.Instance.EventTrigger(g_emEvent.IndividualApply, null, Type);
                            }
                        }, true, TFMgr.Get("瓶颈突破"), 0);
                        break;
                    }
                // Same flow as BrokenNeck, with the same command name and job name. The only
                // difference is the extra true argument to CreateJob.
                case g_emIndividualCommandType.BrokenGodNeck:
                    {
                        Wnd_Message.Show(TFMgr.Get("这将会打断当前工作，确认立即进行突破吗？"), 2, (rs) =>
                        {
                            if (rs == "1")
                            {
                                if ((BindThing as Npc).CanDoMagic())
                                {
                                    Thing bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                                    BindThing.RemoveCommand("BrokenNeck");
                                    Command cmd = BindThing.AddCommand("BrokenNeck", key, bd);
                                    JobBase job = JobMgr.Instance.CreateJob("JobBrokenNeck", cmd, true);
                                    (BindThing as Npc).JobEngine.BeginJobImmediately(job);
                                }
                                EventMgr.Instance.EventTrigger(g_emEvent.IndividualApply, null, Type);
                            }
                        }, true, TFMgr.Get("瓶颈突破"), 0);
                        break;
                    }
                // Location-based absorption. The building on the cell, or null when there is none,
                // becomes the command's target, and the cell key is stored with it.
                case g_emIndividualCommandType.AbsorbLing:
                    {
                        Thing bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                        BindThing.RemoveCommand("AbsorbLing");
                        BindThing.AddCommand("AbsorbLing", key, bd).WorkParam3 = magicname;

                        break;
                    }
                case g_emIndividualCommandType.CloseDoor:
                    {
                        var bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);
                        // CloseDoor does not queue directly. It opens a duration slider and queues
                        // the command from that dialog's callback.
                        CloseDoor(BindThing as Npc, bd as BuildingThing, key);
                        break;
                    }

                case g_emIndividualCommandType.AbsorbLing_Live:
                    {
                        BindThing.RemoveCommand("AbsorbLing_Live");
                        BindThing.AddCommand("AbsorbLing_Live", t).WorkParam3 = magicname;
                        break;
                    }
                case g_emIndividualCommandType.AbsorbLing_Body:
                    {
                        BindThing.RemoveCommand("AbsorbLing_Body");
                        BindThing.AddCommand("AbsorbLing_Body", t).WorkParam3 = magicname;
                        break;
                    }
                // A building is preferred over a plant on the cell, the same order CheckThing
                // uses. If neither exists nothing is queued.
                case g_emIndividualCommandType.AbsorbLing_Thing:
                    {
                        var building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);

                        if (building == null) building = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Plant);

                        if (building != null)
                        {
                            BindThing.RemoveCommand("AbsorbLing_Thing");
                            BindThing.AddCommand("AbsorbLing_Thing", building).WorkParam3 = magicname;
                        }
                        break;
                    }
                case g_emIndividualCommandType.AbsorbLing_Item:
                    {
                        BindThing.RemoveCommand("AbsorbLing_Item");
                        BindThing.AddCommand("AbsorbLing_Item", t).WorkParam3 = magicname;
                        break;
                    }
                case g_emIndividualCommandType.RebornSelf:
                    {
                        BindThing.RemoveCommand("RebornSelf");
                        BindThing.AddCommand("RebornSelf", t).WorkParam3 = magicname;
                        break;
                    }
                case g_emIndividualCommandType.MoveNpc:
                    {
                        BindThing.RemoveCommand("MoveNpc");
                        // Only the destination cell is stored. CheckThing has already required a
                        // lit, walkable cell with no building.
                        BindThing.AddCommand("MoveNpc", key);

                        break;
                    }
                case g_emIndividualCommandType.ShelfMove:
                    {
                        // Here the bound thing is the item to move and t is the shelf. One unit
                        // goes into the shelf's bag under the PutCarry reason, and only when t
                        // still carries the ItemShelf tag.
                        var obj = BindThing as ItemThing;

                        if (t != null && t.TagData.CheckTag("ItemShelf") > 0)
                        {
                            t.Bag.AddBegItem(obj, 1, "PutCarry");
                        }
                        break;
                    }
                case g_emIndividualCommandType.JiangDao:
                    {
                        // The bound thing is a building whose helper records an npc ID. The action
                        // costs 49 incense and moves that npc to the chosen cell. It adds a
                        // modifier, sets the attack, defence and target modes, refills ling to
                        // MaxLing and starts JobJiangdao at once. Then it plays an effect and
                        // posts a message.
                        var kb = BindThing as BuildingThing;
                        kb.Incense -= 49;

                        int nid = ((kb.Helper as BuildingHelperYiTui).NpcID);

                        Npc yinth = ThingMgr.Instance.FindThingByID(nid) as Npc;

                        yinth.SetPostion(key, false);

                        yinth.AddModifier("Sys_Jianglingjiangdao", 1, false, 1);

                        yinth.AtkMode = 1;
                        yinth.DefMode = 1;
                        yinth.TargetMode = 2;

                        yinth.AddLing(yinth.MaxLing);

                        yinth.JobEngine.BeginJobImmediately(JobMgr.Inst.CreateJob("JobJiangdao"));

                        EffectPool.Inst.GetEffect(100003, yinth.Pos, 10);

                        // UseOldMessage picks between the MsgMgr message system and MessageMgr.
                        // Both receive the npc and its name.
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(54, yinth, yinth.GetName(), 0, true, false);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage((int)g_emMessageLable.Jiangling, new List<Thing>() { yinth }, yinth.GetName());
                        }

                        break;
                    }
                case g_emIndividualCommandType.ItemShelf:
                case g_emIndividualCommandType.ItemShelfFabo:
                    {
                        // Reverse of ShelfMove. The bound thing is the shelf, and one unit of the
                        // picked item is added to its bag.
                        BindThing.Bag.AddBegItem(t as ItemThing, 1, "PutCarry");
                        break;
                    }
                case g_emIndividualCommandType.EatItem:
                    //食用和装备类型的可以在选择模式下叠加到选择中
                    {
                        // With Shift held, earlier EatItem commands are kept, so each further pick
                        // adds one more. Without Shift the new pick replaces them.
                        if (!InShift)
                        {
                            BindThing.RemoveCommand("EatItem");
                        }

                        BindThing.AddCommand("EatItem", t);
                        break;
                    }
                case g_emIndividualCommandType.EquipItem:
                    //食用和装备类型的可以在选择模式下叠加到选择中
                    {
                        // Same stacking rule as EatItem, applied to EquipItem commands.
                        if (!InShift)
                        {
                            BindThing.RemoveCommand("EquipItem");
                        }

                        BindThing.AddCommand("EquipItem", t);
                        break;
                    }
                case g_emIndividualCommandType.Teach:
                    {
                        // Opens the esoterica picker. Commands are queued only after the user
                        // picks entries there.
                        TeachHim(BindThing as Npc, t as Npc);
                        break;
                    }
                case g_emIndividualCommandType.Guanding:
                    {
                        // Costs 9 incense from the bound building and grants the disciple 50000
                        // tree experience directly. A fly line is drawn from the building to the
                        // target, and an effect plays on the target.
                        var kb = BindThing as BuildingThing;
                        kb.Incense -= 9;
                        (t as Npc).PropertyMgr.Practice.AddTreeExp(50000, false);

                        // A fresh FlyLine prefab is instantiated for each use and started with
                        // begin and end positions.
                        var line = GameObject.Instantiate(Resources.Load("Effect/System/FlyLine")) as GameObject;
                        var fl = line.GetComponent<FlyLineRender>();
                        fl.Begin(kb.Pos, t.ViewPos);

                        EffectPool.Inst.GetEffect(50, t.ViewPos);
                    }
                    break;
                case g_emIndividualCommandType.KaiGuang:
                    {
                        // Costs 25 incense from the bound building. The item then gets
                        // SoulCrystalYouPowerUp with arguments 0, 1 and a value from
                        // World.RandomRange(1, 5), and no command is queued.
                        var kb = BindThing as BuildingThing;
                        kb.Incense -= 25;

                        var item = t as ItemThing;

                        item.SoulCrystalYouPowerUp(0, 1, World.RandomRange(1, 5));
                        break;
                    }
                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                    {
                        // The crystal is any map item named Item_SoulCrystalYou that FindItem
                        // returns. If none is found, the case exits without a command. Otherwise
                        // one unit is locked to the new command, and its ID is stored in
                        // WorkParam2.
                        ItemThing item = World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalYou");
                        if (item == null) break;
                        BindThing.RemoveCommand(szParam);
                        var cmd = BindThing.AddCommand(szParam, t);
                        item.Lock.Lock(cmd, 1);
                        cmd.WorkParam2 = item.ID;
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                    {
                        // Mirror of the You power-up, using Item_SoulCrystalLing.
                        ItemThing item = World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalLing");
                        if (item == null) break;
                        BindThing.RemoveCommand(szParam);
                        var cmd = BindThing.AddCommand(szParam, t);
                        item.Lock.Lock(cmd, 1);
                        cmd.WorkParam2 = item.ID;
                        cmd.WorkParam3 = magicname;
                    }
                    break;
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.Npc:
                case g_emIndividualCommandType.NormalNpc:
                case g_emIndividualCommandType.NormalNpcRace:
                case g_emIndividualCommandType.NormalRaceSexNpc:
                case g_emIndividualCommandType.Plant:
                case g_emIndividualCommandType.DieStay:
                    {
                        // Generic npc and plant targets. The command name comes from szParam, so
                        // one case serves every magic that uses these target rules.
                        BindThing.RemoveCommand(szParam);
                        BindThing.AddCommand(szParam, t).WorkParam3 = magicname;
                        break;
                    }
				case g_emIndividualCommandType.CuiTi:
					{
                        // Costs 25 incense from the bound building. It rebuilds the target's body,
                        // creates one Item_Dan_ExtremeLofty and has the target eat it, then raises
                        // base properties.
                        var cd = BindThing as BuildingThing;
						cd.Incense -= 25;

                        (t as Npc).PropertyMgr.BodyData.BuildBody();

                        ItemThing item = ThingMgr.Instance.AddItemThing(0, "Item_Dan_ExtremeLofty", t.map, 1);

                        (t as Npc).EatItem(item);
						var npc = t as Npc;
						// Loops over the enum values from Perception to Agility. Each gain is
						// floor(max(roll − current, 0) × 0.7). Example: a roll of 9 against a
						// current value of 4 gives floor(5 × 0.7) = 3, and a current value at or
						// above the roll gives 0.
						for (var type = g_emNpcBasePropertyType.Perception; type <= g_emNpcBasePropertyType.Agility; type++)
						{
							var addv = Mathf.FloorToInt(Mathf.Max(World.RandomRange(6, 10) - npc.PropertyMgr.BaseData.GetValue(type), 0) * 0.7f);
							npc.PropertyMgr.BaseData.AddAddion(type, addv);
						}

                        FlyLineRender fl = null;
                        GameObject line = GameObject.Instantiate(Resources.Load("Effect/System/FlyLine")) as GameObject;
                        fl = line.GetComponent<FlyLineRender>();
                        fl.Begin(cd.Pos, npc.ViewPos);

						EffectPool.Inst.GetEffect(90016, t.ViewPos);
					}
					break;
                case g_emIndividualCommandType.BuildPuppet:
                case g_emIndividualCommandType.MakePuppet:
                    {
                        // The issuer's NpcBindPuppet flag holds the ID of its current puppet. If
                        // that puppet exists and is alive, a replacement confirmation is shown and
                        // the command is queued only on "1". With flag 0, or a dead or missing
                        // puppet, the command is queued directly.
                        var s = (BindThing as Npc).CheckSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet);

                        if (s > 0)
                        {
                            var tep = ThingMgr.Instance.FindThingByID(s) as Npc;
                            if (tep != null && !tep.IsDeath)
                            {
                                Wnd_Message.Show(string.Format(TFMgr.Get("旧的傀儡将会被替换掉，确定要继续吗？")), 2, (rs) =>
                                    {
                                        if (rs == "1")
                                        {
                                            BindThing.RemoveCommand(szParam);
                                            BindThing.AddCommand(szParam, t).WorkParam3 = magicname;
                                        }
                                    });

                                // This break leaves the switch, so the direct queueing below is
                                // skipped while the dialog is open.
                                break;
                            }
                        }

                        BindThing.RemoveCommand(szParam);
                        BindThing.AddCommand(szParam, t).WorkParam3 = magicname;
                        break;
                    }
                case g_emIndividualCommandType.MakeSoulCrystal:
                    {
                        // The target dies from this, so a confirmation naming it comes first. In
                        // the callback the issuer must still be alive for the command to be
                        // queued.
                        Wnd_Message.Show(string.Format(TFMgr.Get("确定要对{0}施展吗？这将会导致死亡。"), t.GetName()), 2, (rs) =>
                            {
                                if (rs == "1")
                                {
                                    var npc = BindThing as Npc;

                                    if (!npc.IsDeath)
                                    {
                                        npc.RemoveCommand(szParam);
                                        npc.AddCommand(szParam, t).WorkParam3 = magicname;
                                    }
                                }
                            }, true, TFMgr.Get("凝珀之术"));

                        break;
                    }
                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                    {
                        // An extra localized note is added to the confirmation when the target's
                        // race type is not Wisdom. The target ID is passed instead of the thing
                        // itself.
                        Wnd_Message.Show(string.Format(TFMgr.Get("确定要夺舍{0}吗？{1}"), t.GetName(),((t as Npc).Race.RaceType != g_emNpcRaceType.Wisdom ? TFMgr.Get("\n(注意：妖修尚未开放，夺舍后果自负)") : string.Empty)), 2, (rs) =>
                            {
                                if (rs == "1")
                                {
                                    var npc = BindThing as Npc;

                                    // A living issuer queues RobBodyLow or RobBodyHigh to match
                                    // Type. A dead issuer instead draws a short fly line and runs
                                    // JobRobBody.RobBody immediately, with level 1 for High and 0
                                    // for Low.
                                    if (!npc.IsDeath)
                                    {
                                        npc.RemoveCommand(Type == g_emIndividualCommandType.RobBodyLow ? "RobBodyLow" : "RobBodyHigh");
                                        npc.AddCommand(Type == g_emIndividualCommandType.RobBodyLow ? "RobBodyLow" : "RobBodyHigh", t.ID).WorkParam3 = magicname;
                                    }
                                    else
                                    {
                                        FlyLineRender fl = null;
                                        GameObject line = GameObject.Instantiate(Resources.Load("Effect/System/FlyLine")) as GameObject;
                                        fl = line.GetComponent<FlyLineRender>();
                                        fl.Begin(npc.Pos, t.Pos, 0.3f);

                                        JobRobBody.RobBody(npc, t as Npc, Type == g_emIndividualCommandType.RobBodyHigh ? 1 : 0);
                                    }
                                }
                            }, true, TFMgr.Get("夺舍"));

                        break;
                    }
                case g_emIndividualCommandType.Attack:
                    {
                        // A non-enemy target needs confirmation first, and the same three-way
                        // choice then runs in either branch. A target that can act, or is in the
                        // Demon health state, is fought directly with AutoNext on. A helpless
                        // target is fought directly by a disciple whose job can be interrupted.
                        // Otherwise a JobKill job is started. RunAway is zeroed before each direct
                        // fight.
                        var target = t as Npc;

                        var a = BindThing as Npc;
                        if (target.Camp != g_emFightCamp.Enemy)
                        {
                            Wnd_Message.Show(TFMgr.Get("攻击目标为非敌方单位，确定要发起攻击吗？"), 2, (rs) =>
                                {
                                    if (rs == "1")
                                    {
                                        if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                                        {
                                            a.FightBody.RunAway = 0;
                                            a.FightWith(t);
                                            a.FightBody.AutoNext = true;
                                        }
                                        else if (a.IsDisciple && a.JobEngine.CanInterruptJob())
                                        {
                                            a.FightBody.RunAway = 0;
                                            a.FightWith(t);
                                            a.FightBody.AutoNext = false; //弟子有一个问题，打死后会影响下一个工作
                                        }
                                        else
                                        {
                                            // BeginJob is used here rather than
                                            // BeginJobImmediately, as in the breakthrough cases.
                                            a.JobEngine.BeginJob(JobMgr.Inst.CreateJob("JobKill", null, t));
                                        }
                                    }
                                });
                        }
                        else
                        {
                            if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                            {
                                a.FightBody.RunAway = 0;
                                a.FightWith(t);
                                a.FightBody.AutoNext = true;
                            }
                            else if (a.IsDisciple && a.JobEngine.CanInterruptJob())
                            {
                                a.FightBody.RunAway = 0;
                                a.FightWith(t);
                                a.FightBody.AutoNext = false; //弟子有一个问题，打死后会影响下一个工作
                            }
                            else
                            {
                                a.JobEngine.BeginJob(JobMgr.Inst.CreateJob("JobKill", null, t));
                            }
                        }
                        break;
                    }
                case g_emIndividualCommandType.MulAttack:
                    {
                        // Applies the Attack rules to each unit in things. Against a target that
                        // can act, or a Demon, every unit engages with AutoNext on. Otherwise the
                        // loop stops at the first unit that can act and is not already in JobKill,
                        // so only that one is sent to finish the helpless target. Non-disciple
                        // killers get a JobKill job.
                        var target = t as Npc;
                        if (target.Camp != g_emFightCamp.Enemy)
                        {
                            Wnd_Message.Show(TFMgr.Get("攻击目标为非敌方单位，确定要发起攻击吗？"), 2, (rs) =>
                                {
                                    if (rs == "1")
                                    {
                                        foreach (Npc bdnpc in things)
                                        {
                                            if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                                            {
                                                bdnpc.FightBody.RunAway = 0;
                                                bdnpc.FightWith(t);
                                                bdnpc.FightBody.AutoNext = true;
                                            }
                                            else if (bdnpc.CanDoAction && !bdnpc.JobEngine.IsInJob("JobKill"))
                                            {
                                                if (bdnpc.IsDisciple && bdnpc.JobEngine.CanInterruptJob())
                                                {
                                                    bdnpc.FightBody.RunAway = 0;
                                                    bdnpc.FightWith(t);
                                                }
                                                else
                                                {
                                                    bdnpc.JobEngine.BeginJob(JobMgr.Inst.CreateJob("JobKill", null, t));
                                                }
                                                // This break exits the foreach, not the switch,
                                                // which is what limits a helpless target to one
                                                // attacker.
                                                break;
                                            }
                                        }
                                    }
                                });
                        }
                        else
                        {
                            foreach (Npc bdnpc in things)
                            {
                                if (target.CanDoAction || target.HealthState == g_emNpcHealthState.Demon)
                                {
                                    bdnpc.FightBody.RunAway = 0;
                                    bdnpc.FightWith(t);
                                    bdnpc.FightBody.AutoNext = true;
                                }
                                else if (bdnpc.CanDoAction && !bdnpc.JobEngine.IsInJob("JobKill"))
                                {
                                    if (bdnpc.IsDisciple && bdnpc.JobEngine.CanInterruptJob())
                                    {
                                        bdnpc.FightBody.RunAway = 0;
                                        bdnpc.FightWith(t);
                                    }
                                    else
                                    {
                                        bdnpc.JobEngine.BeginJob(JobMgr.Inst.CreateJob("JobKill", null, t));
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    }
                case g_emIndividualCommandType.CastSkill:
                    {
                        // The skill's SelectType chooses a selection helper. Thing skills are cast
                        // at t, and Point and Area skills are cast at the cell with no thing. Any
                        // other helper type casts nothing.
                        var b_skill = FightMgr.Instance.GetSkillDef(szParam);
                        var helper = FightDefine.SelectHelpers[b_skill.SelectType];

                        Npc bd = BindThing as Npc;

                        if (helper.Type == g_emFightSkillTargetType.Thing)
                        {
                            bd.CastSkill(szParam, t);
                        }
                        if (helper.Type == g_emFightSkillTargetType.Point
                            || helper.Type == g_emFightSkillTargetType.Area)
                        {
                            bd.CastSkill(szParam, null, key);
                        }

                        break;
                    }
                case g_emIndividualCommandType.RefiningDan:
                    {
                        // Builds a production order for the formula's item. Its count comes from
                        // the formula, the maker is the issuer and the parameter is the formula
                        // name. The order goes onto the furnace's ProduceMachine, which CheckThing
                        // has required to be empty and working.
                        var df = PracticeMgr.Instance.GetDanFormulaDef(szParam);

                        BuildingProduce.BuildingProduceData data = new BuildingProduce.BuildingProduceData();
                        data.thingDef = ThingMgr.Instance.GetDef(g_emThingType.Item, df.ItemName);
                        data.name = data.thingDef.ThingName;
                        data.Count = df.Count;
                        data.Maker = BindThing.ID;
                        data.Param = szParam;

                        (t as BuildingThing).ProduceMachine.AddProduce(data);
                    }
                    break;

                case g_emIndividualCommandType.RefiningFabao:
                    BindThing.RemoveCommand("RefiningFabao");
                    // param1 offsets the label from Weapon. Example: param1 = 2 selects the label
                    // whose integer value is Weapon + 2. The picked item is passed as the
                    // material.
                    BindThing.AddCommand("RefiningFabao", (g_emItemLable)((int)g_emItemLable.Weapon + param1), t);
                    break;
                case g_emIndividualCommandType.PaintCharm:
                    {
                        // Opens the charm painter. The callback does nothing when the name is
                        // empty and p is 0.
                        Wnd_FuPatinter.Show((name, p, tex, notemp) =>
                            {
                                if (string.IsNullOrEmpty(name) && p == 0) return;

                                // Otherwise it creates a spell item from the paper's definition,
                                // the chosen name and value, the temp flag and the paper's Rate.
                                // The item goes into the issuer's bag with the issuer as author,
                                // and PaintCharm is queued with the paper and the new item's ID. A
                                // non-empty name is saved with its value for reuse.
                                var fu = PracticeMgr.Instance.RandomSpellItem(t.def.Name, name, p, -1, -1, notemp, t.Rate);
                                Npc bd = BindThing as Npc;
                                bd.Bag.AddItem(fu);
                                fu.Author = bd.GetName();

                                BindThing.RemoveCommand("PaintCharm");
                                BindThing.AddCommand("PaintCharm", t, fu.ID);
                                if (!string.IsNullOrEmpty(name)) World.Inst.SaveFuValue(name, p);

								GameWatch.Instance.BuryingPoint(BuryingPointType.PaintCharm, new Dictionary<string, object>(){ { "Name", name }, { "Value", fu.GetQuality() } });
                            }, BindThing as Npc);
                        break;
                    }
                case g_emIndividualCommandType.Bury:
                    // The issuer is queued to be buried in the chosen grave, which CheckThing has
                    // checked for the Bury tag, working state and a free lock.
                    BindThing.RemoveCommand("BuryMe");
                    BindThing.AddCommand("BuryMe", t);
                    break;
            }

            // Fires for every type. For MulAttack the sender is null, because BindThing is null.
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, BindThing);
        }

        /// <summary>
        /// Starts a JobFaceIdle job on t with the argument 10 and a localized label, then calls
        /// t.BeRobBody(from). Finally from is turned into a corpse with ChangeToCorpse(false). The
        /// job starts before the body swap.
        /// </summary>
        private void DeathRobBody(Npc t, Npc from)
        {
            JobBase job = JobMgr.Instance.CreateJob("JobFaceIdle", null, null, 10f, TFMgr.Get("被夺舍"));
            t.JobEngine.BeginJob(job);

            t.BeRobBody(from);

            (from as Npc).ChangeToCorpse(false);
        }

        /// <summary>
        /// Pauses and computes the longest allowed session, then either refuses with a message or
        /// opens a slider capped at that length. The cap is the smaller of remaining life minus one
        /// and half the Practice need times the ClosedDoor magic's Param2. Example: MaxAge 100, Age
        /// 60, Practice 80 and Param2 3 give min(39, 120) = 39.
        /// </summary>
        private void CloseDoor(Npc t, BuildingThing bd,int key)
        {
            MainManager.Instance.Pause(true);
            float maxave = t.MaxAge - t.Age - 1;
            var def = PracticeMgr.Instance.GetMagicDef("ClosedDoor");
            var paractice = t.Needs.GetNeedValue(g_emNeedType.Practice) / 2;
            maxave = Mathf.Min(paractice * def.Param2, maxave);
            // A cap below 1 means there is not enough life or Practice. The game resumes and
            // nothing is queued.
            if(maxave <1)
			{
                Wnd_Message.Show(TFMgr.Get("寿命或者精元不足，无法入定。"), 1);
                MainManager.Instance.Play(0f, true);
                return;
            }

			Wnd_Message.ShowSlider(TFMgr.Get("选择入定时长"), 2, (rs) =>
            {
                // Zero queues nothing, and every other value replaces any ClosedDoor command with
                // one carrying the cell, building and length. The game resumes on every slider
                // outcome.
                int val = (int)rs;
               
                if (val > 0)
                {
                    t.RemoveCommand("ClosedDoor");
                    t.AddCommand("ClosedDoor", key, bd, val).WorkParam3 = magicname;
                }
                MainManager.Instance.Play(0f, true);
            }, true, v =>
            {
                // Builds the slider label for value v. The duration shown is Time2String(v /
                // Param2), and the Practice cost is v / Param2 × 2. Example: v = 30 and Param2 = 3
                // give Time2String(10) and a cost of 20. The label also shows v against remaining
                // life.
                float tval = (float)v;
                var t5 = GameDefine.Time2String(tval / def.Param2);
                 float cost = tval / def.Param2 * 2;
                return string.Format(TFMgr.Get("时长:{2}\n消耗寿元:{0:N0}/{1:N0}   消耗精元：{3:N0}/{4:N0}"), tval, t.MaxAge - t.Age, t5, cost, t.Needs.GetNeedValue(g_emNeedType.Practice));
            }, (int)maxave);
        }

        /// <summary>
        /// Collects the esoterica npc can teach him and shows them in a multi-select list. Each
        /// picked entry queues a TeachHim command on the teacher with the pupil's ID and the
        /// esoterica ID. The method returns early only when the learned tree is empty and the
        /// esoterica list is null.
        /// </summary>
        private void TeachHim(Npc npc, Npc him)
        {
            if (npc.PropertyMgr.Practice.LearnedTree.Count == 0 && npc.PropertyMgr.Practice.EsotericaList == null)
            {
                Wnd_Message.Show(TFMgr.Get("没有可以传授的秘籍或者参悟"), 1, null, false);
                return;
            }

            List<Teachdata> ts = new List<Teachdata>();
            // Learned skill-tree nodes lead to system esoterica. Missing or hidden templates,
            // entries above the pupil's GongStateLevel and entries the pupil cannot be taught are
            // skipped.
            foreach (var t in npc.PropertyMgr.Practice.LearnedTree)
            {
                var tt = PracticeMgr.Instance.SkillTree.GetDef(t);
                if (tt == null) continue;
                var tt2 = EsotericaMgr.Inst.GetSysEsoterica(tt.Esoteriac);
                if (tt2 == null) continue;
                var eso = EsotericaMgr.Inst.GetEsotericaTemplate(tt2.TID);
                if (eso == null || eso.Hide > 0) continue;
                if (tt2.GLevel > him.PropertyMgr.Practice.GongStateLevel) continue;

                if (!him.PropertyMgr.Practice.CanBeTeach(tt.Esoteriac)) continue;

                // Each entry costs half of GetTreeExpNeed for its difficulty. Example: a
                // difficulty needing 1000 costs 500. If the pupil's TreeExp is lower, the tip
                // turns red and enable is false.
                var td = him.PropertyMgr.Practice.GetTreeExpNeed(tt2.Difficulty) / 2;
                string tip = string.Format(TFMgr.Get("参悟经验：{0:F0}/{1:F0}"), td, him.PropertyMgr.Practice.TreeExp);

                bool tok = true;
                if (td > him.PropertyMgr.Practice.TreeExp)
                {
                    tip = "[color=#ff0000]" + tip + "[/color]";
                    tok = false;
                }

                ts.Add(new Teachdata()
                {
                    id = tt.Esoteriac,
                    enable = tok,
                    name = eso.DisplayName,
                    icon = eso.GetIcon(),
                    tip = tip + "\n" + eso.Desc + eso.GetEffectDesc(tt2),
                });
            }

            if (npc.PropertyMgr.Practice.EsotericaList != null)
            {
                // The teacher's own esoterica list goes through the same filters and costs. The
                // only difference is that its effect text is styled in a smaller, coloured span.
                foreach (var k in npc.PropertyMgr.Practice.EsotericaList)
                {
                    var esod = EsotericaMgr.Inst.GetEsoterica(k);
                    if (esod == null) continue;
                    var eso = EsotericaMgr.Inst.GetEsotericaTemplate(esod.TID);
                    if (eso == null || eso.Hide > 0) continue;
                    if (esod.GLevel > him.PropertyMgr.Practice.GongStateLevel) continue;

                    if (!him.PropertyMgr.Practice.CanBeTeach(k)) continue;

                    var td = him.PropertyMgr.Practice.GetTreeExpNeed(esod.Difficulty) / 2;
                    string tip = string.Format(TFMgr.Get("参悟经验：{0:F0}/{1:F0}"), td, him.PropertyMgr.Practice.TreeExp);

                    bool tok = true;
                    if (td > him.PropertyMgr.Practice.TreeExp)
                    {
                        tip = "[color=#ff0000]" + tip + "[/color]";
                        tok = false;
                    }

                    ts.Add(new Teachdata()
                    {
                        id = k,
                        enable = tok,
                        name = esod.DisplayName,
                        icon = eso.GetIcon(),
                        tip = tip + "\n" + eso.Desc + "\n[size=10][color=#D06508]" + eso.GetEffectDesc(esod) + "[/color][/size]",
                    });
                }
            }

            // Descending order on enable puts affordable entries first. List.Sort is not stable,
            // so the order within each group may change.
            ts.Sort((d1, d2) =>
            {
                return d2.enable.CompareTo(d1.enable);
            });

            // Both lists are built from ts after sorting, so indices returned by the picker refer
            // to ts in sorted order.
            List<string> names = new List<string>();
            List<bool> disable = new List<bool>();

            foreach (Teachdata t in ts)
            {
                names.Add(t.name);
                disable.Add(t.enable);
            }

            // The item renderer fills icon, title and tooltip from ts by index. Any empty
            // selection returns without queueing.
            Wnd_SelectCommon.Instance.Select(names, (rs) =>
                {
                    if (rs == null || rs.Count == 0) return;
                    if (rs.Count > 0)
                    {
                        Wnd_Message.Show(TFMgr.Get("你选择了传授多个秘籍，师父会逐个等待徒弟参悟值足够时再进行传授。"), 1);
                    }

                    // One TeachHim command is queued per picked index, without RemoveCommand, so
                    // several can wait on the teacher together.
                    foreach (var tix in rs)
                    {
                        npc.AddCommand("TeachHim", him.ID, ts[tix].id);
                    }
                }, 1, 10, null, null, null, disable, TFMgr.Get("请选择秘籍"), (item, index) =>
                        {
                            var tl = ts[index];
                            item.icon = tl.icon;
                            item.title = tl.name;
                            item.tooltips = tl.tip;
                        });
        }

        /// <summary>
        /// Lists the target's removed body parts that can be rebuilt. A part is skipped when its
        /// parent is also removed, so only the topmost missing part of each branch appears, and
        /// meridian parts are skipped. The first selected part replaces any BuildBody command on
        /// npc with one naming the target ID and the part's definition name.
        /// </summary>
        private void BuildBody(Npc npc, Npc t)
        {
            var bodyData = t.PropertyMgr.BodyData;
            List<NpcBodyData.NpcBodyPart> list = bodyData.RemovedParts;
            List<NpcBodyData.NpcBodyPart> bodyParts = new List<NpcBodyData.NpcBodyPart>();
            foreach (NpcBodyData.NpcBodyPart item in list)
            {
                if (item.Parent != null && list.Contains(item.Parent))
                {
                    continue;
                }
                if (item.def.Kind == g_emBodyPartKind.Meridian)
                {
                    continue;
                }
                bodyParts.Add(item);
            }

            List<string> names = new List<string>();
            if (bodyParts != null)
            {
                foreach (NpcBodyData.NpcBodyPart tpart in bodyParts)
                {
                    names.Add(tpart.def.DisplayName);
                }
            }

            Wnd_SelectCommon.Instance.Select(names, (rs) =>
            {
                if (rs == null || rs.Count == 0) return;
                npc.RemoveCommand("BuildBody");
                npc.AddCommand("BuildBody", t.ID, bodyParts[rs[0]].def.Name);
            });
        }

        /// <summary>
        /// After a successful apply the mode returns to plain Select, unless Shift is held. In that
        /// case the mode stays active and UpdateUIBntLine fires. IndividualApply fires in both
        /// cases, and nothing happens when did is false.
        /// </summary>
        protected override void OnApplyFinish(bool did)
        {
            if (did)
            {
                if (!InShift)
                {
                    UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
                }
                else
                {
                    EventMgr.Instance.EventTrigger(g_emEvent.UpdateUIBntLine);
                }

                EventMgr.Instance.EventTrigger(g_emEvent.IndividualApply, null, Type);
            }
        }

        /// <summary>
        /// Checks target t at cell key for the current Type and puts the rejection reason in the
        /// prompt. Before the switch, thing-based types reject a null t, Item types reject an item
        /// with FreeCount 0, and hidden things are rejected. Types without a case, and cases that
        /// break out of the switch, return true at the end.
        /// </summary>
        protected override bool CheckThing(int key, Thing t)
        {
            if (GetThingType() != g_emThingType.None
                && t == null) return false;

            if (GetThingType() == g_emThingType.Item
                && (t as ItemThing).FreeCount == 0) return false;

            if (t != null && t.IsHide) return false;

            switch (Type)
            {
                // Shared location check for meditation-like types. A building on the cell must
                // pass the occupancy test, carry the Practice tag and have a walkable touch grid
                // from the issuer's cell. Without a building, the cell must be lit and reachable
                // for the issuer to stand on.
                case g_emIndividualCommandType.CloseDoor:
                case g_emIndividualCommandType.AbsorbLing:
                case g_emIndividualCommandType.BrokenNeck:
                case g_emIndividualCommandType.BrokenGodNeck:
                case g_emIndividualCommandType.JiangDao:
                    {
                        var bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                        if (bd != null)
                        {
                            if ((BindThing.ThingType == g_emThingType.Npc && (BindThing as Npc).InBuilding == bd) || (bd.Lock.FreeCount != 0 && bd.CheckWorkSpace() > 0))//在里面 的强制允许
                            {
                                if (bd.TagData.CheckTag("Practice") > 0 && bd.GetWalkAbleTouchGrid(BindThing.Key) != 0)
                                {
                                    SetHeadMsg(null);

                                    return true;
                                }
                                else
                                {
                                    SetHeadMsg(TFMgr.Get("不适合或者已被占用"));
                                    return false;
                                }
                            }
                            else
                            {
                                SetHeadMsg(TFMgr.Get("不适合或者已被占用"));
                                return false;
                            }
                        }
                        else
                        {
                            // CheckPath with OnPos means the issuer must be able to reach the cell
                            // itself, not just touch it.
                            var can = !BindThing.map.IsInDark(key) && BindThing.map.CheckPath(BindThing, key, g_emPathEndMode.OnPos) > 0;

                            if (!can) SetHeadMsg(TFMgr.Get("地点不可达"));
                            else SetHeadMsg(null);

                            return can;
                        }
                    }
                case g_emIndividualCommandType.AbsorbLing_Thing:
                    {
                        // A building is tried first, then a plant. Plants count only when their
                        // kind is LowPlant, HighPlant or Mine, and any other plant is treated as
                        // nothing.
                        Thing bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building);

                        if (bd == null)
                        {
                            bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Plant);

                            if (bd != null && bd.def.Plant.Kind != g_emPlantKind.LowPlant
                                && bd.def.Plant.Kind != g_emPlantKind.HighPlant && bd.def.Plant.Kind != g_emPlantKind.Mine)//矿物也可以吸灵
                            {
                                bd = null;
                            }
                        }

                        if (bd != null)
                        {
                            // Touch reachability is enough here, since the issuer only needs to be
                            // adjacent. The thing must also hold LingV above zero. On success the
                            // case breaks to the final true.
                            var can = !BindThing.map.IsInDark(key) && BindThing.map.CheckPath(BindThing, key, g_emPathEndMode.Touch) > 0;

                            if (!can)
                            {
                                SetHeadMsg(TFMgr.Get("地点不可达"));
                                return false;
                            }
                            else
                            {
                                if (bd.LingV <= 0)
                                {
                                    SetHeadMsg(TFMgr.Get("该物体没有灵气"));
                                    return false;
                                }

                                SetHeadMsg(null);
                            }
                        }
                        else
                        {
                            SetHeadMsg(null);
                            return false;
                        }

                        break;
                    }
                case g_emIndividualCommandType.MoveNpc:
                    {
                        // Any building on the cell rejects the move. Otherwise the cell must be
                        // lit and walkable.
                        var bd = BindThing.map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
                        if (bd != null)
                        {
                            SetHeadMsg(TFMgr.Get("地点不可达"));
                            return false;
                        }
                        else
                        {
                            SetHeadMsg(null);
                            var can = !BindThing.map.IsInDark(key) && BindThing.map.CheckGridWalkAble(key);
                            if (!can) SetHeadMsg(TFMgr.Get("地点不可达"));
                            else SetHeadMsg(null);
                            return can;
                        }
                    }
                case g_emIndividualCommandType.ItemShelfFabo:
                    {
                        // Only items whose definition label is FightFabao are accepted, and at
                        // least one unit must be free.
                        bool can = t.def.Item != null && t.def.Item.Lable == g_emItemLable.FightFabao;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("不是法宝"));
                            return false;
                        }
                        can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("没有多余的个数"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return can;
                    }
                case g_emIndividualCommandType.ItemShelf:
                    {
                        bool can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("没有多余的个数"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return can;
                    }
                case g_emIndividualCommandType.EatItem:
                    {
                        var obj = t as ItemThing;
                        bool can = obj.FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("没有多余的个数"));
                            return false;
                        }
                        if (!obj.EatAble())
                        {
                            SetHeadMsg(TFMgr.Get("该物品不能食用"));
                            return false;
                        }
                        SetHeadMsg(null);
                        return can;
                    }
                case g_emIndividualCommandType.ShelfMove:
                    {
                        // BindThing is the item being moved, and t is the building under the
                        // cursor.
                        var obj = BindThing as ItemThing;
                        bool can = obj.FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("没有多余的个数"));
                            return false;
                        }

                        BuildingThing bd = t as BuildingThing;
                        // A building that fails CheckWorkingAfterPutdown, or a null building,
                        // returns false without touching the prompt.
                        if (bd != null && bd.CheckWorkingAfterPutdown())
                        {
                            if (bd.TagData.CheckTag("ItemShelf") <= 0)
                            {
                                SetHeadMsg(TFMgr.Get("不能放置在此处"));
                                return false;
                            }

                            // Units already promised to pending PutCarry commands are subtracted.
                            // Example: FreeCount 5 with carries of 2 and 3 leaves 0, so the move
                            // is rejected.
                            var pc = obj.CheckCommand("PutCarry", true);
                            int pcc = 0;
                            if (pc != null)
                            {
                                foreach (CommandCarry i in pc)
                                {
                                    pcc += i.TotalCount;
                                }
                            }

                            if (obj.FreeCount - pcc <= 0)
                            {
                                SetHeadMsg(TFMgr.Get("没有多余的个数"));
                                return false;
                            }
                            else
                            {
                                SetHeadMsg(TFMgr.Get("放置物品到置物台"), false);
                                return true;
                            }
                        }

                        return false;
                    }
                case g_emIndividualCommandType.KaiGuang:
                    {
                        bool can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"));
                            return false;
                        }

                        // Items at Rate 12 or higher are rejected for KaiGuang, the same limit
                        // SoulCrystalYouPowerUp uses.
                        if (t.Rate >= 12)
                        {
                            SetHeadMsg(TFMgr.Get("该物品已经不能开光了"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return can;
                    }

                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                    {
                        bool can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"));
                            return false;
                        }
                        // Ling power-up needs Accommodate above zero, a positive warehouse count
                        // of Item_SoulCrystalLing and a map item that FindItem can return. The
                        // same lookup is repeated in Apply2Thing.
                        if (t.Accommodate <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该物品不能被灵淬了"));
                            return false;
                        }

                        var need = World.Instance.Warehouse.GetItemCount("Item_SoulCrystalLing");
                        if (need <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[灵珀]"));
                            return false;
                        }

                        ItemThing item = World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalLing");
                        if (item == null)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[灵珀]"));
                            return false;
                        }

                        var thingItem = t as ItemThing;
                        // The shown success rate is 0.8 raised to Rate + LingPower. Example: Rate
                        // 2 and LingPower 1 give 0.8³ = 0.512.
                        var rate = Mathf.Pow(0.8f, (thingItem.Rate + thingItem.LingPower));
                        SetHeadMsg(string.Format(TFMgr.Get("灵淬成功率：{0}"), GameUlt.GetRateString(rate)), false);

                        return can;
                    }

                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                    {
                        bool can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"));
                            return false;
                        }
                        // The You power-up also refuses Rate 12 and above. Its shown rate uses
                        // YouPower in place of LingPower, for example Rate 1 and YouPower 0 give
                        // 0.8.
                        if (t.Rate >= 12)
                        {
                            SetHeadMsg(TFMgr.Get("该物品已经不能再幽淬了"));
                            return false;
                        }

                        var need = World.Instance.Warehouse.GetItemCount("Item_SoulCrystalYou");
                        if (need <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[幽珀]"));
                            return false;
                        }

                        ItemThing item = World.Instance.map.Things.FindItem(null, 9999, "Item_SoulCrystalYou");
                        if (item == null)
                        {
                            SetHeadMsg(TFMgr.Get("找不到物品[幽珀]"));
                            return false;
                        }

                        var thingItem = t as ItemThing;
                        var rate = Mathf.Pow(0.8f, (thingItem.Rate + thingItem.YouPower));
                        SetHeadMsg(string.Format(TFMgr.Get("幽淬成功率：{0}"), GameUlt.GetRateString(rate)), false);
                        return can;
                    }
                case g_emIndividualCommandType.AbsorbLing_Item:
                    {
                        bool can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"));
                            return false;
                        }
                        // The item needs LingV above zero for absorption.
                        if (t.LingV <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该物品没有灵气"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return can;
                    }
                case g_emIndividualCommandType.RebornSelf:
                    {
                        // Only items whose definition name is Item_SoulPearl qualify.
                        if (t.def.Name != "Item_SoulPearl")
                        {
                            SetHeadMsg(TFMgr.Get("该物品不是玄牝珠"));
                            return false;
                        }

                        bool can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"));
                            return false;
                        }
                        SetHeadMsg(null);
                        return can;
                    }

                case g_emIndividualCommandType.BuildPuppet:
                    {
                        bool can = (t as ItemThing).FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该物品正在被使用"));
                            return false;
                        }

                        // The item must carry the Puppet tag to be used as a puppet body.
                        if (t.TagData.CheckTag("Puppet") <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该物品不能作为赋灵对象"));
                            return false;
                        }

                        SetHeadMsg(null);

                        return can;
                    }

                case g_emIndividualCommandType.Plant:
                    {
                        var s = t as PlantThing;
                        // Only HighPlant and LowPlant kinds with a free lock pass, and they break
                        // to the final true. Other plants are rejected with the prompt cleared.
                        if (s.def.Plant.Kind != g_emPlantKind.HighPlant && s.def.Plant.Kind != g_emPlantKind.LowPlant)
                        {
                            SetHeadMsg(null);

                            return false;
                        }

                        bool can = s.Lock.FreeCount > 0;
                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该植物正在被使用"));
                            return false;
                        }
                        SetHeadMsg(null);
                        break;
                    }
                case g_emIndividualCommandType.EquipItem:
                    {
                        Npc npc = (BindThing as Npc);

                        // Rejects items that are not equipment by kind, by definition Equip data
                        // or by per-item EquptData, and items with no free units.
                        if ((t.def.Item.Kind != g_emItemKind.Equipment && t.def.Item.Equip == null && (t as ItemThing).EquptData == null) || (t as ItemThing).FreeCount <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("不能装备或者已被锁定"));
                            return false;
                        }

                        // Npcs whose Rank is not Disciple cannot equip FightFabao or Esoterica
                        // labels.
                        if (npc.Rank != g_emNpcRank.Disciple)
                        {
                            if (t.def.Item.Lable == g_emItemLable.FightFabao || t.def.Item.Lable == g_emItemLable.Esoterica)
                            {
                                SetHeadMsg(TFMgr.Get("外门弟子不能装备战斗法宝或秘籍"));
                                return false;
                            }
                        }

                        if ((t as ItemThing).IsEsoterica && npc.PropertyMgr.Practice.LearnedEsoterical((t as ItemThing).EsotericaID))
                        {
                            SetHeadMsg(TFMgr.Get("这个秘籍已经学会了"));
                            return false;
                        }

                        // Bind2Npc 0 means unbound. Any other value must equal this npc's ID.
                        if ((t as ItemThing).Bind2Npc != 0 && (t as ItemThing).Bind2Npc != npc.ID)
                        {
                            SetHeadMsg(TFMgr.Get("已经被其他角色绑定"));
                            return false;
                        }

                        // CheckEquipCell returning None means there is no slot for this item.
                        if (npc.CheckEquipCell(t as ItemThing) == g_emEquipType.None)
                        {
                            SetHeadMsg(TFMgr.Get("没有对应的装备槽位了"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.Guanding:
                    {
                        Npc npc = (t as Npc);
                        // Requires a valid target with Disciple rank.
                        if (!npc.IsValid || npc.Rank != g_emNpcRank.Disciple)
                        {
                            SetHeadMsg(TFMgr.Get("不是内门弟子"));
                            return false;
                        }
                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.Teach:
                    {
                        Npc npc = (t as Npc);
                        if (!npc.IsValid || npc.Rank != g_emNpcRank.Disciple)
                        {
                            SetHeadMsg(TFMgr.Get("不是内门弟子"));
                            return false;
                        }

                        {
                            // The pupil's MasterID must be the issuer's ID. The pupil also must
                            // not carry FLAG_MAGIC and needs a free lock.
                            var a = npc.PropertyMgr.Practice.MasterID == BindThing.ID;
                            if (!a)
                            {
                                SetHeadMsg(string.Format(TFMgr.Get("该角色的师傅并非{0}"), BindThing.GetName()));
                                return false;
                            }
                        }
                        if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC) || npc.Lock.FreeCount <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该角色正忙"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.Npc:
                case g_emIndividualCommandType.NormalNpc:
                case g_emIndividualCommandType.NormalNpcRace:
                case g_emIndividualCommandType.NormalRaceSexNpc:
                    {
                        Npc s = (t as Npc);
                        // Shared rules for these types: no FLAG_MAGIC, no puppet or zombie, valid,
                        // alive and with a free lock. The issuer itself is allowed only for
                        // NpcWithSelf, and disciples only for Npc and NpcWithSelf. NormalNpcRace
                        // and NormalRaceSexNpc need the issuer's race, and NormalRaceSexNpc also
                        // the opposite sex.
                        if (s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                        {
                            SetHeadMsg(TFMgr.Get("该角色正在被施展神通"));
                            return false;
                        }
                        if (s.IsPuppet || s.IsZombie
                            || ((Type != g_emIndividualCommandType.NpcWithSelf) && ((object)(s) == (object)BindThing))
                            || !s.IsValid || s.IsDeath
                            || s.Lock.FreeCount <= 0
                            || (Type != g_emIndividualCommandType.Npc && Type != g_emIndividualCommandType.NpcWithSelf && s.IsDisciple) //不选内门弟子
                            || ((Type == g_emIndividualCommandType.NormalRaceSexNpc || Type == g_emIndividualCommandType.NormalNpcRace) && (s.Race != (BindThing as Npc).Race))
                            || ((Type == g_emIndividualCommandType.NormalRaceSexNpc) && (s.Sex == (BindThing as Npc).Sex))
                            )
                        {
                            SetHeadMsg(TFMgr.Get("该角色不能作为目标"));
                            return false;
                        }

                        // A flag given on entry that the target already carries makes the same
                        // magic unusable on it again.
                        if (flag != g_emNpcSpecailFlag.None && s.HasSpecialFlag(flag))
                        {
                            SetHeadMsg(TFMgr.Get("该角色不能再次作为目标了"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.CuiTi:
                {
                    Npc s = (t as Npc);

                    // CuiTi accepts any valid, living npc that is neither a puppet nor a zombie,
                    // including disciples and the issuer itself.
                    if (s.IsPuppet || s.IsZombie
                        || !s.IsValid || s.IsDeath)
                    {
                        SetHeadMsg(TFMgr.Get("该角色不能作为目标"));
                        return false;
                    }
                    SetHeadMsg(null);
                    return true;
                }
                case g_emIndividualCommandType.MakeSoulCrystal:
                    {
                        Npc s = (t as Npc);
                        if (s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                        {
                            SetHeadMsg(TFMgr.Get("该角色正在被施展神通"));
                            return false;
                        }
                        // Disciples are accepted only while lingering. Corpses, the issuer, busy
                        // units, puppets, zombies and units already flagged FLAG_DROPSOULCRYSTAL
                        // are refused.
                        if ((object)(s) == (object)BindThing //不能是自己
                            || !s.IsValid || s.IsCorpse //不能是尸体
                            || s.Lock.FreeCount <= 0//不能在使用中
                            || s.IsPuppet || s.IsZombie//不能是傀儡/僵尸
                            || (s.IsDisciple && !s.IsLingering)//不能是在世弟子
                            || s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL))//不能是掉过珀
                        {
                            SetHeadMsg(TFMgr.Get("该角色不能作为目标"));
                            return false;
                        }

                        if (s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL))
                        {
                            SetHeadMsg(TFMgr.Get("该角色已经失去珀了"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                    {
                        Npc s = (t as Npc);
                        if (s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                        {
                            SetHeadMsg(TFMgr.Get("该角色正在被施展神通"));
                            return false;
                        }
                        // A target for body seizure must be valid, alive, free, not a disciple,
                        // not a puppet or zombie and not the issuer.
                        if ((object)(s) == (object)BindThing //不能是自己
                            || !s.IsValid || s.IsDeath //不能是死亡
                            || s.IsDisciple//不能是弟子
                            || s.Lock.FreeCount <= 0//不能在使用中
                            || s.IsPuppet || s.IsZombie)//不能是傀儡/僵尸
                        {
                            SetHeadMsg(TFMgr.Get("该角色不能作为夺舍目标"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.AbsorbLing_Live:
                    {
                        Npc s = (t as Npc);
                        if (s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                        {
                            SetHeadMsg(TFMgr.Get("该角色正在被施展神通"));
                            return false;
                        }
                        // Living absorption excludes Disciple rank, the issuer, dead, busy, puppet
                        // and zombie targets.
                        if ((object)(s) == (object)BindThing //不能是自己
                            || !s.IsValid || s.IsDeath //不能是死亡
                            || s.Rank == g_emNpcRank.Disciple//不能是弟子
                            || s.Lock.FreeCount <= 0//不能在使用中
                            || s.IsPuppet || s.IsZombie)//不能是傀儡/僵尸
                        {
                            SetHeadMsg(TFMgr.Get("该角色不能被吸灵"));
                            return false;
                        }
                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.DieStay:
                    {
                        Npc s = (t as Npc);
                        if (s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                        {
                            SetHeadMsg(TFMgr.Get("该角色正在被施展神通"));
                            return false;
                        }
                        // CorpseTime above zero marks the lingering state required here. A unit
                        // that is already a corpse is rejected separately, with its own message.
                        if ((object)(s) == (object)BindThing //不能是自己
                            || s.CorpseTime <= 0 // 必须在弥留状态
                            || s.Lock.FreeCount <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该角色不在弥留状态"));
                            return false;
                        }
                        if (s.IsCorpse)
                        {
                            SetHeadMsg(TFMgr.Get("角色已经死亡"));
                            return false;
                        }

                        if (flag != g_emNpcSpecailFlag.None && s.HasSpecialFlag(flag))
                        {
                            SetHeadMsg(TFMgr.Get("该角色不能再次作为目标了"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.AbsorbLing_Body:
                case g_emIndividualCommandType.MakePuppet:
                    {
                        Npc s = (t as Npc);
                        if (s.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC))
                        {
                            SetHeadMsg(TFMgr.Get("该角色正在被施展神通"));
                            return false;
                        }
                        // The target must be a corpse that is not the issuer, has a free lock and
                        // is neither a puppet nor a zombie. A positive PuppetBindNpc flag rejects
                        // it as already bound.
                        if ((object)(s) == (object)BindThing //不能是自己
                            || !s.IsCorpse // 必须是尸体
                            || s.Lock.FreeCount <= 0//不能在使用中
                            || s.IsPuppet || s.IsZombie//不能是傀儡
                            || s.CheckSpecialFlag(g_emNpcSpecailFlag.PuppetBindNpc) > 0)//不能是被其他模式选定
                        {
                            SetHeadMsg(TFMgr.Get("该单位不能作为目标"));
                            return false;
                        }
                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.Attack:
                case g_emIndividualCommandType.MulAttack:
                    {
                        Npc s = (t as Npc);

                        // Any valid non-corpse other than the issuer can be attacked. For
                        // MulAttack BindThing is null, so the self test never matches.
                        bool can = s.IsValid
                            && !s.IsCorpse
                            && !((object)(s) == (object)BindThing);

                        if (!can)
                        {
                            SetHeadMsg(TFMgr.Get("该对象不能被攻击"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.CastSkill:
                    {
                        Npc s = (t as Npc);

                        // For Point and Area skills t may be null, and the cell is then accepted
                        // without further checks.
                        if (s != null)
                        {
                            //关系检查
                            var b_skill = FightMgr.Instance.GetSkillDef(szParam);
                            // A target npc must fit the skill's fight relation and pass the
                            // helper's optional Con test with a positive result. It must also be
                            // valid, alive and in Normal health.
                            if (!FightDefine.FitFightRelation(BindThing as Npc, s, b_skill))
                            {
                                SetHeadMsg(TFMgr.Get("不能作为此技能的对象"));
                                return false;
                            }

                            var helper = FightDefine.SelectHelpers[b_skill.SelectType];

                            if (helper.Con != null && helper.Con((BindThing as Npc).FightBody, s.FightBody) <= 0)
                            {
                                SetHeadMsg(TFMgr.Get("不能作为此技能的对象"));
                                return false;
                            }

                            bool can = s.IsValid
                                && !s.IsDeath
                                && s.HealthState == g_emNpcHealthState.Normal;

                            if (!can)
                            {
                                SetHeadMsg(TFMgr.Get("不能作为此技能的对象"));
                                return false;
                            }
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.RefiningFabao:
                    {
                        // Fabao, treasure and esoterica items cannot be used as refining material.
                        if (t.def.Item.Lable == g_emItemLable.FightFabao
                            || t.def.Item.Lable == g_emItemLable.TreasureFabao
                            || t.def.Item.Lable == g_emItemLable.Esoterica)
                        {
                            SetHeadMsg(TFMgr.Get("该物品不能用于炼制"));
                            return false;
                        }

                        var mid = (t as ItemThing);
                        if (mid.FreeCount <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("没有空闲的个数"));
                            return false;
                        }

                        Npc npc = (BindThing as Npc);

                        // Chance = clamp(0.6 − 0.4 × Rate + 0.1 × Manual level + mind-state bonus
                        // + FabaoMake_SuccessRateAddV, 0, 1). Example: Rate 2, Manual 5 and zero
                        // bonuses give 0.6 − 0.8 + 0.5 = 0.3.
                        var can = Mathf.Clamp(0.6f - 0.4f * t.Rate
                            + 0.1f * npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.Manual)//手工等级
                            + GameDefine.MindState2Refining[(int)(npc.Needs.GetNeedLevel(g_emNeedType.MindState))]
                            + npc.GetProperty("FabaoMake_SuccessRateAddV"), 0, 1);
                        // Ling cost grows with the square of Rate. Example: Rate 2 needs 2 × 2 ×
                        // 500 = 2000, and an issuer with less ling is rejected. In real mode the
                        // rate is replaced by a localized placeholder.
                        int needling = t.Rate * t.Rate * 500;
                        if (needling > npc.LingV)
                        {
                            SetHeadMsg(string.Format(TFMgr.Get("灵气不足:{1}({2:N0}) 炼制成功率:{0}"), World.Instance.IsRealMode ? TFMgr.Get("未知"): GameUlt.GetRateString(can), needling, npc.LingV));
                            return false;
                        }
                        else
                        {
                            SetHeadMsg(string.Format(TFMgr.Get("成功率:{0} 灵气:{1} 心境:{2}"), World.Instance.IsRealMode ? TFMgr.Get("未知") : GameUlt.GetRateString(can), needling, GameDefine.MindState2Txt[(int)(npc.Needs.GetNeedLevel(g_emNeedType.MindState))]), false);
                            return true;
                        }
                    }
                case g_emIndividualCommandType.PaintCharm:
                    {
                        // Only SpellPaper items with a free unit pass. The issuer must hold at
                        // least the fixed 200 ling.
                        if (t.def.Item.Lable != g_emItemLable.SpellPaper)
                        {
                            SetHeadMsg(TFMgr.Get("该物品不能用于绘制符咒"));
                            return false;
                        }

                        var mid = (t as ItemThing);
                        if (mid.FreeCount <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("没有空闲的个数"));
                            return false;
                        }

                        Npc npc = (BindThing as Npc);

                        var can = 200f;

                        if (can > npc.LingV)
                        {
                            SetHeadMsg(string.Format(TFMgr.Get("所需灵气不足:{0}({1:N0})"), can, npc.LingV));
                            return false;
                        }
                        else
                        {
                            SetHeadMsg(null);
                            return true;
                        }
                    }
                case g_emIndividualCommandType.RefiningDan:
                    {
                        // A furnace must carry the RefiningDan tag, be in the Working state, have
                        // work space and have an empty production list, so only one order runs at
                        // a time.
                        if (!t.IsValid || t.TagData.CheckTag("RefiningDan") <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("不能用来炼丹"));
                            return false;
                        }
                        if ((t as BuildingThing).BuildingState != g_emBuildingState.Working || (t as BuildingThing).CheckWorkSpace() <= 0 || (t as BuildingThing).ProduceMachine.m_lisProduceList.Count > 0)
                        {
                            SetHeadMsg(TFMgr.Get("该建筑正忙"));
                            return false;
                        }

                        SetHeadMsg(null);
                        return true;
                    }
                case g_emIndividualCommandType.Bury:
                    {
                        // A grave must carry the Bury tag, be Working, have positive work space
                        // and have a free lock.
                        if (!t.IsValid || t.TagData.CheckTag("Bury") <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("不能用来埋葬"));
                            return false;
                        }

                        var obj = t as BuildingThing;
                        if (obj.BuildingState != g_emBuildingState.Working || obj.CheckWorkSpace() <= 0 || t.Lock.FreeCount <= 0)
                        {
                            SetHeadMsg(TFMgr.Get("该建筑正忙"));
                            return false;
                        }

                        if(obj.CheckWorkSpace() == -1)
						{
                            SetHeadMsg(TFMgr.Get("已经被使用"));
                            return false;
						} 

                        SetHeadMsg(null);

                        return true;
                    }
            }
            // Reached by types without a case, and by AbsorbLing_Thing and Plant after they pass
            // their checks.
            return true;
        }

        /// <summary>
        /// Maps Type to the thing kind that OnModeStep hit-tests and CheckThing requires.
        /// Location-based types get None, so the cell itself is judged. Item and Building types are
        /// looked up on the grid, Npc types by physics overlap, and Plant by grid. CastSkill looks
        /// up its skill definition on every call: Thing skills need an Npc, Point and Area skills a
        /// cell, and any other helper type falls to None.
        /// </summary>
        protected override g_emThingType GetThingType()
        {
            switch (Type)
            {
                case g_emIndividualCommandType.BrokenGodNeck:
                case g_emIndividualCommandType.CloseDoor:
                case g_emIndividualCommandType.AbsorbLing:
                case g_emIndividualCommandType.AbsorbLing_Thing:
                case g_emIndividualCommandType.BrokenNeck:
                case g_emIndividualCommandType.MoveNpc:
                case g_emIndividualCommandType.JiangDao:
                    {
                        return g_emThingType.None;
                    }
                case g_emIndividualCommandType.AbsorbLing_Item:
                case g_emIndividualCommandType.BuildPuppet:
                case g_emIndividualCommandType.SoulCrystalYouPowerUp:
                case g_emIndividualCommandType.SoulCrystalLingPowerUp:
                case g_emIndividualCommandType.RebornSelf:
                case g_emIndividualCommandType.EatItem:
                case g_emIndividualCommandType.EquipItem:
                case g_emIndividualCommandType.RefiningFabao:
                case g_emIndividualCommandType.PaintCharm:
                case g_emIndividualCommandType.ItemShelf:
                case g_emIndividualCommandType.ItemShelfFabo:
                case g_emIndividualCommandType.KaiGuang:
                    {
                        return g_emThingType.Item;
                    }
                case g_emIndividualCommandType.RobBodyLow:
                case g_emIndividualCommandType.RobBodyHigh:
                case g_emIndividualCommandType.NpcWithSelf:
                case g_emIndividualCommandType.Npc:
                case g_emIndividualCommandType.NormalNpc:
                case g_emIndividualCommandType.NormalNpcRace:
                case g_emIndividualCommandType.NormalRaceSexNpc:
                case g_emIndividualCommandType.DieStay:
                case g_emIndividualCommandType.AbsorbLing_Live:
                case g_emIndividualCommandType.AbsorbLing_Body:
                case g_emIndividualCommandType.MakePuppet:
                case g_emIndividualCommandType.MakeSoulCrystal:
                case g_emIndividualCommandType.Attack:
                case g_emIndividualCommandType.Teach:
                case g_emIndividualCommandType.MulAttack:
                case g_emIndividualCommandType.Guanding:
				case g_emIndividualCommandType.CuiTi:
					{
                        return g_emThingType.Npc;
                    }
                case g_emIndividualCommandType.CastSkill:
                    {
                        var b_skill = FightMgr.Instance.GetSkillDef(szParam);
                        var helper = FightDefine.SelectHelpers[b_skill.SelectType];
                        if (helper.Type == g_emFightSkillTargetType.Thing)
                        {
                            return g_emThingType.Npc;
                        }
                        if (helper.Type == g_emFightSkillTargetType.Point
                            || helper.Type == g_emFightSkillTargetType.Area)
                        {
                            return g_emThingType.None;
                        }
                        break;
                    }
                case g_emIndividualCommandType.RefiningDan:
                case g_emIndividualCommandType.Bury:
                case g_emIndividualCommandType.ShelfMove:
                    {
                        return g_emThingType.Building;
                    }
                case g_emIndividualCommandType.Plant:
                    {
                        return g_emThingType.Plant;
                    }
            }
            return g_emThingType.None;
        }
        /// <summary>
        /// One row of the teach list: the display name, whether the pupil has enough tree
        /// experience, the tooltip, the esoterica ID passed to the TeachHim command, and the icon.
        /// </summary>
        struct Teachdata
        {
            public string name;
            public bool enable;
            public string tip;
            public string id;
            public string icon;
        }
    }
}
