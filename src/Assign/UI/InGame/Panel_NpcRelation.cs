/*
 * Shows how much one NPC favours another, as a text line, a bar and one line per favour label. The
 * bar's maximum is 200, and favour v is drawn at v + 100, so zero favour sits in the middle. It
 * redraws on UpdateData, on show and once per accumulated second.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//关系面板：角色对选中的另一个角色的好感度和好感来由
public class Panel_NpcRelation : Panel_Base
{
    public UI_Panel_NpcFavour Panel;
    private Npc npc;
    private Npc other;
    private float wait;

    public Panel_NpcRelation(UI_Panel_NpcFavour p)
    {
        Panel = p;
        // With the +100 shift, favour from -100 to 100 spans the full bar.
        Panel.m_value.max = 200;
    }

    public void UpdateData(Npc n, Npc him)
    {
        npc = n;
        other = him;
        Refresh();
    }

    public override void OnShow(object[] objs = null)
    {
        Refresh();
    }

    public override void OnHide()
    {
        npc = null;
        other = null;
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
        Panel.m_lables.RemoveChildrenToPool();
        if (npc == null || other == null)
        {
            Panel.m_name.text = string.Empty;
            // With no pair selected, the bar rests at the middle, the same as zero favour.
            Panel.m_value.value = 100;
            return;
        }
        NpcRelation.NpcRelationData data = npc.PropertyMgr.RelationData.GetRelationData(other);
        // A missing relation record counts as zero favour, and no labels are listed.
        float v = data != null ? data.Value : 0f;
        Panel.m_name.text = string.Format(TFMgr.Get("{0}对{1}的好感:{2:N0}"), npc.GetName(), other.GetName(), v);
        // For example, favour -30 sets the bar to 70.
        Panel.m_value.value = v + 100f;
        if (data == null)
            return;
        foreach (NpcRelation.NpcRelationData.FavourLable lable in data.Lables)
        {
            GButton item = Panel.m_lables.AddItemFromPool().asButton;
            item.title = string.Format("{0} {1}{2:N0}", lable.GetName(), lable.Value >= 0 ? "+" : string.Empty, lable.Value);
            item.tooltips = item.title;
        }
    }
}
