/*
 * Asks the player for a two-part name and a sex in a modal dialog and hands them to a
 * caller-supplied callback when OK is pressed. Show opens it blank, while InputName prefills both
 * fields and switches the m_Mode controller; OnUpdate keeps OK disabled until both fields have
 * text.
 */
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_InputNpc : Window
{

    #region MVC
    UI_Wnd_InputNpc UIInfo;
    public static Wnd_InputNpc Instance { get { return XiaWorld.UILogicMgr.GetWindow<Wnd_InputNpc>(); } }
    private System.Action<string, string, string, g_emNpcSex> cb;

    protected override void OnInit()
    {
        UIInfo = UI_Wnd_InputNpc.CreateInstance();
        contentPane = UIInfo;
        UIInfo.opaque = false;
        modal = true;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_L.m_title.inputTextField.ValidateJumpTab = false;
        UIInfo.m_F.m_title.inputTextField.ValidateJumpTab = false;
        // Submit or Tab in the first field moves focus to the second field.
        UIInfo.m_F.m_title.onSubmit.Add(() => UIInfo.m_L.m_title.RequestFocus());
        UIInfo.m_F.m_title.onKeyDown.Add((context) =>
        {
            if (context.inputEvent.keyCode == KeyCode.Tab)
            {
                UIInfo.m_L.m_title.RequestFocus();
            }
        });
        UIInfo.m_ok.onClick.Add(() =>
        {
            if (cb != null)
            {
                // The third argument is always null, and the sex is the selection shifted by one,
                // so index 0 gives enum value 1.
                cb(UIInfo.m_F.text, UIInfo.m_L.text, null, (g_emNpcSex)(UIInfo.m_sex.selectedIndex + 1));
            }

            Hide();
        });
    }

    public void Show(System.Action<string, string, string, g_emNpcSex> callback)
    {
        cb = callback;
        ShowOrUpdate();
    }

    public void InputName(System.Action<string, string, string, g_emNpcSex> callback, string f, string l)
    {
        cb = callback;
        ShowOrUpdate(f, l);
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_L.text = null;
        UIInfo.m_F.text = null;
        UIInfo.m_sex.selectedIndex = 0;
        UIInfo.m_Mode.selectedIndex = 0;
        // InputName passes exactly two strings; any call with arguments must pass both.
        if (objs.Length > 0)
        {
            UIInfo.m_F.text = (string)objs[0];
            UIInfo.m_L.text = (string)objs[1];
            UIInfo.m_Mode.selectedIndex = 1;
        }
        Center();
    }

    protected override void OnUpdate()
    {
        UIInfo.m_ok.enabled = false;

        // Runs every frame; these returns also skip base.OnUpdate while either field is empty.
        if (string.IsNullOrEmpty(UIInfo.m_F.text))
            return;
        if (string.IsNullOrEmpty(UIInfo.m_L.text))
            return;

        UIInfo.m_ok.enabled = true;

        base.OnUpdate();

    }

    protected override void OnHide()
    {

    }

    #endregion
}
