/*
 * A modal story dialog showing a title, a description and a list of choices; Select creates a
 * fresh instance on every call. A choice can be made by click, by holding a number key 1–9, or by
 * Escape when only one option is shown. ClickIndex passes the option's original list index to the
 * callback, with the Lua global "story" set only for the duration of that call. A non-empty result
 * is appended to the description, and the window redraws with a single default option. Otherwise
 * the window closes and disposes itself. The game is paused while the dialog shows and resumed in
 * OnHide.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_StorySelect : Window
{
    private UI_WindowStory UIInfo;
    private Func<int, string> CallBack;
    private List<string> selectlist;
    private List<string> tips;
    private string title;
    private string desc;
    private int targetkey;
    private bool pause;
    private Npc fromnpc;
    private StoryLuaHelper storyluahelper;
    private float wait;
    private bool clicked;
    /// <summary>
    /// Child index of the option whose number key is being held; -1 means none.
    /// </summary>
    private int CurDown = -1;

    protected override void OnInit()
    {
        UIInfo = UI_WindowStory.CreateInstance();
        this.contentPane = UIInfo;
        modal = true;
        UIInfo.m_jump.onClick.Add(() =>
        {
            // The jump button only acts once SetTarget has given a positive key.
            if (targetkey > 0) MapCamera.Instance.LookKey(targetkey);
        });
        UIInfo.m_selection.onClickItem.Add(context =>
        {
            // data holds the option's index in selectlist, which counts empty entries even though
            // they are not shown.
            var index = (int)((context.data as GObject).data);
            ClickIndex(index);
        });
        UIInfo.m_playerinfo.onClick.Add(() =>
        {
            if (fromnpc != null)
            {
                Wnd_NpcInfo.Instance.ShowOrUpdate(fromnpc, 0);
                Wnd_NpcInfo.Instance.modal = true;
                Wnd_NpcInfo.Instance.BringToFront();
            }
        });
        Center();
    }

    void ClickIndex(int index)
    {
        string tipresource = null;
        if (CallBack != null)
        {
            if (storyluahelper != null) LuaMgr.Instance.SetGlobal("story", storyluahelper);

            tipresource = CallBack(index);

            //清空
            if (storyluahelper != null) LuaMgr.Instance.SetGlobal("story", null);
        }

        // Closing happens when there is no callback or the callback returns null or empty.
        if (string.IsNullOrEmpty(tipresource))
        {
            Close();
            return;
        }
        desc = desc + "\n\n<font color=#D06508>" + tipresource + "</font>";

        // With the callback and the list cleared, the redraw shows only the default option, and
        // picking it closes the window.
        CallBack = null;
        selectlist = null;
        OnShowUpdate();
    }
    /// <summary>
    /// Switching the held option resets the previous option's fill to zero.
    /// </summary>
    void SelectClicking(int index)
    {
        if (CurDown != index)
        {
            if (CurDown >= 0)
            {
                var item = UIInfo.m_selection.GetChildAt(CurDown) as UI_WndBnt_StorySelect;
                item.m_n12.fillAmount = 0;
            }
            CurDown = index;
        }
    }

    void OnHotKey(Thing t, object[] objs)
    {
        // Escape is ignored during the 0.5 s input delay and while a delayed click is pending.
        if (!isTop || wait > 0)
            return;
        if (clicked) return;
        if (UIInfo.m_selection.numChildren == 1 && Input.GetKeyDown(KeyCode.Escape))
        {
            ClickIndex(0);
        }
    }

    IEnumerator _ClickIndex(int index)
    {
        // clicked blocks OnHotKey across the one fixed-update wait before the click runs.
        clicked = true;
        yield return new WaitForFixedUpdate();
        ClickIndex(index);
        clicked = false;
    }

    public static Wnd_StorySelect Select(string _title, string _desc, Func<int, string> cb = null, List<string> names = null,
        StoryLuaHelper storyhelper = null, Npc npc = null)
    {
        var window = new Wnd_StorySelect();
        window.CallBack = cb;
        window.selectlist = names;
        window.title = _title;
        window.desc = _desc;
        window.storyluahelper = storyhelper;
        window.fromnpc = npc;
        window.ShowOrUpdate();

        return window;
    }

    public void SetTarget(int key)
    {
        targetkey = key;
        UIInfo.m_jump.visible = true;
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        if (World.Instance == null)
        {
            Hide();
            return;
        }
        // The pause flag makes Pause run once per showing, and OnHide undoes it.
        if (!pause)
        {
            MainManager.Instance.Pause(true);
            pause = true;
        }
        BringToFront();
        UIInfo.m_playerinfo.visible = fromnpc != null;
        UIInfo.m_frame.title = title;
        UIInfo.m_desc.text = desc;

        // The view scrolls to the bottom so appended result text is visible.
        UIInfo.m_desc.scrollPane.ScrollDown(99999f, true);

        UIInfo.m_selection.RemoveChildrenToPool();

        if (selectlist == null || selectlist.Count == 0)
        {
            selectlist = new List<string>();
            selectlist.Add(TFMgr.Get("知道了"));
        }

        var index = 0;
        var valid = 0;
        // index counts every entry, while valid counts only shown ones. For ["A", "", "B"], A gets
        // data 0 and key 1; B gets data 2, key 2 and data4 3.
        foreach (var item in selectlist)
        {
            index++;
            if (string.IsNullOrEmpty(item)) continue;
            valid++;
            var entry = UIInfo.m_selection.AddItemFromPool() as UI_WndBnt_StorySelect;
            entry.title = item;
            entry.data = index - 1;

            if (valid >= 1 && valid <= 9)
            {
                entry.m_n11.visible = true;
                entry.m_n11.text = valid.ToString();
                // data4 is the one-based original index; OnUpdate subtracts 1 before calling
                // ClickIndex.
                entry.data4 = index;
            }
            else
            {
                entry.m_n11.visible = false;
            }
        }

        UIInfo.m_selection.ResizeToFit(UIInfo.m_selection.numItems, 1);

        // Choices stay disabled for 0.5 s after each redraw, so a key or click that is still
        // active does not pick at once.
        wait = 0.5f;

        GameWatch.Instance.PlayUIAudio("Sound/UI/Story");
        // Registered on every show and removed in OnHide.
        EventMgr.Instance.RegisterEvent(g_emEvent.HotKey, OnHotKey);
        Center();
    }

    protected override void OnUpdate()
    {
        if (UIInfo == null || !isShowing) return;
        base.OnUpdate();
        if (wait > 0)
        {
            wait -= Time.deltaTime;
            UIInfo.m_selection.enabled = false;
        }
        else
        {
            UIInfo.m_selection.enabled = true;
        }
        if (!isTop)
            return;
        if (CurDown >= 0)
        {
            // Unity's KeyCode.Alpha1 is 49, so child index 0 maps to key 1. Releasing the key
            // cancels the hold.
            if (Input.GetKeyUp((KeyCode)CurDown + 49))
            {
                SelectClicking(-1);
                return;
            }
            if (isTop)
            {
                var item = UIInfo.m_selection.GetChildAt(CurDown) as UI_WndBnt_StorySelect;
                // The fill grows by 6.5 per second, so holding a key for about 0.15 s confirms the
                // option.
                item.m_n12.fillAmount += Time.deltaTime * 6.5f;
                if (item.m_n12.fillAmount >= 1)
                {
                    int index = (int)item.data4 - 1;
                    ClickIndex(index);
                    item.m_n12.fillAmount = 0;
                    CurDown = -1;
                }
            }
            return;
        }
        // A number key maps to the child at that position among the shown options, so only the
        // first nine can be picked this way.
        for (var key = KeyCode.Alpha1; key <= KeyCode.Alpha9; key++)
            if (Input.GetKeyDown(key))
            {
                var index = key - KeyCode.Alpha1;
                if (UIInfo.m_selection.numChildren > index)
                {
                    SelectClicking(index);
                }
            }
    }

    protected override void OnHide()
    {
        if (pause)
        {
            MainManager.Instance.Play(0f, true);
            pause = false;
        }
        EventMgr.Instance.RemoveEvent(g_emEvent.HotKey, OnHotKey);
    }

    public void Close()
    {
        Wnd_NpcInfo.Instance.modal = false;
        storyluahelper = null;
        Hide();
        UIInfo.Dispose();
        Dispose();
    }
}
