/*
 * Lists the warehouse count for every item type with a positive first count and a known item def.
 * It refreshes on show and once per accumulated second. Entries are reused by position and surplus
 * ones go back to the pool, so the list is not cleared on each pass.
 */
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//资源面板：仓库里每种物品的数量，每秒刷新
public class Panel_ResTree : Panel_Base
{
    private UI_panel_Res Panel;
    private float wait;

    public Panel_ResTree(UI_panel_Res p)
    {
        Panel = p;
    }

    public void Init()
    {
        // Empties the list and resets the timer; the next refresh repopulates it.
        Panel.m_n76.RemoveChildrenToPool();
        wait = 0;
    }

    public override void OnShow(object[] objs = null)
    {
        Refresh();
    }

    public override void OnUpdate(float dt)
    {
        wait += dt;
        if (wait < 1f)
            return;
        wait = 0;
        Refresh();
    }

    private void Refresh()
    {
        if (World.Instance == null || World.Instance.Warehouse == null)
            return;
        int index = 0;
        foreach (KeyValuePair<string, int[]> res in World.Instance.Warehouse.m_mapItemsAtGround)
        {
            // Only the first element of the count array is shown, and types at 0 or below are left
            // out.
            if (res.Value[0] <= 0)
                continue;
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, res.Key);
            if (def == null)
                continue;
            // Reuses the entry already at this position, otherwise takes a new one from the pool.
            GButton item = index < Panel.m_n76.numChildren ? Panel.m_n76.GetChildAt(index).asButton : Panel.m_n76.AddItemFromPool().asButton;
            item.title = string.Format("{0} {1}", def.ThingName, res.Value[0]);
            item.icon = def.GetTexPath(0);
            item.tooltips = def.Desc;
            index++;
        }
        // Trims leftovers from a longer earlier list: 12 entries before and 9 now removes the last
        // 3.
        while (Panel.m_n76.numChildren > index)
            Panel.m_n76.RemoveChildToPoolAt(Panel.m_n76.numChildren - 1);
    }
}
