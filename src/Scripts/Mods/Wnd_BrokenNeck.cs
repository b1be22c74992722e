/*
 * Shows a FairyGUI window describing one NPC's current cultivation bottleneck and lets the player
 * start a breakthrough. OnShowUpdate stores the NPC, subscribes to individual-command and
 * practice-change events, and calls UpdateCancelBnt. UpdateCancelBnt caches the current neck,
 * resets the location key and sets pages and button states. OnUpdate then redraws every frame: the
 * description, the countdown, and per-kind factor rows scaled by GetPlusFlag. It ends with
 * UpdateNeed, which makes the final decision on whether the start buttons are enabled. The
 * location key arrives through IndividualUpdate events while the player picks a spot, and OnHide
 * removes the same five handlers that OnShowUpdate added.
 */
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;

/// <summary>
/// Window subclass whose per-NPC state lives in the npc, neck and key fields; the content pane is
/// built once in OnInit.
/// </summary>
public class Wnd_BrokenNeck : Window
{
    UI_WindowBrokenNeck UIInfo;
    public Wnd_BrokenNeck() : base()
    {
    }

    /// <summary>
    /// Looks the window up through UILogicMgr.GetWindow on every read; nothing is cached in this
    /// class.
    /// </summary>
    public static Wnd_BrokenNeck Instance
    {
        get
        {
            return XiaWorld.UILogicMgr.GetWindow<Wnd_BrokenNeck>();
        }
    }

    /// <summary>
    /// NPC shown by the window, taken from the first argument of OnShowUpdate; OnUpdate hides the
    /// window once it is null, invalid or no longer touching a bottleneck.
    /// </summary>
    XiaWorld.Npc npc;
    /// <summary>
    /// Map key of the chosen breakthrough location, with 0 meaning none. It is set by
    /// IndividualUpdate events or from an existing BrokenNeck command, and cleared by
    /// UpdateCancelBnt and OnIndividualLeave.
    /// </summary>
    int key;
    /// <summary>
    /// Copied from Practice.CurNeck in UpdateCancelBnt; OnUpdate and UpdateNeed read it without a
    /// null check, so UpdateCancelBnt has to run before the first update.
    /// </summary>
    XiaWorld.GongStageNeck neck;
    /// <summary>
    /// Builds the content pane, uses the frame's button as the close button, binds both start
    /// buttons to their click handlers, blanks the title and centers the window.
    /// </summary>
    protected override void OnInit()
    {
        UIInfo = UI_WindowBrokenNeck.CreateInstance();
        base.contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_n145.onClick.Add(__clickBrokenNeck);
        UIInfo.m_n223.onClick.Add(__clickBrokenGodNeck);
        UIInfo.m_frame.title = string.Empty;
        Center();
    }

    /// <summary>
    /// Position saved by OnIndividualEnter before the window moves to the bottom-right corner;
    /// OnIndividualLeave moves it back here.
    /// </summary>
    private Vector2 oldXy;

    /// <summary>
    /// Turns an effect value into an indicator index from 0 to 10 around a baseline b, with one
    /// step per offset, rounded up and capped at five steps each way. For example, v 1.25, b 1 and
    /// offset 0.1 give ceil(2.5)=3, so the index is 8. Likewise, v 0.75 gives 5-3=2.
    /// </summary>
    private int GetPlusFlag(float v, float b, float offset)
    {
        int p = 0;
        int f = 1;
        if (v >= b)
        {
            v -= b;
            p = Mathf.Clamp(Mathf.CeilToInt(v / offset), 0, 5);
        }
        else
        {
            v = b - v;
            p = Mathf.Clamp(Mathf.CeilToInt(v / offset), 0, 5);
            f = -1;
        }
        // Index 5 means exactly at the baseline; any value even slightly above b gives at least 6
        // because of the ceiling.
        return p * f + 5;
    }

    /// <summary>
    /// Rebuilds every label and indicator from live NPC data each frame, so nothing shown here
    /// needs an explicit refresh.
    /// </summary>
    protected override void OnUpdate()
    {
        // Hiding here is what closes the window once the NPC dies, leaves or passes its
        // bottleneck.
        if (npc == null || npc.IsValid == false || npc.PropertyMgr.Practice.TouchNeck == false)
        {
            Hide();
            return;
        }

        // The story text is shown only outside real mode and only when the neck has a description.
        if (string.IsNullOrEmpty(neck.Desc) == false && XiaWorld.World.Instance.IsRealMode == false)
        {
            UIInfo.m_neckdesc.visible = true;
            UIInfo.m_n175.text = XiaWorld.GameDefine.GetFixedStory(null, neck.Desc, null, null, null);
        }
        else
        {
            UIInfo.m_neckdesc.visible = false;
        }

        // The countdown is blanked once it reaches zero or the NPC carries the dying flag.
        if (neck.NeckCountdown > 0 && npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.FLAG_PRACTICEDIE) == false)
        {
            UIInfo.m_time.text = XiaWorld.GameDefine.Time2String(npc.PropertyMgr.Practice.GetNeckCountdown(), false);
        }
        else
        {
            UIInfo.m_time.text = string.Empty;
        }

        // Chance necks show a success rate for the chosen location plus factor rows.
        if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Chance)
        {
            // Without a chosen location the label asks the player to pick one; in real mode the
            // rate is shown as unknown.
            if (key > 0)
            {
                if (XiaWorld.World.Instance.IsRealMode)
                {
                    UIInfo.m_n153.text = TFMgr.Get("未知");
                }
                else
                {
                    float v = npc.PropertyMgr.Practice.GetBrokenRate(0, key);
                    UIInfo.m_n153.text = XiaWorld.GameUlt.GetRateString(v);
                }
            }
            else
                UIInfo.m_n153.text = TFMgr.Get("选择地点");

            // Seven factor rows are filled and any extra children are hidden. Rows with baseline 0
            // treat zero as no effect, and rows with baseline 1 treat one as neutral.
            for (int i = 0; i < UIInfo.m_ps.numChildren; i++)
            {
                var mps = (UI_PracticeSpeedItem)UIInfo.m_ps.GetChildAt(i);
                mps.visible = true;
                switch (i)
                {
                    case 0:
                        mps.title = TFMgr.Get("经验加成");
                        // With baseline 0 and step 0.1, a failure bonus of 0.25 lands on index 8,
                        // and larger bonuses cap at 10.
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.FailedEffectBroken(1), 0f, 0.1f);
                        mps.tooltips = TFMgr.Get("从之前突破失败中获得的成功率加成。失败次数越多，成功率越高。");
                        break;
                    case 1:
                        mps.title = TFMgr.Get("心境加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.MindStateEffectBroken(), 1f, 0.2f);
                        mps.tooltips = TFMgr.Get("突破时的心境对突破成功率的影响。");
                        break;
                    case 2:
                        mps.title = TFMgr.Get("附加加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.DanEffectBroken(), 1f, 0.1f);
                        mps.tooltips = TFMgr.Get("突破时正在生效成功率造成影响的附加效果，例如丹药、奇遇等等。");
                        break;
                    case 3:
                        mps.title = TFMgr.Get("风水加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.FengshuiEffectBroken(), 0f, 0.02f);
                        mps.tooltips = TFMgr.Get("突破时门派风水对突破成功率的影响。");
                        break;
                    case 4:
                        mps.title = TFMgr.Get("天气加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.GetWeatherEffectBroken(), 0f, 0.02f);
                        mps.tooltips = TFMgr.Get("突破时的天气对突破成功率的影响。");
                        break;
                    case 5:
                        mps.title = TFMgr.Get("阴阳加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.GetLightEffectBroken(), 0f, 0.008f);
                        mps.tooltips = TFMgr.Get("突破时的阴阳偏向对突破成功率的影响。\n在五行属性中，火木属阳性，在白天得到加成；金水属阴性，在夜晚得到加成；土则需要阴阳均衡。");
                        break;
                    case 6:
                        mps.title = TFMgr.Get("时节加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.GetSeasonEffectBroken(), 0f, 0.012f);
                        mps.tooltips = TFMgr.Get("突破时时节对突破成功率的影响。\n春属木，夏属火，秋属金，冬属水，土属性则在每季末尾最佳。");
                        break;
                    default:
                        mps.visible = false;
                        break;
                }
            }

            // Location rows are refreshed only after a location is chosen; until then they keep
            // whatever they last showed.
            if (key > 0)
            {
                for (int i = 0; i < UIInfo.m_keyps.numChildren; i++)
                {
                    var mps = (UI_PracticeSpeedItem)UIInfo.m_keyps.GetChildAt(i);
                    mps.visible = true;
                    switch (i)
                    {
                        case 0:
                            mps.title = TFMgr.Get("五行匹配");
                            mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.ElementEffectBroken(key), 0f, 0.02f);
                            mps.tooltips = TFMgr.Get("突破地点的五行属性与功法的匹配度对突破成功率的影响。");
                            break;
                        case 1:
                            mps.title = TFMgr.Get("灵气浓度");
                            mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.LingEffectBroken(key), 0f, 0.05f);
                            mps.tooltips = TFMgr.Get("突破地点的灵气浓度对突破成功率的影响。");
                            break;
                        default:
                            mps.visible = false;
                            break;
                    }
                }
            }

        }
        // 突破金丹
        else if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Gold)
        {
            if (key > 0)
            {
                if (XiaWorld.World.Instance.IsRealMode)
                {
                    UIInfo.m_n153.text = TFMgr.Get("未知");
                }
                else
                {
                    float v = npc.PropertyMgr.Practice.GoldEffectSpeed(key);
                    // Scales the location's absorb speed by the NPC's maximum spiritual energy
                    // relative to the base gold absorb value before looking up the grade.
                    v = v * (npc.MaxLing / npc.PropertyMgr.Practice.BaseAbsorbEffectGold());
                    // The grade comes from the GoldDanLevel value map and is printed as a Chinese
                    // numeral.
                    int level = (int)XiaWorld.GameDefine.GetValueByMap(XiaWorld.GameDefine.GoldDanLevel, v);
                    UIInfo.m_n153.text = string.Format(TFMgr.Get("{0}品"), XiaWorld.GameUlt.Num2Chinese(level));
                }
            }
            else
                UIInfo.m_n153.text = TFMgr.Get("选择地点");


            // All five gold factor rows use baseline 1, so a factor of 1 shows the neutral index
            // 5.
            for (int i = 0; i < UIInfo.m_ps.numChildren; i++)
            {
                var mps = (UI_PracticeSpeedItem)UIInfo.m_ps.GetChildAt(i);
                mps.visible = true;
                switch (i)
                {
                    case 0:
                        mps.title = TFMgr.Get("心境加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.MindStateEffectGold(), 1f, 0.2f);
                        mps.tooltips = TFMgr.Get("结丹时的心境对丹品的影响。");
                        break;
                    case 1:
                        mps.title = TFMgr.Get("天气加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.WeatherEffectGold(), 1f, 0.1f);
                        mps.tooltips = TFMgr.Get("结丹时的天气对丹品的影响。");
                        break;
                    case 2:
                        mps.title = TFMgr.Get("阴阳加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.LightEffectGold(), 1f, 0.04f);
                        mps.tooltips = TFMgr.Get("结丹时的阴阳偏向对丹品的影响。\n在五行属性中，火木属阳性，在白天得到加成；金水属阴性，在夜晚得到加成；土则需要阴阳均衡。");
                        break;
                    case 3:
                        mps.title = TFMgr.Get("时节加成");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.SeasonEffectGold(), 1f, 0.06f);
                        mps.tooltips = TFMgr.Get("结丹时时节对丹品的影响。\n春属木，夏属火，秋属金，冬属水，土属性则在每季末尾最佳。");
                        break;
                    case 4:
                        mps.title = TFMgr.Get("功法匹配");
                        mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.GetFiveBaseEfficiency(), 1f, 0.1f);
                        mps.tooltips = TFMgr.Get("结丹时自身属性与功法的匹配度对丹品的影响。");
                        break;
                    default:
                        mps.visible = false;
                        break;
                }
            }

            if (key > 0)
            {
                for (int i = 0; i < UIInfo.m_keyps.numChildren; i++)
                {
                    var mps = (UI_PracticeSpeedItem)UIInfo.m_keyps.GetChildAt(i);
                    mps.visible = true;
                    switch (i)
                    {
                        case 0:
                            mps.title = TFMgr.Get("灵气加成");
                            // Ling is scaled so that 100 maps to the 1.5 baseline. Ling 100 gives
                            // index 5, and ling 200 gives 3.0, which is five steps of 0.3 above
                            // the baseline, so index 10.
                            mps.m_Mode.selectedIndex = GetPlusFlag(npc.map.GetLing(key) / 200f * 3f, 1.5f, 0.3f);
                            mps.tooltips = TFMgr.Get("结丹地点的灵气浓度对结丹效果的影响。");
                            break;
                        case 1:
                            mps.title = TFMgr.Get("五行匹配");
                            mps.m_Mode.selectedIndex = GetPlusFlag(npc.PropertyMgr.Practice.ElementEffectGold(key), 1f, 0.1f);
                            mps.tooltips = TFMgr.Get("结丹地点的五行属性与功法的匹配度对结丹效果的影响。");
                            break;
                        default:
                            mps.visible = false;
                            break;
                    }
                }
            }
        }
        else if (neck.Kind == XiaWorld.g_emGongBottleNeckType.God)
        {
            // God necks only show the two location rows, both fixed at index 10 with no title or
            // tooltip.
            for (int i = 0; i < UIInfo.m_keyps.numChildren; i++)
            {
                var mps = (UI_PracticeSpeedItem)UIInfo.m_keyps.GetChildAt(i);
                mps.visible = true;
                switch (i)
                {
                    case 0:
                        mps.title = string.Empty;
                        mps.m_Mode.selectedIndex = 10;
                        mps.tooltips = string.Empty;
                        break;
                    case 1:
                        mps.title = string.Empty;
                        mps.m_Mode.selectedIndex = 10;
                        mps.tooltips = string.Empty;
                        break;
                    default:
                        mps.visible = false;
                        break;
                }
            }
        }
        else if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Explore)
        {
            // Explore necks show a progress bar, hidden in real mode.
            if (XiaWorld.World.Instance.IsRealMode)
            {
                UIInfo.m_n222.visible = false;
            }
            else
            {
                UIInfo.m_n222.visible = true;
                // The full cost is ExploreValue×600×the NPC's time-cost coefficient. With values 1
                // and 1 that gives 600, and StoryBroken 150 shows (1−150/600)×100 = 75. The bar is
                // capped at 99, so it never reads full.
                float max = npc.PropertyMgr.Practice.CurNeck.ExploreValue * 600f * npc.GetProperty("ExperienceNeckTimeCostCoefficient");
                UIInfo.m_n222.value = Mathf.Min(99f, (1f - npc.PropertyMgr.Practice.StoryBroken / max) * 100f);
            }
        }

        // Runs last so that its button decisions override anything set earlier this frame.
        UpdateNeed();
    }

    /// <summary>
    /// Resets the window to the NPC's current neck and restores any pending location command. When
    /// finish is true, an existing BrokenNeck command is ignored and the cancel button is disabled.
    /// </summary>
    private void UpdateCancelBnt(bool finish = false)
    {
        // Hides instead of updating when the NPC is off its bottleneck or cannot use magic; neck
        // then keeps its previous value.
        if (npc.PropertyMgr.Practice.TouchNeck == false || npc.CanDoMagic() == false)
        {
            Hide();
            return;
        }

        neck = npc.PropertyMgr.Practice.CurNeck;
        // The location is forgotten on every refresh; for Chance necks it is taken back from a
        // live command further down.
        key = 0;

        if (npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
        {
            // Page 6 is used for the dying flag; otherwise the page is the neck kind's enum value
            // minus one.
            UIInfo.m_Mode.selectedIndex = 6;
        }
        else
        {
            UIInfo.m_Mode.selectedIndex = (int)neck.Kind - 1;
        }

        if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Thunder)
        {
            if (XiaWorld.World.Instance.IsRealMode)
            {
                UIInfo.m_n217.visible = false;
            }
            else
            {
                UIInfo.m_n217.visible = true;
                // A gong with no element shows element index 0; otherwise the index comes from
                // ReverseElementContraryMap for the gong's element.
                if (npc.PropertyMgr.Practice.Gong.ElementKind == XiaWorld.g_emElementKind.None)
                    UIInfo.m_cloudelement.m_Fouls.selectedIndex = 0;
                else
                    UIInfo.m_cloudelement.m_Fouls.selectedIndex = XiaWorld.GameDefine.ReverseElementContraryMap[(int)npc.PropertyMgr.Practice.Gong.ElementKind];
            }
        }
        else if (neck.Kind == XiaWorld.g_emGongBottleNeckType.God)
        {
            // God necks show the NPC's god element, and a badge with GodCount that is visible only
            // when the count is above zero.
            UIInfo.m_cloudelement.m_Fouls.selectedIndex = (int)npc.PropertyMgr.Practice.GodElement;
            UIInfo.m_n226.visible = npc.PropertyMgr.Practice.GodCount > 0;
            UIInfo.m_n226.title = npc.PropertyMgr.Practice.GodCount.ToString();
        }

        UIInfo.m_Select.selectedIndex = 0;
        UIInfo.m_element.m_Fouls.selectedIndex = (int)npc.PropertyMgr.Practice.Gong.ElementKind;

        UIInfo.m_neckname.text = string.Format("({0}){1}", npc.GetName(), neck.DisplayName);
        // Both start buttons start disabled here, but UpdateNeed sets them again on every frame.
        UIInfo.m_n145.enabled = false;
        UIInfo.m_n223.enabled = false;

        // The god-neck button is visible only when GodCount is above zero.
        UIInfo.m_n223.visible = npc.PropertyMgr.Practice.GodCount > 0;

        if (npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
        {
            UIInfo.m_n145.enabled = false;
            UIInfo.m_n223.enabled = UIInfo.m_n145.enabled;
            return;
        }

        // Work necks allow a start unless the WorkBroken flag is already set or the NPC cannot use
        // magic.
        if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Work)
        {
            UIInfo.m_n145.enabled = npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.WorkBroken) == false && npc.CanDoMagic();
            UIInfo.m_n223.enabled = UIInfo.m_n145.enabled;
            return;
        }
        else if (neck.Kind != XiaWorld.g_emGongBottleNeckType.Chance)
            return;

        // An existing BrokenNeck command means a location was already chosen, so the select page
        // and cancel button are shown.
        var command = npc.CheckCommandSingle("BrokenNeck", false) as XiaWorld.CommandBrokenNeck;
        if (command != null && finish == false)
        {
            UIInfo.m_Select.selectedIndex = 1;
            UIInfo.m_cancel.enabled = true;
            // Clearing first keeps repeated refreshes from stacking cancel handlers.
            UIInfo.m_cancel.onClick.Clear();
            UIInfo.m_cancel.onClick.Add(() =>
            {
                if (UIInfo.m_cancel.grayed)
                    return;
                npc.RemoveCommand("BrokenNeck");
                // After the command is removed, the refresh finds no command, so key stays 0 and
                // the cancel button is disabled.
                UpdateCancelBnt();
            }
            );
            // Restores the location from the command so that the rate and location rows reappear.
            key = command.targetkey;
        }
        else
        {
            UIInfo.m_cancel.enabled = false;
        }
    }

    /// <summary>
    /// Fills the resource and item cost panels and sets both start buttons from whether every cost
    /// can be paid. It is called at the end of each OnUpdate.
    /// </summary>
    private void UpdateNeed()
    {
        UIInfo.m_NeedRes.visible = false;
        UIInfo.m_NeedItem.visible = false;

        // Cannot start while unable to use magic, at a Die neck, or while dying.
        if (npc.CanDoMagic() == false || neck.Kind == XiaWorld.g_emGongBottleNeckType.Die || npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
        {
            UIInfo.m_n145.enabled = false;
            UIInfo.m_n223.enabled = UIInfo.m_n145.enabled;
            return;
        }

        // For other kinds the buttons depend only on the BrokenNeck flag; Chance and Gold necks
        // are recomputed below from their costs.
        UIInfo.m_n145.enabled = npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.BrokenNeck) == false;
        UIInfo.m_n223.enabled = UIInfo.m_n145.enabled;

        if (neck.Kind != XiaWorld.g_emGongBottleNeckType.Chance && neck.Kind != XiaWorld.g_emGongBottleNeckType.Gold)
            return;

        bool bres = true;
        string resText = string.Empty;

        if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Chance || neck.Kind == XiaWorld.g_emGongBottleNeckType.Gold)
        {
            // Chance and Gold necks need 99% of maximum spiritual energy, so a MaxLing of 1000
            // shows 990.
            string value = string.Format("{0}:{1:N0}\n", XiaWorld.GameDefine.PracticeResourcTxts[XiaWorld.g_emPracticeResourceType.Ling], npc.MaxLing * 0.99f);
            if (npc.PropertyMgr.Practice.CheckResource(XiaWorld.g_emPracticeResourceType.Ling, npc.MaxLing * 0.99f) == false)
            {
                bres = false;
                // A resource that cannot be paid is shown in red and blocks the start.
                value = string.Format("<font color=#FF0000>{0}</font>", value);
            }

            resText += value;
        }

        // Extra resource costs from the neck are listed one per line in the same format.
        if (neck.ResourceCost != null)
            foreach (var item in neck.ResourceCost)
            {
                string value = string.Format("{0}:{1}\n", XiaWorld.GameDefine.PracticeResourcTxts[item.kind], item.value);
                if (npc.PropertyMgr.Practice.CheckResource(item.kind, item.value) == false)
                {
                    bres = false;
                    value = string.Format("<font color=#FF0000>{0}</font>", value);
                }
                resText += value;
            }

        UIInfo.m_NeedRes.visible = !string.IsNullOrEmpty(resText);
        UIInfo.m_rescost.text = resText;

        resText = string.Empty;
        // Item rows are returned to the pool and rebuilt on every frame.
        UIInfo.m_itemcost.RemoveChildrenToPool();
        if (neck.ItemCost != null)
        {
            foreach (var item in neck.ItemCost)
            {
                string value = string.Format("{0}x{1}\n", XiaWorld.GameDefine.GetItemCostDataName(item), item.count);
                int curcount;
                // The NPC's bag is searched first; only if that finds nothing are the map's things
                // searched.
                var iitem = npc.Bag.FindItem(item.name, 1, out curcount, false, item.tag, item.minlevel, item.maxlevel, 0);
                UI_Lable_icon_text button = (UI_Lable_icon_text)UIInfo.m_itemcost.AddItemFromPool();

                button.m_Mode.selectedIndex = 0;
                if (iitem == null)
                {
                    var iitemlist = npc.map.Things.FindItems(npc, 9999, item.count, item.name, 0, item.tag, item.minlevel, item.maxlevel);
                    if (iitemlist == null)
                    {
                        // Mode 1 marks an item found neither in the bag nor on the map, and blocks
                        // the start.
                        button.m_Mode.selectedIndex = 1;
                        bres = false;
                    }
                }

                button.title = value;
                // Icon, tint and tooltip come from the item's def, looked up by name.
                var def = XiaWorld.ThingMgr.Instance.GetDef(XiaWorld.g_emThingType.Item, item.name);
                button.icon = def.GetTexPath();
                button.m_icon.color = def.Color;
                button.tooltips = def.Desc;
            }
        }

        UIInfo.m_NeedItem.visible = UIInfo.m_itemcost.numItems > 0;
        UIInfo.m_itemcost.text = resText;

        // This final assignment replaces the enable state set above for Chance and Gold necks.
        UIInfo.m_n145.enabled = bres && npc.CanDoMagic();
        UIInfo.m_n223.enabled = UIInfo.m_n145.enabled;
    }

    /// <summary>
    /// Expects the NPC as objs[0], and registers the same five handlers that OnHide removes.
    /// </summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        npc = (XiaWorld.Npc)objs[0];
        XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.IndividualEnter, OnIndividualEnter);
        XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.IndividualLeave, OnIndividualLeave);
        XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.IndividualUpdate, OnIndividualUpdate);
        XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.IndividualApply, OnIndividualApply);
        XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.NpcPracticeChange, OnGongUpdate);
        UpdateCancelBnt();
    }

    /// <summary>
    /// Reacts only to practice changes of the shown NPC. An optional first argument marks a
    /// finished breakthrough.
    /// </summary>
    void OnGongUpdate(XiaWorld.Thing t, object[] objs)
    {
        if (t != npc)
            return;

        bool finish = false;
        if (objs.Length > 0)
            finish = (bool)objs[0];

        UpdateCancelBnt(finish);
    }

    /// <summary>
    /// Runs when location picking starts for either breakthrough command. It saves the position and
    /// moves the window to the bottom-right corner.
    /// </summary>
    void OnIndividualEnter(XiaWorld.Thing t, object[] objs)
    {
        XiaWorld.g_emIndividualCommandType type = (XiaWorld.g_emIndividualCommandType)objs[0];
        if (type != XiaWorld.g_emIndividualCommandType.BrokenNeck && type != XiaWorld.g_emIndividualCommandType.BrokenGodNeck)
            return;

        oldXy = xy;
        RightBottom();
        // God and Thunder necks keep page 0 of m_A, and the other kinds switch to page 1.
        if (neck.Kind != XiaWorld.g_emGongBottleNeckType.God && neck.Kind != XiaWorld.g_emGongBottleNeckType.Thunder)
            UIInfo.m_A.selectedIndex = 1;
    }

    /// <summary>
    /// A committed location command is picked up by refreshing, which reads the new BrokenNeck
    /// command.
    /// </summary>
    void OnIndividualApply(XiaWorld.Thing t, object[] objs)
    {
        XiaWorld.g_emIndividualCommandType type = (XiaWorld.g_emIndividualCommandType)objs[0];
        if (type != XiaWorld.g_emIndividualCommandType.BrokenNeck && type != XiaWorld.g_emIndividualCommandType.BrokenGodNeck)
            return;

        UpdateCancelBnt();
    }

    /// <summary>
    /// Unlike the other individual handlers, this one does not filter by command type. It clears
    /// the selection, refreshes and restores the saved position.
    /// </summary>
    void OnIndividualLeave(XiaWorld.Thing t, object[] objs)
    {
        UIInfo.m_Select.selectedIndex = 0;
        key = 0;
        UpdateCancelBnt();
        xy = oldXy;
        UIInfo.m_A.selectedIndex = 0;
    }

    /// <summary>
    /// While picking, objs[1] carries the hovered map key, which OnUpdate uses for the location
    /// rows.
    /// </summary>
    void OnIndividualUpdate(XiaWorld.Thing t, object[] objs)
    {
        XiaWorld.g_emIndividualCommandType type = (XiaWorld.g_emIndividualCommandType)objs[0];
        if (type != XiaWorld.g_emIndividualCommandType.BrokenNeck && type != XiaWorld.g_emIndividualCommandType.BrokenGodNeck)
            return;

        key = (int)objs[1];
    }

    /// <summary>
    /// Ignored while grayed. Chance, Gold, Thunder and God necks enter location-picking mode, while
    /// other kinds start the breakthrough at once.
    /// </summary>
    private void __clickBrokenNeck(EventContext context)
    {
        if (UIInfo.m_n145.grayed)
            return;

        Wnd_NpcInfo.Instance.Hide();
        // Thunder and God necks refresh instead of switching to the select page.
        if (neck.Kind != XiaWorld.g_emGongBottleNeckType.Thunder && neck.Kind != XiaWorld.g_emGongBottleNeckType.God)
            UIInfo.m_Select.selectedIndex = 1;
        else
            UpdateCancelBnt();

        if (neck.Kind == XiaWorld.g_emGongBottleNeckType.Chance || neck.Kind == XiaWorld.g_emGongBottleNeckType.Gold || neck.Kind == XiaWorld.g_emGongBottleNeckType.Thunder || neck.Kind == XiaWorld.g_emGongBottleNeckType.God)
        {
            var mini = new XiaWorld.UIMainMenuListDef_Data();
            mini.Icon = "res/Sprs/ui/icon_tupo01";
            XiaWorld.UILogicMgr.Instance.ChangeMode(XiaWorld.g_emUILogicMode.IndividualCommand, mini, false, npc, XiaWorld.g_emIndividualCommandType.BrokenNeck);
        }
        else
        {
            // Kinds without a location start immediately, and the refresh then shows the new
            // state.
            npc.PropertyMgr.Practice.BeginBroken();
            UpdateCancelBnt();
        }
    }

    /// <summary>
    /// Always enters location picking with the BrokenGodNeck command type.
    /// </summary>
    private void __clickBrokenGodNeck(EventContext context)
    {
        if (UIInfo.m_n223.grayed)
            return;

        Wnd_NpcInfo.Instance.Hide();
        UpdateCancelBnt();
        var mini = new XiaWorld.UIMainMenuListDef_Data();
        mini.Icon = "res/Sprs/ui/icon_tupo01";
        XiaWorld.UILogicMgr.Instance.ChangeMode(XiaWorld.g_emUILogicMode.IndividualCommand, mini, false, npc, XiaWorld.g_emIndividualCommandType.BrokenGodNeck);
    }

    /// <summary>
    /// Resets the select page and unregisters all five handlers added in OnShowUpdate.
    /// </summary>
    protected override void OnHide()
    {
        UIInfo.m_Select.selectedIndex = 0;
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.IndividualEnter, OnIndividualEnter);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.IndividualLeave, OnIndividualLeave);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.IndividualUpdate, OnIndividualUpdate);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.IndividualApply, OnIndividualApply);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.NpcPracticeChange, OnGongUpdate);
    }
}
