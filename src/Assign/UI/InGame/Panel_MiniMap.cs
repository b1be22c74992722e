/*
 * Places one minimap marker per NPC at its grid position, refreshing at most every half second.
 * Markers are kept by NPC ID, so each NPC reuses its marker across refreshes until RemoveNpc
 * disposes of it.
 */
using System.Collections.Generic;
using XiaWorld;
using XiaWorld.UI.InGame;

//小地图面板：按地图上角色的位置摆放他们的标记(本门的和外人的)，角色离开时撤掉
public class Panel_MiniMap : Panel_Base
{
    private UI_MiniMap Panel;
    private Dictionary<int, UI_mini_npc> npcs = new Dictionary<int, UI_mini_npc>();
    private float wait;

    public Panel_MiniMap(UI_MiniMap p)
    {
        Panel = p;
    }

    public override void OnUpdate(float dt)
    {
        // After a refresh, wait is reset to 0.5, so positions update about twice a second whatever
        // the frame rate.
        wait -= dt;
        if (wait > 0)
            return;
        wait = 0.5f;
        int size = GridMgr.Inst.Size;
        if (size <= 0)
            return;
        // Pixel size of one grid cell, with the same grid size used for both axes: a
        // 200-pixel-wide area over a 100-cell grid gives 2 pixels per column.
        float sx = Panel.m_n102.width / size;
        float sy = Panel.m_n102.height / size;
        foreach (Npc npc in ThingMgr.Instance.NpcList)
        {
            UI_mini_npc icon;
            if (!npcs.TryGetValue(npc.ID, out icon))
            {
                icon = UI_mini_npc.CreateInstance();
                icon.touchable = false;
                Panel.AddChild(icon);
                npcs[npc.ID] = icon;
            }
            // Mode 0 marks the player's own NPCs, mode 1 everyone else.
            icon.m_Mode.selectedIndex = npc.IsPlayerThing ? 0 : 1;
            int x, y;
            GridMgr.Inst.Key2P(npc.Key, out x, out y);
            // Grid rows are flipped for the UI: with size 100, row 0 is drawn at slot 99 and row
            // 99 at slot 0.
            icon.SetXY(Panel.m_n102.x + x * sx, Panel.m_n102.y + (size - 1 - y) * sy);
        }
    }

    public void RemoveNpc(int id)
    {
        UI_mini_npc icon;
        if (npcs.TryGetValue(id, out icon))
        {
            npcs.Remove(id);
            icon.Dispose();
        }
    }
}
