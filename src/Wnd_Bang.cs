/*
 * A modal window that fills two lists with names read from tab-separated text files, one item per
 * field, each set as both the item's text and its tooltip. Instance fetches the window through
 * UILogicMgr.
 */
using System;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_Bang : Window
{
    private UI_WindowBang UIInfo;
    public Wnd_Bang()
    {
    }
    public static Wnd_Bang Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_Bang>();
        }
    }
    protected override void OnInit()
    {
        UIInfo = UI_WindowBang.CreateInstance();
        this.contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;
        closeButton = UIInfo.m_frame.m_n5;
        // The children at index 1 and 2 of m_n53 are disabled once, when the window is built.
        UIInfo.m_n53.GetChildAt(1).enabled = false;
        UIInfo.m_n53.GetChildAt(2).enabled = false;
        this.Center();
    }

    private string[] thank1;
    private string[] thank2;
    protected override void OnShowUpdate(params object[] objs)
    {

        // Each file is read on the first show only, and the split array is kept for later shows,
        // while the list items are rebuilt every time.
        if (thank1 == null)
            thank1 = GFileUtil.ReadTXT("Settings/Ui/Thank1.txt", false).Split('\t');
        UIInfo.m_n57.RemoveChildrenToPool();
        foreach(string a in thank1)
        {
            GObject item = UIInfo.m_n57.AddItemFromPool();
            item.text = a;
            item.tooltips = a;
        }


        if (thank2 == null)
            thank2 = GFileUtil.ReadTXT("Settings/Ui/Thank2.txt", false).Split('\t');
        UIInfo.m_n60.RemoveChildrenToPool();
        foreach (string a in thank2)
        {
            GObject item = UIInfo.m_n60.AddItemFromPool();
            item.text = a;
            item.tooltips = a;
        }
    }

    protected override void OnHide()
    {

    }
}
