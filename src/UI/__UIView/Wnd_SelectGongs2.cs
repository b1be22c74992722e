/*
 * Lists every gong definition known to PracticeMgr as expandable panels. Opening a panel fills it
 * with the description, stages and StarofDavid graphs of base requirements and, if an NPC was
 * given, that NPC's values. Select stores the NPC and the callbacks. OnShowUpdate pauses the game
 * and builds the panels, and OnSelectItem keeps at most one panel open. Picking a gong sets
 * selectGong and hides the window. OnHide then passes selectGong to CallBack, runs CloseCallBack
 * and resumes the game if this window paused it.
 */
using System;
using System.Linq;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_SelectGongs2 : FairyGUI.Window
{
    private UI_WindowSelectGong2 UIInfo;
    private Action<string> CallBack;
    private Action CloseCallBack;
    public static Wnd_SelectGongs2 Instance => XiaWorld.UILogicMgr.GetWindow<Wnd_SelectGongs2>();
    protected override void OnInit()
    {
        this.UIInfo = UI_WindowSelectGong2.CreateInstance();
        draggable = false;
        contentPane = this.UIInfo;
        closeButton = UIInfo.m_n59;
        modal = true;
        UIInfo.m_list.scrollItemToViewOnClick = true;
        UIInfo.m_list.foldInvisibleItems = true;
        width = GRoot.inst.width;
        Center();
    }
    /// <summary>
    /// Both graph views are created once and reused across panels. Only their GoWrapper is rebuilt
    /// each time a panel opens.
    /// </summary>
    StarofDavid SoDObjUnder;
    StarofDavid SoDObjNpc;
    GoWrapper wrapperunder;
    GoWrapper wrappernpc;
    void ShowSODUnder(global::XiaWorld.UI.InGame.UI_panel_Gong panel, float[] values)
    {
        if (SoDObjUnder == null)
        {
            SoDObjUnder = StarofDavid.NewView(new UnityEngine.Color32(0XFF, 0x8E, 00, 200), 1f);
            SoDObjUnder.transform.localPosition = Vector3.zero;
            SoDObjUnder.transform.localScale = Vector3.one * 70;
        }
        // Clearing wrapTarget before Dispose keeps FairyGUI from destroying the shared game object
        // along with the old wrapper.
        if (wrapperunder != null)
        {
            wrapperunder.wrapTarget = null;
            wrapperunder.Dispose();
        }
        wrapperunder = new FairyGUI.GoWrapper(SoDObjUnder.gameObject);
        panel.m_FiveBaseUnder.SetNativeObject(wrapperunder);
        SoDObjUnder.UpdateData(values);
    }
    void ShowSODNpc(global::XiaWorld.UI.InGame.UI_panel_Gong panel, float[] values)
    {
        // A null values array hides the NPC graph, which is what happens when no NPC was passed to
        // Select.
        if (values == null)
        {
            if (SoDObjNpc != null)
            {
                SoDObjNpc.gameObject.SetActive(false);
            }
            return;
        }
        if (SoDObjNpc == null)
        {
            SoDObjNpc = StarofDavid.NewView(new UnityEngine.Color32(0x70, 0xc9, 0xca, 170), 1f);
            SoDObjNpc.transform.localPosition = Vector3.zero;
            SoDObjNpc.transform.localScale = Vector3.one * 70;
        }
        if (wrappernpc != null)
        {
            wrappernpc.wrapTarget = null;
            wrappernpc.Dispose();
        }
        SoDObjNpc.gameObject.SetActive(true);
        wrappernpc = new FairyGUI.GoWrapper(SoDObjNpc.gameObject);
        panel.m_FiveBaseNpc.SetNativeObject(wrappernpc);
        SoDObjNpc.UpdateData(values);
    }
    void OnSelectGongUnit(EventContext context)
    {
        // The click comes from a child button (m_n0), so its parent is the gong panel.
        var panel = context.sender.parent as UI_panel_Gong;
        OnSelectItem(panel);
    }
    /// <summary>
    /// Collapses every panel except item. A user click (notclick false) toggles item open or
    /// closed. From OnShowUpdate it is only opened, never closed. A null item simply collapses all
    /// panels.
    /// </summary>
    void OnSelectItem(global::XiaWorld.UI.InGame.UI_panel_Gong item, bool notclick = false)
    {
        for (int i = 0; i < this.UIInfo.m_list.numChildren; i++)
        {
            var unit = this.UIInfo.m_list.GetChildAt(i) as UI_panel_Gong;
            if (unit == item)
            {
                continue;
            }
            unit.m_Mode.selectedIndex = 0;
        }

        if (item != null)
        {
            if (!notclick || item.m_Mode.selectedIndex == 0)
                item.m_Mode.selectedIndex = item.m_Mode.selectedIndex == 1 ? 0 : 1;

            if (item.m_Mode.selectedIndex == 1)
            {
                UpdateGongData(item);
            }
        }
    }

    void UpdateGongData(UI_panel_Gong panel)
    {
        // m_lock 2 marks a hidden gong (see OnShowUpdate), and for it m_n48 stays hidden.
        panel.m_n48.visible = panel.m_lock.selectedIndex != 2;

        var gd = PracticeMgr.Instance.GetGongDef(panel.data as string);
        panel.m_desc.text = gd.Desc;
        var levels = gd.Stages;
        panel.m_stages.foldInvisibleItems = true;
        panel.m_n39.data = gd.Name;
        panel.m_n39.onClick.Add(OnSelectGong);
        // The choose button is usable only for gongs in the school's GongList (m_lock 0). Its data
        // carries the gong name for OnSelectGong.
        panel.m_n39.enabled = panel.m_lock.selectedIndex == 0;
        var c1 = GameUlt.HtmlString2Color("#6f905a");
        var c2 = GameUlt.HtmlString2Color("#dd7c35");
        #region base practice
        float[] def_values = new float[6];
        var db = gd.GetFiveBaseNeed();

        // A base requirement of -1 becomes 0.1 so the graph still shows a sliver; other needs are
        // divided by 10, so 7 becomes 0.7. Slot 5 is then fixed at 0.1.
        for (int i = 0; i < db.Length; i++)
        {
            if (db[i] == -1)
            {
                def_values[i] = 0.1f;
            }
            else
                def_values[i] = db[i] / 10f;
        }
        def_values[5] = 0.1f;
        this.ShowSODUnder(panel, def_values);
        // With an NPC, the same array is refilled with the NPC's five base properties divided by
        // 10. Slot 5 becomes potential × 15 / 100, so a potential of 4 gives 0.6.
        if (npc != null)
        {
            for (int i = 0; i < 5; i++)
            {
                var vl = npc.PropertyMgr.BaseData.GetValue((g_emNpcBasePropertyType)i);
                def_values[i] = vl / 10f;
            }
            float pot_base = npc.PropertyMgr.Practice.Potential * 15f;
            def_values[5] = pot_base / 100f;
            this.ShowSODNpc(panel, def_values);
            var ef = NpcPractice.GetFiveBaseEfficiency(gd, npc);
            // The efficiency is formatted as a percentage with no decimals, so 0.85 shows as 85%.
            panel.m_n40.text = string.Format(TFMgr.Get("匹配程度：{0:P0}"), ef); 
        }
        else
        {
            ShowSODNpc(panel, null);
        }

        #endregion

        for (int i = 0; i < panel.m_stages.numItems; i++)
        {
            var item = panel.m_stages.GetChildAt(i).asLabel;
            if (i == 0)
            {
                (item as UI_GongStateUnit2).m_NoLine.selectedIndex = 1;
            }
            // Stage rows beyond the definition's stage count are hidden. Visible titles shade from
            // the first colour to the second. With three stages the lerp factors are 0, 0.5 and 1.
            if (i < levels.Count)
            {
                item.visible = true;
                var lvd = levels[i];
                item.title = lvd.DisplayName;
                var color = UnityEngine.Color.Lerp(c1, c2, i * 1f / (levels.Count - 1));
                item.titleColor = color;
                // The tooltip starts with the centred stage name and its level text. The localized
                // bottleneck heading follows, then each neck in red. Any esoterica linked to the
                // necks are gathered into one block after the necks. A stage description, if any,
                // comes first.
                string lvdesc = string.Format("[align=center]{1}[color=#FF8211]({0})[/color][/align]", GameDefine.GongStageLevelTxt[GameDefine.GetGongStageLevel(lvd.Level)], lvd.DisplayName);
                lvdesc += TFMgr.Get("瓶颈\n");
                string txt = string.Empty;
                foreach (var nk in lvd.Necks)
                {
                    if (nk.Esoterocas != null)
                    {
                        foreach (var son in nk.Esoterocas)
                        {
                            var esdf = EsotericaMgr.Instance.GetSysEsoterica(son);
                            txt += "[align=center][" + esdf.DisplayName + "][/align]";
                        }
                    }
                    lvdesc += string.Format("[align=center][color=#ff0000]{0}[/color][/align]", nk.DisplayName);
                }
                if (!string.IsNullOrEmpty(txt))
                {
                    lvdesc += string.Format(TFMgr.Get("秘籍:\n[color=#483721]{0}[/color]\n"), txt);
                }
                if (string.IsNullOrEmpty(lvd.Desc))
                {
                    item.GetChild("title").tooltips = lvdesc;
                }
                else
                {
                    item.GetChild("title").tooltips = lvd.Desc + "\n\n" + lvdesc;
                }
            }
            else
            {
                item.visible = false;
            }
        }
        // m_Select switches the panel layout between the no-NPC view (0) and the NPC view (1).
        panel.m_Select.selectedIndex = npc == null ? 0 : 1;
        panel.m_n39.visible = this.CallBack != null;
    }

    void OnSelectGong(EventContext context)
    {
        string g_name = (string)(context.sender as GObject).data;
        var gd = PracticeMgr.Instance.GetGongDef(g_name);
        if (!string.IsNullOrEmpty(gd.SelectDesc))
        {
            // A gong with SelectDesc asks for confirmation first. Only the "1" result commits the
            // choice and hides the window, and declining leaves it open.
            Wnd_Message.Show(gd.SelectDesc, Wnd_MessageBasic.MessageType.OK_NO, (rs) =>
             {
                 if (rs == "1")
                 {
                     selectGong = g_name;
                     Hide();
                 }
             }, true, string.Format("《{0}》", gd.DisplayName));
        }
        else
        {
            selectGong = g_name;
            Hide();
        }
    }
    /// <summary>
    /// selected is the gong whose panel opens when the window shows. If the window closes with no
    /// pick, it is also what OnHide reports back.
    /// </summary>
    public void Select(Npc n, Action<string> cb = null, string selected = null, Action hide = null)
    {
        this.CloseCallBack = hide;
        this.CallBack = cb;
        npc = n;
        selectGong = selected;
        ShowOrUpdate();
    }
    /// <summary>
    /// Sort key: 0 for gongs in the school's GongList, 1 for other gongs with Hide &lt;= 0, and 2
    /// for the rest. Ascending sort therefore lists available gongs first, then locked ones, then
    /// hidden ones.
    /// </summary>
    int GetSortKValue(string name)
    {
        int c = 0;
        if (!SchoolMgr.Instance.GongList.Contains(name))
        {
            var gd = PracticeMgr.Instance.GetGongDef(name);
            if (gd.Hide <= 0)
            {
                c = 1;
            }
            else
            {
                c = 2;
            }
        }
        return c;
    }
    bool pause = false;
    protected override void OnShowUpdate(params object[] objs)
    {
        // The pause flag makes repeated ShowOrUpdate calls pause the game only once, and OnHide
        // resumes it only if this window paused it.
        if (!pause)
        {
            MainManager.Instance.Pause();
            pause = true;
        }
        var gas = PracticeMgr.Instance.GetAllGongName();
        gas.Sort((n1, n2) =>
        {
            return GetSortKValue(n1).CompareTo(GetSortKValue(n2));
        });
        UIInfo.m_list.RemoveChildrenToPool();
        UI_panel_Gong sel = null;
        foreach (var item in gas)
        {
            var k = PracticeMgr.Instance.GetGongDef(item);
            // Gongs with Hide equal to 3 are left out of the list entirely.
            if (k.Hide == 3)
            {
                continue;
            }
            var G = UIInfo.m_list.AddItemFromPool() as UI_panel_Gong;
            G.title = k.DisplayName;
            G.data = k.Name;
            if (k.Name == this.selectGong)
            {
                sel = G;
            }
            G.m_element.m_Fouls.selectedIndex = (int)k.ElementKind;
            // m_lock 1 shows a gong outside the GongList under its real name. m_lock 2 is used for
            // one with Hide > 0, and its title is replaced with a localized unknown label.
            if (!SchoolMgr.Instance.GongList.Contains(item))
            {
                if (k.Hide <= 0)
                {
                    G.m_lock.selectedIndex = 1;
                }
                else
                {
                    G.m_lock.selectedIndex = 2;
                    G.title = TFMgr.Get("未知");
                }
            }
            else
            {
                G.m_lock.selectedIndex = 0;
            }
            G.m_n0.onClick.Add(OnSelectGongUnit);
        }
        // Reopens the gong passed to Select, or collapses all panels when none matched.
        OnSelectItem(sel, true);
        GameWatch.Instance.PlayUIAudio("Sound/UI/Story");
    }
    Npc npc;
    protected override void OnHide()
    {
        // Runs on every close, including the close button, so the callback may receive the
        // preselected name or null instead of a fresh pick.
        if (CallBack != null)
        {
            this.CallBack(this.selectGong);
        }
        if (CloseCallBack != null)
        {
            CloseCallBack();
        }
        if (pause)
        {
            MainManager.Instance.Play();
            pause = false;
        }
    }
    string selectGong = string.Empty;
}
