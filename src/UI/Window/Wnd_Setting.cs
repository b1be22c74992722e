/*
 * Binds two sliders to settings. Music runs from 0 to 100 and is applied at once as a 0 to 1
 * volume. Auto-save runs from 0 to 60 minutes. Both are written to PlayerPrefs on every change,
 * and OnShowUpdate reloads the sliders from GameWatch each time the window is shown.
 */
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

//系统设置：音乐音量、自动存档间隔(分钟，0为不自动存档)
public class Wnd_Setting : Window
{
    UI_WindowSetting UIInfo;
    //主菜单上(游戏外没有UILogicMgr)用自己的一个
    static Wnd_Setting s_cMenuWindow;
    /// <summary>
    /// In a game this is the window held by UILogicMgr. When UILogicMgr gives none, as on the main
    /// menu, one instance is created on first use and kept in the static field.
    /// </summary>
    public static Wnd_Setting Instance { get { return UILogicMgr.GetWindow<Wnd_Setting>() ?? (s_cMenuWindow ?? (s_cMenuWindow = new Wnd_Setting())); } }

    protected override void OnInit()
    {
        UIInfo = UI_WindowSetting.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
        UIInfo.m_frame.title = TFMgr.Get("系统设置");
        UIInfo.m_music.max = 100;
        UIInfo.m_save.max = 60;
        UIInfo.m_music.onChanged.Add(() =>
        {
            // Slider 75 gives volume 0.75. It is applied right away and stored under the same
            // scale.
            GameWatch.Instance.ChangeMusicVolume((float)UIInfo.m_music.value / 100f, false);
            PlayerPrefs.SetFloat("MusicVolume", (float)UIInfo.m_music.value / 100f);
        });
        UIInfo.m_save.onChanged.Add(() =>
        {
            // Stored as whole minutes: a slider value of 12.6 is saved as 13.
            PlayerPrefs.SetInt("AutoSaveTime", Mathf.RoundToInt((float)UIInfo.m_save.value));
        });
        Center();
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // The volume is kept as 0 to 1, so it is scaled back up to the slider's 0 to 100 range.
        UIInfo.m_music.value = GameWatch.Instance.MusicVolume * 100f;
        UIInfo.m_save.value = GameWatch.Instance.GetAutoSaveTime();
    }
}
