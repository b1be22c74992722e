/*
 * Shows a modal list of things of one type, built from their names, and passes the name of the
 * clicked entry to the caller's callback. Select fills the list and stores the callback. A click
 * on an entry clears the callback, hides the window and then calls it.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//从一组物体(如一块地能种的植物)里选一个，选中后回调它的名字
public class Wnd_SelectThing : Window
{
    UI_WindowSelectThing UIInfo;
    Action<string> callback;
    public static Wnd_SelectThing Instance { get { return UILogicMgr.GetWindow<Wnd_SelectThing>(); } }

    protected override void OnInit()
    {
        UIInfo = UI_WindowSelectThing.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
        UIInfo.m_things.onClickItem.Add(OnClickItem);
        Center();
    }

    public void Select(List<string> names, Action<string> cb, string title, g_emThingType type)
    {
        // Each Select replaces the stored callback, so a callback from an earlier Select that was
        // still open is dropped without being called.
        callback = cb;
        ShowOrUpdate();
        UIInfo.m_frame.title = title;
        // Old entries go back to the pool first, so a null list leaves the window open but empty.
        UIInfo.m_things.RemoveChildrenToPool();
        if (names == null)
            return;
        foreach (string name in names)
        {
            ThingDef def = ThingMgr.Instance.GetDef(type, name);
            // Names that have no def for this type are skipped and get no entry.
            if (def == null)
                continue;
            GButton item = UIInfo.m_things.AddItemFromPool().asButton;
            item.title = def.ThingName;
            item.icon = def.GetTexPath(0);
            item.tooltips = def.Desc;
            // The raw name is kept, not the display name, because OnClickItem hands this value to
            // the callback.
            item.data = name;
        }
    }

    void OnClickItem(EventContext context)
    {
        string name = (context.data as GObject).data as string;
        // The callback is cleared before Hide, so it runs at most once per Select. Closing through
        // the close button never calls it.
        Action<string> cb = callback;
        callback = null;
        Hide();
        if (cb != null)
            cb(name);
    }
}
