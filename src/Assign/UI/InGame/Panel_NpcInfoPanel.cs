/*
 * Shows one line per base property of the NPC given to UpdateData, with the value to one decimal.
 * It redraws only on UpdateData and OnShow, with no timed refresh.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//属性面板：角色的基础属性(感知、体魄、魅力、智力、运气)
public class Panel_NpcInfoPanel : Panel_Base
{
    private UI_panel_NpcInfo Panel;
    private Npc npc;

    public Panel_NpcInfoPanel(UI_panel_NpcInfo p)
    {
        Panel = p;
    }

    public void UpdateData(Npc n)
    {
        npc = n;
        Refresh();
    }

    public override void OnShow(object[] objs = null)
    {
        Refresh();
    }

    public override void OnHide()
    {
        npc = null;
    }

    private void Refresh()
    {
        Panel.m_n1.RemoveChildrenToPool();
        if (npc == null)
            return;
        // Walks the enum values from Perception to Luck inclusive by number, which relies on them
        // being contiguous; any value numbered between them is listed too.
        for (int i = (int)g_emNpcBasePropertyType.Perception; i <= (int)g_emNpcBasePropertyType.Luck; i++)
        {
            g_emNpcBasePropertyType type = (g_emNpcBasePropertyType)i;
            GButton item = Panel.m_n1.AddItemFromPool().asButton;
            item.title = string.Format("{0}:{1:F1}", GameDefine.GetBasePropertyName(type), npc.PropertyMgr.BaseData.GetValue(type));
            item.tooltips = item.title;
        }
    }
}
