/*
 * Shows a modal list of the player's NPCs, filtered by many rules, and hands the IDs of the chosen
 * NPCs to a callback. Select stores the filters, limits and callbacks and calls ShowOrUpdate.
 * OnShowUpdate sorts, filters and renders the NPCs and restores any pre-selection. OnListClick
 * maintains the counter and the confirm button's enabled state. The callback runs only from the
 * confirm button; closing any other way reports nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_SelectNpc : FairyGUI.Window
{
    private UI_WindowSelectNpc UIInfo;
    private Action<List<int>> CallBack;
    private XiaWorld.g_emNpcRank Mode;
    public static Wnd_SelectNpc Instance => XiaWorld.UILogicMgr.GetWindow<Wnd_SelectNpc>();
    int MinCount;
    int MaxCount;
    protected override void OnInit()
    {
        this.UIInfo = UI_WindowSelectNpc.CreateInstance();
        contentPane = this.UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_n25.onClickItem.Add(OnListClick);
        UIInfo.m_n27.onClick.Add(() =>
        {
            if (CallBack != null)
            {
                // Each item's data is the NPC ID, so the callback receives IDs rather than list
                // positions.
                var selected = UIInfo.m_n25.GetSelection();
                List<int> nds = new List<int>();
                foreach (var i in selected)
                {
                    var btn = UIInfo.m_n25.GetChildAt(i) as UI_Bnt_SelectNpcItem;
                    nds.Add((int)btn.data);
                }
                CallBack(nds);
            }
            Hide();
        });
        modal = true;

        Center();
    }
    /// <summary>
    /// Selection is adjusted only when MaxCount is 1: a grayed item is deselected with an early
    /// return, and otherwise the clicked item becomes the only selection or the selection is
    /// cleared. In multiple mode clicks pass through unchanged, and only the counter and confirm
    /// button are refreshed.
    /// </summary>
    void OnListClick(EventContext context)
    {
        if (context != null && MaxCount == 1)
        {
            var btn = context.data as GObject;
            int index = UIInfo.m_n25.GetChildIndex(btn);
            if (btn.grayed)
            {
                UIInfo.m_n25.RemoveSelection(index);
                return;
            }
            if (UIInfo.m_n25.GetSelection().Contains(index))
            {
                UIInfo.m_n25.ClearSelection();
                UIInfo.m_n25.AddSelection(index);
            }
            else
            {
                UIInfo.m_n25.ClearSelection();
            }
        }
        var count = UIInfo.m_n25.GetSelection().Count;
        UIInfo.m_n27.enabled = count >= MinCount && count <= MaxCount;
        UIInfo.m_n34.text = string.Format("{0}/({1}-{2})", count, MinCount, MaxCount);
    }

    List<int> selectnpc;
    bool withvistor;
    bool checkexploring;
    string title;
    Func<global::XiaWorld.Npc, bool> Condition;
    Func<global::XiaWorld.Npc, string> ExDescFun;
    Func<global::XiaWorld.Npc, bool> EnableCheck;
    Action<UI_Bnt_SelectNpcItem, global::XiaWorld.Npc> RenderFunc;
    /// <summary>
    /// mode Normal turns the rank filter off, and any other rank keeps only NPCs of exactly that
    /// rank. incouldExp lets NPCs that are away or hidden still appear if they carry the
    /// MapExploring flag. A null t falls back to a localized default title.
    /// </summary>
    public void Select(Action<List<int>> cb, XiaWorld.g_emNpcRank mode = global::XiaWorld.g_emNpcRank.Normal, int mincount = 1, int maxcount = 1, List<int> selected = null, Func<global::XiaWorld.Npc, bool> con = null, string t = null, Func<global::XiaWorld.Npc, string> exdesc = null, Func<global::XiaWorld.Npc, bool> enablecheck = null, bool vistor = false, System.Action<global::XiaWorld.UI.InGame.UI_Bnt_SelectNpcItem, global::XiaWorld.Npc> renderfunc = null, bool incouldExp = false)
    {
        withvistor = vistor;
        this.EnableCheck = enablecheck;
        this.MinCount = mincount;
        this.MaxCount = maxcount;
        this.Mode = mode;
        this.CallBack = cb;
        Condition = con;
        selectnpc = selected;
        this.ExDescFun = exdesc;
        this.RenderFunc = renderfunc;
        this.checkexploring = incouldExp;
        title = t == null ? TFMgr.Get("请选择") : t;
        ShowOrUpdate();
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        if (MinCount == 1 && MaxCount == 1)
        {
            UIInfo.m_n25.selectionMode = ListSelectionMode.Single;
        }
        else
        {
            UIInfo.m_n25.selectionMode = ListSelectionMode.Multiple;
        }

        UIInfo.m_frame.title = title;
        BringToFront();
        List<Npc> npcs = WorldMgr.Instance.curWorld.map.Things.GetPlayerActiveNpcs();

        // The comparator compares n2's key against n1's, which sorts the key (IsDisciple ?
        // 900000000 : 0) - ID in descending order. Disciples therefore come first, and each group
        // is in ascending ID. For example, disciple 5, disciple 9 and non-disciple 3 give keys
        // 899999995, 899999991 and -3, so they appear in the order 5, 9, 3.
        npcs.Sort((n1, n2) =>
        {
            var id1 = (n2.IsDisciple ? 900000000 : 0) - n2.ID;
            var id2 = (n1.IsDisciple ? 900000000 : 0) - n1.ID;
            return id1.CompareTo(id2);
        });
        UIInfo.m_n25.RemoveChildrenToPool();
        for (int i = 0; i < npcs.Count; i++)
        {
            Npc np = npcs[i];
            if (np.IsDeath)
            {
                continue;
            }
            // NPCs not at G are skipped unless exploration checking is on and they are flagged as
            // map-exploring. Hidden NPCs get the same exception further down.
            if (!np.AtG)
            {
                if (!checkexploring || !np.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
                {
                    continue;
                }
            }
            if (np.IsGod || !np.IsValid)
            {
                continue;
            }
            if (!withvistor && np.IsVistor)
            {
                continue;
            }
            if (np.IsHide)
            {
                if (!checkexploring || !np.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
                {

                    continue;
                }
            }
            if (np.Race.RaceType != g_emNpcRaceType.Wisdom)
            {
                continue;
            }
            if (np.IsPuppet || np.IsZombie)
            {
                continue;
            }

            if (Mode != g_emNpcRank.Normal)
            {
                if (np.Rank != Mode)
                {
                    continue;
                }
            }
            if (Condition != null)
            {
                if (!Condition(np))
                {
                    continue;
                }
            }

            var info = UIInfo.m_n25.AddItemFromPool() as UI_Bnt_SelectNpcItem;
            info.title = np.GetName();
            info.data = np.ID;
            info.m_Sex.selectedIndex = np.Sex == g_emNpcSex.Male ? 0 : 1;
            // HealthValue is scaled by 100 for the health bar, so 0.42 shows as 42.
            info.m_n38.value = np.HealthValue * 100;
            info.m_Nei.selectedIndex = np.IsDisciple ? 1 : 0;
            // EnableCheck only grays an entry out. Whether a grayed entry can still be picked
            // depends on OnListClick, which rejects it only in single-pick mode.
            if (EnableCheck != null)
            {
                if (!EnableCheck(np))
                {
                    info.grayed = true;
                }
                else
                {
                    info.grayed = false;
                }
            }
            else
            {
                info.grayed = false;
            }
            if (this.selectnpc != null)
            {
                if (this.selectnpc.Contains(np.ID))
                {
                    UIInfo.m_n25.AddSelection(UIInfo.m_n25.GetChildIndex(info), true);
                }
            }
            if (this.ExDescFun != null)
            {
                info.tooltips = ExDescFun(np);
            }
            else
            {
                info.tooltips = null;
            }

            // += on a null tooltip yields just the gong text, so disciples always get their gong
            // name and stage level, after any ExDescFun text.
            if (np.Rank == g_emNpcRank.Disciple)
            {
                info.tooltips += string.Format(TFMgr.Get("所修功法：{0}\n{1}"), np.PropertyMgr.Practice.Gong.DisplayName, GameDefine.GongStageLevelTxt[np.PropertyMgr.Practice.GongStateLevel]);
            }

            if (this.RenderFunc != null)
            {
                this.RenderFunc(info, np);
            }
        }

        // Refreshes the counter and the confirm button for the rebuilt list and its pre-selection.
        OnListClick(null);
    }
    protected override void OnHide()
    {

    }
}
