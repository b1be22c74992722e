/*
 * Shows a modal list of caller-supplied strings and reports which ones the player picked as
 * indices into that string list. Select stores the options, limits and callbacks, then
 * ShowOrUpdate rebuilds the list in OnShowUpdate. OnListClick keeps the count label and confirm
 * button in step with the selection. The confirm button sets called before invoking CallBack with
 * the chosen indices. OnHide then sends null to CallBack if the window was closed any other way,
 * so the caller always hears back once per showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using XiaWorld.UI.InGame;

public class Wnd_SelectCommon : FairyGUI.Window
{
    private UI_WindowSelectCommon UIInfo;
    private Action<List<int>> CallBack;
    public static Wnd_SelectCommon Instance => XiaWorld.UILogicMgr.GetWindow<Wnd_SelectCommon>();
    int MinCount;
    int MaxCount;
    protected override void OnInit()
    {
        this.UIInfo = UI_WindowSelectCommon.CreateInstance();
        contentPane = this.UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        // Every item click goes through OnListClick, which may undo or narrow the selection
        // FairyGUI has just applied.
        UIInfo.m_n25.onClickItem.Add(OnListClick);
        // Each button's data holds the original index into the names list, so the callback gets
        // positions in names even when Condition skipped some entries.
        UIInfo.m_n27.onClick.Add(() =>
        {
            if (CallBack != null)
            {
                var selected = UIInfo.m_n25.GetSelection();
                List<int> nds = new List<int>();
                foreach (var i in selected)
                {
                    var btn = UIInfo.m_n25.GetChildAt(i).asButton;
                    if (nds == null)
                    {
                        nds = new List<int>();
                    }
                    nds.Add((int)btn.data);
                }
                // Set before the callback and Hide, so that OnHide does not send null on top of
                // the real result.
                called = true;
                CallBack(nds);
            }
            Hide();
        });
        modal = true;

        Center();

    }

    /// <summary>
    /// A null context only refreshes the counter, as OnShowUpdate does after building the list. A
    /// click on a grayed item drops its selection and returns early, leaving the label as it was.
    /// </summary>
    void OnListClick(EventContext context)
    {
        if (context != null)
        {
            var btn = context.data as GObject;
            int index = UIInfo.m_n25.GetChildIndex(btn);
            if (btn.grayed)
            {
                UIInfo.m_n25.RemoveSelection(index);
                return;
            }
            // With MaxCount 1, a click that left the item selected clears every other selection
            // and keeps just that one. A click that deselected it clears everything.
            if (MaxCount == 1)
            {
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
        }
        var count = UIInfo.m_n25.GetSelection().Count;
        // Confirm is enabled only while the count lies within the limits. For example, with
        // MinCount 1, MaxCount 3 and two picks, the label reads "2/(1-3)" and the button is
        // enabled.
        UIInfo.m_n27.enabled = count >= MinCount && count <= MaxCount;
        UIInfo.m_n34.text = string.Format("{0}/({1}-{2})", count, MinCount, MaxCount);
    }

    List<int> selectd;
    List<string> selectlist;
    Func<int, bool> Condition;
    List<bool> enables;
    List<string> tips;
    Action<UI_NormlSelectItem, int> RenderFunc;
    /// <summary>
    /// The optional lists _tips and _enable, and selected, are all indexed by position in names, so
    /// the first two must be at least as long as names. An empty t is replaced with a localized
    /// default prompt.
    /// </summary>
    public void Select(List<string> names, Action<List<int>> cb, int mincount = 1, int maxcount = 1, List<int> selected = null, Func<int, bool> con = null, List<string> _tips = null, List<bool> _enable = null, string t = "", System.Action<UI_NormlSelectItem, int> RenderItem = null)
    {
        if (string.IsNullOrEmpty(t))
        {
            t = TFMgr.Get("请选择");
        }
        this.MinCount = mincount;
        this.MaxCount = maxcount;
        this.CallBack = cb;
        selectlist = names;
        this.Condition = con;
        selectd = selected;
        tips = _tips;
        enables = _enable;
        this.RenderFunc = RenderItem;
        title = t;
        ShowOrUpdate();
    }
    string title;
    bool called = false;
    protected override void OnShowUpdate(params object[] objs)
    {
        called = false;
        // Single selection mode is used only when both limits are 1. Any other range allows
        // multiple picks.
        if (MinCount == 1 && MaxCount == 1)
        {
            UIInfo.m_n25.selectionMode = ListSelectionMode.Single;
        }
        else
        {
            UIInfo.m_n25.selectionMode = ListSelectionMode.Multiple;
        }
        BringToFront();
        UIInfo.m_frame.title = title;
        UIInfo.m_n25.RemoveChildrenToPool();

        for (int i = 0; i < selectlist.Count; i++)
        {
            string str = selectlist[i];
            // Condition receives the index into names, not the string, and entries it rejects get
            // no list item.
            if (Condition != null && !Condition(i))
            {
                continue;
            }

            var Item = UIInfo.m_n25.AddItemFromPool() as UI_NormlSelectItem;
            Item.title = str;
            Item.data = i;
            if (tips != null)
            {
                Item.tooltips = tips[i];
            }
            else
            {
                Item.tooltips = null;
            }
            if (enables != null)
            {
                Item.grayed = !enables[i];
            }
            else
            {
                Item.grayed = false;
            }
            Item.m_element.m_Fouls.selectedIndex = 0;
            if (RenderFunc != null)
            {
                RenderFunc(Item, i);
            }
            else
            {
                Item.icon = "res/Sprs/object/object_HULUdanyao01";
                Item.m_icon.color = UnityEngine.Color.white;
                Item.m_element.m_Fouls.selectedIndex = 0;
            }

            // The element badge shows only if RenderFunc set m_Fouls to a nonzero index. The
            // default branch leaves it at 0, so the badge is hidden.
            Item.m_element.visible = Item.m_element.m_Fouls.selectedIndex != 0;
            if (selectd != null && selectd.Contains(i))
            {
                // Pre-selected entries are selected with scroll-into-view, so a pre-selection
                // further down the list is brought into sight.
                UIInfo.m_n25.AddSelection(UIInfo.m_n25.GetChildIndex(Item), true);
            }
        }

        OnListClick(null);
    }
    protected override void OnHide()
    {
        // Reports null when the window closes without the confirm button, for example through the
        // frame's close button.
        if (!called)
        {
            if (CallBack != null)
            {
                CallBack(null);
            }
        }
    }
}
