/*
 * Drives a FairyGUI list that shows a building's production queue and lets the player edit it.
 * OnUpdate sets numItems from the queue's count, which makes the list call RenderShowListItem for
 * each row to draw the icon, count, loop count, progress and material, and to attach handlers.
 * Each handler works out the queue index from the clicked row's position in m_list and calls the
 * matching ProduceMachine method. The shared loop popup depends on call order: LoopTask saves the
 * row index in OnLoopTaskIndex before showing the menu, and MenuItemCallback reads it later.
 * SetBuilding must be called before any row is rendered, because rendering dereferences Building.
 */
using System;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using static XiaWorld.BuildingProduce;
using XiaWorld.UI.InGame;

public class Panel_BuildingProduceList : Panel_Base
{
    private GList m_list;
    private XiaWorld.BuildingThing Building;

    /// <summary>
    /// Queue index of the row whose loop button last opened LoopMenu.
    /// </summary>
    int OnLoopTaskIndex;

    PopupMenu LoopMenu = new PopupMenu();

    public Panel_BuildingProduceList(GList list)
    {
        m_list = list;

        m_list.itemRenderer = RenderShowListItem;

        // Each menu item stores its loop count in data2, and MenuItemCallback passes that value
        // on: 10 and 50, then -1 for the third item and 0 for the last.
        LoopMenu.AddItem(TFMgr.Get("循环十次"), MenuItemCallback).data2 = 10;
        LoopMenu.AddItem(TFMgr.Get("循环五十次"), MenuItemCallback).data2 = 50;
        LoopMenu.AddItem(TFMgr.Get("无限循环"), MenuItemCallback).data2 = -1;
        LoopMenu.AddItem(TFMgr.Get("取消循环"), MenuItemCallback).data2 = 0;
    }

    private void RenderShowListItem(int index, GObject obj)
    {
        // The index is a position in m_lisProduceList, because OnUpdate sets numItems to that
        // list's count.
        UI_Bnt_ProduceItem bnt = (UI_Bnt_ProduceItem) obj;
        BuildingProduceData data = Building.ProduceMachine.m_lisProduceList[index];
        bnt.icon = data.thingDef.GetTexPath(0);
        bnt.m_icon.color = data.thingDef.Color;
        bnt.title = data.name;
        bnt.m_Element.visible = false;
        // Fractional counts round up, so a Count of 2.3 shows "X3". A count of zero or less shows
        // nothing.
        if (data.Count > 0)
        {
            bnt.m_count.text = "X" + Mathf.CeilToInt(data.Count);
        }
        else
        {
            bnt.m_count.text = string.Empty;
        }

        // The first row gets no move-up button.
        if (index >= 1)
        {
            bnt.m_Up.visible = true;
        } else
        {
            bnt.m_Up.visible = false;
        }

        // Any non-zero Loop value, including -1, marks the toggle selected and is shown as it is.
        // Zero shows a single space.
        bnt.m_Loop.selected = data.Loop != 0;
        if (data.Loop != 0)
            bnt.m_Loop.m_counttxt.text = data.Loop.ToString();
        else
            bnt.m_Loop.m_counttxt.text = " ";
        bnt.m_loading.fillAmount = data.progress;
        bnt.m_Del.SetSelectedPage("Yes");

        // Recycled rows are rendered many times, so the handler is removed before it is added
        // again, which keeps a single RemoveTask subscription.
        bnt.m_n14.onClick.Remove(RemoveTask);
        bnt.m_n14.onClick.Add(RemoveTask);
        bnt.m_Loop.onClick.Add(LoopTask);
        bnt.m_Up.onClick.Add(UpTask);
        string tip = data.thingDef.ThingName + "\n" + data.thingDef.Desc;
        // Materials can be picked only when the building's def has SelectProduceStuff > 0. In that
        // case right-clicking the row opens ChangeStuff. Otherwise the handler is removed, so a
        // recycled row does not keep it.
        if (Building.def.Building.SelectProduceStuff > 0)
        {
            if (data.StuffDef != null)
            {
                bnt.m_Stuff.icon = data.StuffDef.GetTexPath(0);
                bnt.m_Stuff.m_icon.color = data.StuffDef.Color;
            } else
            {
                // A task with no chosen StuffDef shows the generic icon.
                bnt.m_Stuff.icon = "res/Sprs/ui/icon_anything";
            }
            bnt.m_SelectStuff.SetSelectedPage("Yes");
            bnt.onRightClick.Remove(ChangeStuff);
            bnt.onRightClick.Add(ChangeStuff);
        } else
        {
            bnt.m_SelectStuff.SetSelectedPage("No");
            bnt.onRightClick.Remove(ChangeStuff);
        }

        // When Maker is above zero, the row stores the maker's ID in data and the building's ID in
        // data2. The hover handlers read these to draw a line between the two things.
        if (data.Maker > 0)
        {
            tip += "\n\n" + string.Format(TFMgr.Get("{0}指定"), ThingMgr.Instance.FindThingByID(data.Maker).GetName());
            bnt.data = data.Maker;
            bnt.data2 = Building.ID;
            bnt.onRollOver.Add(OnProduceBntTouchBegin);
            bnt.onRollOut.Add(OnProduceBntTouchEnd);
        } else
        {
            bnt.data = 0;
            bnt.data2 = 0;
            bnt.onRollOver.Remove(OnProduceBntTouchBegin);
            bnt.onRollOut.Remove(OnProduceBntTouchEnd);
        }

        bnt.tooltips = tip;
    }

    void LoopTask(EventContext context)
    {
        GButton bnt = (GButton) context.sender;
        // The loop, up and delete buttons sit inside the row item, so their parent's child index
        // is the queue index.
        int index = m_list.GetChildIndex(bnt.parent);
        OnLoopTaskIndex = index;
        LoopMenu.Show();
    }

    void UpTask(EventContext context)
    {
        GButton bnt = (GButton) context.sender;
        int index = m_list.GetChildIndex(bnt.parent);
        Building.ProduceMachine.UpTask(index);
    }

    private void MenuItemCallback(EventContext context)
    {
        // context.data is the menu item that was picked, and its data2 holds the loop count.
        GButton bnt = context.data as GButton;
        if (bnt == null)
            return;

        if (Building == null || Building.ProduceMachine == null)
            return;

        Building.ProduceMachine.LoopTask(OnLoopTaskIndex, (int)bnt.data2);
    }

    private void OnProduceBntTouchBegin(EventContext context)
    {
        GObject obj = context.sender as GObject;
        int makerid = (int) obj.data;
        int addid = (int) obj.data2;

        Npc npc = ThingMgr.Instance.FindThingByID(makerid) as Npc;
        // Line slot 998 is drawn from the maker NPC to the building. OnProduceBntTouchEnd and
        // RemoveTask reset the same slot with SetLine(998).
        MapRender.Instance.LineView.SetLineBegin(998, npc);
        MapRender.Instance.LineView.LinkTarget(ThingMgr.Instance.FindThingByID(addid), 998);
    }

    void OnProduceBntTouchEnd(EventContext context)
    {
        GObject obj = context.sender as GObject;
        int makerid = (int) obj.data;
        MapRender.Instance.LineView.SetLine(998);
    }

    void RemoveTask(EventContext context)
    {
        GButton bnt = (GButton) context.sender;
        int index = m_list.GetChildIndex(bnt.parent);

        // The task is removed from the machine first. A replay command is then recorded with the
        // building ID, the removed index and true.
        Building.ProduceMachine.RemoveTask(index);
        XiaWorld.ReplayCommandBuildingProduce cmd = new ReplayCommandBuildingProduce(Building.ID, index, true);
        XiaWorld.ReplayMgr.Instance.RecordCMD(cmd);
        // Resets the maker line, because the removed row may have been the one under the cursor.
        MapRender.Instance.LineView.SetLine(998);
    }

    void ChangeStuff(EventContext context)
    {
        UI_Bnt_ProduceItem bnt = context.sender as UI_Bnt_ProduceItem;
        // The sender here is the row itself, not a button inside it, so its own child index is the
        // queue index.
        int index = m_list.GetChildIndex(bnt);
        BuildingProduceData data = Building.ProduceMachine.m_lisProduceList[index];
        // The material can change only while progress is 0 and getting is false. Otherwise a
        // message is shown and nothing changes.
        if (data.progress == 0 && !data.getting)
        {
            // 弹出窗口选择
            Wnd_SelectStuff.Instance.Select(data.thingDef, (Def) =>
            {
                // Picking the material already set does nothing. A null pick clears StuffDef and
                // shows the generic icon. Any other pick updates the icon and StuffDef, and then
                // UpdateTaskBeg is called with the task.
                if (Def == data.StuffDef)
                {
                    return;
                }
                if (Def != null)
                {
                    bnt.m_Stuff.icon = Def.GetTexPath();
                    bnt.m_Stuff.m_icon.color = Def.Color;
                    data.StuffDef = Def;
                } else
                {
                    data.StuffDef = null;
                    bnt.m_Stuff.icon = "res/Sprs/ui/icon_anything";
                }
                Building.ProduceMachine.UpdateTaskBeg(data);
            });
        }
        else
        {
            Wnd_Message.Show(TFMgr.Get("正在进行中，不能修改原材料。"), 1);
        }
    }

    public void SetBuilding(BuildingThing bd)
    {
        Building = bd;
    }


    public override void OnShow(object[] objs = null)
    {

    }

    public override void OnHide()
    {

    }

    public override void OnUpdate(float dt)
    {
        if (Building != null)
        {
            // Setting numItems triggers row rendering, so the list follows the queue's current
            // length.
            m_list.numItems = Building.ProduceMachine.m_lisProduceList.Count;
        } else
        {
            m_list.numItems = 0;
        }


        if (m_list.numItems > 0)
        {
            // The gap shrinks as the queue grows. Lerp clamps its factor to [0, 1], so 10 items
            // gives 6 + (-36 × 0.5) = -12, and 20 or more items gives -30.
            m_list.columnGap = (int) Mathf.Lerp(6, -30, m_list.numItems / 20.0f);
            // Calls the renderer directly for the first row on every update, so that row's
            // progress fill and count are redrawn each time.
            m_list.itemRenderer(0, m_list.GetChildAt(0));
        }
    }
}
