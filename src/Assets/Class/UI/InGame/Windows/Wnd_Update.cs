/*
 * A modal FairyGUI window that shows update text. OnInit builds the UI_WindowUpdate content pane.
 * Each show plays a sound, centers the window and may pick a mode from its first argument. While
 * mode 0 is selected, every update calls the main menu's UpdateGotIt.
 */
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.EventDriver;
using XiaWorld.UI;
using XiaWorld.UI.InGame;

public class Wnd_Update : Window
{
    private UI_WindowUpdate UIInfo;
    public Wnd_Update()
    {
    }

    protected override void OnInit()
    {
        this.UIInfo = UI_WindowUpdate.CreateInstance();
        this.contentPane = this.UIInfo;

        this.UIInfo.opaque = false;
        this.closeButton = this.UIInfo.m_frame.m_n5;
        this.modal = true;

    }

    /// <summary>
    /// UIInfo is assigned only in OnInit, so this must be called after the window is initialized.
    /// </summary>
    public void SetUpdateText(string txt)
    {
        this.UIInfo.m_n175.text = txt;
    }
    protected override void OnShown(params object[] objs)
    {
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        GameWatch.Instance.PlayUIAudio("Sound/UI/Story");

        this.Center();
        // The first argument must be a boxed int, because the cast throws on any other type.
        if (objs.Length > 0)
            this.UIInfo.m_Mode.selectedIndex = (int)objs[0];
    }

    protected override void OnUpdate()
    {
        if (this.UIInfo.m_Mode.selectedIndex == 0)
        {
            Wnd_MainMenu.Instance.UpdateGotIt();
        }
        base.OnUpdate();
    }
    protected override void OnHide()
    {
    }
    public override void Dispose()
    {
        base.Dispose();

    }
}
