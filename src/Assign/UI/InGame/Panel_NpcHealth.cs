/*
 * Lists an NPC's overall health and, for each damaged body part, either one "missing" line or one
 * line per damage with its progress. UpdateData sets the NPC and redraws, the update loop redraws
 * once per accumulated second, and OnHide clears the NPC, so later redraws show an empty panel
 * until UpdateData is called again.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//健康面板：角色的健康度和各部位的伤病(部位、伤病、程度)
public class Panel_NpcHealth : Panel_Base
{
    private UI_NpcHealthPanel Panel;
    private Npc npc;
    private float wait;

    public Panel_NpcHealth(UI_NpcHealthPanel p)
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
        // The list is rebuilt on every refresh; returning items to the pool first keeps repeated
        // refreshes from piling up entries.
        Panel.m_n1.RemoveChildrenToPool();
        if (npc == null)
        {
            Panel.m_state.text = string.Empty;
            return;
        }
        NpcBodyData body = npc.PropertyMgr.BodyData;
        // P0 formats a fraction as a whole percentage, so a HealthValue of 0.8 shows as 80
        // percent.
        Panel.m_state.text = string.Format(TFMgr.Get("健康:{0:P0}"), body.HealthValue);
        foreach (NpcBodyData.NpcBodyPart part in body.DamageParts)
        {
            // Uses the part's internal Name when it has no def or the def's DisplayName is empty.
            string partname = part.def != null && !string.IsNullOrEmpty(part.def.DisplayName) ? part.def.DisplayName : part.Name;
            // A removed part gets a single line, and its damages are not listed.
            if (part.IsRemoved)
            {
                GButton lost = Panel.m_n1.AddItemFromPool().asButton;
                lost.title = string.Format(TFMgr.Get("{0}:缺失"), partname);
                lost.tooltips = lost.title;
                continue;
            }
            foreach (NpcBodyData.NpcDamage damage in part.Damages)
            {
                GButton item = Panel.m_n1.AddItemFromPool().asButton;
                string dname = damage.def != null ? damage.def.DisplayName : damage.Name;
                // Progress also uses P0, so 0.35 shows as 35 percent; the tooltip uses the def's
                // Desc, or the name when there is no def.
                item.title = string.Format("{0}:{1} {2:P0}", partname, dname, damage.Progress);
                item.tooltips = damage.def != null ? damage.def.Desc : dname;
            }
        }
    }
}
