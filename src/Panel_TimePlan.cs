/*
 * Shows and edits the school's 24-slot daily schedule held by SchoolMgr. OnShow copies each hour's
 * plan kind into a list of labels. Clicking a label opens a shared popup of four kinds, and the
 * chosen kind is written only to that label. OnHide writes every label back through SetPlan and
 * records the whole schedule as a replay command. Slot i stands for hour i+1, with the last slot
 * wrapping to hour 0.
 */
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using DG.Tweening;

public class Panel_TimePlan : Panel_Base
{
    private UI_Panel_TimePlan Panel;
    private UI_pop_selectTimePlan SelectPop;
    public Panel_TimePlan(UI_Panel_TimePlan p)
    {
        Panel = p;
    }
    public override void OnShow(object[] objs = null)
    {
        g_emTimePlanning[] plans = SchoolMgr.Instance.TimePlanning;
        Panel.m_n25.onClickItem.Add(OnClickLable);
        // Slot 23 is captioned 24 but reads plans[0], so the list runs from hour 1 through
        // midnight.
        for (int i = 0; i < 24; i++)
        {
            int j = i + 1;
            if (j == 24)
                j = 0;

            g_emTimePlanning plan = plans[j];

            UI_TimePlanLable lable = Panel.m_n25.GetChildAt(i) as UI_TimePlanLable;
            lable.m_Kind.selectedIndex = (int)plan;
            lable.m_n112.text = (i + 1).ToString();
        }
    }

    private void OnClickLable(EventContext context)
    {
        UI_TimePlanLable lable = (UI_TimePlanLable)context.data;
        int index = Panel.m_n25.GetChildIndex(lable);
        // The popup is built once and reused; its four entries get kind indices 0 to 3, matching
        // the cast of selectedIndex to the plan enum elsewhere.
        if(SelectPop == null)
        {
            SelectPop = UI_pop_selectTimePlan.CreateInstance();
            for(int i = 0; i < 4; i++)
            {
                UI_TimePlanLable templable = SelectPop.m_n27.GetChildAt(i) as UI_TimePlanLable;
                templable.m_Kind.selectedIndex = i;
            }
            SelectPop.m_n27.onClickItem.Add(OnClickSelectLable);
        }

        g_emTimePlanning[] plans = SchoolMgr.Instance.TimePlanning;
        // The clicked slot's index rides on the popup's data, so OnClickSelectLable knows which
        // label to change.
        SelectPop.data = index;
        SelectPop.m_n27.ClearSelection();
        SelectPop.m_n27.AddSelection(lable.m_Kind.selectedIndex, false);
        GRoot.inst.ShowPopup(SelectPop);
    }

    private void OnClickSelectLable(EventContext context)
    {
        UI_TimePlanLable lable = Panel.m_n25.GetChildAt((int)SelectPop.data) as UI_TimePlanLable;
        lable.m_Kind.selectedIndex = SelectPop.m_n27.selectedIndex;

        GRoot.inst.HidePopup();
    }
    public override void OnHide()
    {
        g_emTimePlanning[] plans = new g_emTimePlanning[24];
        for (int i = 0; i < 24; i++)
        {
            UI_TimePlanLable lable = Panel.m_n25.GetChildAt(i) as UI_TimePlanLable;
            int hour = i + 1;
            if (hour == 24) hour = 0;
            SchoolMgr.Instance.SetPlan(hour, (g_emTimePlanning)lable.m_Kind.selectedIndex);
            // The same hour mapping as OnShow places each kind in the array handed to the replay
            // command.
            plans[hour] = (g_emTimePlanning)lable.m_Kind.selectedIndex;
        }

        ReplayMgr.Instance.RecordCMD(new ReplayCommandSchoolPlan(plans, SchoolMgr.Instance.FoodIndex, SchoolMgr.Instance.AutoCook));
    }

    public override void OnUpdate(float dt)
    {
        // The one-hour shift matches the slot offset; for example, DayHour 0.5 gives -0.5, which
        // wraps to 23.5, so both bars read about 97.9.
        float hour = World.Instance.DayHour - 1;
        if (hour < 0)
            hour += 24;

        Panel.m_n26.value = hour / 24 * 100;
        Panel.m_n27.value = hour / 24 * 100;
    }
}
