/*
 * Drives the in-game selection info panel: it shows a single selected thing (NPC, building, item
 * or plant), a selected area, or a list of several NPCs, and builds the command, story, magic and
 * skill buttons that act on the selection. ShowThings or ShowThing choose what is shown and store
 * it in the things, thing and area fields; UpdateThing or UpdateThings then pick a page and fill
 * it, and OnUpdate repeats that redraw every frame while the panel is visible. Buttons are pulled
 * from and returned to FairyGUI list pools, so each refresh reuses children by a running index and
 * trims whatever is left over. Global events (hot keys, button line redraws, individual command
 * exit, thing updates) are routed to handlers that read the current selection fields when they
 * fire.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;
using XiaWorld.Modifier;
using XiaWorld.UI.InGame;
using Debug = UnityEngine.Debug;

public class Panel_ThingInfo : Panel_Base
{
    /// <summary>
    /// Holds a button label, an action over a thing and area, an optional enable test and an
    /// optional tooltip; the constructor leaves the test and tooltip null when they are not given.
    /// </summary>
    public class BntData
    {
        public string name;
        public Action<Thing, AreaBase> act;
        public Func<Thing, AreaBase, bool> con;
        public string tip;

        public BntData(string n, Action<Thing, AreaBase> a, Func<Thing, AreaBase, bool> c = null, string t = null)
        {
            name = n;
            act = a;
            con = c;
            tip = t;
        }
    }

    /// <summary>
    /// Generated view that every widget in this class is read from; it is passed in once at
    /// construction and never replaced.
    /// </summary>
    private UI_Panel_ThingInfo Panel;

    /// <summary>
    /// Multi-selection list set by ShowThings; when it holds more than one entry, OnUpdate takes
    /// the multi-NPC path instead of redrawing a single thing.
    /// </summary>
    private List<Thing> things;
    /// <summary>
    /// Current single selection. ShowThing clears both thing and area before assigning them from
    /// its arguments, and the click handlers read these fields at the moment they fire rather than
    /// capturing them.
    /// </summary>
    private Thing thing;
    private AreaBase area;
    /// <summary>
    /// Production sub-panel; UpdateThing detaches it on every refresh and ShowBuilding attaches it
    /// again only for a building that has a produce list.
    /// </summary>
    private Panel_BuildingProduceList ProduceList;
    private GameObject SelectObj;

    /// <summary>
    /// Command button last activated through OnClickCMD; ShowLines falls back to it when called
    /// with null, which is how the UpdateUIBntLine event redraws target lines.
    /// </summary>
    public ThingUIActionBntBase CurBnt;

    /// <summary>
    /// Indexed by the per-kind values stored in a room's RoomFengshuiRs, so those values must lie
    /// in 0..2 to match the three colours and three flags.
    /// </summary>
    private static string[] DesColor = new string[] { "FF0000", "660000", "009900" };
    private static string[] DesFlag = new string[] { "---", "-", "+++" };
    /// <summary>
    /// Indexed by a building's FengShui rank cast to int, so that rank must lie in 0..6.
    /// </summary>
    private static string[] FlagTxt = new string[] { "", "+++", "++", "  +", "-", "--", "---" };


    private List<BntData> BntList = new List<BntData>();
    private Dictionary<g_emSelectThingSort, List<BntData>> m_lisThingPBntTemplate = new Dictionary<g_emSelectThingSort, List<BntData>>();

    /// <summary>
    /// Last player NPC for which a hot point was added; it keeps ShowNpc from adding another one on
    /// every per-frame redraw of the same NPC.
    /// </summary>
    private Npc lastnpc = null;

    /// <summary>
    /// Wires every static widget handler once and registers the hot key, button line and individual
    /// leave events; the panel starts hidden until a selection is shown.
    /// </summary>
    public Panel_ThingInfo(UI_Panel_ThingInfo p)
    {
        Panel = p;
        ProduceList = new Panel_BuildingProduceList(Panel.m_Producelist);

        Panel.m_cmdbnts.opaque = false;

        // Moves the camera to the selection: it locks onto the thing, or looks at the first grid
        // of the area; when both are set, the area call runs last.
        Panel.m_n24.onClick.Add(() =>
        {
            if (thing != null)
            {
                MapCamera.Instance.LockAtThing(thing);
            }

            if (area != null)
            {
                MapCamera.Instance.LookKey(area.m_lisGrids[0]);
            }
        });

        // The child index in this list is cast straight to g_emPracticeBehaviourKind, so the
        // children must stay in the same order as that enum.
        Panel.m_n47.onClickItem.Add((context) =>
        {
            Npc npc = thing as Npc;
            if (npc == null)
            {
                return;
            }

            var ind = Panel.m_n47.GetChildIndex(context.data as GObject);
            npc.PropertyMgr.Practice.ChangeMode((g_emPracticeBehaviourKind)ind);
        });

        // Both the rename button and the name label open ChangeName; ChangeName itself returns
        // early unless the rename button is visible.
        Panel.m_n60.onClick.Add(ChangeName);
        Panel.m_n12.onClick.Add(ChangeName);
        // Gives each of the first four practice mode children its tooltip; any further child gets
        // an empty tooltip.
        for (int i = 0; i < Panel.m_n47.numChildren; i++)
        {
            var cn = Panel.m_n47.GetChildAt(i);
            string tip = string.Empty;
            switch (i)
            {
                case 0:
                    tip = TFMgr.Get("弟子会自己安排修炼时间和行为");
                    break;
                case 1:
                    tip = TFMgr.Get("[境界]持续修行功法直到功法达到瓶颈");
                    break;
                case 2:
                    tip = TFMgr.Get("[心境]持续调整心境直到心境无暇");
                    break;
                case 3:
                    tip = TFMgr.Get("[练功]自主进行练习，获取较多参悟经验。");
                    break;
            }

            cn.tooltips = tip;
        }

        // Each named button toggles the NPC info window on one tab: Info 0, Mood 1, Health 2,
        // Parctice 3, Equpt 4. Clicking the button of the tab already open hides the window;
        // otherwise it opens or switches to that tab for the current thing.
        Panel.m_NpcInfoBnts.onClickItem.Add((context) =>
        {
            var obj = context.data as GButton;
            switch (obj.name)
            {
                case "Info":
                    // In teach mode the Info button never hides the window, so repeated clicks
                    // keep it open on tab 0.
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 0 && !GameMain.Instance.TeachMode)
                    {
                        Wnd_NpcInfo.Instance.Hide();
                    }
                    else
                    {
                        Wnd_NpcInfo.Instance.ShowOrUpdate(thing as Npc, 0);
                    }

                    break;
                case "Equpt":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 4)
                    {
                        Wnd_NpcInfo.Instance.Hide();
                    }
                    else
                    {
                        Wnd_NpcInfo.Instance.ShowOrUpdate(thing as Npc, 4);
                    }

                    break;
                case "Mood":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 1)
                    {
                        Wnd_NpcInfo.Instance.Hide();
                    }
                    else
                    {
                        Wnd_NpcInfo.Instance.ShowOrUpdate(thing as Npc, 1);
                    }

                    break;
                case "Health":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 2)
                    {
                        Wnd_NpcInfo.Instance.Hide();
                    }
                    else
                    {
                        Wnd_NpcInfo.Instance.ShowOrUpdate(thing as Npc, 2);
                    }

                    break;
                case "Parctice":
                    if (Wnd_NpcInfo.Instance.isShowing && Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.selectedIndex == 3)
                    {
                        Wnd_NpcInfo.Instance.Hide();
                    }
                    else
                    {
                        Wnd_NpcInfo.Instance.ShowOrUpdate(thing as Npc, 3);
                    }

                    break;
            }
        });

        // Invisible buttons take no room in the list layout, so ShowNpc can hide tabs per race
        // without leaving gaps.
        Panel.m_NpcInfoBnts.foldInvisibleItems = true;
        foreach (var obj in Panel.m_NpcInfoBnts.GetChildren())
        {
            obj.tooltips = obj.asButton.title;
        }

        // Page index 10 is the multi-NPC page set by ShowNpcs; there the whole list goes into the
        // MulAttack command mode, otherwise only the single selected NPC enters Attack mode.
        Panel.m_atk.onClick.Add(() =>
        {
            if (Panel.m_Mode.selectedIndex == 10)
            {
                if (things == null || things.Count == 0)
                {
                    return;
                }


                UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                {
                    Icon = "res/Sprs/ui/icon_gongji01"
                };
                var arg = g_emUILogicMode.IndividualCommand;

                UILogicMgr.Instance.ChangeMode(arg, data, false, things, g_emIndividualCommandType.MulAttack);
                return;
            }

            Npc npc = thing as Npc;
            if (npc == null)
            {
                return;
            }

            UIMainMenuListDef_Data data1 = new UIMainMenuListDef_Data
            {
                Icon = "res/Sprs/ui/icon_gongji01"
            };

            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data1, false, npc, g_emIndividualCommandType.Attack);
        });

        // Right click flips the attack mode between 0 and 1; the tooltip from GetAtkTip reads the
        // same value to label the mode.
        Panel.m_atk.onRightClick.Add(() =>
        {
            if (Panel.m_atk.grayed)
            {
                return;
            }

            Npc npc = thing as Npc;
            if (npc == null)
            {
                return;
            }

            npc.AtkMode = npc.AtkMode == 0 ? 1 : 0;
        });

        // Flips the defence mode between 0 and 1; a grayed button or a non-NPC selection does
        // nothing.
        Panel.m_def.onClick.Add(() =>
        {
            if (Panel.m_def.grayed)
            {
                return;
            }

            Npc npc = thing as Npc;
            if (npc == null)
            {
                return;
            }

            npc.DefMode = npc.DefMode == 0 ? 1 : 0;
        });

        Panel.m_target.onClick.Add(() =>
        {
            if (Panel.m_target.grayed)
            {
                return;
            }

            Npc npc = thing as Npc;
            if (npc == null)
            {
                return;
            }

            // Cycles the target mode 0, 1, 2 and wraps at 3: a disciple wraps to 1 and so
            // alternates between 1 and 2, anyone else wraps to 0. Example: a disciple at 2 goes to
            // 3 and is set back to 1.
            npc.TargetMode++;
            if (npc.TargetMode == 3)
            {
                if (npc.IsDisciple)
                {
                    npc.TargetMode = 1;
                }
                else
                {
                    npc.TargetMode = 0;
                }
            }
        });

        // Makes NPCs flee: each one has its fight interrupted, RunAway set to 180 and a JobRunAway
        // job started at once. On the multi page every listed NPC is handled; on a single page the
        // grayed state set by ShowNpc blocks the click.
        Panel.m_atkleave.onClick.Add(() =>
        {
            if (Panel.m_Mode.selectedIndex == 10)
            {
                if (things == null || things.Count == 0)
                {
                    return;
                }

                // The foreach casts each listed thing to Npc, so this path expects the
                // multi-selection to hold NPCs only, which ShowNpcs also assumes.
                foreach (Npc n in things)
                {
                    if (n != null)
                    {
                        n.FightBody.InterruptFight();
                        n.FightBody.RunAway = 180f;
                        n.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, true));
                    }
                }
            }
            else
            {
                if (Panel.m_atkleave.grayed)
                {
                    return;
                }

                Npc npc = thing as Npc;
                if (npc == null)
                {
                    return;
                }

                npc.FightBody.InterruptFight();
                npc.FightBody.RunAway = 180f;
                npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobRunAway", null, true));
            }
        });

        Panel.visible = false;
        Panel.m_buffs.opaque = false;

        // The clicked button's text is parsed as the priority number, so each button title in this
        // list must be a plain integer; items are additionally passed to FixItem after the change.
        Panel.m_Level.onClickItem.Add((context) =>
        {
            if (thing == null)
            {
                return;
            }

            var obj = context.data as GButton;
            int level = int.Parse(obj.text);
            thing.SetPriority(level);
            if (thing.ThingType == g_emThingType.Item)
            {
                ((ItemThing)thing).FixItem();
            }
        });

        // Opens the NPC info window on tab 1, the same tab the Mood button uses.
        Panel.m_n28.onClick.Add(() =>
        {
            Wnd_NpcInfo.Instance.ShowOrUpdate(thing as Npc, 1);
        });

        Panel.m_npcjineng.foldInvisibleItems = true;

        // These three subscriptions are made once here; OnHide removes the hot key and button line
        // ones but not the individual leave one.
        EventMgr.Instance.RegisterEvent(g_emEvent.HotKey, OnHotKey);
        EventMgr.Instance.RegisterEvent(g_emEvent.UpdateUIBntLine, OnUpdateUIBntLine);
        EventMgr.Instance.RegisterEvent(g_emEvent.IndividualLeave, OnIndividualLeave);
    }

    /// <summary>
    /// Renames the current area, a non-NPC thing, a puppet or a zombie through a text dialog, and
    /// renames a regular NPC through the name input window. Empty input, the input "0" and text
    /// that fails the sensitive word check are all rejected.
    /// </summary>
    private void ChangeName()
    {
        // The rename button's visibility is the gate: ShowArea, ShowItem and ShowNpc decide which
        // selections may be renamed by showing or hiding it.
        if (!Panel.m_n60.visible)
        {
            return;
        }

        if (area != null)
        {
            // The callback reads the area field when the dialog closes, not when it opened, so the
            // null check inside covers a selection that was cleared in the meantime.
            Wnd_Message.Show(area.Name, 2, (name) =>
            {
                if (!string.IsNullOrEmpty(name) && name != "0")
                {
                    if (GameUlt.WordCheck(name))
                    {
                        Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), 1, null, false, null, 0, 0, string.Empty);
                        return;
                    }

                    if (area != null)
                    {
                        area.ChangeName(name);
                    }
                }
            }, true, TFMgr.Get("修改名称"), 1, 0, area.Name);
        }
        else if (thing != null)
        {
            // Anything that is not an NPC, or an NPC that is a puppet or zombie, takes a single
            // free-text name through SetName.
            if (thing.ThingType != g_emThingType.Npc || ((Npc)thing).IsPuppet || ((Npc)thing).IsZombie)
            {
                Wnd_Message.Show(thing.GetName(), 2, (name) =>
                {
                    if (!string.IsNullOrEmpty(name) && name != "0")
                    {
                        if (GameUlt.WordCheck(name))
                        {
                            Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), 1, null, false, null, 0, 0, string.Empty);
                            return;
                        }

                        if (thing != null)
                        {
                            thing.SetName(name);
                        }
                    }
                }, true, TFMgr.Get("修改名称"), 1, 0, thing.GetName());
            }
            else
            {
                Npc npc = thing as Npc;
                if (npc == null)
                {
                    return;
                }

                // NPCs flagged ComeNpc cannot be renamed; a message is shown and no input window
                // opens.
                if (npc != null && npc.ComeNpc)
                {
                    Wnd_Message.Show(TFMgr.Get("轮回者不能改变姓名。"), 1, null, false, null, 0, 0, string.Empty);
                    return;
                }

                // The input window is prefilled with the current prefix and suffix names; the
                // callback needs both parts non-empty and runs the word check on the two parts
                // joined.
                Wnd_InputNpc.Instance.InputName((f, l, n, sex) =>
                {
                    if (string.IsNullOrEmpty(f) || string.IsNullOrEmpty(l) || npc == null)
                    {
                        return;
                    }

                    if (GameUlt.WordCheck(f + l))
                    {
                        Wnd_Message.Show(TFMgr.Get("文中含有敏感词汇，请斟酌后重书。"), 1, null, false, null, 0, 0, string.Empty);
                        return;
                    }

                    // After the name change a ThingUpdate event is raised for the NPC, which
                    // brings OnThingUpdateData to redraw the panel if that NPC is still selected.
                    npc.PropertyMgr.ChangeName(f, l);
                    EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, npc);
                }, npc.PropertyMgr.PrefixName, npc.PropertyMgr.SuffixName);
            }
        }
    }

    /// <summary>
    /// Cancels the selection in the main game window first and then hides the panel itself.
    /// </summary>
    public void Hide()
    {
        Wnd_GameMain.Instance.CancelSelect();
        Panel.visible = false;
    }

    /// <summary>
    /// Redraws through ShowThing only when the updated thing is the one currently selected; updates
    /// for any other thing are ignored.
    /// </summary>
    private void OnThingUpdateData(Thing t, params object[] objs)
    {
        if (thing == null)
        {
            return;
        }

        if (t != thing)
        {
            return;
        }

        ShowThing(thing);
    }

    /// <summary>
    /// Picks and fills the page for the current single thing or area. With neither set it forgets
    /// lastnpc and hides the panel; a hidden NPC hides the whole panel through Hide. After the page
    /// is filled the command buttons are rebuilt.
    /// </summary>
    private void UpdateThing(Thing t = null, AreaBase a = null)
    {
        // Detached on every refresh so a produce list never stays bound to a building that is no
        // longer shown; ShowBuilding attaches it again when it applies.
        ProduceList.SetBuilding(null);
        if (t == null && a == null)
        {
            lastnpc = null;
            Panel.visible = false;
            return;
        }

        Panel.visible = true;

        if (t != null)
        {
            switch (t.def.Type)
            {
                case g_emThingType.Building:
                    ShowBuilding();
                    // Leaving an NPC resets lastnpc, so selecting the same NPC again later adds a
                    // fresh hot point.
                    lastnpc = null;
                    break;
                case g_emThingType.Item:
                    ShowItem();
                    lastnpc = null;
                    break;
                case g_emThingType.Npc:
                    if (((Npc)t).IsHide)
                    {
                        Hide();
                        return;
                    }

                    ShowNpc();
                    break;
                case g_emThingType.Plant:
                    ShowPlant();
                    lastnpc = null;
                    break;
            }
        }

        if (a != null)
        {
            // Highlights the area through the field, which ShowThing has just set from the same
            // argument.
            area.Show(true, false);
            ShowArea();
        }

        if (t != null || a != null)
        {
            UpdateBnts();
        }
    }

    /// <summary>
    /// Routes a new selection list: null only clears the list, a single entry is handed to the main
    /// window as a normal single selection, and two or more entries clear the single selection and
    /// take the multi-NPC path.
    /// </summary>
    public void ShowThings(List<Thing> ts)
    {
        things = null;
        if (ts == null)
        {
            return;
        }

        if (ts.Count == 1)
        {
            Wnd_GameMain.Instance.ShowThingInfo(ts[0]);
            return;
        }

        // ShowThing with no arguments clears thing and area first, so the list becomes the only
        // selection; an empty list reaches UpdateThings and hides the panel.
        ShowThing();
        things = ts;
        UpdateThings();
    }

    /// <summary>
    /// Fills the multi-NPC page: one head icon per living, valid, non-corpse NPC, reusing existing
    /// icons by slot and pooling any surplus. The attack and flee buttons stay enabled, while the
    /// defence and target buttons are hidden on this page.
    /// </summary>
    private void ShowNpcs()
    {
        Panel.m_Mode.selectedIndex = 10;
        Panel.m_atk.grayed = false;
        Panel.m_atk.m_AtkMode.selectedIndex = 0;
        Panel.m_atk.SetTooltip();
        Panel.m_atkleave.grayed = false;
        Panel.m_def.visible = false;
        Panel.m_target.visible = false;
        Panel.m_atk.visible = true;
        Panel.m_atkleave.visible = true;

        // Sorts disciples first and, inside each group, by ascending ID: the key is a large bonus
        // for disciples minus the ID, and the swapped arguments make the order descending by key.
        // Example: disciple 5 (key 899999995), disciple 7 (899999993), non-disciple 3 (-3) give
        // the order 5, 7, 3.
        things.Sort((n1, n2) =>
        {
            Npc npc1 = n2 as Npc;
            Npc npc2 = n1 as Npc;

            int id1 = ((npc1 != null && npc1.IsDisciple) ? 900000000 : 0) - n2.ID;
            int id2 = ((npc2 != null && npc2.IsDisciple) ? 900000000 : 0) - n1.ID;

            return id1.CompareTo(id2);
        });

        // The slot counts only NPCs that are drawn, so skipped dead or invalid entries leave no
        // empty icon behind.
        int slot = -1;
        for (int i = 0; i < things.Count; i++)
        {
            Npc npc = things[i] as Npc;
            if (npc.IsDeath || !npc.IsValid || npc.IsCorpse)
            {
                continue;
            }

            slot++;
            UI_Bnt_NpcHead icon = null;
            // Reuses the icon already at this slot when one exists and only takes a new one from
            // the pool when the list is too short.
            if (Panel.m_n131.numItems > slot)
            {
                icon = Panel.m_n131.GetChildAt(slot) as UI_Bnt_NpcHead;
            }

            if (icon == null)
            {
                icon = Panel.m_n131.AddItemFromPool() as UI_Bnt_NpcHead;
            }

            Wnd_GameMain.UpdateNpcHead(icon, npc);
            // The icon keeps the NPC it shows so the click handler can tell which one was chosen.
            icon.data3 = npc;

            icon.onClick.Add(OnNpcsItemClick);
        }

        // Returns every icon past the last filled slot to the pool. Example: 6 icons and slot 3
        // return children 5 and 4.
        if (Panel.m_n131.numItems > slot + 1)
        {
            for (int i = Panel.m_n131.numChildren - 1; i > slot; i--)
            {
                Panel.m_n131.RemoveChildToPoolAt(i);
            }
        }
    }

    /// <summary>
    /// Left Control with a click drops that NPC from the group and reselects the rest; a plain
    /// click narrows the selection to the clicked NPC alone.
    /// </summary>
    private void OnNpcsItemClick(EventContext context)
    {
        var item = context.sender as UI_Bnt_NpcHead;
        if (Input.GetKey(KeyCode.LeftControl))
        {
            var ths = new List<Thing>();
            ths.AddRange(things);
            ths.Remove((Thing)item.data3);

            Debug.Log(((Thing)item.data3).GetName());
            Debug.Log(Panel.m_n131.GetChildIndex(item));

            UILogicMode_Select.Instance.ClearSelect();
            UILogicMode_Select.Instance.SelectNpcs(ths);
        }
        else
        {
            UILogicMode_Select.Instance.SelectThing(item.data3 as Thing);
        }
    }

    /// <summary>
    /// Hides the panel for an empty or missing list; otherwise only lists whose first entry is an
    /// NPC are drawn, and the multi-NPC page is refreshed this way every frame.
    /// </summary>
    private void UpdateThings()
    {
        if (things == null || things.Count == 0)
        {
            Panel.visible = false;
            return;
        }

        Panel.visible = true;

        if (things[0].ThingType == g_emThingType.Npc)
        {
            ShowNpcs();
        }
    }

    /// <summary>
    /// Makes a thing, an area or nothing the current selection. The previous area's highlight and
    /// the ThingUpdate and BagUpdate listeners are removed first, then the new selection is stored,
    /// labelled and given a click sound, and UpdateThing fills its page.
    /// </summary>
    public void ShowThing(Thing t = null, AreaBase a = null)
    {
        // Undoes the highlight of the previously selected area and restores the display of all
        // areas before the selection changes.
        if (area != null)
        {
            area.Show(false, true);
            AreaMgr.Instance.ShowAllArea();
        }

        EventMgr.Instance.RemoveEvent(g_emEvent.ThingUpdate, OnThingUpdateData);
        EventMgr.Instance.RemoveEvent(g_emEvent.BagUpdate, OnBagUpdateData);

        // Both fields are cleared before either is reassigned, so a call with only a thing leaves
        // no stale area behind, and the reverse.
        thing = null;
        area = null;
        Panel.m_fengshui.visible = false;
        Panel.m_ExInfo.selectedIndex = 0;


        if (t != null)
        {
            // Only a selected thing listens for ThingUpdate, which keeps the panel in step while
            // that thing changes.
            EventMgr.Instance.RegisterEvent(g_emEvent.ThingUpdate, OnThingUpdateData);
            EventMgr.Instance.RemoveEvent(g_emEvent.BagUpdate, OnBagUpdateData);

            thing = t;
            thing.Selected(true);

            Panel.m_n12.text = t.GetName();
            Panel.m_count.text = "x" + t.Count;
            Panel.m_ExInfo.selectedIndex = 0;

            // The element kind is cast to int and used as the controller page index, so the enum
            // values have to line up with the controller's pages.
            Panel.m_n16.m_Fouls.selectedIndex = (int)t.ElementKind;
            if (t.ThingType == g_emThingType.Npc)
            {
                GameWatch.Instance.PlayUIAudio("Sound/UI/clicknpc");
            }
            else
            {
                GameWatch.Instance.PlayUIAudio("Sound/UI/click");
            }
        }

        if (a != null)
        {
            area = a;
            Panel.m_n12.text = TFMgr.Get("一个区域");
            // Passes the area definition name so the area display is limited by that kind while
            // one area is selected.
            AreaMgr.Instance.ShowAllArea(area.def.Name);
            GameWatch.Instance.PlayUIAudio("Sound/UI/click");
        }


        // UpdateThing also rebuilds the buttons; the extra UpdateBnts call runs again only when
        // the thing is not hidden or an area is selected.
        UpdateThing(t, a);
        if (t != null && !t.IsHide || a != null)
        {
            UpdateBnts();
        }
    }

    /// <summary>
    /// On roll over, draws the target lines of the button's command; buttons without a command in
    /// their data draw nothing.
    /// </summary>
    private void OnBntTouchBegin(EventContext context)
    {
        GButton obj = (GButton)context.sender;

        if (obj == null)
        {
            return;
        }

        ThingUIActionBntBase cmd = (ThingUIActionBntBase)obj.data;
        if (cmd != null)
        {
            ShowLines(cmd);
        }
    }

    /// <summary>
    /// Draws up to ten lines from the selected thing to the targets of a command, using the line
    /// IDs 10000 to 10009. A null argument falls back to CurBnt, and a disabled command draws
    /// nothing.
    /// </summary>
    public void ShowLines(ThingUIActionBntBase actbnt)
    {
        if (thing == null)
        {
            return;
        }

        if (actbnt == null)
        {
            actbnt = CurBnt;
        }

        if (actbnt == null)
        {
            return;
        }

        if (!actbnt.IsEnable(thing, area))
        {
            return;
        }

        // Clears all ten line slots first so lines from a previous command never remain next to
        // the new ones.
        for (int i = 0; i < 10; i++)
        {
            MapRender.Instance.LineView.SetLine(10000 + i);
        }

        // A command that reports no targets leaves the lines cleared and stops here.
        List<Vector3> targets = actbnt.GetTargetPos(thing, area);
        if (targets == null)
        {
            for (int i = 0; i < 10; i++)
            {
                MapRender.Instance.LineView.SetLine(10000 + i);
            }

            return;
        }

        var mp = MapRender.Instance.LineView;
        for (int i = 0; i < Mathf.Min(10, targets.Count); i++)
        {
            mp.SetLineBegin(10000 + i, thing);
            mp.LinkTarget(targets[i], 10000 + i);
        }
    }

    /// <summary>
    /// Clears the target lines on roll out, except in individual command mode while Left Shift is
    /// held, so lines stay visible while several targets are being picked.
    /// </summary>
    private void OnBntTouchEnd()
    {
        if (UILogicMgr.Instance.GetCurMode().Mode == g_emUILogicMode.IndividualCommand)
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                return;
            }
        }

        if (thing == null)
        {
            return;
        }

        if (SelectObj != null)
        {
            SelectObj.SetActive(false);
        }

        for (int i = 0; i < 10; i++)
        {
            MapRender.Instance.LineView.SetLine(10000 + i);
        }
    }

    /// <summary>
    /// Runs a command button: grayed or disabled commands are ignored; otherwise the command
    /// becomes CurBnt, acts and draws its lines. An exception is logged, and the panel still hides
    /// afterwards when the command asks for it.
    /// </summary>
    private void OnClickCMD(EventContext context)
    {
        // CurBnt is cleared before the checks, so a rejected click also removes the fallback used
        // by ShowLines.
        CurBnt = null;

        UI_ThingCMDButton bnt = (UI_ThingCMDButton)context.sender;
        if (bnt.grayed)
        {
            return;
        }

        ThingUIActionBntBase cmd = (ThingUIActionBntBase)bnt.data;
        if (!cmd.IsEnable(thing, area))
        {
            return;
        }

        try
        {
            CurBnt = cmd;
            cmd.Act(thing, area);
            ShowLines(cmd);
        }
        catch (Exception e)
        {
            KLog.Err(e.ToString());
        }

        if (cmd.Hide)
        {
            Hide();
        }
    }

    /// <summary>
    /// Starts a story interaction from the thing's definition, using the button index stored in the
    /// button's data. A non-empty script runs through Lua with the thing bound as "bind"; otherwise
    /// a simple action command is queued on the thing.
    /// </summary>
    private void OnClickStoryBnt(EventContext context)
    {
        CurBnt = null;

        UI_ThingCMDButton bnt = context.sender as UI_ThingCMDButton;
        int bnti = (int)bnt.data;
        MenuData b = thing.def.StoryBnts[bnti];

        if (!string.IsNullOrEmpty(b.Script))
        {
            LuaMgr.Instance.NpcDoLua(null, b.Script, new Dictionary<string, object> { { "bind", thing } });
        }
        else
        {
            // Appoint 0 queues the command for anyone; 1 and 2 first ask the player to pick one
            // worker or one disciple, and any other value picks from normal rank NPCs.
            if (b.Appoint == 0)
            {
                CommandSimpleAction cmd = thing.AddSimpleActionCommand(b.Cost, string.IsNullOrEmpty(b.Ani) ? "gain" : b.Ani, b.Name, "ThingStory", 0f, null, 1, string.IsNullOrEmpty(b.Icon) ? "res/Sprs/ui/icon_hand" : b.Icon);
                cmd.SetIcon();
                // The button index is saved in P1 and the command ID in StoryCMD; UpdateBnts
                // matches both to show this one button as a cancel button while the command
                // exists.
                cmd.P1 = ExParam.Create(bnti);
                thing.StoryCMD = cmd.ID;
            }
            else
            {
                g_emNpcRank rank = g_emNpcRank.Normal;
                if (b.Appoint == 1)
                {
                    rank = g_emNpcRank.Worker;
                }

                if (b.Appoint == 2)
                {
                    rank = g_emNpcRank.Disciple;
                }

                // The command is created only if the player picks at least one NPC; the first pick
                // is bound to it.
                Wnd_SelectNpc.Instance.Select((rp) =>
                {
                    if (rp != null && rp.Count > 0)
                    {
                        CommandSimpleAction c1 = thing.AddSimpleActionCommand(b.Cost, string.IsNullOrEmpty(b.Ani) ? "gain" : b.Ani, b.Name, "ThingStory", 0f, null, 1, string.IsNullOrEmpty(b.Icon) ? "res/Sprs/ui/icon_hand" : b.Icon);
                        c1.BindNpc = rp[0];
                        c1.SetIcon();
                        c1.P1 = ExParam.Create(bnti);
                        thing.StoryCMD = c1.ID;
                    }
                }, rank, 1, 1, null, null, TFMgr.Get("指定交互角色"));
            }
        }
    }

    /// <summary>
    /// Finishes the story command recorded on the thing and resets StoryCMD to 0, so UpdateBnts
    /// offers the full set of story buttons again.
    /// </summary>
    private void OnClickStoryBntCancel(EventContext context)
    {
        CurBnt = null;

        CommandBase cbase = CommandMgr.Instance.FindCommandByID(thing.StoryCMD);
        CommandSimpleAction cmd = cbase as CommandSimpleAction;
        cmd.FinishCommand(true, false);
        thing.StoryCMD = 0;
    }

    /// <summary>
    /// Rebuilds the command list and the magic or skill list for the current selection. Story
    /// buttons and command buttons share one running index in the command list, and each list is
    /// trimmed to the number of buttons filled.
    /// </summary>
    public void UpdateBnts()
    {
        // The button set follows the selection sort of the select mode, except that a selected NPC
        // always uses the NPC set.
        var sortType = UILogicMode_Select.Instance.CurSelectType;
        if (thing != null && thing.ThingType == g_emThingType.Npc)
        {
            sortType = g_emSelectThingSort.Npc;
        }

        int index = -1;
        //剧情交互按钮
        if (thing != null && thing.Actable && thing.def.StoryBnts != null && thing.AtG && thing.CheckWorkingAfterPutdown())
        {
            for (int i = 0; i < thing.def.StoryBnts.Count; i++)
            {
                // While a story command exists, only the button whose index matches the command's
                // P1 is shown, and it becomes a cancel button; with no command every story button
                // is offered.
                CommandSimpleAction hadc = CommandMgr.Instance.FindCommandByID(thing.StoryCMD) as CommandSimpleAction;
                bool had = hadc != null && hadc.P1.Get<int>() == i;
                if (hadc == null || had)
                {
                    MenuData b = thing.def.StoryBnts[i];
                    index++;
                    UI_ThingCMDButton icona = null;
                    if (Panel.m_cmdbnts.numChildren <= index)
                    {
                        icona = Panel.m_cmdbnts.AddItemFromPool() as UI_ThingCMDButton;
                    }
                    else
                    {
                        icona = Panel.m_cmdbnts.GetChildAt(index) as UI_ThingCMDButton;
                    }

                    icona.title = (had ? TFMgr.Get("取消") : string.Empty) + b.Name;
                    icona.selected = had;
                    icona.tooltips = b.Desc;
                    icona.icon = string.IsNullOrEmpty(b.Icon) ? "res/Sprs/ui/icon_hand" : b.Icon;
                    // The story index is stored as the button data, and OnClickStoryBnt casts it
                    // back to int.
                    icona.data = i;

                    // Every handler this list may have attached before is removed, so a reused
                    // pooled button never keeps handlers from its previous role.
                    icona.onRollOver.Remove(OnBntTouchBegin);
                    icona.onRollOut.Remove(OnBntTouchEnd);
                    icona.onClick.Remove(OnClickCMD);
                    icona.onClick.Remove(OnClickStoryBnt);
                    icona.onClick.Remove(OnClickStoryBntCancel);

                    if (!had)
                    {
                        icona.onClick.Add(OnClickStoryBnt);
                    }
                    else
                    {
                        icona.onClick.Add(OnClickStoryBntCancel);
                    }
                }
            }
        }

        // A selected god NPC gets neither command buttons nor magic buttons.
        bool vistociple = false;
        if (sortType == g_emSelectThingSort.Npc && ((Npc)thing).IsGod)
        {
            vistociple = true;
        }

        Dictionary<g_emSelectThingSort, List<ThingUIActionBntBase>> list = ThingUICommandDefine.sThingUICommands;
        if (list != null && list.ContainsKey(sortType) && !vistociple)
        {
            List<ThingUIActionBntBase> lis = list[sortType];
            for (int i = 0; i < lis.Count; i++)
            {
                ThingUIActionBntBase b = lis[i];
                // Commands that are not valid for this selection take no slot, so the index only
                // counts buttons actually shown.
                if (!b.IsVaild(thing, area))
                {
                    continue;
                }

                index++;
                UI_ThingCMDButton icon = null;
                if (Panel.m_cmdbnts.numChildren <= index)
                {
                    icon = Panel.m_cmdbnts.AddItemFromPool() as UI_ThingCMDButton;
                }
                else
                {
                    icon = Panel.m_cmdbnts.GetChildAt(index) as UI_ThingCMDButton;
                }

                // The command keeps its position and sort, which identify it to other code such as
                // the replay record made for magic buttons.
                b.index = i;
                b.ThingSort = sortType;

                var shift = Input.GetKey(KeyCode.LeftShift);
                // While Left Shift is held, a shift-capable command never shows as already acted,
                // so it can be started again on more targets.
                var had = b.Shift && shift ? false : b.IsActed(thing, area);
                icon.title = (had ? TFMgr.Get("取消") : string.Empty) + b.Name;
                icon.selected = had;
                icon.m_shift.visible = b.Shift && shift;

                string tip = b.Desc;
                if (b.WorkKind != g_emBehaviourWorkKind.None)
                {
                    tip += string.Format(TFMgr.Get("\n[color=#0000FF]所属工作:{0}[/color]"), GameDefine.GetWorkName(b.WorkKind, false));
                }

                if (b.Shift)
                {
                    tip += TFMgr.Get("\n-\n[color=#009900][按住Shift可指定多个目标][/color]");
                }

                // Plant area commands show the chosen plant's name, description and texture once a
                // plant is set, and the default tooltip and icon before that.
                if (b.Flag == "PlantArea")
                {
                    var rea = area as AreaPlant;
                    if (string.IsNullOrEmpty(rea.PlantName))
                    {
                        icon.tooltips = tip;
                        icon.icon = b.Icon;
                    }
                    else
                    {
                        var def = ThingMgr.Instance.GetDef(g_emThingType.Plant, rea.PlantName);
                        icon.tooltips = def.ThingName + "\n" + def.Desc;
                        icon.icon = def.GetTexPath();
                    }
                }
                else if (b.Flag == "TangArea")
                {
                    // Hall area commands show the bound hall's mastery icon and a summary of its
                    // name, master and mastery once a hall is bound; a missing mastery definition
                    // falls back to a fixed image and placeholder text.
                    AreaTang tanga = area as AreaTang;
                    if (tanga.BindTang == 0)
                    {
                        icon.tooltips = tip;
                        icon.icon = b.Icon;
                    }
                    else
                    {
                        var tang = SchoolMgr.Instance.GetTang(tanga.BindTang);
                        var tangdef = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
                        if (tangdef != null)
                        {
                            icon.icon = tangdef.Icon;
                        }
                        else
                        {
                            icon.icon = "Res/Sprs/ui/xrui_bg42";
                        }

                        var npc = ThingMgr.Instance.FindThingByID(tang.Master);
                        icon.tooltips = string.Format(TFMgr.Get("{0}\n堂主：{1}\n\n专精：{2}\n{3}"), tang.Name, npc == null ? TFMgr.Get("无") : npc.GetName(), tangdef == null ? TFMgr.Get("无") : tangdef.DisplayName, tangdef == null ? string.Empty : tangdef.Desc);
                    }
                }
                else
                {
                    icon.tooltips = tip;
                    icon.icon = string.IsNullOrEmpty(b.Icon) ? "res/Sprs/ui/icon_hand" : b.Icon;
                }

                icon.data = b;

                // Buttons stay in the list when the command is valid but not enabled; they are
                // only grayed, and OnClickCMD checks the same test again on click.
                icon.grayed = !b.IsEnable(thing, area);

                // Click handlers are removed before being added so a reused button fires the
                // command once. Roll over and roll out handlers are added without a removal.
                icon.onClick.Remove(OnClickCMD);
                icon.onClick.Remove(OnClickStoryBnt);
                icon.onClick.Remove(OnClickStoryBntCancel);

                icon.onClick.Add(OnClickCMD);
                icon.onRollOver.Add(OnBntTouchBegin);
                icon.onRollOut.Add(OnBntTouchEnd);
            }
        }

        // Returns command buttons past the last filled index to the pool. Example: 8 children and
        // index 4 return children 7, 6 and 5.
        if (Panel.m_cmdbnts.numChildren > index + 1)
        {
            for (int i = Panel.m_cmdbnts.numChildren - 1; i > index; i--)
            {
                Panel.m_cmdbnts.RemoveChildToPoolAt(i);
            }
        }

        // The index restarts for the separate magic list.
        index = -1;
        Npc npc2 = thing as Npc;
        Panel.m_magicplane.visible = false;
        // Magic and skill buttons are only offered for a player-owned disciple who is not a
        // visitor.
        if (sortType == g_emSelectThingSort.Npc && thing.IsPlayerThing && npc2.Rank == g_emNpcRank.Disciple && !npc2.IsVistor)
        {
            // Outside a fight and without the thundering flag, the NPC's known magics are shown;
            // in a fight or under that flag, the fight skills are shown instead.
            if (!npc2.FightBody.IsFighting && !npc2.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING) && npc2.PropertyMgr.Practice.Magics.Count > 0)
            {
                if (!vistociple)
                {
                    for (int i = 0; i < npc2.PropertyMgr.Practice.Magics.Count; i++)
                    {
                        string mid = npc2.PropertyMgr.Practice.Magics[i];
                        NpcMagicBnt bb = NpcMagicBnt.GetBntData(mid);
                        if (bb == null || !bb.IsVaild(thing, area))
                        {
                            continue;
                        }

                        index++;
                        UI_ThingMagicButton icon = null;
                        if (Panel.m_magicbnts.numChildren <= index)
                        {
                            icon = Panel.m_magicbnts.AddItemFromPool() as UI_ThingMagicButton;
                        }
                        else
                        {
                            icon = Panel.m_magicbnts.GetChildAt(index) as UI_ThingMagicButton;
                        }

                        bb.index = i;
                        bb.ThingSort = sortType;

                        var shift = Input.GetKey(KeyCode.LeftShift);
                        var had = bb.Shift && shift ? false : bb.IsActed(thing, area);
                        icon.title = (had ? TFMgr.Get("取消") : string.Empty) + bb.Name;
                        icon.selected = had;

                        string tip = bb.Desc;
                        var def = PracticeMgr.Instance.GetMagicDef(mid);
                        string magTip = string.Empty;
                        // Each cost line shows the cost and, in brackets, what the NPC has, and
                        // turns red when the cost is higher. Example: 500 spirit needed with 300
                        // held gives a red line.
                        if (def.CostLing > 0)
                        {
                            string m = string.Format(TFMgr.Get("\n灵气：{0:N0}({1:N0})"), def.CostLing, npc2.LingV);
                            if (def.CostLing > npc2.LingV)
                            {
                                m = "[color=#FF0000]" + m + "[/color]";
                            }

                            magTip += m;
                        }

                        if (def.CostAge > 0)
                        {
                            // The lifespan cost is compared with the years left, MaxAge minus Age.
                            // Example: MaxAge 200 and Age 150 leave 50, so a cost of 60 is shown
                            // in red.
                            string m = string.Format(TFMgr.Get("\n寿元：{0:N0}({1:N0})"), def.CostAge, npc2.MaxAge - npc2.Age);
                            if (def.CostAge > npc2.MaxAge - npc2.Age)
                            {
                                m = "[color=#FF0000]" + m + "[/color]";
                            }

                            magTip += m;
                        }

                        // Item costs are checked against the warehouse count of each named item.
                        if (def.ItemCost != null && def.ItemCost.Count > 0)
                        {
                            foreach (var ic in def.ItemCost)
                            {
                                var dic = ThingMgr.Instance.GetDef(g_emThingType.Item, ic.name);
                                var have = World.Instance.Warehouse.GetItemCount(ic.name);
                                string m = string.Format("\n{0}: {1}/{2}", dic.ThingName, ic.count, have);
                                if (ic.count > have)
                                {
                                    m = "[color=#FF0000]" + m + "[/color]";
                                }

                                magTip += m;
                            }
                        }

                        if (def.CostGong > 0)
                        {
                            // The cultivation cost is compared with the NPC's current stage value.
                            string m = string.Format(TFMgr.Get("\n修为：{0:N0}({1:N0})"), def.CostGong, npc2.PropertyMgr.Practice.StageValue);
                            if (def.CostGong > npc2.PropertyMgr.Practice.StageValue)
                            {
                                m = "[color=#FF0000]" + m + "[/color]";
                            }

                            magTip += m;
                        }

                        if (!string.IsNullOrEmpty(magTip))
                        {
                            tip += "\n" + magTip;
                        }

                        icon.tooltips = tip;
                        icon.icon = bb.Icon;
                        icon.data = bb;
                        icon.m_cd.fillAmount = 0f;
                        icon.grayed = !bb.IsEnable(thing, area);
                        // Clearing the click handlers first means a reused magic button runs only
                        // the command it now holds.
                        icon.onClick.Clear();
                        icon.onClick.Add(context =>
                        {
                            UI_ThingMagicButton bnt = (UI_ThingMagicButton)context.sender;
                            ThingUIActionBntBase cmd = (ThingUIActionBntBase)bnt.data;
                            if (!cmd.IsEnable(thing, area))
                            {
                                return;
                            }

                            try
                            {
                                cmd.Act(thing, area);
                            }
                            catch (Exception e)
                            {
                                KLog.Err(e.ToString());
                            }

                            // After the act, the click is recorded for replay with the command's
                            // sort and index, even when the act threw and was logged.
                            ReplayMgr.Instance.RecordCMD(new ReplayCommandThingBnt(thing, area, bb.ThingSort, bb.index, false));
                            if (cmd.Hide)
                            {
                                Hide();
                            }
                        });
                        icon.onRollOver.Add(OnBntTouchBegin);
                        icon.onRollOut.Add(OnBntTouchEnd);
                    }

                    // The magic panel only appears when at least one magic button was filled.
                    if (index >= 0)
                    {
                        Panel.m_magicplane.visible = true;
                    }
                }
            }
            else
            {
                // Skills are listed only while fighting or under the thundering flag; with no
                // skills, or without either state, the panel is hidden.
                if ((npc2.FightBody.IsFighting || npc2.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING)) && npc2.FightBody.Skills.Count > 0)
                {
                    foreach (KeyValuePair<string, float> skill in npc2.FightBody.Skills)
                    {
                        // Skills with an empty key or with ShowInUI at zero or below get no
                        // button.
                        if (string.IsNullOrEmpty(skill.Key))
                        {
                            continue;
                        }

                        FightSkillDef skilldef = FightMgr.Instance.GetSkillDef(skill.Key);
                        if (skilldef.ShowInUI <= 0)
                        {
                            continue;
                        }

                        index++;
                        UI_ThingMagicButton item = null;
                        if (Panel.m_magicbnts.numChildren <= index)
                        {
                            item = Panel.m_magicbnts.AddItemFromPool() as UI_ThingMagicButton;
                        }
                        else
                        {
                            item = Panel.m_magicbnts.GetChildAt(index) as UI_ThingMagicButton;
                        }

                        float cd = FightMgr.Instance.GetSkillCD(skilldef, npc2);
                        // The fill shows the cooldown left as a fraction. Example: last use at 100
                        // s, now 103 s and a 10 s cooldown give 1 − 3/10 = 0.7; once 10 s have
                        // passed the fill reaches zero or less.
                        item.m_cd.fillAmount = 1f - (World.Instance.TolSecond - skill.Value) / cd;
                        item.title = skilldef.DisplayName;
                        item.tooltips = FightDefine.GetSkillDesc(skilldef.Name, npc2);
                        item.icon = skilldef.GetIcon();
                        item.onClick.Clear();

                        // The spirit cost is the skill's base cost scaled by the NPC's spell
                        // spirit cost property.
                        float sp = skilldef.LingCost * npc2.GetProperty("NpcFight_SpellLingCostAddP");
                        // A skill is clickable only when its cooldown is over, the scaled cost is
                        // affordable, and it is neither waiting to be cast nor already being cast;
                        // every other case ends at the grayed line below with no click handler.
                        if (item.m_cd.fillAmount <= 0 && sp <= npc2.LingV)
                        {
                            if (npc2.FightBody.WaitCast == null || npc2.FightBody.WaitCast.Skill != skilldef.Name)
                            {
                                if (npc2.FightBody.Casting == null || npc2.FightBody.Casting.Skill != skilldef.Name)
                                {
                                    item.onClick.Add(() =>
                                    {
                                        // Under the thundering flag the skill is cast on the NPC
                                        // itself; otherwise the skill's select type decides.
                                        if (!npc2.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING))
                                        {
                                            // Thing, point and area targets enter individual
                                            // command mode so the player picks the target; any
                                            // other target type casts straight away.
                                            FightDefine.SelectHelper helper = FightDefine.SelectHelpers[skilldef.SelectType];
                                            if (helper.Type == g_emFightSkillTargetType.Thing)
                                            {
                                                UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                                                {
                                                    Icon = item.icon
                                                };
                                                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data, false, npc2, g_emIndividualCommandType.CastSkill, skill.Key);
                                            }
                                            else if (helper.Type == g_emFightSkillTargetType.Point || helper.Type == g_emFightSkillTargetType.Area)
                                            {
                                                UIMainMenuListDef_Data data = new UIMainMenuListDef_Data
                                                {
                                                    Icon = item.icon
                                                };
                                                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, data, false, npc2, g_emIndividualCommandType.CastSkill, skill.Key);
                                            }
                                            else
                                            {
                                                npc2.CastSkill(skilldef.Name);
                                            }
                                        }
                                        else
                                        {
                                            npc2.FightBody.CastSkill(skilldef.Name, npc2, npc2.Key);
                                        }
                                    });
                                    item.grayed = false;
                                    continue;
                                }
                            }
                        }

                        item.grayed = true;
                    }

                    if (index >= 0)
                    {
                        Panel.m_magicplane.visible = true;
                    }
                }
                else
                {
                    Panel.m_magicplane.visible = false;
                }
            }

            // Returns magic or skill buttons past the last filled index to the pool.
            if (Panel.m_magicbnts.numChildren > index + 1)
            {
                for (int i = Panel.m_magicbnts.numChildren - 1; i > index; i--)
                {
                    Panel.m_magicbnts.RemoveChildToPoolAt(i);
                }
            }
        }
        else
        {
            Panel.m_magicplane.visible = false;
        }
    }

    /// <summary>
    /// Builds the room feng shui tooltip: a layout line, one line per room kind the room has, a
    /// leak warning and one line per building in the room that counts toward feng shui. It returns
    /// null in real mode, for non-room areas and for rooms without a feng shui rank.
    /// </summary>
    private string GetRoomFengshui(GObject gobj, object obj)
    {
        if (World.Instance.IsRealMode)
        {
            return null;
        }

        if (area == null)
        {
            return null;
        }

        if (area.def.Name != "Room")
        {
            return null;
        }

        AreaRoom room = area as AreaRoom;
        if (room.FengShui == g_emFengshuiRank.None)
        {
            return null;
        }

        string tip = TFMgr.Get("风水详情:");
        // The layout line is green with "+++" when the mapped layout value is positive, and red
        // with "---" when it is zero or below.
        float v = GameDefine.GetValueByMap(GameDefine.LayoutValueLevel, room.LayoutValue);
        tip += string.Format(TFMgr.Get("\n[color=#{1}]{0}房间布局(拥挤程度)[/color]"), v > 0 ? "+++" : "---", v > 0 ? "009900" : "FF0000");
        // Every room kind enum name is parsed and tested as a flag against RoomKind; a kind whose
        // value is 0 can never pass the test.
        foreach (string key in Enum.GetNames(typeof(g_emRoomKind)))
        {
            g_emRoomKind rk = (g_emRoomKind)Enum.Parse(typeof(g_emRoomKind), key);
            if ((room.RoomKind & rk) > 0)
            {
                GameDefine.RoomKindData rkd = GameDefine.m_RoomKindData[rk];
                // When RoomFengshuiRs is empty, each kind line falls back to red with "---";
                // otherwise that kind's stored value picks the colour and flag.
                tip += string.Format("\n[color=#{1}]{2}{0}[/color]", rkd.Name, room.RoomFengshuiRs.Count > 0 ? DesColor[room.RoomFengshuiRs[rk]] : "FF0000", room.RoomFengshuiRs.Count > 0 ? DesFlag[room.RoomFengshuiRs[rk]] : "---");
            }
        }

        if (room.FengshuiOut)
        {
            tip += string.Format(TFMgr.Get("\n[color=#FF0000]---风水外泄[/color]"));
        }

        foreach (var t in room.m_lisThingsInRoom)
        {
            // Only buildings whose definition does not exclude them from feng shui are listed.
            if (t.ThingType != g_emThingType.Building || t.def.Building.NoFengshui > 0)
            {
                continue;
            }

            BuildingThing bt = t as BuildingThing;
            // Ranks up to Good are green, worse ranks are red, and the rank picks the flag text.
            tip += string.Format("\n[color=#{1}]{2}{0}[/color]", bt.GetName(), bt.FengShui <= g_emFengshuiRank.Good ? "009900" : "FF0000", FlagTxt[(int)bt.FengShui]);
        }

        return tip;
    }

    /// <summary>
    /// Fills the area page. Rooms get a name with the grid count, owners, optional feng shui and
    /// four room stats; storage and plant areas get a default name; hall areas show their name;
    /// only rooms, storage and plant areas can be renamed.
    /// </summary>
    private void ShowArea()
    {
        if (area.def.Name == "Room")
        {
            Panel.m_Mode.SetSelectedPage("room");
        }
        else
        {
            Panel.m_Mode.SetSelectedPage("area");
        }

        Panel.m_RoomFengshuiGroup.visible = false;
        Panel.m_n60.visible = false;
        if (area.def.Name == "Room")
        {
            Panel.m_n60.visible = true;
            if (string.IsNullOrEmpty(area.Name))
            {
                Panel.m_n12.text = TFMgr.Get("房间");
            }
            else
            {
                Panel.m_n12.text = area.Name;
            }

            // Appends the grid count to the title. Example: a room of 12 grids shows its name
            // followed by "(12格)".
            Panel.m_n12.text += string.Format(TFMgr.Get("  ({0}格)"), area.m_lisGrids.Count);
            AreaRoom room = area as AreaRoom;
            // Owners are listed one per line; the extra info page only opens when the room has at
            // least one owner.
            if (room.m_lisOwner.Count > 0)
            {
                string name = string.Empty;
                for (int i = 0; i < room.m_lisOwner.Count; i++)
                {
                    name += "\n" + room.m_lisOwner[i].Name;
                }

                Panel.m_n35.text = string.Format(TFMgr.Get("拥有者:{0}"), name);
                Panel.m_ExInfo.selectedIndex = 1;
            }
            else
            {
                Panel.m_ExInfo.selectedIndex = 0;
            }

            // The feng shui group only appears when feng shui is enabled for the world, and its
            // tooltip text is produced by GetRoomFengshui.
            if (World.Instance.Fengshui)
            {
                Panel.m_Roomfengshui.m_Fs.selectedIndex = (int)room.FengShui;
                Panel.m_RoomFengshuiGroup.visible = true;
                Panel.m_n130.SetTooltip(GetRoomFengshui);
            }

            Panel.m_n109.title = string.Format("{0:N1}℃", room.Temperature);
            Panel.m_n109.tooltips = TFMgr.Get("房间温度\n室内的当前温度");
            Panel.m_n114.title = $"{GameDefine.GetValueByMap(GameDefine.LayoutValueDesc, room.LayoutValue)}";
            Panel.m_n114.tooltips = TFMgr.Get("房间布局\n房间内家具摆放拥挤或空旷程度。");
            Panel.m_n110.title = $"{GameDefine.GetValueByMap(GameDefine.ImpressionValueDesc, room.ImpressionValue)}";
            Panel.m_n110.tooltips = TFMgr.Get("房间影响\n房屋内家具设施的品阶高低。");
            Panel.m_n112.title = $"{GameDefine.GetValueByMap(GameDefine.BeautyValueDesc, room.BeautyValue)}";
            Panel.m_n112.tooltips = TFMgr.Get("房间美观\n房间内的美观程度。");
        }
        else if (area.def.Name == "Storage")
        {
            Panel.m_n60.visible = true;
            if (string.IsNullOrEmpty(area.Name))
            {
                Panel.m_n12.text = TFMgr.Get("储存区");
            }
            else
            {
                Panel.m_n12.text = area.Name;
            }
        }
        else if (area.def.Name == "Plant" || area.def.Name == "DisciplePlant")
        {
            Panel.m_n60.visible = true;
            if (string.IsNullOrEmpty(area.Name))
            {
                Panel.m_n12.text = TFMgr.Get("种植区");
            }
            else
            {
                Panel.m_n12.text = area.Name;
            }
        }
        else if (area.def.Name == "Tang")
        {
            Panel.m_n12.text = area.Name;
        }
    }

    /// <summary>
    /// Fills the wild NPC page with health, a status line and buffs: the corpse or dying timer for
    /// the dead, otherwise the current job, the health states, or an idle label.
    /// </summary>
    private void ShowWildNpc()
    {
        Npc npc = (Npc)thing;
        Panel.m_Hp.value = npc.HealthValue * 100;
        Panel.m_Mode.SetSelectedPage("wildnpc");

        if (npc.IsDeath)
        {
            if (npc.IsCorpse)
            {
                Panel.m_count.text = string.Format(TFMgr.Get("尸体({0:N0}秒)"), npc.CorpseTime);
            }
            else
            {
                Panel.m_count.text = string.Format(TFMgr.Get("弥留({0:N0}秒)"), npc.CorpseTime);
            }
        }
        else
        {
            if (npc.JobEngine.CurJob != null)
            {
                Panel.m_count.text = npc.JobEngine.CurJob.GetDesc();
            }
            else
            {
                if (npc.HealthState != g_emNpcHealthState.Normal)
                {
                    string tip = string.Empty;
                    if (npc.IsSleeping)
                    {
                        tip = TFMgr.Get("(睡觉)");
                    }

                    if (npc.CheckHealthState(g_emNpcHealthState.Downed))
                    {
                        tip += TFMgr.Get("倒地") + " ";
                    }

                    if (npc.CheckHealthState(g_emNpcHealthState.Coma))
                    {
                        tip += TFMgr.Get("昏迷") + " ";
                    }

                    if (npc.CheckHealthState(g_emNpcHealthState.Dying))
                    {
                        tip += TFMgr.Get("濒死");
                    }

                    Panel.m_count.text = tip;
                }
                else
                {
                    Panel.m_count.text = TFMgr.Get("(发呆)");
                }
            }
        }

        UpdateBuff();
    }

    /// <summary>
    /// Shows the golden core grade and a bar between two neighbouring GoldDanValue entries. The bar
    /// is 0 when v equals entry ep−1 and 100 when v equals entry ep−2.
    /// </summary>
    private void UpdateGold(float v)
    {
        Panel.m_NpcProgress.visible = true;
        int ep = (int)GameDefine.GetValueByMap(GameDefine.GoldDanLevel, v);
        Panel.m_NpcProgressName.text = string.Format(TFMgr.Get("{0}品金丹"), GameUlt.Num2Chinese(ep));
        float max = GameDefine.GoldDanValue[ep - 1];
        float min = GameDefine.GoldDanValue[Mathf.Max(0, ep - 2)];

        // Example: if entry ep−1 is 300 and entry ep−2 is 200, then v = 250 gives (250 − 300)/(200
        // − 300) × 100 = 50.
        Panel.m_NpcProgressBar.value = (v - max) / (min - max) * 100;
        Panel.m_NpcProgressValue.text = string.Format("{0:N0}", v);
    }

    /// <summary>
    /// Shows the tribulation cloud's spirit on the progress bar, only when the cloud object for the
    /// NPC's cloud ID exists.
    /// </summary>
    private void UpdateCloud(ToilBrokenNeck toil)
    {
        Npc npc = (Npc)thing;
        FabaoBase fb = FightMgr.Instance.FabaoMgr.GetFaBao(npc.PropertyMgr.Practice.JieCloudID);
        if (fb != null)
        {
            Panel.m_NpcProgress.visible = true;
            Panel.m_NpcProgressName.text = TFMgr.Get("劫云灵气");
            float v = 0;
            // While the cloud is still gathering, the value rises from 0 to the cloud damage as
            // the wait counts down; after that it is the cloud's current spirit. Example: wait 30
            // of 60 with damage 1000 gives 500 and a bar at 50.
            if (toil.waitcloud > 0)
            {
                v = (1 - toil.waitcloud / toil.waitcloudMax) * fb.CloudDamage;
            }
            else
            {
                v = fb.Ling;
            }
            Panel.m_NpcProgressBar.value = (v / fb.CloudDamage) * 100;
            Panel.m_NpcProgressValue.text = string.Format("{0:F0}", v);
        }
    }

    /// <summary>
    /// Tooltip source for the attack button; it reads the NPC's attack mode when the tooltip is
    /// shown, so the right-click toggle is reflected at once.
    /// </summary>
    private string GetAtkTip(GObject gobj, object obj)
    {
        Npc npc = thing as Npc;
        if (npc == null)
        {
            return null;
        }

        return string.Format(TFMgr.Get("{0}\n选择一个目标，对其发起攻击。(快捷键：~)\n[color=#D06508]右击可改变模式[/color]"), npc.AtkMode == 0 ? TFMgr.Get("[击败模式]") : TFMgr.Get("[color=#FF0000][击杀模式][/color]"));
    }

    private string GetDefTip(GObject gobj, object obj)
    {
        Npc npc = thing as Npc;
        if (npc == null)
        {
            return null;
        }

        return string.Format(TFMgr.Get("{0}\n防御及保护，开启后会自动反击发起攻击的敌人\n[color=#D06508]点击可改变模式[/color]"), npc.DefMode == 0 ? TFMgr.Get("[关闭]") : TFMgr.Get("[color=#009900][打开][/color]"));
    }

    /// <summary>
    /// Indexed directly by TargetMode, so that mode must stay within 0..2.
    /// </summary>
    private string[] Targettxt = new string[] { TFMgr.Get("仅外门"), TFMgr.Get("仅内门"), TFMgr.Get("外门及内门") };

    private string GetTargetTip(GObject gobj, object obj)
    {
        Npc npc = thing as Npc;
        if (npc == null)
        {
            return null;
        }

        return string.Format(TFMgr.Get("[{0}]\n自动攻击目标\n[color=#D06508]点击可改变模式[/color]"), Targettxt[npc.TargetMode]);
    }

    /// <summary>
    /// Fills the single NPC page: fight buttons, fabao spirit, info tabs, status line, mind,
    /// spirit, needs, mood and buffs. It runs again every frame while the NPC stays selected.
    /// </summary>
    private void ShowNpc()
    {
        Npc npc = thing as Npc;
        if (npc == null)
        {
            return;
        }

        // A hot point is added only when the selected player NPC changes, not on each per-frame
        // redraw.
        if (npc.IsPlayerThing)
        {
            if (lastnpc != npc)
            {
                NpcMgr.Instance.AddNpcHotPoint(npc.ID, 5);
                lastnpc = npc;
            }
            UILogicMgr.Instance.ShowMiniHelp(1);
        }

        Panel.m_def.visible = npc.IsPlayerThing && !npc.IsVistor;
        Panel.m_target.visible = npc.IsPlayerThing && !npc.IsVistor;
        Panel.m_target.grayed = !npc.IsDisciple;
        Panel.m_atk.m_AtkMode.selectedIndex = npc.AtkMode;
        Panel.m_def.m_DefMode.selectedIndex = npc.DefMode;
        // The target controller page is the mode plus one. Example: mode 0 selects page 1.
        Panel.m_target.m_Mode.selectedIndex = npc.TargetMode + 1;
        Panel.m_atk.SetTooltip(GetAtkTip);
        Panel.m_def.SetTooltip(GetDefTip);
        Panel.m_target.SetTooltip(GetTargetTip);

        Panel.m_NpcProgress.visible = false;
        Panel.m_n60.visible = npc.IsPlayerThing;

        Panel.m_atkleave.visible = npc.IsPlayerThing && !npc.IsVistor;
        Panel.m_atk.visible = npc.IsPlayerThing && !npc.IsVistor;

        // During a breakthrough job on a breakthrough step, a golden core neck shows the core bar
        // and a thunder or god neck shows the cloud bar; in all other cases the bar stays hidden.
        JobBase job = npc.JobEngine.CurJob;
        if (job != null)
        {
            ToilBase toil = job.GetCurToil();
            if (toil != null)
            {
                if (job is JobBrokenNeck && toil is ToilBrokenNeck)
                {
                    ToilBrokenNeck toil2 = toil as ToilBrokenNeck;
                    GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;
                    if (neck.Kind == g_emGongBottleNeckType.Gold)
                    {
                        UpdateGold(toil2.gold);
                    }
                    else if (neck.Kind == g_emGongBottleNeckType.Thunder
                     || neck.Kind == g_emGongBottleNeckType.God)
                    {
                        UpdateCloud(toil2);
                    }
                }
            }
        }

        // Shows the attack fabao's spirit as a percentage of its maximum, and hides the fabao
        // widget when none is equipped.
        ItemThing eqp = npc.GetEquip(g_emEquipType.AtkFabao);
        if (eqp != null)
        {
            float max = eqp.MaxLing;
            Panel.m_fabaoLing.value = (eqp.LingV / max) * 100;
            Panel.m_fabao.visible = true;
            Panel.m_fabaoLing.tooltips = string.Format(TFMgr.Get("法宝灵气值：{0:N0}/{1:N0}\n法宝在空闲时，或灵气耗完后会从角色身上吸取灵气。"), eqp.LingV, max);
        }
        else
        {
            Panel.m_fabao.visible = false;
        }

        // Info, equipment and mood tabs need a wisdom race, and mood is also hidden for puppets
        // and zombies. Health is always shown, and practice needs a player or disciple that is
        // neither a puppet nor a zombie.
        foreach (UI_Button_NpcData obj in Panel.m_NpcInfoBnts.GetChildren())
        {
            switch (obj.name)
            {
                case "Info":
                    obj.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom;
                    break;
                case "Equpt":
                    obj.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom;
                    break;
                case "Mood":
                    obj.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom && !npc.IsPuppet && !npc.IsZombie;
                    break;
                case "Health":
                    obj.visible = true;
                    break;
                case "Parctice":
                    obj.visible = (npc.IsPlayerThing || npc.IsDisciple) && !npc.IsPuppet && !npc.IsZombie;
                    obj.m_plus.visible = npc.PropertyMgr.Practice.TreeActived && !npc.IsPuppet && !npc.IsZombie;
                    break;
            }
        }

        // The attack button is shown only for a healthy, living, valid player NPC without the
        // no-fight flag; this replaces the visibility set higher up.
        bool cmdatk = true;
        if (npc.HealthState != g_emNpcHealthState.Normal || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOFIGHT))
        {
            cmdatk = false;
        }
        else
        {
            cmdatk = npc.IsPlayerThing && !npc.IsDeath && npc.IsValid;
        }

        Panel.m_atk.visible = cmdatk;

        // Fleeing is enabled only for a healthy, living, valid player NPC that is fighting and
        // whose fight can be stopped.
        bool cmdl = true;
        if (npc.HealthState != g_emNpcHealthState.Normal)
        {
            cmdl = false;
        }
        else
        {
            cmdl = npc.IsPlayerThing && !npc.IsDeath && npc.IsValid && npc.FightBody.IsFighting && !npc.FightBody.CantStop;
        }

        Panel.m_atkleave.grayed = !cmdl;

        Panel.m_Hp.value = npc.HealthValue * 100;

        // Disciples that are not puppets use the disciple page; puppets and zombies use the puppet
        // page; everyone else uses the plain NPC page.
        if (npc.IsDisciple && !npc.IsPuppet)
        {
            Panel.m_Mode.SetSelectedPage("Dnpc");
        }
        else if (npc.IsPuppet || npc.IsZombie)
        {
            Panel.m_Mode.SetSelectedPage("puppet");
        }
        else
        {
            Panel.m_Mode.SetSelectedPage("npc");
        }

        Panel.m_lvl.text = GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel];
        GongStage gongStage = npc.PropertyMgr.Practice.CurStage;
        Panel.m_lvl.tooltips = string.Format(TFMgr.Get("道行:{0}\n{1}"), npc.PropertyMgr.Practice.DaoHang, gongStage?.DisplayName);

        if (npc.IsDeath)
        {
            if (npc.IsCorpse)
            {
                Panel.m_count.text = string.Format(TFMgr.Get("尸体({0:N0}秒)"), npc.CorpseTime);
            }
            else
            {
                Panel.m_count.text = string.Format(TFMgr.Get("弥留({0:N0}秒)"), npc.CorpseTime);
            }
        }
        else
        {
            if (npc.JobEngine.CurJob != null)
            {
                Panel.m_count.text = npc.JobEngine.CurJob.GetDesc();
            }
            else
            {
                if (npc.HealthState != g_emNpcHealthState.Normal)
                {
                    string tip = string.Empty;
                    if (npc.IsSleeping)
                    {
                        tip = TFMgr.Get("(睡觉)");
                    }

                    if (npc.CheckHealthState(g_emNpcHealthState.Downed))
                    {
                        tip += TFMgr.Get("倒地") + " ";
                    }

                    if (npc.CheckHealthState(g_emNpcHealthState.Coma))
                    {
                        tip += TFMgr.Get("昏迷") + " ";
                    }

                    if (npc.CheckHealthState(g_emNpcHealthState.Dying))
                    {
                        tip += TFMgr.Get("濒死");
                    }

                    Panel.m_count.text = tip;
                }
                else
                {
                    Panel.m_count.text = TFMgr.Get("(发呆)");
                }
            }
        }

        // Living disciples show mind state, practice mode and spirit; other player NPCs show the
        // foundation bar instead, only when the school has practice enabled.
        if (npc.Rank == g_emNpcRank.Disciple && !npc.IsDeath)
        {
            Panel.m_MindState.visible = true;
            Panel.m_n39.value = npc.Needs.GetNeedValue(g_emNeedType.MindState);
            int lv = npc.Needs.GetNeedLevel(g_emNeedType.MindState);

            Panel.m_n39.tooltips = string.Format(TFMgr.Get("心境:{0:N0} ({1})\n心境会大幅度影响修炼相关行为的效率和成功率。"), Panel.m_n39.value, GameDefine.MindState2Txt[lv]);

            Panel.m_n47.selectedIndex = (int)npc.PropertyMgr.Practice.PracticeMode;

            float ling = npc.MaxLing;

            Panel.m_lingvalue.max = ling;
            Panel.m_lingvalue.value = npc.LingV;
            Panel.m_n102.text = string.Format(TFMgr.Get("+{0:N2}/秒"), npc.DynamicLing);
            Panel.m_lingvalue.tooltips = string.Format(TFMgr.Get("灵气:{0:N0}/{1:N0}\n灵气是施展内门行为的基础资源。\n角色会从环境中吸取灵气"), npc.LingV, ling);
        }
        else
        {
            Panel.m_MindState.visible = false;
            if (npc.IsPlayerThing && SchoolMgr.Instance.Practice)
            {
                Panel.m_zhuji.visible = true;
                // The foundation bar is the value as a share of 25000. Example: 12500 shows 50.
                Panel.m_zhuji.value = npc.PropertyMgr.Practice.ZhuJiValue / 25000 * 100;
                Panel.m_zhuji.tooltips = string.Format(TFMgr.Get("筑基值:{0:F0}/{1:F0} ({2:F0}%)"), npc.PropertyMgr.Practice.ZhuJiValue, 25000, Panel.m_zhuji.value);
            }
            else
            {
                Panel.m_zhuji.visible = false;
            }
        }

        if (npc.IsPlayerThing && !npc.IsVistor)
        {
            Panel.m_pra.visible = true;
        }
        else
        {
            Panel.m_pra.visible = false;
        }

        // The five bars map to need types 1 to 5 in the order of these labels.
        string[] texs = new string[] { TFMgr.Get("食物"), TFMgr.Get("饮水"), TFMgr.Get("精力"), TFMgr.Get("娱乐"), TFMgr.Get("精元") };
        int maxjn = 5;
        for (int i = 1; i <= maxjn; i++)
        {
            UI_SkillProgressBar jn = Panel.m_npcjineng.GetChildAt(i - 1) as UI_SkillProgressBar;
            // The fifth bar is shown only for disciples.
            if (i == 5 && npc.Rank != g_emNpcRank.Disciple)
            {
                jn.visible = false;
                continue;
            }

            // For a dumb race only bars 1 and 3 stay visible.
            if (npc.Race.RaceType == g_emNpcRaceType.Dumb)
            {
                if (i == 2 || i >= 4)
                {
                    jn.visible = false;
                    continue;
                }
            }
            jn.visible = true;
            float nv = npc.Needs.GetNeedValue((g_emNeedType)i);
            // The first two needs are capped at 100 for display. Example: a food value of 130
            // shows 100.
            if (i == 1 || i == 2)
            {
                nv = Mathf.Min(100, nv);
            }

            jn.value = nv;
            jn.m_level.text = string.Format("{0:N0}", jn.value);
            jn.m_text.text = texs[i - 1];
            jn.tooltips = string.Format("{0}:{1:N0}", texs[i - 1], jn.value);
            // The last bar's maximum is raised to 999.
            if (i == maxjn)
            {
                jn.max = 999;
            }
        }


        Panel.m_n28.value = npc.PropertyMgr.MoodData.RealMoodValue;
        Panel.m_n28.m_Flag.value = npc.PropertyMgr.MoodData.CurMoodValue;
        Panel.m_n28.tooltips = string.Format(TFMgr.Get("情绪:{0:N0}\n外门弟子情绪低于30会发生怠工。\n内门弟子的情绪太差则会影响到心境的变化甚至发生入魔"), npc.PropertyMgr.MoodData.RealMoodValue, npc.PropertyMgr.MoodData.CurMoodValue);
        // The arrow shows which way the mood is moving: index 1 when the current mood is below the
        // real mood, 0 when they are equal, 2 when it is above.
        if (npc.PropertyMgr.MoodData.CurMoodValue < npc.PropertyMgr.MoodData.RealMoodValue)
        {
            Panel.m_n28.m_Dir.selectedIndex = 1;
        }
        else if (npc.PropertyMgr.MoodData.CurMoodValue == npc.PropertyMgr.MoodData.RealMoodValue)
        {
            Panel.m_n28.m_Dir.selectedIndex = 0;
        }
        else
        {
            Panel.m_n28.m_Dir.selectedIndex = 2;
        }

        UpdateBuff();
    }

    /// <summary>
    /// Lists the NPC's modifiers as buff icons, reusing pooled icons by a running index and
    /// returning the surplus to the pool.
    /// </summary>
    private void UpdateBuff()
    {
        Npc npc = (Npc)thing;
        var bufflistx = npc.PropertyMgr.m_lisModifiers;
        int index = -1;
        for (int i = 0; i < bufflistx.Count; i++)
        {
            ModifierBase b = bufflistx[i];
            // Invalid modifiers are skipped, and so are modifiers with Display at zero or below
            // unless show-all-buffs is on.
            if (!b.IsVaild || (b.def.Display <= 0 && !GameMain.Instance.ShowAllBuff))
            {
                continue;
            }

            index++;
            UI_bufficon icon = null;
            if (Panel.m_buffs.numChildren <= index)
            {
                icon = Panel.m_buffs.AddItemFromPool() as UI_bufficon;
            }
            else
            {
                icon = Panel.m_buffs.GetChildAt(index) as UI_bufficon;
            }

            // x is the elapsed fraction and y the total duration; a duration below zero means no
            // end, so no remaining time is shown. Example: x 0.25 and y 120 leave 90.
            Vector2 pair = b.GetCurDuration();
            if (pair.y >= 0)
            {
                icon.tooltips = string.Format(TFMgr.Get("{2}\n {0}\n剩余:{1}"), b.GetDesc(), GameDefine.Time2String(Mathf.Max(0, (1 - pair.x) * pair.y)), b.GetName());
            }
            else
            {
                icon.tooltips = string.Format("{1}\n {0}", b.GetDesc(), b.GetName());
            }

            icon.m_n59.fillAmount = 1 - pair.x;
            // The icon title is the first character of the modifier name; the stack count appears
            // only when it is above one.
            icon.title = b.GetName().Substring(0, 1);
            if (b.Stack > 1)
            {
                icon.m_n62.text = b.Stack.ToString();
            }
            else
            {
                icon.m_n62.text = string.Empty;
            }
        }

        if (Panel.m_buffs.numChildren > index + 1)
        {
            for (int i = Panel.m_buffs.numChildren - 1; i > index; i--)
            {
                Panel.m_buffs.RemoveChildToPoolAt(i);
            }
        }
    }

    /// <summary>
    /// Fills the item page with health, priority and count plus label name; only equipment can be
    /// renamed.
    /// </summary>
    private void ShowItem()
    {
        UILogicMgr.Instance.ShowMiniHelp(4);
        Panel.m_Hp.value = thing.Hp / thing.MaxHp * 100;
        Panel.m_Priority.selectedIndex = thing.Priority;
        Panel.m_Mode.SetSelectedPage("item");
        Panel.m_n60.visible = false;
        ItemThing item = thing as ItemThing;
        if (item.def.Item.Kind == g_emItemKind.Equipment)
        {
            Panel.m_n60.visible = true;
        }

        if (item != null)
        {
            Panel.m_count.text = "x" + item.Count + " [" + GameDefine.GetItemLalbeName(thing.def.Item.Lable) + "]";
        }

        if (thing.ThingType == g_emThingType.Npc)
        {
            Panel.m_n12.text = string.Format(TFMgr.Get("{0}的尸体"), thing.GetName());
        }
    }

    /// <summary>
    /// Refreshes the material list only when the updated bag belongs to the selected building.
    /// </summary>
    private void OnBagUpdateData(Thing t, params object[] objs)
    {
        if (thing == null)
        {
            return;
        }

        if (t != thing)
        {
            return;
        }

        if (thing.ThingType == g_emThingType.Building)
        {
            UpdateBuildingNeed(thing as BuildingThing);
        }
    }

    /// <summary>
    /// Builds the "waiting for items" text for a building and opens the extra info page when there
    /// is anything to show. Entries whose command is disabled are skipped, named items show the
    /// needed and stored counts, and label entries show the item, the allowed items or the label
    /// names.
    /// </summary>
    private void UpdateBuildingNeed(BuildingThing building)
    {
        string needtxt = null;
        if (building.Bag.m_lisGetingList.Count > 0)
        {
            needtxt = TFMgr.Get("等待物品:\n");
            bool ok = false;
            bool haveout0 = false;
            foreach (ThingsBag.GetingData tp in building.Bag.m_lisGetingList)
            {
                if (tp.cmd != null)
                {
                    if (tp.cmd.ActDisable)
                    {
                        continue;
                    }
                }

                ok = true;
                if (!string.IsNullOrEmpty(tp.name))
                {
                    ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, tp.name);
                    bool holding = tp.cmd != null && tp.cmd.HaveLocked;
                    string str = string.Format("x{1} {0} ({2}) {3}\n", def.ThingName, tp.locktool.LockCount, World.Instance.Warehouse.GetItemCount(tp.name), holding ? TFMgr.Get("搬运中") : string.Empty);
                    // A named item turns red when it is not being carried and the warehouse holds
                    // fewer than the locked count.
                    if (!holding)
                    {
                        int count = World.Instance.Warehouse.GetItemCount(def.Name);
                        if (count < tp.locktool.LockCount)
                        {
                            str = GameDefine.BindUBBColor(Color.red, str);
                        }
                    }

                    needtxt += str;
                }
                else if (tp.lables != null)
                {
                    // A label entry already bound to an item shows that item; otherwise it lists
                    // the allowed items or the label names, turning red when the warehouse lacks
                    // enough of those labels.
                    CommandBagBegItem cmd = tp.cmd;
                    if (cmd != null && cmd.WorkParam2 != null)
                    {
                        ItemThing item = tp.cmd.WorkParam2 as ItemThing;
                        needtxt += string.Format("x{0} {1} ({3}) {2}\n", tp.locktool.LockCount, item.def.ThingName, cmd.HaveLocked ? TFMgr.Get("搬运中") : string.Empty, World.Instance.Warehouse.GetItemCount(item.def.Name));
                    }
                    else
                    {
                        string lbl = string.Empty;
                        if (tp.restricts != null)
                        {
                            foreach (string s in tp.restricts)
                            {
                                ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, s);
                                lbl += def.ThingName + " ";
                            }
                        }
                        else
                        {
                            bool have = World.Instance.Warehouse.CheckLableCount(tp.lables, tp.count);

                            foreach (g_emItemLable l in tp.lables)
                            {
                                lbl += GameDefine.GetItemLalbeName(l) + TFMgr.Get(" 或 ");
                            }

                            // Cuts the last two characters off the joined label names, removing
                            // the separator after the final label.
                            lbl = lbl.Substring(0, lbl.Length - 2);
                            if (!have)
                            {
                                lbl = string.Format("[color=#ff0000]{0}[/color]", lbl);
                            }
                        }

                        // A label entry that is not being carried marks haveout0, which attaches
                        // the detailed GetTip tooltip.
                        if (cmd != null && cmd.HaveLocked)
                        {
                            needtxt += string.Format(TFMgr.Get("{0} 搬运中\n"), lbl);
                        }
                        else
                        {
                            needtxt += string.Format("{0}\n", lbl);
                            haveout0 = true;
                        }
                    }
                }
            }

            // When every entry was skipped, the text is reset so no empty list is shown.
            if (ok)
            {
                Panel.m_ExInfo.selectedIndex = 1;
                if (haveout0)
                {
                    Panel.m_n35.SetTooltip(GetTip, thing);
                }
                else
                {
                    Panel.m_n35.SetTooltip();
                }
            }
            else
            {
                needtxt = null;
                Panel.m_ExInfo.selectedIndex = 0;
            }
        }

        // A blocked work space adds a red line at the top, even when there are no item entries.
        if (!building.CheckWorkSpaceOK())
        {
            Panel.m_ExInfo.selectedIndex = 1;
            needtxt = TFMgr.Get("[color=#FF0000]工作位被阻挡[/color]\n") + needtxt;
        }

        // The final page choice depends only on whether any text was built, and replaces the
        // earlier choices.
        Panel.m_ExInfo.selectedIndex = string.IsNullOrEmpty(needtxt) ? 0 : 1;
        Panel.m_n35.text = needtxt;
    }

    /// <summary>
    /// Tooltip for the label entries: each matching warehouse item with needed over stored count,
    /// the stored count in red when short, or a "no suitable material" text when nothing matches.
    /// </summary>
    private string GetTip(GObject gobj, object obj)
    {
        string needtxt = null;
        BuildingThing building = obj as BuildingThing;
        if (building.Bag.m_lisGetingList.Count > 0)
        {
            foreach (ThingsBag.GetingData tp in building.Bag.m_lisGetingList)
            {
                CommandBagBegItem cmd = tp.cmd;
                if (cmd != null)
                {
                    if (cmd.ActDisable)
                    {
                        continue;
                    }
                }

                if (tp.lables != null)
                {
                    List<WorldWarehouse.LableCountData> pairs = World.Instance.Warehouse.GetLableCount(tp.lables, tp.count);
                    if (pairs != null && pairs.Count > 0)
                    {
                        foreach (WorldWarehouse.LableCountData data in pairs)
                        {
                            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, data.name);
                            if (data.count < data.need)
                            {
                                needtxt += $"[{def.ThingName}] : {data.need}/[color=#ff0000]{data.count}[/color]\n";
                            }
                            else
                            {
                                needtxt += $"[{def.ThingName}] : {data.need}/{data.count}\n";
                            }
                        }
                    }
                }
            }
        }

        if (needtxt == null)
        {
            needtxt = TFMgr.Get("无合适材料");
        }

        return needtxt;
    }

    /// <summary>
    /// Fills the building page: priority, permission, feng shui, state label, health or build
    /// progress, material needs, the produce list, owners and the fabao count of array buildings.
    /// </summary>
    private void ShowBuilding()
    {
        BuildingThing building = (BuildingThing)thing;
        Panel.m_Priority.selectedIndex = building.Priority;
        // Virtual buildings, doors, beds and non-work buildings have no permission choice.
        if (building.def.Building.IsVirtualBuilding > 0 || building.def.Building.IsDoor > 0 || building.def.Building.IsBed > 0 || !building.IsWorkBuilding())
        {
            Panel.m_Permission.visible = false;
        }
        else
        {
            Panel.m_Permission.visible = true;
            Panel.m_Permission.selectedIndex = (int)building.Permission;
            // Old handlers are cleared before adding, because the page is refilled every frame and
            // the handler captures the current building.
            Panel.m_Permission.onChanged.Clear();

            Panel.m_Permission.onChanged.Add(() =>
            {
                building.Permission = (g_emBuildingPermission)Panel.m_Permission.selectedIndex;
            });
        }

        string tip2 = string.Empty;
        if (World.Instance.Fengshui)
        {
            Panel.m_fengshui.m_Fs.selectedIndex = (int)building.FengShui;
            Panel.m_fengshui.visible = true;
            Panel.m_fengshui.tooltips = GameDefine.FengshuiTxts[building.FengShui];
        }

        switch (building.BuildingState)
        {
            case g_emBuildingState.Stoped:
                tip2 = TFMgr.Get("(停止工作)");
                break;
            case g_emBuildingState.Building:
                tip2 = TFMgr.Get("(建造中)");
                break;
            case g_emBuildingState.WaitBuild:
                tip2 = TFMgr.Get("(等待建造)");
                break;
            case g_emBuildingState.WaitingMats:
                tip2 = TFMgr.Get("(缺乏建造材料)");
                break;
            case g_emBuildingState.WaitMats:
                tip2 = TFMgr.Get("(等待建造材料)");
                break;
            case g_emBuildingState.WaitMove:
                tip2 = TFMgr.Get("(等待被移动)");
                break;
            case g_emBuildingState.WaitMoveHere:
                tip2 = TFMgr.Get("(等待安装)");
                break;
            case g_emBuildingState.Working:
                tip2 = TFMgr.Get("(正常工作)");
                break;
            case g_emBuildingState.Destroied:
                tip2 = TFMgr.Get("(被摧毁)");
                break;
        }

        // States from WaitMats up to, but not including, Destroied show health; other states show
        // build progress. This depends on the order of the state enum.
        if (building.BuildingState >= g_emBuildingState.WaitMats && building.BuildingState < g_emBuildingState.Destroied)
        {
            Panel.m_Hp.value = building.Hp / building.MaxHp * 100;
        }
        else
        {
            Panel.m_Hp.value = building.BuildPercentage * 100;
        }

        UpdateBuildingNeed(building);
        // The produce page is used only when the building has a produce machine with entries and
        // has reached at least WaitMats.
        if (building.ProduceMachine != null && building.BuildingState >= g_emBuildingState.WaitMats && building.ProduceMachine.m_lisProduceList.Count > 0)
        {
            Panel.m_Mode.SetSelectedPage("buildingWithProduce");
            ProduceList.SetBuilding(building);
        }
        else
        {
            Panel.m_Mode.SetSelectedPage("building");
        }

        Panel.m_count.text = tip2;

        // Owners replace the material text written by UpdateBuildingNeed.
        if (building.Owners != null && building.Owners.Count > 0)
        {
            string name = string.Empty;
            for (int i = 0; i < building.Owners.Count; i++)
            {
                name += "\n" + building.Owners[i].Name;
            }

            Panel.m_n35.text = string.Format(TFMgr.Get("拥有者:{0}"), name);
            Panel.m_ExInfo.selectedIndex = 1;
        }

        // A working building tagged Zhen shows its fabao count instead, replacing any text written
        // above.
        if (building.TagData.CheckTag("Zhen") > 0 && building.BuildingState == g_emBuildingState.Working)
        {
            Panel.m_ExInfo.selectedIndex = 1;
            Panel.m_n35.text = string.Format(TFMgr.Get("法宝:{0}件"), building.Bag.m_lisItems.Count);
        }
    }

    /// <summary>
    /// Fills the plant page; mines show no status, and plants with growth disabled show an empty
    /// status.
    /// </summary>
    private void ShowPlant()
    {
        UILogicMgr.Instance.ShowMiniHelp(4);
        PlantThing plant = (PlantThing)thing;
        Panel.m_Priority.selectedIndex = plant.Priority;
        Panel.m_Mode.SetSelectedPage("plant");
        Panel.m_Hp.value = plant.Hp / plant.MaxHp * 100;
        if (plant.def.Plant.Kind == g_emPlantKind.Mine)
        {
            Panel.m_count.text = string.Empty;
        }
        else
        {
            string tip = string.Empty;
            if (!plant.GrowDisable)
            {
                switch (plant.PlantState)
                {
                    case g_emPlantState.Growing:
                        tip = TFMgr.Get("(成长中)");
                        break;
                    case g_emPlantState.HarvestedDie:
                        tip = TFMgr.Get("(被收获)");
                        break;
                    case g_emPlantState.Riped:
                        tip = TFMgr.Get("(已成熟)");
                        break;
                    case g_emPlantState.Riping:
                        tip = TFMgr.Get("(成熟中)");
                        break;
                    case g_emPlantState.Wither:
                        tip = TFMgr.Get("(凋谢中)");
                        break;
                    case g_emPlantState.FireDie:
                        tip = TFMgr.Get("(被烧毁)");
                        break;
                }
            }

            Panel.m_count.text = tip;
        }
    }

    /// <summary>
    /// Nothing is set up on show; the panel is driven by ShowThing, ShowThings and OnUpdate.
    /// </summary>
    public override void OnShow(object[] objs = null)
    {
    }

    /// <summary>
    /// Redraws lines for CurBnt when the button line event fires.
    /// </summary>
    private void OnUpdateUIBntLine(Thing sender, object[] obs)
    {
        ShowLines(null);
    }

    /// <summary>
    /// Clears all ten command lines when individual command mode ends.
    /// </summary>
    private void OnIndividualLeave(Thing sender, object[] obs)
    {
        for (int i = 0; i < 10; i++)
        {
            MapRender.Instance.LineView.SetLine(10000 + i);
        }
    }

    /// <summary>
    /// Handles hot keys while the panel is visible for a selected NPC or a selection list. The key
    /// is mapped to a button, which is clicked only when it is visible.
    /// </summary>
    private void OnHotKey(Thing t, object[] objs)
    {
        if (!Panel.visible)
        {
            return;
        }

        if (thing == null || thing.ThingType != g_emThingType.Npc)
        {
            if (things == null || things.Count == 0)
            {
                return;
            }
        }

        GButton bnt = null;
        // On the multi page only the attack key and the flee key (Left Control plus the same key)
        // work.
        if (Panel.m_Mode.selectedIndex == 10)
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                if (Input.GetKey(KeyCode.BackQuote))
                {
                    bnt = Panel.m_atkleave;
                }
            }
            else
            {
                if (Input.GetKey(KeyCode.BackQuote))
                {
                    bnt = Panel.m_atk;
                }
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                if (Input.GetKey(KeyCode.BackQuote))
                {
                    bnt = Panel.m_atkleave;
                }
            }
            else
            {
                // On a single page C, F, H, X and Z open the info tabs in child order 0 to 4, and
                // the back quote key attacks.
                if (Input.GetKey(KeyCode.C))
                {
                    bnt = Panel.m_NpcInfoBnts.GetChildAt(0) as GButton;
                }
                else if (Input.GetKey(KeyCode.F))
                {
                    bnt = Panel.m_NpcInfoBnts.GetChildAt(1) as GButton;
                }
                else if (Input.GetKey(KeyCode.H))
                {
                    bnt = Panel.m_NpcInfoBnts.GetChildAt(2) as GButton;
                }
                else if (Input.GetKey(KeyCode.X))
                {
                    bnt = Panel.m_NpcInfoBnts.GetChildAt(3) as GButton;
                }
                else if (Input.GetKey(KeyCode.Z))
                {
                    bnt = Panel.m_NpcInfoBnts.GetChildAt(4) as GButton;
                }
                else if (Input.GetKey(KeyCode.BackQuote))
                {
                    bnt = Panel.m_atk;
                }
            }
        }

        // FireClick plays the button's click feedback and onClick.Call runs its handlers, so a hot
        // key acts like a mouse click.
        if (bnt != null && bnt.visible)
        {
            bnt.FireClick(true);
            bnt.onClick.Call();
        }
    }

    /// <summary>
    /// Forgets lastnpc and removes the thing update, hot key and button line handlers; the
    /// individual leave handler stays registered.
    /// </summary>
    public override void OnHide()
    {
        lastnpc = null;
        EventMgr.Instance.RemoveEvent(g_emEvent.ThingUpdate, OnThingUpdateData);
        EventMgr.Instance.RemoveEvent(g_emEvent.HotKey, OnHotKey);
        EventMgr.Instance.RemoveEvent(g_emEvent.UpdateUIBntLine, OnUpdateUIBntLine);
    }

    /// <summary>
    /// Per-frame redraw while visible: the multi-NPC list when more than one thing is selected,
    /// otherwise the single thing or area together with the produce list.
    /// </summary>
    public override void OnUpdate(float dt)
    {
        if (!Panel.visible)
        {
            return;
        }

        if (things != null && things.Count > 1)
        {
            UpdateThings();
        }
        else
        {
            UpdateThing(thing, area);
            ProduceList.OnUpdate(dt);
        }
    }
}
