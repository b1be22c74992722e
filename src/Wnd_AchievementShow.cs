/*
 * Pops up achievement unlock notices one at a time. AchievementShow queues an ID in a static list
 * and starts DoShow unless a notice is already running. Each notice's OnHide clears the flag,
 * disposes itself and calls DoShow for the next ID. A notice closes on click, after 60 seconds, or
 * at once if its ID has no data.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_AchievementShow : Window
{
    private UI_WindowAchievementShow UIInfo;
    private int AID;
    private float t = 0;
    public Wnd_AchievementShow()
    {
    }

    private static List<int> UnlockList = new List<int>();

    private static bool runing = false;
    protected override void OnInit()
    {
        UIInfo = UI_WindowAchievementShow.CreateInstance();
        this.contentPane = UIInfo;
        UIInfo.opaque = true;
        modal = false;
        this.UIInfo.onClick.Add(() =>
        {
            this.Hide();
        });
    }

    public static void AchievementShow(int id)
    {

        UnlockList.Add(id);
        if (!runing)
            DoShow();
    }

    private static void DoShow()
    {
        if (UnlockList.Count == 0)
            return;
        // Remove drops the first list entry equal to AID, which is the head just taken.
        int AID = UnlockList[0];
        Wnd_AchievementShow wnd = new Wnd_AchievementShow();
        wnd.AID = AID;
        wnd.Show();
        UnlockList.Remove(AID);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        runing = true;
        this.scaleX = 0.8f;
        this.scaleY = 0.8f;
        // The notice sits five sevenths of the way across the free width and a third of the way
        // down.
        this.SetXY((int)((this.root.width - this.width) / 7 * 5), (int)((this.root.height - this.height) / 3));

        AchievementMgr.AchievementData data = GameWatch.Instance.Achievement.GetAchievementData(AID);
        if (data == null)
        {
            Hide();
            return;
        }
        UIInfo.tooltips = data.Desc;
        UIInfo.m_n70.url = data.Icon;
        UIInfo.m_title.text = data.Name;

        t = 60;
        UIInfo.GetTransitionAt(0).Play(() => { });
    }

    protected override void OnUpdate()
    {
        // t is set to 60 in OnShowUpdate and counts down by frame time; BringToFront on each frame
        // keeps the notice above other windows.
        if (t > 0)
        {
            t -= UnityEngine.Time.deltaTime;
            if (t <= 0)
            {
                Hide();
                return;
            }
        }
        BringToFront();
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        runing = false;
        Dispose();
        DoShow();
    }
}
