/*
 * A small label that follows the mouse and ignores touches. Each show or update sets its text and
 * position. OnUpdate then moves it again every frame, so it keeps tracking the pointer.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

//跟着鼠标的小提示(如框选时的范围大小)
public class Wnd_TipMouse : Window
{
    UI_Tip_Mouse UIInfo;
    public static Wnd_TipMouse Instance { get { return UILogicMgr.GetWindow<Wnd_TipMouse>(); } }

    protected override void OnInit()
    {
        UIInfo = UI_Tip_Mouse.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        UIInfo.touchable = false;
        touchable = false;
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // With no argument, the title is empty. A first argument that is not a string gives a null
        // title.
        UIInfo.title = objs.Length > 0 ? objs[0] as string : string.Empty;
        xy = GRoot.inst.GetPoupPosition(this);
    }

    protected override void OnUpdate()
    {
        xy = GRoot.inst.GetPoupPosition(this);
    }
}
