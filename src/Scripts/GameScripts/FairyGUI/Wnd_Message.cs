/*
 * A reusable popup that, depending on its mode, shows a message with buttons, a text input or a
 * slider, and reports the outcome through one string callback. The static Show helpers create a
 * window, set modality and pass settings to UpdateShow, which stores them in fields and calls
 * ShowOrUpdate so OnShowUpdate can apply them to the UI. Button clicks go through __clickMainBnt,
 * which invokes the callback and closes. OnHide invokes the callback with null if no button was
 * clicked. While an input mode is shown, OnUpdate keeps the confirm buttons disabled until the
 * text reaches the minimum length.
 */
using System;
using System.Linq;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI;
using XiaWorld.UI.InGame;

public class Wnd_Message : Window
{
    public static class MsgBoxButtons { public const int OK = 1; public const int OkCancel = 2; }
    public static class g_emMessageBoxKind { public const int OK = 1; }
    UI_WindowMessage UIInfo;
    private string title;
    private string txt;
    private string promptText;
    private int bnt;
    private int mode;
    private int minlenght;
    private bool clicked;

    private Action<string> act;
    private Func<float,string> sliderDesc;
    protected override void OnInit()
    {
        UIInfo = UI_WindowMessage.CreateInstance();
        contentPane = UIInfo;
        // OnShowUpdate later keeps or clears this depending on bnt, so this is only the initial
        // value.
        closeButton = UIInfo.m_frame.m_n5;

        // __clickMainBnt reads these data values as the pressed button index: 1 for the two
        // confirm buttons, 2 for m_n31.
        UIInfo.m_n27.data = 1;
        UIInfo.m_n30.data = 1;
        UIInfo.m_n31.data = 2;

        UIInfo.m_n27.onClick.Add(__clickMainBnt);
        UIInfo.m_n30.onClick.Add(__clickMainBnt);
        UIInfo.m_n31.onClick.Add(__clickMainBnt);

        UIInfo.m_input.m_title.inputTextField.ValidateJumpTab = false;

        this.Center();
    }

    public static Wnd_Message Show(string promptText,int bnt = 0,Action<string> act = null,bool modal = false,string title = null,int mode =0, 
       int minlenght = 0,string txt = "")
    {
        Wnd_Message rs = new Wnd_Message();

        rs.modal = modal;

        rs.UpdateShow(promptText,bnt,act,title,mode,minlenght, txt);

        return rs;
    }

    public static Wnd_Message ShowSlider(string tit,int bnt = 0,Action<float> act = null,bool modal = false,Func<float,string> Desc = null,float max = 100)
    {
        Wnd_Message rs = new Wnd_Message();

        rs.modal = modal;
        // Mode 3 makes the click handler send the slider value as text, and this wrapper parses it
        // back. The other button sends "0", and a close without a click sends null, which fails
        // TryParse, so both reach act as 0.
        rs.UpdateShow(string.Empty, bnt, txt =>
        {
            float s = 0;
            float.TryParse(txt, out s);
            act?.Invoke(s);
        },tit,3);

        rs.UIInfo.m_n45.max = max;
        // Cleared before adding so a reused slider does not keep older description handlers.
        rs.UIInfo.m_n45.onChanged.Clear();

        if (Desc != null)
        {
            rs.UIInfo.m_n45.onChanged.Add(delegate()
            {
                rs.UIInfo.m_slidertxt.text = Desc((float)rs.UIInfo.m_n45.value);
            });
            // Fills the label for the starting value before any change event fires.
            rs.UIInfo.m_slidertxt.text = Desc(0);
        }

        return rs;
    }

    public static Wnd_Message ShowSchoolNamed(Action<string, string> act = null, bool changesuff = false)
    {
        Wnd_Message rs = new Wnd_Message();

        rs.modal = true;

        // Mode 2 with minimum length 1 keeps confirm disabled until one character is typed. The
        // callback pairs the typed name with the suffix button's current title.
        rs.UpdateShow("门派名", 1, name =>
        {
            act(name, rs.UIInfo.m_SuffixBnt.title);
        }, changesuff ? "选择后缀" : "创建门派", 2, 1);
        rs.UIInfo.m_SuffixBnt.onClick.Clear();
        rs.UIInfo.m_SuffixBnt.onClick.Add(() =>
        {
            var sufs = SchoolMgr.Instance.GetSuffixs();
            Wnd_SelectCommon.Instance.Select(sufs, select =>
            {
                if (select == null) return;
                // select[0] is an index into sufs, and a null selection leaves the title
                // unchanged.
                rs.UIInfo.m_SuffixBnt.title = sufs[select[0]];
            });
        });
        if (changesuff)
        {
            // When only the suffix changes, the name is fixed to the existing prefix and input is
            // disabled.
            rs.UIInfo.m_input.text = SchoolMgr.Instance.Prefix;
            rs.UIInfo.m_input.enabled = false;
        }

        rs.SetInputRestrict("^[一-龥]*$");
        return rs;
    }

    public Wnd_Message SetInputRestrict(string name)
    {
        UIInfo.m_input.m_title.asTextInput.restrict = name;
        return this;
    }
    public void SetInputLength(int l)
    {
        UIInfo.m_input.m_title.asTextInput.maxLength = l;
    }


    /// <summary>
    /// Mode 0 passes the button index as text, mode 3 passes the slider value or "0", and other
    /// modes call back only on index 1 with the input text. clicked is set even when no callback
    /// runs, so OnHide does not send null afterwards.
    /// </summary>
    private void __clickMainBnt(EventContext context)
    {
        if (act != null)
        {
            var obj = context.sender as GObject;
            var ind = (int) obj.data;
            if (mode == 0)
                act(ind.ToString());
            else if (mode == 3)
            {
                if (ind == 1)
                {
                    act(UIInfo.m_n45.value.ToString());
                }
                else
                    act("0");
            }
            else
            {
                if (ind == 1)
                    act(UIInfo.m_input.text);
            }
        }

        clicked = true;

        Close();
    }

    /// <summary>
    /// The tip is applied after ShowOrUpdate because OnShowUpdate hides m_tip.
    /// </summary>
    public void UpdateShow(string pt,int b= 0,Action<string> a = null,string tt = null,int m = 0,int ml = 0,string t ="",string tip = null)
    {
        txt = t;
        promptText = pt;
        title = tt;
        bnt = b;
        act = a;
        mode = m;
        this.minlenght = ml;
        ShowOrUpdate();

        UIInfo.m_tip.visible = !string.IsNullOrEmpty(tip);
        UIInfo.m_n55.text = tip;
    }


    protected override void OnUpdate()
    {
        if (mode == 1 || mode == 2)
        {
            // For example, with minlenght 1 and empty text, 0 >= 1 is false, so both confirm
            // buttons are disabled.
            bool b = UIInfo.m_input.text.Length >= minlenght;
            UIInfo.m_n27.enabled = b;
            UIInfo.m_n30.enabled = b;
        }
        base.OnUpdate();
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_tip.visible = false;
        clicked = false;

        if (bnt > 0)
            closeButton = UIInfo.m_frame.m_n5;
        else
            closeButton = null;

        UIInfo.m_input.enabled = true;
        UIInfo.m_n27.enabled = true;
        UIInfo.m_n30.enabled = true;

        UIInfo.m_Mode.selectedIndex = mode;
        UIInfo.m_Btn.selectedIndex = bnt;
        // Only bnt 2 selects the frame's close-visible state.
        UIInfo.m_frame.m_hasClose.selectedIndex = bnt == 2 ? 1 : 0;
        UIInfo.m_input.m_title.promptText = promptText;

        if (!string.IsNullOrEmpty(txt))
        {
            UIInfo.m_text.text = GameDefine.GetFixedStory(null, txt);
        }
        else
        {
            UIInfo.m_text.text = GameDefine.GetFixedStory(null, promptText);
        }
        UIInfo.m_input.text = txt;
        if (!string.IsNullOrEmpty(title))
        {
            UIInfo.m_frame.text = title;
        }
        else
        {
            UIInfo.m_frame.text = "消息";
        }
    }

    public void Close()
    {
        Hide();
        UIInfo.Dispose();
        Dispose();
    }

    protected override void OnHide()
    {
        // A close without any button click still notifies the caller, with null.
        if (!clicked)
        {
            act?.Invoke(null);
        }
    }
}
