/*
 * Hides the main game window while this window is shown and shows it again when this window is
 * hidden, so only this small frame stays on screen.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//拍照模式：藏起游戏主界面，只留这个小窗，关掉它就回来
public class Wnd_Camera : Window
{
    UI_WindowCamera UIInfo;
    public static Wnd_Camera Instance { get { return UILogicMgr.GetWindow<Wnd_Camera>(); } }

    protected override void OnInit()
    {
        UIInfo = UI_WindowCamera.CreateInstance();
        contentPane = UIInfo;
        // Closing through this frame button hides the window, which runs OnHide and brings the
        // main window back.
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_frame.title = TFMgr.Get("拍照模式");
    }

    protected override void OnShown(params object[] objs)
    {
        Wnd_GameMain.Instance.Hide();
    }

    protected override void OnHide()
    {
        Wnd_GameMain.Instance.Show();
    }
}
