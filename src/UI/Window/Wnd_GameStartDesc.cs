/*
 * Shows a modal full-screen caption that ignores input, hides itself after a countdown by playing
 * the m_leave transition, and runs an optional callback when hidden.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using FairyGUI;
using XiaWorld.UI.InGame;

public class Wnd_GameStartDesc : Window
{
    #region MVC
    UI_WindowGameBegin UIInfo;
    public static Wnd_GameStartDesc Instance { get { return XiaWorld.UILogicMgr.GetWindow<Wnd_GameStartDesc>(); } }

    protected override void OnInit()
    {
        UIInfo = UI_WindowGameBegin.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = true;
        UIInfo.touchable = false;
        modal = true;
    }

    System.Action CallBack;
    public float wait;
    static public IEnumerator ShowWait(string txt, float fwait = 5)
    {
        Instance.ShowOrUpdate();
        Instance.UIInfo.title = txt;
        // Set after ShowOrUpdate because OnShowUpdate resets wait to 0; the coroutine then waits
        // until the window is no longer showing.
        Instance.wait = fwait;

        yield return new WaitUntil(() =>
        {
            return !Instance.isShowing;
        });
    }

    public void Show(string txt, float fwait = 5)
    {
        Instance.ShowOrUpdate();
        Instance.UIInfo.title = txt;
        Instance.wait = fwait;

    }
    /// <summary>
    /// Leaves wait at 0, so this form has no countdown and the window stays until it is hidden some
    /// other way.
    /// </summary>
    public void Show(System.Action cb)
    {
        CallBack = cb;
        ShowOrUpdate();
    }
    protected override void OnShowUpdate(params object[] objs)
    {

        wait = 0;

        MakeFullScreen();

    }

    protected override void OnUpdate()
    {
        if (wait > 0)
        {

            // E.g. fwait 5 at 60 frames per second ends after about 300 frames.
            wait -= Time.deltaTime;
            if (wait <= 0)
                UIInfo.m_leave.Play(1, 0, () => Hide());

        }
        base.OnUpdate();
    }

    protected override void OnHide()
    {

        if (CallBack != null)
            CallBack();

    }

    #endregion
}
