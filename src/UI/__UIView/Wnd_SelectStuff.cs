/*
 * Shows a popup menu listing the materials that can be used to make a given ThingDef and returns
 * the chosen material definition. Row 0 is always an "any" entry that reports null. Row n maps to
 * SelectDefs[n - 1], which OnShowUpdate fetches from the warehouse. The list is virtual, so
 * RenderSelectListItem fills rows on demand based on numItems. Clicking a row invokes CallBack and
 * then hides the popup.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_SelectStuff : FairyGUI.Window
{
    UI_SelectStuffPopupMenu UIInfo;
    private Action<ThingDef> CallBack;
    public static Wnd_SelectStuff Instance => XiaWorld.UILogicMgr.GetWindow<Wnd_SelectStuff>();
    protected override void OnInit()
    {
        this.UIInfo = UI_SelectStuffPopupMenu.CreateInstance();
        contentPane = UIInfo;
        UIInfo.m_list.onClickItem.Add(__clickSelectItem);
        UIInfo.m_list.itemRenderer = RenderSelectListItem;
        // The virtual list starts empty; OnShowUpdate sets the real row count once the material
        // list is known.
        UIInfo.m_list.numItems = 0;
    }
    ThingDef thingDef;
    public void Select(ThingDef def, Action<ThingDef> cb)
    {
        CallBack = cb;
        thingDef = def;
        ShowOrUpdate();
    }
    List<ThingDef> SelectDefs = new List<ThingDef>();
    void RenderSelectListItem(int index, GObject obj)
    {
        UI_SelectStuffPopupMenu_item item = (UI_SelectStuffPopupMenu_item)obj;
        if (index == 0)
        {
            item.icon = "res/Sprs/ui/icon_anything";
            item.title = TFMgr.Get("任 意"); ;
            return;
        }
        var libdef = SelectDefs[index - 1];
        item.icon = libdef.GetTexPath();
        item.m_icon.color = libdef.Color;
        // The title shows the material name and the quantity needed, computed from the item's or
        // building's base CostStuffCount through the material's own GetCostCount when it has
        // BeMaterial. When thingDef is both an item and a building, the building line runs second
        // and its title wins.
        if (thingDef.Item != null)
        {
            item.title = libdef.ThingName + "×" + (libdef.Item.BeMaterial != null ? libdef.Item.BeMaterial.GetCostCount(thingDef.Item.BeMade.CostStuffCount) : thingDef.Item.BeMade.CostStuffCount);
        }
        if (thingDef.Building != null)
        {
            item.title = libdef.ThingName + "×" + (libdef.Item.BeMaterial != null ? libdef.Item.BeMaterial.GetCostCount(thingDef.Building.BeMade.CostStuffCount) : thingDef.Building.BeMade.CostStuffCount);
        }
        item.tooltips = libdef.Desc;
    }
    void __clickSelectItem(EventContext context)
    {
        var btn = (GButton)context.data;
        int index = UIInfo.m_list.GetChildIndex(btn);
        // Row 0 is the "any" entry and reports null to the caller.
        if (index == 0)
        {
            CallBack(null);
            Hide();
            return;
        }
        var def = SelectDefs[index - 1];
        CallBack(def);
        Hide();
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        SelectDefs = WorldMgr.Instance.curWorld.Warehouse.FindMadeItemDefByThingDef(thingDef);
        // When the warehouse lookup returns null, only the "any" row is shown.
        if (SelectDefs != null)
        {
            UIInfo.m_list.numItems = SelectDefs.Count + 1;
        }
        else
        {
            UIInfo.m_list.numItems = 1;
        }
        // The content pane is shown as a GRoot popup. OnHide closes that popup before running the
        // base hide logic.
        GRoot.inst.ShowPopup(contentPane);
    }
    protected override void OnHide()
    {
        GRoot.inst.HidePopup(contentPane);
        base.OnHide();
    }
    private void UpdateData()
    {

    }
    protected override void OnUpdate()
    {
        base.OnUpdate();
    }
}
