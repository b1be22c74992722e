/*
 * Builds a debug menu window from a tree of GM_MenuData nodes: m_n53 lists the roots, m_n54 lists
 * the children of the last clicked node, and typing in m_n55 fills m_n54 with matching leaves from
 * the whole tree. Each button keeps its node in data, so one click handler serves both lists.
 */
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

using XiaWorld;
using XiaWorld.UI.InGame;

/// <summary>
/// Node of the menu tree; a node whose Childs is null is a leaf that search can match, while any
/// non-null Childs, even an empty one, makes it a branch.
/// </summary>
public class GM_MenuData
{
    public List<GM_MenuData> Childs;
    public string name;
    public string desc;
    public string icon;
    public System.Action<GM_MenuData> Action;
    public object param;
    public GM_MenuData(string n, System.Action<GM_MenuData> act = null)
    {
        name = n;
        Action = act;
    }
    public GM_MenuData AddChild(GM_MenuData md)
    {
        if (Childs == null)
        {
            Childs = new List<GM_MenuData>();
        }
        Childs.Add(md);
        // Returns the parent, not the added child, so calls chain to add siblings, e.g.
        // root.AddChild(a).AddChild(b) puts both a and b under root.
        return this;
    }
    public GM_MenuData AddChild(string n, System.Action<GM_MenuData> act, object param = null, string desc = null, string icon = null)
    {
        if (Childs == null)
        {
            Childs = new List<GM_MenuData>();
        }
        var md = new GM_MenuData(n, act);
        md.param = param;
        md.desc = desc;
        md.icon = icon;
        return AddChild(md);
    }


}

public class Wnd_GM : Window
{
    public UI_WindowGM UIInfo;
    #region MVC
    public static Wnd_GM Instance { get { return XiaWorld.UILogicMgr.GetWindow<Wnd_GM>(); } }
    public List<GM_MenuData> Roots;
    protected override void OnInit()
    {

        UIInfo = UI_WindowGM.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_n53.opaque = true;
        UIInfo.m_n53.onClickItem.Add(__clickMainBnt);
        UIInfo.m_n54.onClickItem.Add(__clickMainBnt);
        UIInfo.m_n55.onChanged.Add(() => Seach(Roots, UIInfo.m_n55.text));
        Center();
    }

    void __clickMainBnt(EventContext context)
    {
        var bnt = (GButton)context.data;
        var data = bnt.data as GM_MenuData;
        // The Action runs before drilling down, so a node with both an Action and children does
        // both on one click.
        if (data.Action != null)
            data.Action(data);

        if (data.Childs != null && data.Childs.Count > 0)
            ShowList(data.Childs);
    }
    void ShowList(List<GM_MenuData> data)
    {
        UIInfo.m_n54.RemoveChildrenToPool();

        for (int i = 0; i < data.Count; i++)
        {
            GM_MenuData gdata = (GM_MenuData)data[i];
            var bnt = UIInfo.m_n54.AddItemFromPool() as GButton;
            bnt.title = gdata.name;
            bnt.tooltips = gdata.desc;
            bnt.icon = gdata.icon;
            bnt.data = gdata;
        }
    }

    public void ShowGM(List<GM_MenuData> data = null)
    {
        if (data != null)
            Roots = data;

        if (Roots != null)
            ShowOrUpdate();
    }

    void OnClickLable(EventContext context)
    {

    }

    public void Seach(List<GM_MenuData> root, string key, bool f = true)
    {
        // Only the top-level call clears the list; recursive calls pass false so matches from
        // every branch accumulate.
        if (f)
            UIInfo.m_n54.RemoveChildrenToPool();

        foreach (var a in root)
        {
            if (a.Childs != null)
            {
                Seach(a.Childs, key, false);
                continue;
            }

            // Substring match on the name; an empty key gives index 0, so every leaf is listed.
            if (a.name.IndexOf(key) < 0)
                continue;

            var md = a;
            var bnt = UIInfo.m_n54.AddItemFromPool() as GButton;
            bnt.title = md.name;
            bnt.data = md;
            bnt.tooltips = md.desc;
            bnt.icon = md.icon;


        }
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        // Opening this window drops the game out of hardcore mode in both GameWatch and World
        // before the menu is built.
        if (GameWatch.Instance.Mode == g_emGameMode.HardCore)
        {
            Wnd_Message.Show(TFMgr.Get("你已经离开硬核模式"));
            GameWatch.Instance.Mode = g_emGameMode.Normal;
            World.Instance.GameMode = g_emGameMode.Normal;
        }

        UIInfo.m_n53.RemoveChildrenToPool();

        for (int i = 0; i < Roots.Count; i++)
        {
            GM_MenuData data = (GM_MenuData)Roots[i];
            var bnt = UIInfo.m_n53.AddItemFromPool() as GButton;
            bnt.title = data.name;
            bnt.data = data;
        }
        // Roots must hold at least one node here; the first root's children fill the right list on
        // every show.
        ShowList(Roots[0].Childs);

    }
}
#endregion
