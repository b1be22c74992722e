/*
 * Shows a bug-report form whose submit button passes two text fields, a checkbox state and a
 * contact field to GameWatch.CreateBugReport, then hides the window.
 */
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;

public class Wnd_Bug : Window
{
    UI_WindowBug UIInfo;
    public Wnd_Bug() : base()
    {
    }

    public static Wnd_Bug Instance
    {
        get
        {
            return XiaWorld.UILogicMgr.GetWindow<Wnd_Bug>();
        }
    }

    /// <summary>
    /// Empties the three text fields; the checkbox is left as it is.
    /// </summary>
    private void ClearForm()
    {
        UIInfo.m_n98.text = null;
        UIInfo.m_n97.text = null;
        UIInfo.m_nLIanxi.text = null;
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowBug.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_n99.onClick.Add(() =>
        {
            GameWatch.Instance.CreateBugReport(UIInfo.m_n98.text, UIInfo.m_n97.text, UIInfo.m_n100.selected, UIInfo.m_nLIanxi.text);
            Hide();
        });
        Center();
    }

    /// <summary>
    /// Returns to page 0 and clears the form, the same reset OnShowUpdate does when GameWatch is
    /// idle.
    /// </summary>
    public void FinishSubmitting()
    {
        UIInfo.m_Mode.selectedIndex = 0;
        ClearForm();
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // While GameWatch is submitting or saving, page 1 is shown and the form keeps its text.
        if (GameWatch.Instance.isSubmitting || GameWatch.Instance.Saving)
        {
            UIInfo.m_Mode.selectedIndex = 1;
        }
        else
        {
            UIInfo.m_Mode.selectedIndex = 0;
            ClearForm();
        }
    }

    protected override void OnHide()
    {
    }
}
