/*
 * A singleton modal teaching panel that shows a text and an icon in a chosen mode. It also keeps a
 * queue of mini-help ids that are shown in turn. The game is paused while it shows. Each hide in
 * help mode pulls the next queued help, until the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using UnityEngine;

public class Wnd_Teach : Window
{
    private static Wnd_Teach _Instance;

    private UI_WindowTeach UIInfo;
    /// <summary>
    /// True from show until hide. While it is true, ShowMiniHelp only queues the id.
    /// </summary>
    private static bool showing;
    private bool help;
    private static List<int> MiniHelps = new List<int>();
    private bool pause;

    public static Wnd_Teach Instance => UILogicMgr.GetWindow<Wnd_Teach>();


    protected override void OnInit()
    {
        UIInfo = UI_WindowTeach.CreateInstance();
        contentPane = UIInfo;

        UIInfo.opaque = false;
        modal = true;
        UIInfo.m_n93.onClick.Add(() => Hide());
    }

    public void Show(string desc, string icon)
    {
        ShowOrUpdate();
        UIInfo.title = desc;
        UIInfo.icon = icon;
    }

    public static void ShowMiniHelp(int id)
    {
        MiniHelps.Add(id);
        if (!showing) Instance.ShowHelp();
    }

    public static IEnumerator ShowTeach(int mode, string desc = null, string icon = null, string voice = null)
    {
        Instance.Show(desc, icon);
        Instance.help = false;

        Instance.UIInfo.m_Mode.selectedIndex = mode;
        Instance.PlayVoice(voice);

        // Waits until the panel is hidden.
        yield return new WaitUntil(() => !Instance.isShowing);
    }

    void PlayVoice(string path)
    {
        if (!string.IsNullOrEmpty(path))
            GameWatch.Instance.PlayVoice(path);
    }

    /// <summary>
    /// Helps are shown in first-in, first-out order. The panel hides when the queue is empty or the
    /// id has no data.
    /// </summary>
    void ShowHelp()
    {
        if (MiniHelps.Count == 0)
        {
            Hide();
            return;
        }

        var id = MiniHelps[0];
        MiniHelps.RemoveAt(0);

        var data = UILogicMgr.Instance.GetMiniHelpData(id);
        if (data == null)
        {
            Hide();
            return;
        }
        Instance.help = true;
        Instance.Show(data.Txt, data.Pic);

        Instance.PlayVoice(data.Voice);
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        showing = true;
        Center();
        BringToFront();

        if (!pause)
        {
            MainManager.Instance.Pause(true);
            pause = true;
        }

        GameWatch.Instance.PlayUIAudio("Sound/UI/Story");
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        if (pause)
        {
            MainManager.Instance.Play(0f, true);
            pause = false;
        }
        showing = false;
        // Hiding in help mode chains to the next queued help.
        if (help) ShowHelp();
    }
}
