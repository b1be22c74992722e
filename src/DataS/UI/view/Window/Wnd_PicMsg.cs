/*
 * Shows a modal, full-screen picture window that closes on any click on its content. The content
 * is built once in OnInit, and the window is resized to the screen each time it is shown.
 */
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_PicMsg : Window
{
	private UI_WindowShowPic UIInfo;

	public static Wnd_PicMsg Instance
	{
		get
		{
			return UILogicMgr.GetWindow<Wnd_PicMsg>();
		}
	}

	protected override void OnInit()
	{
		UIInfo = UI_WindowShowPic.CreateInstance();
		base.contentPane = UIInfo;

		UIInfo.opaque = false;
		base.modal = true;

		UIInfo.onClick.Add(() =>
		{
			Hide();
		});
	}

	protected override void OnShowUpdate(params object[] objs)
	{
		MakeFullScreen();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
	}

	protected override void OnHide()
	{
	}
}
