/*
 * Drives a floating info panel for either a thing or an area, showing a title, build progress and
 * position. CheckShow decides visibility. Show creates the UI_ThingHUD on first use and adds it to
 * GRoot, and Update copies the title, progress and position into it. Hide only toggles visibility,
 * while Dispose destroys the UI, so the next Show builds a new one.
 */
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// 物体或区域头顶的信息条（名字、建造进度），挂在世界层上
/// </summary>
public class ThingHUD
{
    public Thing thing { get; private set; }
    public AreaBase area { get; private set; }
    public UI_ThingHUD UI { get; private set; }
    public bool Showing { get; private set; }
    public string Title { get; private set; }
    public float Progress { get; private set; }

    public ThingHUD(Thing t = null, AreaBase a = null)
    {
        thing = t;
        area = a;
    }

    /// <summary>
    /// 物体还在地上（区域还有格子）且不在迷雾里时显示
    /// </summary>
    public bool CheckShow()
    {
        if (thing != null)
        {
            // Only valid, unhidden things on the ground qualify. Without a World instance the fog
            // check is skipped and the HUD shows.
            if (!thing.IsValid || !thing.AtG || thing.IsHide)
            {
                return false;
            }
            return World.Instance == null || !World.Instance.map.IsInDark(thing.Key);
        }
        if (area != null)
        {
            // An area shows while it has at least one grid. With neither a thing nor an area, the
            // HUD never shows.
            return area.m_lisGrids.Count > 0;
        }
        return false;
    }

    public void Show()
    {
        if (UI == null)
        {
            UI = UI_ThingHUD.CreateInstance();
            if (UI != null && FairyGUI.GRoot.inst != null)
            {
                FairyGUI.GRoot.inst.AddChild(UI);
            }
        }
        if (UI != null)
        {
            UI.visible = true;
        }
        Showing = true;
        // Content is refreshed right after showing, so the panel never appears with stale text or
        // position.
        Update();
    }

    public void Hide()
    {
        if (UI != null)
        {
            UI.visible = false;
        }
        Showing = false;
    }

    public void Update()
    {
        Vector3 pos = Vector3.zero;
        if (thing != null)
        {
            Title = thing.GetName();
            pos = thing.ViewPos;
            BuildingThing bt = thing as BuildingThing;
            // Progress is the build percentage only for a BuildingThing; every other thing shows
            // 0.
            Progress = bt != null ? bt.BuildPercentage : 0;
        }
        else if (area != null)
        {
            Title = area.Name;
            if (area.m_lisGrids.Count > 0)
            {
                // An area's HUD sits on the area's first grid; an empty area leaves the position
                // at (0, 0, 0).
                pos = GridMgr.Inst.Grid2Postion(area.m_lisGrids[0]);
            }
        }
        if (UI != null)
        {
            if (UI.m_title != null)
            {
                UI.m_title.text = Title;
            }
            if (UI.m_Progress != null)
            {
                UI.m_Progress.fillAmount = Progress;
            }
            UI.SetXY(pos.x, pos.y);
        }
    }

    public void Dispose()
    {
        if (UI != null)
        {
            UI.Dispose();
            UI = null;
        }
        Showing = false;
    }
}
