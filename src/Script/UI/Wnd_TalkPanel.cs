/*
 * A singleton modal panel that types out text and serves two uses: Talk/ShowTalk for dialogue, and
 * a queue of mini-help ids shown one after another. Text is revealed two frames per step, and a
 * bracketed tag is revealed whole. A click anywhere first shows the full text, and the next click
 * hides the panel. When hiding in help mode, the fade's completion shows the next queued help
 * instead of finishing the hide. The game is paused while the panel shows.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using UnityEngine;

public class Wnd_TalkPanel : Window
{
    /// <summary>
    /// Set on show and cleared when the hide fade completes. While it is true, new help ids only
    /// wait in the queue.
    /// </summary>
    private static bool showing;
    private UI_WindowTalk UIInfo;
    private GTweener HideT;
    private bool bHide;
    private bool help;
    private string Txt;
    private string Icon;
    private static List<int> MiniHelps = new List<int>();
    private int index;
    private bool pause;

    public static Wnd_TalkPanel Instance => UILogicMgr.GetWindow<Wnd_TalkPanel>();


    protected override void OnInit()
    {
        UIInfo = UI_WindowTalk.CreateInstance();
        contentPane = UIInfo;

        UIInfo.opaque = false;
        modal = true;
    }

    public static void ShowMiniHelp(int id)
    {
        MiniHelps.Add(id);
        if (!showing) Instance.ShowHelp();
    }

    public static void Talk(string title, string txt, string voice = null)
    {
        Instance.ShowOrUpdate();
        Instance.UIInfo.m_n74.visible = false;
        Instance.UIInfo.m_Title.text = title;
        Instance.UIInfo.m_icon.url = null;
        Instance.Txt = txt;
        Instance.PlayVoice(voice);

    }

    public static IEnumerator ShowTalk(string title, string txt, string voice = null)
    {
        Instance.help = false;
        Instance.ShowOrUpdate();
        Instance.UIInfo.m_n74.visible = false;
        Instance.UIInfo.m_Title.text = title;
        Instance.Txt = txt;
        Instance.UIInfo.m_icon.url = null;

        Instance.PlayVoice(voice);

        // Waits until DoHideAnimation sets bHide.
        yield return new WaitUntil(() => Instance.bHide);
    }

    void PlayVoice(string path)
    {
        if (!string.IsNullOrEmpty(path))
            GameWatch.Instance.PlayVoice(path);
    }

    /// <summary>
    /// Helps are shown in first-in, first-out order. The method returns false and hides the panel
    /// when the queue is empty or the id has no data.
    /// </summary>
    bool ShowHelp()
    {
        if (MiniHelps.Count == 0)
        {
            Hide();
            return false;
        }

        var id = MiniHelps[0];
        MiniHelps.RemoveAt(0);

        var data = UILogicMgr.Instance.GetMiniHelpData(id);
        if (data == null)
        {
            Hide();
            return false;
        }
        Instance.help = true;
        Instance.ShowOrUpdate();

        Instance.UIInfo.m_n74.visible = !string.IsNullOrEmpty(data.Pic);
        Instance.UIInfo.m_n75.visible = !string.IsNullOrEmpty(data.Link);
        if (Instance.UIInfo.m_n75.visible)
        {
            Instance.UIInfo.m_n75.onClick.Add(() =>
            {
                Wnd_Help.ShowHelp(data.Link);
                Hide();

            });
        }
        Instance.UIInfo.m_Title.text = TFMgr.Get("提示");
        Instance.Txt = data.Txt;
        Instance.UIInfo.m_icon.url = data.Pic;
        Instance.PlayVoice(data.Voice);

        var p = Instance.UIInfo.m_n74;
        var stage = GRoot.inst;
        // The picture's y is -((stage height - picture height) / 2 + picture height - window
        // height). For example, 1080, 400 and 300 give -440.
        Instance.UIInfo.m_n74.SetXY(p.x, -(int)((stage.height - p.height) / 2 + p.height - height));
        return true;
    }


    protected override void OnShowUpdate(params object[] objs)
    {
        MidBottom();

        showing = true;
        GameWatch.Instance.PlayUIAudio("Sound/UI/Story");
        index = 0;
        bHide = false;
        UIInfo.m_n69.visible = false;
        if (HideT != null)
        {
            HideT.Kill();
            HideT = null;
        }
        if (!pause)
        {
            MainManager.Instance.Pause(true);
            pause = true;
        }
        // The click handler is attached to the whole root and removed in DoHideAnimation.
        GRoot.inst.onClick.Add(Click);
    }

    void Click()
    {
        if (index < Txt.Length - 1)
        {
            // Setting index to Length - 1 lets the next OnUpdate step reach Length, so the full
            // text remains shown.
            index = Txt.Length - 1;
            UIInfo.m_Txt.text = Txt;
            UIInfo.m_n69.visible = true;
            return;
        }
        Hide();
    }

    /// <summary>
    /// dt counts frames, not seconds.
    /// </summary>
    float dt;
    protected override void OnUpdate()
    {
        dt++;
        if (dt >= 2)
        {
            if (index < Txt.Length)
            {
                dt = 0;
                GoNextIndex();
                UIInfo.m_Txt.text = Txt.Substring(0, index);
                if (index == Txt.Length - 1)
                    UIInfo.m_n69.visible = true;
            }
        }
        base.OnUpdate();
    }

    void GoNextIndex()
    {
        index++;
        if (index == Txt.Length) return;
        // After an opening bracket, index jumps to one character past the matching ']'. For
        // example, in "a[b]c", index 2 becomes 5.
        if (Txt[index - 1] == '[')
        {
            index = Txt.IndexOf(']', index) + 2;
        }
        index = Mathf.Clamp(index, 0, Txt.Length);
    }

    protected override void DoHideAnimation()
    {
        GRoot.inst.onClick.Remove(Click);
        bHide = true;

        HideT = TweenFade(1, 0.1f);
        HideT.OnComplete(() =>
        {
            showing = false;
            if (help)
            {
                // If another help was shown, the base hide is skipped and the panel stays open.
                if (ShowHelp())
                {
                    HideT = null;
                    return;
                }
            }
            base.DoHideAnimation();
            HideT = null;
        });
    }

    protected override void OnHide()
    {
        base.OnHide();
        if (pause)
        {
            MainManager.Instance.Play(0f, true);
            pause = false;
        }
    }
}
