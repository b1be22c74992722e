/*
 * Shows an NPC's real mood value and one line per non-empty mood group, with the group's stack
 * count and combined value. It redraws on UpdateData, on show and once per accumulated second;
 * OnHide clears the NPC.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

//情绪面板：角色的情绪值和每组情绪(名字、叠加、数值、说明)
public class Panel_NpcMood : Panel_Base
{
    private UI_Panel_NpcMood Panel;
    private Npc npc;
    private float wait;

    public Panel_NpcMood(UI_Panel_NpcMood p)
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
        Panel.m_n1.RemoveChildrenToPool();
        if (npc == null)
        {
            Panel.m_value.text = string.Empty;
            return;
        }
        NpcMoodMgr moods = npc.PropertyMgr.MoodData;
        Panel.m_value.text = string.Format(TFMgr.Get("情绪:{0:N0}"), moods.RealMoodValue);
        // Groups with no entries are skipped.
        foreach (KeyValuePair<string, List<NpcMoodMgr.NpcMood>> group in moods.MoodList)
        {
            if (group.Value.Count == 0)
                continue;
            // The name, description and extra text all come from the group's first entry.
            NpcMoodMgr.NpcMood mood = group.Value[0];
            //同组叠加的情绪按叠加衰减计值
            float v = 0;
            // Entry i is scaled by its own def's StackRatio to the power i: two entries of value
            // 10 with ratio 0.5 give 10 + 10 * 0.5 = 15.
            for (int i = 0; i < group.Value.Count; i++)
                v += group.Value[i].def.Value * Mathf.Pow(group.Value[i].def.StackRatio, i);
            GButton item = Panel.m_n1.AddItemFromPool().asButton;
            // Adds "xN" only when more than one entry is stacked, and a "+" for values of 0 and
            // above, since N0 already prints the minus sign.
            item.title = string.Format("{0}{1} {2}{3:N0}", mood.def.DisplayName, group.Value.Count > 1 ? "x" + group.Value.Count : string.Empty, v >= 0 ? "+" : string.Empty, v);
            item.tooltips = string.IsNullOrEmpty(mood.ExDesc) ? mood.def.Desc : mood.def.Desc + "\n" + mood.ExDesc;
        }
    }
}
