/*
 * Shows the items the selected building's produce machine can make, and queues one by its def name
 * when its entry is clicked. OnShowUpdate reads the current selection and rebuilds the list from
 * the machine's menu, hiding the window if that selection has no produce machine. OnUpdate hides
 * it once the selection moves to another thing.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//建筑的生产面板：列出选中的建筑能做的东西，点一项就加进它的生产队列
public class Wnd_BuildingProduce : Window
{
    public UI_WindowBuildingProduce UIInfo;
    BuildingThing building;
    public static Wnd_BuildingProduce Instance { get { return UILogicMgr.GetWindow<Wnd_BuildingProduce>(); } }

    protected override void OnInit()
    {
        UIInfo = UI_WindowBuildingProduce.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_SelectList.onClickItem.Add(OnClickItem);
        Center();
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        building = UILogicMode_Select.Instance.CurSelectThing as BuildingThing;
        if (building == null || building.ProduceMachine == null)
        {
            Hide();
            return;
        }
        UIInfo.m_frame.title = building.GetName();
        // Old entries go back to the pool before refilling, so showing the window again does not
        // stack them.
        UIInfo.m_SelectList.RemoveChildrenToPool();
        foreach (BuildingProduceMenuData menu in building.ProduceMachine.m_lisProduceMenu)
        {
            ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, menu.ThingDef);
            if (def == null)
                continue;
            UI_BuildingProduceBnt bnt = UIInfo.m_SelectList.AddItemFromPool() as UI_BuildingProduceBnt;
            // A count of 3 on an item named "X" shows "Xx3"; a count of 1 shows just "X".
            bnt.title = menu.Count > 1 ? string.Format("{0}x{1}", def.ThingName, menu.Count) : def.ThingName;
            bnt.icon = def.GetTexPath(0);
            bnt.m_icon.color = def.Color;
            bnt.tooltips = def.Desc;
            // OnClickItem reads this def name back and passes it to AddTask.
            bnt.data = menu.ThingDef;
        }
    }

    protected override void OnUpdate()
    {
        if (building != null && UILogicMode_Select.Instance.CurSelectThing != building)
            Hide();
    }

    void OnClickItem(EventContext context)
    {
        string name = (context.data as GObject).data as string;
        if (building != null && building.ProduceMachine != null)
            building.ProduceMachine.AddTask(name);
    }
}
