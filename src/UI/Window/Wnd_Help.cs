/*
 * Shows a help browser: the left menu lists top-level help entries from UILogicMgr, each as a
 * button with a nested child list, and the text pane shows the selected entry's Text. Clicking a
 * top-level button shows its text and toggles its child list open or closed, while clicking a
 * child only shows text and scrolls to the top. ShowHelp opens the window straight to a named
 * entry.
 */
using System.Collections.Generic;

using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_Help : Window
{
    #region MVC
    UI_WindowHelp UIInfo;
    public static Wnd_Help Instance { get { return XiaWorld.UILogicMgr.GetWindow<Wnd_Help>(); } }

    protected override void OnInit()
    {

        UIInfo = UI_WindowHelp.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        Center();
    }

    void OnClickItem(EventContext context)
    {
        GObject obj = (GObject)context.sender;
        // The button's data holds the entry Name set in UpdateMenu, and its parent is the menu
        // item whose child list is toggled.
        var def = UILogicMgr.Instance.GetHelpDef((string)obj.data);
        UIInfo.m_Text.text = def.Text;
        UpdateMenu(obj.parent as UI_HelpMenuItem, def, true);
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        List<UIHelpDef> list = UILogicMgr.Instance.GetHelpChildren(null);
        UIInfo.m_menu.RemoveChildrenToPool();
        foreach (var def in list)
        {
            var item = UIInfo.m_menu.AddItemFromPool() as UI_HelpMenuItem;
            UpdateMenu(item, def);
        }

    }
    private void UpdateMenu(UI_HelpMenuItem item, UIHelpDef def, bool child = false)
    {
        item.m_n19.title = def.Title;
        item.m_n19.data = def.Name;
        item.opaque = false;
        item.m_n19.onClick.Add(OnClickItem);
        item.m_childitem.opaque = false;
        // Expands only when the child list is empty; a click on an already expanded item falls to
        // the else branch and collapses it, so two clicks open and then close.
        if (child)
            child = item.m_childitem.numChildren == 0;
        if (child)
        {
            List<UIHelpDef> childs = UILogicMgr.Instance.GetHelpChildren(def.Name);
            item.m_childitem.RemoveChildrenToPool();
            foreach (var c in childs)
            {
                var cbtn = item.m_childitem.AddItemFromPool().asButton;
                cbtn.title = c.Title;
                cbtn.data = c.Name;
                cbtn.onClick.Add(OnClickIItem);
            }
        }
        else
            item.m_childitem.RemoveChildrenToPool();
        // Sizes the child list to exactly its items, so a collapsed list takes no space.
        item.m_childitem.ResizeToFit(item.m_childitem.numItems);
    }

    void OnClickIItem(EventContext context)
    {
        GObject obj = (GObject)context.sender;
        var def = UILogicMgr.Instance.GetHelpDef((string)obj.data);
        UIInfo.m_Text.text = def.Text;
        UIInfo.m_Text.scrollPane.ScrollTop();
    }

    static public void ShowHelp(string name)
    {
        Instance.ShowOrUpdate();
        var def = UILogicMgr.Instance.GetHelpDef(name);
        Instance.UIInfo.m_Text.text = def.Text;
        Instance.UIInfo.m_Text.scrollPane.ScrollTop();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnHide()
    {
    }
}
#endregion
