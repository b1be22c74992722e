/*
 * A modal window that lists achievements and a table of running counters from GameWatch's
 * achievement manager. OnShowUpdate refills both lists from pools on every show. Achievements are
 * sorted unlocked first, and hidden locked ones are dropped. Locked ones are grayed, with a fill
 * overlay showing progress, and the frame title gives unlocked over total. The counter list walks
 * the count kinds below 2000 and formats each one that has an entry in the description table built
 * by the constructor. Hiding disposes the window, and ShowWnd creates a fresh one each time.
 */
using System;
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

public class Wnd_Achievement : Window
{
    /// <summary>
    /// Maps each counter kind to a translated format string whose {0:F0} takes the count with no
    /// decimals; kinds missing here are left out of the counter list.
    /// </summary>
    private Dictionary<g_emAchievementCountKind, string> CountDesc;
    private UI_WindowAchievement UIInfo;
    public Wnd_Achievement()
    {
        Dictionary<g_emAchievementCountKind, string> Dic = new Dictionary<g_emAchievementCountKind, string>();
        Dic.Add(g_emAchievementCountKind.God_Count, TFMgr.Get("飞升：{0:F0}人"));
        Dic.Add(g_emAchievementCountKind.Explore_Count, TFMgr.Get("历练：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.Dan_Count, TFMgr.Get("炼丹：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.Refining_Count, TFMgr.Get("炼宝：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.Fu_Count, TFMgr.Get("画符：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.Kill_Count, TFMgr.Get("击杀生物：{0:F0}个"));
        Dic.Add(g_emAchievementCountKind.KillDisciple_Count, TFMgr.Get("击杀修行者：{0:F0}个"));
        Dic.Add(g_emAchievementCountKind.Food_Count, TFMgr.Get("制作食物：{0:F0}种"));
        Dic.Add(g_emAchievementCountKind.ArtItem_Count, TFMgr.Get("稀有艺术品：{0:F0}个"));
        Dic.Add(g_emAchievementCountKind.Persuade_Count, TFMgr.Get("说服成功：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.Esoterica_Count, TFMgr.Get("习得秘籍：{0:F0}本"));
        Dic.Add(g_emAchievementCountKind.Die_Count, TFMgr.Get("弟子死亡：{0:F0}个"));
        Dic.Add(g_emAchievementCountKind.DiscipleDie_Count, TFMgr.Get("内门弟子死亡：{0:F0}个"));
        Dic.Add(g_emAchievementCountKind.RobBody_Count, TFMgr.Get("夺舍：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.ClosedDoor_Count, TFMgr.Get("入定：{0:F0}秒"));
        Dic.Add(g_emAchievementCountKind.SeachSoul_Count, TFMgr.Get("搜魂大法：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.RobAge_Count, TFMgr.Get("夺取寿命：{0:F0}秒"));
        Dic.Add(g_emAchievementCountKind.RefiningSoul_Count, TFMgr.Get("炼魂：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.Ghost_Count, TFMgr.Get("摄神御鬼：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.RefiningBody_Count, TFMgr.Get("炼化尸体：{0:F0}"));
        Dic.Add(g_emAchievementCountKind.Sacrifice_Count, TFMgr.Get("献祭：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.Parasitic_Count, TFMgr.Get("魂体寄生：{0:F0}次"));
        Dic.Add(g_emAchievementCountKind.SchoolFabao_Count, TFMgr.Get("获取镇派法宝：{0:F0}个"));
        CountDesc = Dic;
    }

    public static void ShowWnd()
    {
        Wnd_Achievement wnd = new Wnd_Achievement();
        wnd.Show();
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowAchievement.CreateInstance();
        this.contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        modal = true;
        // These two buttons act on the shared achievement data directly: one adds one to the
        // Ghost_Count counter, and the other calls ClearAll.
        UIInfo.m_n37.onClick.Add(() =>
        {
            GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Ghost_Count, 1);
        });

        UIInfo.m_n38.onClick.Add(() =>
        {
            GameWatch.Instance.Achievement.ClearAll();
        });
        this.Center();
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        UIInfo.m_n36.RemoveChildrenToPool();
        List<AchievementMgr.AchievementData> Datas = new List<AchievementMgr.AchievementData>();
        Datas.AddRange(GameWatch.Instance.Achievement.Achievements.Values);
        // Unlocked entries get -100000 added to their ID, so they sort before locked ones while
        // each group stays in ID order; for example, unlocked ID 7 keys to -99993, ahead of locked
        // ID 2.
        Datas.Sort((d1, d2) =>
        {
            return ((d1.UnLock ? -100000 : 0) + d1.ID).CompareTo((d2.UnLock ? -100000 : 0) + d2.ID);
        });

        int count = 0;
        for (int i = 0; i < Datas.Count; i++)
        {
            AchievementMgr.AchievementData data = Datas[i];
            if (data.Hide && !data.UnLock)
                continue;
            UI_AchievementBnt item = UIInfo.m_n36.AddItemFromPool() as UI_AchievementBnt;

            item.title = data.Name;

            if (data.UnLock)
            {
                item.icon = data.Icon;
                item.m_title.grayed = false;
                count++;
                item.m_n203.visible = false;
                item.tooltips = string.Format("\n[align=center]{1}\n[img]{0}[/img]\n{2}[/align]", data.Icon, data.Name, data.Desc);
            }
            else
            {

                item.m_title.grayed = true;
                item.m_n203.visible = true;
                string tips = string.Format("{0}\n{1}", data.Name, data.Desc);

                // Events from 1001 to 1999 are counter-driven; with a count of 3 and an fParam of
                // 10, the overlay fill is 0.7 and the tip reads 3/10.
                if ((int)data.Event > 1000 && (int)data.Event < 2000)
                {
                    item.m_jindu.fillAmount = 1 - GameWatch.Instance.Achievement.GetCount(data.Event) / data.fParam;
                    tips += string.Format(TFMgr.Get("\n进度：{0:F0}/{1:F0}"), GameWatch.Instance.Achievement.GetCount(data.Event), data.fParam);
                }
                else
                    item.m_jindu.fillAmount = 1;
                item.tooltips = tips;
            }
        }

        // Datas.Count still includes the hidden locked entries that were skipped, so the total can
        // exceed the number of items shown.
        UIInfo.m_frame.title = string.Format(TFMgr.Get("成就 ({0}/{1})"), count, Datas.Count);

        UIInfo.m_n32.RemoveChildrenToPool();

        // The loop steps through every integer value from God_Count up to 1999, and ContainsKey
        // skips values with no description.
        for (g_emAchievementCountKind i = g_emAchievementCountKind.God_Count; (int)i < 2000; i++)
        {
            if (!CountDesc.ContainsKey(i))
                continue;
            GLabel item = UIInfo.m_n32.AddItemFromPool().asLabel;
            item.title = string.Format(CountDesc[i], GameWatch.Instance.Achievement.GetCount(i));

        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        Dispose();
    }
}
