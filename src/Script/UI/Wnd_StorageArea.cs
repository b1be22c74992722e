/*
 * A window for editing one AreaStorage's filters: element toggles, priority, an item rate range
 * set by two sliders, five quality checkboxes, and per-kind item label checkboxes. Select must set
 * the area before showing, because OnShowUpdate reads every setting from it. Element toggles and
 * priority are written to the area the moment they change. Label exclusions, the rate range and
 * the quality flags are written back only in OnHide, followed by area.CleanExcludeItems. OnUpdate
 * follows the map selection, moving to another area with the same def or hiding when the selection
 * goes elsewhere.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using UnityEngine;

public class Wnd_StorageArea : Window
{
    UI_WindowStorage UIInfo;
    AreaStorage area;
    GButton[] bnts;

    public static Wnd_StorageArea Instance => UILogicMgr.GetWindow<Wnd_StorageArea>();

    protected override void OnInit()
    {
        UIInfo = UI_WindowStorage.CreateInstance();
        this.contentPane = UIInfo;
        this.closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_rate.m_left.IntMode = true;
        UIInfo.m_rate.m_right.IntMode = true;
        // Both sliders share OnRangeChanged, which tells them apart by the slider's name.
        UIInfo.m_rate.m_left.onChanged.Add(OnRangeChanged);
        UIInfo.m_rate.m_right.onChanged.Add(OnRangeChanged);

        // Button i toggles area.IncludeElement[i], so the order of this array decides which
        // element flag each button controls.
        if (bnts == null)
            bnts = new GButton[]
            {
                UIInfo.m_n58, UIInfo.m_n43, UIInfo.m_n46, UIInfo.m_n49, UIInfo.m_n52,
                UIInfo.m_n55
            };
        for (var i = 0; i < bnts.Length; i++)
        {
            // The index is stored in data so one shared handler can find its element slot.
            bnts[i].data = i;
            bnts[i].onChanged.Add(context =>
            {
                var b = context.sender as GButton;
                area.IncludeElement[(int)b.data] = b.selected;
            });
        }
        UIInfo.m_Level.onClickItem.Add(context =>
        {
            var b = context.data as GButton;
            // Priority is parsed from the clicked button's text, so each level button's label must
            // be an integer.
            var v = int.Parse(b.text);
            area.Priority = v;
        });

        Center();
    }

    /// <summary>
    /// Each slider limits how far the other can move, so the left value cannot pass the right. Each
    /// label shows the value plus one: for example, a value of 2 is shown as 3.
    /// </summary>
    void OnRangeChanged(EventContext context)
    {
        var m_left = UIInfo.m_rate.m_left;
        var m_right = UIInfo.m_rate.m_right;
        var mode_slide = context.sender as GSlider;
        var left = mode_slide.name == "left";

        if (left)
        {
            // The left value becomes the right slider's lower bound.
            m_right.MoveRange.x = (float)mode_slide.value;
            UIInfo.m_n34.text = string.Format(TFMgr.Get("[{0:N0}阶"), Mathf.FloorToInt((float)mode_slide.value + 1));
            return;
        }

        // The right value becomes the left slider's upper bound.
        m_left.MoveRange.y = (float)mode_slide.value;
        UIInfo.m_n35.text = string.Format(TFMgr.Get("{0:N0}阶]"), Mathf.FloorToInt((float)mode_slide.value + 1));
    }

    void OnClickItem(EventContext context)
    {
    }

    /// <summary>
    /// The area is assigned before ShowOrUpdate because OnShowUpdate reads its fields.
    /// </summary>
    public void Select(AreaStorage a)
    {
        area = a;
        ShowOrUpdate();
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        var lisname = new[]
        {
            TFMgr.Get("杂项"),
            TFMgr.Get("材料"),
            TFMgr.Get("装备"),
            TFMgr.Get("消耗"),
            TFMgr.Get("修炼")
        };
        // The group children and the lisname entries are indexed by the kind's integer value, up
        // to 4.
        for (var i = g_emItemKind.None; (int)i < 5; i++)
        {
            var group = UIInfo.m_n25.GetChildAt((int)i) as UI_Item_Storage;
            group.m_title.data = (int)i;
            group.m_title.onClick.Add(context =>
            {
                var box = context.sender as UI_Checkbox;
                AllSelect((g_emItemKind)box.data, box.selected);
            });
            group.title = lisname[(int)i];
            // The label checkboxes are rebuilt from the pool on every show.
            group.m_n17.RemoveChildrenToPool();
            var lablelist = GameDefine.ItemKindLinkLables[i];
            // The group checkbox starts checked and is cleared below if any of its labels is
            // excluded.
            group.m_title.selected = true;
            for (var index = 0; index < lablelist.Count; index++)
            {
                var temp = lablelist[index];
                var item = group.m_n17.AddItemFromPool() as UI_Checkbox;
                item.title = GameDefine.GetItemLalbeName(temp);
                item.data = (int)temp;
                // Unchecking a single label clears the group checkbox, but checking it again does
                // not set the group checkbox back.
                item.onClick.Add(context =>
                {
                    var box = context.sender as UI_Checkbox;
                    if (!box.selected)
                        group.m_title.selected = false;
                });
                if (area.ExcludeItemLable.Contains((int)temp))
                {
                    item.selected = false;
                    group.m_title.selected = false;
                    continue;
                }
                item.selected = true;
            }
        }

        for (var i = 0; i < bnts.Length; i++) bnts[i].selected = area.IncludeElement[i];

        UIInfo.m_Level.selectedIndex = area.Priority;

        // The right slider holds y minus one, and OnHide adds the one back. For example, y = 5
        // gives slider value 4, which is saved as floor(4) + 1 = 5.
        UIInfo.m_rate.m_left.value = area.IncludeItemRate.x;
        UIInfo.m_rate.m_right.value = area.IncludeItemRate.y - 1;
        // The handlers are invoked directly so the MoveRange limits and labels match the loaded
        // values.
        UIInfo.m_rate.m_left.onChanged.Call();
        UIInfo.m_rate.m_right.onChanged.Call();

        UIInfo.m_nq0.selected = area.IncludeItemQ[0];
        UIInfo.m_nq1.selected = area.IncludeItemQ[1];
        UIInfo.m_nq2.selected = area.IncludeItemQ[2];
        UIInfo.m_nq3.selected = area.IncludeItemQ[3];
        UIInfo.m_nq4.selected = area.IncludeItemQ[4];
    }

    /// <summary>
    /// The bar starts at the centre of the left grip and spans the distance between the two grips.
    /// For example, with grips at x 10 and 60 and a width of 20, the bar gets x 30 and width 50.
    /// </summary>
    void UpdateRangeView()
    {
        var m_left = UIInfo.m_rate.m_left;
        var m_right = UIInfo.m_rate.m_right;
        var size = m_left.m_grip.width / 2;
        UIInfo.m_rate.m_bar.x = m_left.m_grip.x + size;
        UIInfo.m_rate.m_bar.width = m_right.m_grip.x - m_left.m_grip.x;
    }

    void AllSelect(g_emItemKind k, bool v)
    {
        var group = UIInfo.m_n25.GetChildAt((int)k) as UI_Item_Storage;
        if (v)
            group.m_n17.SelectAll();
        else
            group.m_n17.SelectNone();
    }

    protected override void OnHide()
    {
        base.OnHide();
        // Exclusions are cleared first. If the area has no grids, the method returns here, leaving
        // the exclusions empty and the other settings unsaved.
        area.ExcludeItemLable.Clear();
        if (area.m_lisGrids.Count == 0)
            return;

        for (var i = g_emItemKind.None; (int)i < 5; i++)
        {
            var group = UIInfo.m_n25.GetChildAt((int)i) as UI_Item_Storage;
            foreach (var child in group.m_n17.GetChildren())
            {
                var box = child as UI_Checkbox;
                // Every unchecked label in every group becomes an exclusion.
                if (!box.selected) area.ExcludeItemLable.Add((int)box.data);
            }
        }

        area.IncludeItemRate.x = Mathf.FloorToInt((float)UIInfo.m_rate.m_left.value);
        area.IncludeItemRate.y = Mathf.FloorToInt((float)UIInfo.m_rate.m_right.value + 1);

        area.IncludeItemQ[0] = UIInfo.m_nq0.selected;
        area.IncludeItemQ[1] = UIInfo.m_nq1.selected;
        area.IncludeItemQ[2] = UIInfo.m_nq2.selected;
        area.IncludeItemQ[3] = UIInfo.m_nq3.selected;
        area.IncludeItemQ[4] = UIInfo.m_nq4.selected;

        // This runs after all filters are written, so it sees the new settings.
        area.CleanExcludeItems(false);
    }

    protected override void OnUpdate()
    {
        if (UILogicMode_Select.Instance.CurSelectArea != area)
        {
            // If the new selection is another area with the same def, the window switches to it;
            // any other change closes the window.
            if (UILogicMode_Select.Instance.CurSelectArea != null &&
                UILogicMode_Select.Instance.CurSelectArea.def == area.def)
            {
                Hide();
                Select((AreaStorage)UILogicMode_Select.Instance.CurSelectArea);
            }
            else
            {
                Hide();
            }
        }
        UpdateRangeView();
        base.OnUpdate();
    }
}
