/*
 * Keeps at most one open window per name. Opening returns a live window under that name, or builds
 * a new object with the matching window component and a child Panel whose event sender is wired to
 * it, then calls OnOpen. Closing removes the name from the table and destroys the window's object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

//动态界面(不是FairyGUI窗口的UIWnd，如世界层)：按名字打开(类名为"UI_"+名字，不分大小写)，建出界面物体和它接收事件的"Panel"，按名字关闭
public static class UIMgr
{
    private static readonly Dictionary<string, UIWnd> m_mapOpened = new Dictionary<string, UIWnd>();

    public static UIWnd OpenDynmicWnd(string name, params object[] objs)
    {
        UIWnd wnd;
        // A window destroyed without CloseUI compares equal to null, so a fresh one is built and
        // replaces the entry.
        if (m_mapOpened.TryGetValue(name, out wnd) && wnd != null)
        {
            return wnd;
        }
        Type type = FindWndType(name);
        if (type == null)
        {
            KLog.Err("UIMgr: no UIWnd class for {0}", name);
            return null;
        }
        GameObject go = new GameObject(name);
        wnd = (UIWnd)go.AddComponent(type);
        GameObject panel = new GameObject("Panel");
        panel.transform.SetParent(go.transform);
        panel.AddComponent<BaseEventSender>().Wnd = wnd;
        m_mapOpened[name] = wnd;
        // The window is registered before OnOpen runs, so opening the same name again from inside
        // OnOpen returns this instance.
        wnd.OnOpen(objs);
        return wnd;
    }

    public static void CloseUI(string name)
    {
        UIWnd wnd;
        if (!m_mapOpened.TryGetValue(name, out wnd))
        {
            return;
        }
        m_mapOpened.Remove(name);
        if (wnd != null)
        {
            UnityEngine.Object.Destroy(wnd.gameObject);
        }
    }

    private static Type FindWndType(string name)
    {
        // Only types in UIMgr's own assembly are searched, and the first match is returned.
        foreach (Type t in typeof(UIMgr).Assembly.GetTypes())
        {
            if (typeof(UIWnd).IsAssignableFrom(t) && string.Equals(t.Name, "UI_" + name, StringComparison.OrdinalIgnoreCase))
            {
                return t;
            }
        }
        return null;
    }
}
