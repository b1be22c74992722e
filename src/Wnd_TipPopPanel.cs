/*
 * Shows a delayed hover tooltip for one game object (item, plant, building or puppet NPC) and
 * keeps its text current while it stays open. A caller passes the object, an optional owning NPC
 * and an optional stay flag into OnShowUpdate, which swaps the tracked object and rebuilds the
 * text at once if the panel is already visible. OnUpdate then runs a timed cycle: it hides the
 * panel when the object becomes invalid, counts down the keep time, waits before first showing,
 * and re-renders every half second. UpdateData picks one of four type-specific builders, and each
 * builder writes the name, element, bars and a long rich-text body. AddBind and RemoveBind attach
 * the same panel to any UI component through roll-over and roll-out events.
 */
using System;
using System.Collections.Generic;
using XiaWorld;
using XiaWorld.Fight;
using XiaWorld.UI.InGame;
using FairyGUI;
using UnityEngine;

//信息提示面板
public class Wnd_TipPopPanel : Window
{
    /// <summary>
    /// Generated panel created in OnInit; every Update* method writes into its child controls, so
    /// OnInit must run before any of them.
    /// </summary>
    UI_Tip_PopPanel UIInfo;
    //显示前等待
    float waitshow = 0;
    //保留时间
    float keep = 2f;
    //当前显示的物体
    Thing thing = null;
    //刷新时间
    float updatawait = 0.5f;
    //常规显示
    bool stay = false;
    //绑定显示
    Npc npc = null;

    /// <summary>
    /// Resolves the window through UILogicMgr on every access instead of caching a reference.
    /// </summary>
    public static Wnd_TipPopPanel Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_TipPopPanel>();
        }
    }

    /// <summary>
    /// Builds the panel hidden, non-opaque and non-touchable, so the tooltip never catches the
    /// pointer events that opened it.
    /// </summary>
    protected override void OnInit()
    {
        UIInfo = UI_Tip_PopPanel.CreateInstance();
        this.contentPane = UIInfo;
        this.contentPane.visible = false;
        UIInfo.opaque = false;
        UIInfo.touchable = false;
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // Recomputes the popup position from the current pointer each time a new object is
        // requested.
        xy = GRoot.inst.GetPoupPosition(contentPane);
        // Restarts the short keep window, so repeated calls during a hover keep a non-stay panel
        // alive.
        keep = 0.1f;

        //重新获取焦点
        if(thing != null)
        {
            // Turns off the HUD highlight of the previously shown object before the reference is
            // replaced; without this the old object would stay highlighted.
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateThingHUD, thing, false);
        }
        // A non-Thing first argument becomes null here, and OnUpdate then hides the panel on its
        // next tick.
        thing = objs[0] as Thing;

        //如果是架子
        if(thing != null && thing.TagData.CheckTag("ItemShelf") > 0 && thing.Bag.m_lisItems.Count > 0)
        {
            // A shelf that holds items is shown as its first stored item; an empty shelf is shown
            // as itself.
            thing = thing.Bag.m_lisItems[0];
        }

        // Owner and stay mode are cleared first, so a call with only one argument never inherits
        // them from an earlier call.
        npc = null;
        stay = false;
        if (objs.Length > 1)
        {
            npc = (Npc)objs[1];
        }
        if (objs.Length > 2)
        {
            stay = (bool)objs[2];
        }

        // On the first show the render is left to OnUpdate after the wait; if the panel is already
        // open, the new object is highlighted and drawn at once.
        if (contentPane.visible == true)
        {
            EventMgr.Instance.EventTrigger(g_emEvent.UpdateThingHUD, thing, true);
            UpdateData();
        }
    }

    /// <summary>
    /// Fills the shared header, then hands off to the builder for the object's type; any other type
    /// keeps only the spirit-energy header.
    /// </summary>
    void UpdateData()
    {
        //头部信息
        if(thing.MaxLing >= 999999 * 10f)
        {
            // A maximum at or above 9,999,990 counts as unlimited: the bar is drawn full and only
            // the current value is printed.
            UIInfo.m_Ling.value = 100;
            UIInfo.m_lingtxt.text = string.Format("{0:F0}", thing.LingV);
        }
        else
        {
            // Ratio as a percentage, e.g. LingV 50 and MaxLing 200 give a bar value of 25 and the
            // text "50/200".
            UIInfo.m_Ling.value = thing.LingV / thing.MaxLing * 100;
            UIInfo.m_lingtxt.text = string.Format("{0:F0}/{1:F0}", thing.LingV, thing.MaxLing);
        }

        // Resets to the plain layout every refresh; only UpdateBuilding may switch to the
        // feng-shui layout, so a building's layout does not carry over to the next object.
        UIInfo.m_Type.selectedIndex = 0;
        UIInfo.m_fengshui.visible = false;
        switch (thing.ThingType)
        {
            case g_emThingType.Item:
                UpdateItem();
                break;
            case g_emThingType.Plant:
                UpdatePlant();
                break;
            case g_emThingType.Building:
                UpdateBuilding();
                break;
            case g_emThingType.Npc:
                UpdateNpc();
                break;
        }
    }

    /// <summary>
    /// Handles a puppet NPC: name colored by rate, element index, a fixed kind label and a body of
    /// material, owner, durability, move speed and the shared object block.
    /// </summary>
    void UpdateNpc()
    {
        Npc n = thing as Npc;
        UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(n.Rate), n.GetName());
        UIInfo.m_n8.m_Fouls.selectedIndex = (int)n.ElementKind;
        //类型
        UIInfo.m_Type.selectedIndex = 0;
        UIInfo.m_fengshui.visible = false;
        //描述
        UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, n.GetDesc());
        // The rot line is only meaningful for items, so it is hidden here.
        UIInfo.m_n11.visible = false;
        UIInfo.m_n10.text = TFMgr.Get("傀儡");

        //具体信息
        string txt = string.Empty;
        //原料
        if (n.StuffDef != null)
        {
            txt += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"),n.StuffDef.ThingName);
        }
        txt += TFMgr.Get("<font color=#D06508>[傀 儡]</font>\n");
        txt += string.Format(TFMgr.Get("主人：{0}\n"), n.Author);
        txt += string.Format(TFMgr.Get("耐久：{0:F0}/{1:F0}\n"), n.Hp, n.MaxHp);
        txt += string.Format(TFMgr.Get("移动速度：{0:F1}米/秒\n"), n.PropertyMgr.GetProperty("MoveSpeed"));
        // The shared object block's arguments are out of order on purpose: {0} beauty, {1} spirit
        // energy, {2} quality, {3} rate and {4} spirit gathering, matching the order of the lines
        // in the template.
        txt += string.Format(TFMgr.Get("<font color=#D06508>[物体]</font>\n灵气：{1:N0}\n聚灵：{4}\n美观：{0}\n品阶：{3}\n品质：{2}"),GetBeautyDesc(n.Beauty),n.LingV,GetQualityDesc(n.GetQuality()), GetRateDesc(n.Rate), GetLingPower(n.def));

        UIInfo.m_ThingInfoTxt.text = txt;

    }

    /// <summary>
    /// Handles buildings: picks the layout by feng-shui rank, draws construction progress or
    /// durability, labels the state, and collects optional building facts.
    /// </summary>
    void UpdateBuilding()
    {
        BuildingThing bd = thing as BuildingThing;

        //风水
        if (World.Instance.Fengshui == true && bd.FengShui != g_emFengshuiRank.None)
        {
            // The feng-shui layout is used only when feng shui is enabled in the world and this
            // building has a rank; the rank enum value is used directly as the controller index.
            UIInfo.m_Type.selectedIndex = 1;
            UIInfo.m_fengshui.m_Fs.selectedIndex = (int)bd.FengShui;
            UIInfo.m_fengshui.visible = true;
        }
        else
        {
            UIInfo.m_Type.selectedIndex = 0;
            UIInfo.m_fengshui.visible = false;
        }
        UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(bd.Rate), bd.GetName());
        UIInfo.m_n8.m_Fouls.selectedIndex = (int)bd.ElementKind;
        //描述
        UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, bd.GetDesc());
        UIInfo.m_n11.visible = false;
        // Relies on the enum order: every state declared before Working is treated as not yet
        // built, so the bar shows build progress, e.g. BuildPercentage 0.42 gives "42%".
        if ((int)bd.BuildingState < (int)g_emBuildingState.Working)
        {
            UIInfo.m_Hp.value = bd.BuildPercentage * 100;
            UIInfo.m_hptxt.text = string.Format("{0:N0}%",bd.BuildPercentage * 100);
        }
        else
        {
            UIInfo.m_Hp.value = bd.Hp / bd.MaxHp * 100;
            UIInfo.m_hptxt.text = string.Format("{0:N0}/{1}", thing.Hp,thing.MaxHp);
        }

        string str = string.Empty;
        // Builds a state suffix that is appended to the kind label; a state not listed leaves the
        // suffix empty.
        switch (bd.BuildingState)
        {
            case g_emBuildingState.Stoped:
                str = TFMgr.Get("(停止工作)");
                break;
            case g_emBuildingState.Building:
                str = TFMgr.Get("(建造中)");
                break;
            case g_emBuildingState.WaitBuild:
                str = TFMgr.Get("(等待建造)");
                break;
            case g_emBuildingState.WaitingMats:
                str = TFMgr.Get("(缺乏建造材料)");
                break;
            case g_emBuildingState.WaitMats:
                str = TFMgr.Get("(等待建造材料)");
                break;
            case g_emBuildingState.WaitMove:
                str = TFMgr.Get("(等待被移动)");
                break;
            case g_emBuildingState.WaitMoveHere:
                str = TFMgr.Get("(等待安装)");
                break;
            case g_emBuildingState.Working:
                str = TFMgr.Get("(正常工作)");
                break;
            case g_emBuildingState.Destroied:
                str = TFMgr.Get("(被摧毁)");
                break;
        }
        UIInfo.m_n10.text = TFMgr.Get("建筑") + str;

        //具体信息
        string txt = string.Empty;
        //原料
        if (bd.StuffDef != null)
        {
            txt += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"), bd.StuffDef.ThingName);
        }

        //建筑信息
        bool hasText = false;
        string binfo = TFMgr.Get("<font color=#D06508>[建 筑]</font>");
        // A building counts as feng-shui relevant unless its definition sets NoFengshui to a
        // positive value, and the tag is shown only while feng shui is enabled.
        if(bd.def.Building.NoFengshui <= 0 && World.Instance.Fengshui == true)
        {
            binfo += string.Format(TFMgr.Get("[color=#00FF00](风水建筑)[/color]"));
            hasText = true;
        }
        

        //如果是需要油料的
        if(bd.DriveMachine != null)
        {
            binfo += string.Format(TFMgr.Get("\n燃料剩余: {0:F0}秒"), bd.DriveMachine.Duration);
            hasText = true;
        }

        //如果是水箱
        if (bd.def.Name == "WaterTank")
        {
            hasText = true;
            binfo += string.Format(TFMgr.Get("\n水量: {0}"), bd.Bag.GetItemCount("Item_Water"));
        }

        if (bd.def.Name == "Building_YiTui")
        {
            hasText = true;
            binfo += string.Format(TFMgr.Get("\n香火值: {0:F2}"), bd.Incense);
        }

        //拥有者
        if(bd.Owners != null && bd.Owners.Count > 0)
        {
            string os = string.Empty;
            // Joins the owner names with a comma after each one, including the last.
            for(int i=0;i<bd.Owners.Count;i++)
            {
                os += bd.Owners[i].Name + ",";
            }
            hasText = true;
            binfo += string.Format(TFMgr.Get("\n拥有者: {0}"), os);
        }

        if(bd.def.Building.ProduceKind != g_emProduceKind.None)
        {
            hasText = true;
            // Maps the production kind to a work type through ProdeceLinkWork and shows that
            // work's name.
            binfo += string.Format(TFMgr.Get("\n所属工作: {0}"), GameDefine.GetWorkName(GameDefine.ProdeceLinkWork[bd.def.Building.ProduceKind]));
        }
        if(hasText)
        {
            txt += binfo + "\n";
        }

        txt += string.Format(TFMgr.Get("<font color=#D06508>[物体]</font>\n灵气：{1:N0}\n聚灵：{4}\n美观：{0}\n品阶：{3}\n品质：{2}"), GetBeautyDesc(bd.Beauty), bd.LingV, GetQualityDesc(bd.GetQuality()), GetRateDesc(bd.Rate), GetLingPower(bd.def));

        //调试信息
        if(Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
        {
            txt += "\nDEBUG:\n";
            txt += string.Format("ID:{2}\nWorkSpace:{0}\nLock:{1}\nWorkCount:{3}\nBurningPoint:{4}\n", bd.CheckWorkSpace(), bd.Lock.LockCount, bd.ID, bd.WorkerCount, bd.BurningPoint);
        }

        UIInfo.m_ThingInfoTxt.text = txt;
    }

    /// <summary>
    /// Handles plants, ores and plain objects that share the plant type; b starts with the
    /// selectable flag and collects the whole body.
    /// </summary>
    void UpdatePlant()
    {
        PlantThing pt = thing as PlantThing;
        UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(pt.Rate),pt.GetName());
        UIInfo.m_n8.m_Fouls.selectedIndex = (int)pt.ElementKind;
        UIInfo.m_Hp.value = pt.Hp / pt.MaxHp * 100;
        //描述
        UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, pt.GetDesc());
        UIInfo.m_n11.visible = false;
        UIInfo.m_hptxt.text = string.Format("{0:N0}/{1}", thing.Hp, thing.MaxHp);

        string b = thing.def.SelectAble > 0 ? TFMgr.Get("<font color=#00FF00>可选中</font>\n") : TFMgr.Get("<font color=#FF0000>不可选中</font>\n");

        //具体信息
        string str = string.Empty;

        // Growth details are shown only for high and low plants that are not tagged as little
        // rocks; ores and objects skip straight to the kind label.
        if ( pt.def.Plant.Kind == g_emPlantKind.HighPlant ||  pt.def.Plant.Kind == g_emPlantKind.LowPlant)
        {
            if (pt.TagData.CheckTag("_LittleRock") <= 0)
            {
                // The state suffix is built only when growth is enabled; a disabled plant still
                // gets the efficiency and progress lines.
                if (pt.GrowDisable == false)
                {
                    switch (pt.PlantState)
                    {
                        case g_emPlantState.Growing:
                            str = TFMgr.Get("(成长中)");
                            break;
                        case g_emPlantState.HarvestedDie:
                            str = TFMgr.Get("(被收获)");
                            break;
                        case g_emPlantState.Riped:
                            str = TFMgr.Get("(已成熟)");
                            break;
                        case g_emPlantState.Riping:
                            str = TFMgr.Get("(成熟中)");
                            break;
                        case g_emPlantState.Wither:
                            str = TFMgr.Get("(凋谢中)");
                            break;
                        case g_emPlantState.FireDie:
                            str = TFMgr.Get("(被烧毁)");
                            break;
                    }

                    // A growth efficiency of exactly zero replaces whatever state was chosen above
                    // with the growth-stopped label.
                    if (pt.GrowEfficiency == 0)
                    {
                        str = TFMgr.Get("(生长停止)");
                    }

                    // A resting plant shows no state suffix at all; this check runs last, so it
                    // wins over both checks above.
                    if (pt.IsRest)
                        str = string.Empty;
                }



                b += string.Format(TFMgr.Get("<font color=#D06508>[植 物]</font>\n生长效率:{0:N1}%"), pt.GrowEfficiency * 100);

                // The wither reason is appended in red right after the efficiency value, on the
                // same line.
                if (pt.WitherReason != g_emPlantWitherReason.None)
                    b += string.Format("[color=#FF0000]{0}[/color]", GameDefine.GetWitherReason(pt.WitherReason));

                b += string.Format(TFMgr.Get("\n生长百分比:{0:N1}%"), pt.GrowProgress);
                b += string.Format(TFMgr.Get("\n成熟百分比:{0:N1}%"), pt.HarvestProgress);
            }
        }
        // The little-rock tag also makes a plant count as ore here, matching the exclusion from
        // the growth block above.
        if (pt.def.Plant.Kind == g_emPlantKind.Mine || pt.TagData.CheckTag("_LittleRock") > 0)
        {
            UIInfo.m_n10.text = TFMgr.Get("矿石");
        }else if(pt.def.Plant.Kind == g_emPlantKind.Object)
        {
            UIInfo.m_n10.text = TFMgr.Get("物体");
        }
        else
        {
            UIInfo.m_n10.text = TFMgr.Get("植物");
        }

        // Appended after the kind label is chosen, so the state suffix follows any of the three
        // labels.
        UIInfo.m_n10.text += str;

        b += string.Format(TFMgr.Get("\n<font color=#D06508>[物体]</font>\n灵气：{1:N0}\n聚灵：{4}\n美观：{0}\n品阶：{3}\n品质：{2}"), GetBeautyDesc(pt.Beauty), pt.LingV, GetQualityDesc(pt.GetQuality()), GetRateDesc(pt.Rate), GetLingPower(pt.def));

        //调试信息
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
        {
            b += "\nDEBUG:\n";
            b += string.Format("ID:{1}\nLock:{0}\nBurningPoint:{2}\n", pt.Lock.LockCount, pt.ID, pt.BurningPoint);
            if (pt.SpaceThing != null)
            {
                b += string.Format("SpaceFree:{0}/{1} SpaceLock:{2}", pt.SpaceThing.Lock.FreeCount, pt.SpaceThing.Lock.ToltalCount, pt.SpaceThing.Lock.LockCount);
            }
        }

        UIInfo.m_ThingInfoTxt.text = b;
    }

    /// <summary>
    /// Shows a definition's extra spirit gain divided by ten with two decimals, e.g. AddionLing 25
    /// gives "2.50"; no Ling data or a zero value gives the "none" text.
    /// </summary>
    string GetLingPower(ThingDef def)
    {
        if (def.Ling == null || def.Ling.AddionLing == 0)
            return TFMgr.Get("无");
        return string.Format("{0:F2}", def.Ling.AddionLing / 10f);
    }

    /// <summary>
    /// Looks up quality text and color by value; a non-negative value also gets a rounded
    /// percentage, e.g. 0.75 gives the colored text followed by "(75)", while a negative value gets
    /// no number.
    /// </summary>
    string GetQualityDesc(float p)
    {
        string str = string.Empty;
        if (p >= 0)
        {
            str = string.Format("({0:N0})", p * 100);
        }
        str = string.Format("[color={1}]{0}[/color]{2}", GameDefine.GetValueByMap<string>(GameDefine.Quality2Txt, p), GameDefine.GetValueByMap<string>(GameDefine.Quality2Color, p),str);
        return str;
    }

    /// <summary>
    /// Colors the rate text with the rate color converted to a hex string and appends the raw rate
    /// number.
    /// </summary>
    string GetRateDesc(int p)
    {
        string str = string.Format("[color=#{1}]{0}[/color]({2})", GameDefine.GetValueByMap<string>(GameDefine.Rate2Txt, p), GameUlt.Color2HtmlString(GameDefine.GetRateColor(p)),p);
        return str;
    }

    /// <summary>
    /// Like GetQualityDesc, but always appends the raw beauty value.
    /// </summary>
    string GetBeautyDesc(float p)
    {
        string str = string.Format("[color={1}]{0}[/color]({2})", GameDefine.GetValueByMap<string>(GameDefine.Beauty2Txt, p), GameDefine.GetValueByMap<string>(GameDefine.Beauty2Color, p), p);
        return str;
    }

    /// <summary>
    /// Rates a treasure property against its base value as one to three red minus signs or green
    /// plus signs; with fan the ratio is mirrored around 1, so a lower value reads as better.
    /// </summary>
    string GetFabaoValueDesc(float v,float bv,bool fan = false)
    {
        // Example: v 12 and bv 10 give p 1.2, which is "++"; with fan set, p becomes 0.8, which is
        // "--".
        float p = v / bv;
        if(fan)
        {
            p = 2 - p;
        }
        if (p < 1)
        {
            if (p <= 0.6f)
                return "[color=#FF0000]---[/color]";
            else if (p <= 0.8f)
                return "[color=#FF0000]--[/color]";
            else if (p < 1f)
                return "[color=#FF0000]-[/color]";
        }
        else
        {
            if (p >= 1.4f)
                return "[color=#00FF00]+++[/color]";
            else if (p >= 1.2f)
                return "[color=#00FF00]++[/color]";
            else if (p >= 1f)
                return "[color=#00FF00]+[/color]";
        }
        // Reached only when p fails both branches, as with a NaN ratio; string.Format then prints
        // nothing for it.
        return null;
    }

    /// <summary>
    /// Handles items: header with stack count and rot time, then optional sections for binding,
    /// refining counts, material, equipment, food, drug, esoteric book, elixir and treasure, then
    /// the shared object block.
    /// </summary>
    void UpdateItem()
    {
        ItemThing it = thing as ItemThing;
        // Stacks of more than one get the count as a prefix, e.g. a count of 5 gives "(5)" before
        // the name.
        UIInfo.m_n3.text = GameDefine.BindUBBColor(GameDefine.GetRateColor(it.Rate), string.Format("{0}{1}",it.Count > 1 ? string.Format("({0})", it.Count) : string.Empty, it.GetName()));
        UIInfo.m_n8.m_Fouls.selectedIndex = (int)it.ElementKind;
        UIInfo.m_n10.text = GameDefine.GetItemLalbeName(it.def.Item.Lable);
        UIInfo.m_Hp.value = it.Hp / it.MaxHp * 100;
        //描述
        UIInfo.m_Desc.text = GameDefine.GetFixedStory(null, it.GetDesc());
        UIInfo.m_hptxt.text = string.Format("{0:N0}/{1}",thing.Hp,thing.MaxHp);
        // An item already rotting shows the remaining time as Hp divided by RotSpeed; otherwise an
        // item whose definition delays rotting shows the time until rot starts.
        if (it.RotSpeed > 0)
        {
            UIInfo.m_n11.text = string.Format(TFMgr.Get("腐朽中({0})"), GameDefine.Time2String(it.Hp / it.RotSpeed,true));
            UIInfo.m_n11.visible = true;
        }
        else if(it.def.Item.Rot != null && it.def.Item.Rot.DaysToRotStart > 0)
        {
            UIInfo.m_n11.text = string.Format(TFMgr.Get("{0}后开始腐朽"), GameDefine.Time2String(it.RotStartDay,true));
            UIInfo.m_n11.visible = true;
        }
        else
        {
            UIInfo.m_n11.visible = false;
        }

        //具体信息
        string b = thing.def.SelectAble > 0 ? TFMgr.Get("<font color=#00FF00>可选中</font>") : TFMgr.Get("<font color=#FF0000>不可选中</font>");
        if (it.Bind2Npc > 0)
        {
            // A bound item shows the bound NPC's name found by ID; the two line breaks keep the
            // same spacing as the single break used when the item is not bound.
            b += string.Format(TFMgr.Get("  <font color=#00FF00>[绑定：{0}]</font>\n\n"), ThingMgr.Instance.FindThingByID(it.Bind2Npc).GetName());
        }
        else
        {
            b += "\n";
        }

        //幽炼信息
        if(it.YouPower > 0)
        {
            b += string.Format(TFMgr.Get("幽淬次数：{0}次\n"), it.YouPower);
        }

        //灵粹信息
        if (it.LingPower > 0)
        {
            b += string.Format(TFMgr.Get("灵粹次数：{0}次\n"), it.LingPower);
        }

        //原料

        if (it.IsFaBao)
        {
            b += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"), it.Fabao.OName);
        }
        else if (it.StuffDef != null)
        {
            b += string.Format(TFMgr.Get("<font color=#D06508>[原材料]</font>\n{0}\n"), it.StuffDef.ThingName);
        }

        //装备信息
        bool hasText = false;
        string eqstr = string.Empty;

        // Quality multiplier applied to every equipment figure below.
        float v = it.GetQualityEquipValue();
        if (it.def.Item.Equip != null || it.EquptData != null)
        {
            eqstr += TFMgr.Get("<font color=#D06508>[装 备]</font>\n");
            // Treasures are excluded from the damage line; damage grows by a tenth of the rate per
            // point of quality multiplier, e.g. Damage 10, Rate 3 and v 1 give 13.0.
            if (it.def.Item.Equip != null && it.def.Item.Equip.Damage > 0 && it.IsFaBao == false)
            {
                hasText = true;
                float p = it.def.Item.Equip.Damage * (1 + it.Rate * 0.1f * v);
                eqstr += string.Format(TFMgr.Get("伤害强度：{0:N1}\n"), p);
            }

            if (it.EquptData != null)
            {
                hasText = true;
                foreach (ItemEquptData ed in it.EquptData)
                {
                    PropertyDef pd = PropertyMgr.Instance.GetDef(ed.name);
                    // A zero addp means a flat bonus of addv times v; otherwise it is a
                    // percentage, e.g. addp 0.05 and v 1.2 print "6.00%".
                    eqstr += string.Format("{0}: {1:F2}{2}\n", pd.DisplayName, ed.addp == 0 ? (ed.addv * v) : (ed.addp * v * 100), ed.addp == 0 ? string.Empty : "%");
                }
            }

            // Bonuses stored on this item and bonuses from its definition are both listed, one
            // after the other.
            if (it.def.Item.Equip != null && it.def.Item.Equip.EquptData != null)
            {
                hasText = true;
                foreach (ItemEquptData ed in it.def.Item.Equip.EquptData)
                {
                    PropertyDef pd = PropertyMgr.Instance.GetDef(ed.name);
                    eqstr += string.Format("{0}: {1:F2}{2}\n", pd.DisplayName, ed.addp == 0 ? (ed.addv * v) : (ed.addp * v * 100), ed.addp == 0 ? string.Empty : "%");
                }
            }
        }
        if (it.AttackSpeed > 0)
        {
            hasText = true;
            eqstr += string.Format(TFMgr.Get("攻击速度：{0:N2}次/秒\n"), it.AttackSpeed);
            // The attack range is read from the definition's Equip data whenever the attack speed
            // is positive.
            eqstr += string.Format(TFMgr.Get("攻击距离：{0:N2}米\n"), it.def.Item.Equip.AttackRange);
        }

        if (it.LingShield > 0)
        {
            hasText = true;
            eqstr += string.Format(TFMgr.Get("护盾转化加成：{0:N3}/点\n"), it.LingShield * v);
        }

        if (it.TempMaxAdd != 0)
        {
            hasText = true;
            // Adds a plus sign only for positive values, because the N2 format already prints the
            // minus sign for negative ones.
            eqstr += string.Format(TFMgr.Get("最适温度上限：{1}{0:N2}度\n"), it.TempMaxAdd * v, it.TempMaxAdd * v > 0 ? "+" : string.Empty);
        }

        if (it.TempMinAdd != 0)
        {
            hasText = true;
            eqstr += string.Format(TFMgr.Get("最适温度下限：{1}{0:N2}度\n"), it.TempMinAdd * v, it.TempMinAdd * v > 0 ? "+" : string.Empty);
        }

        // The equipment section, header included, is appended only if at least one line set
        // hasText.
        if (hasText)
            b += eqstr;

        //食物信息
        hasText = false;
        eqstr = string.Empty;
        if(it.def.Item.Food != null)
        {
            FoodData fd = it.def.Item.Food;
            eqstr += TFMgr.Get("<font color=#D06508>[食 用]</font>\n");
            // The raw-food warning alone does not set hasText, so a food with no positive values
            // shows no food section.
            if(fd.EatDirectable <= 0)
                eqstr += TFMgr.Get("<font color=#FF0000>(生食)</font>\n");

            if(fd.PracticeNutrition > 0)
            {
                eqstr += string.Format(TFMgr.Get("精元：{0}\n"), fd.PracticeNutrition);
                hasText = true;
            }
            if (fd.Nutrition > 0)
            {
                eqstr += string.Format(TFMgr.Get("食物：{0}\n"), fd.Nutrition);
                hasText = true;
            }
            if(fd.Water > 0)
            {
                eqstr += string.Format(TFMgr.Get("水份：{0}\n"), fd.Water);
                hasText = true;
            }
            if (fd.FunAddion > 0)
            {
                eqstr += string.Format(TFMgr.Get("娱乐：{0}\n"), fd.FunAddion);
                hasText = true;
            }
        }
        if (hasText)
            b += eqstr;

        //药物
        hasText = false;
        eqstr = string.Empty;
        if (it.def.Item.Drug != null)
        {
            DrugData inf = it.def.Item.Drug;
            eqstr += TFMgr.Get("<font color=#D06508>[药物]</font>\n");
            if (inf.Value > 0)
            {
                eqstr += string.Format(TFMgr.Get("治疗效率：{0:N2}\n"), inf.Value);
                hasText = true;
            }

            if (inf.Duration > 0)
            {
                eqstr += string.Format(TFMgr.Get("持续时间：{0:N2}天\n"), inf.Duration);
                hasText = true;
            }

            // The body-parts line does not set hasText either; it shows only when efficiency or
            // duration is positive, and None entries are skipped.
            if(inf.Parts != null)
            {
                eqstr += string.Format(TFMgr.Get("作用部位："));
                foreach (g_emBodyPartKind k in inf.Parts)
                {
                    if (k != g_emBodyPartKind.None)
                    {
                        eqstr += GameDefine.BodyPartTxt[k] + " ";
                    }
                }
                eqstr += "\n";
            }

        }
        if (hasText)
            b += eqstr;

        //秘籍
        hasText = false;
        eqstr = string.Empty;
        if (it.IsEsoterica)
        {
            // The book's instance data supplies difficulty, realm and effects, and its template
            // turns that data into the effect text.
            EsotericaData ed = EsotericaMgr.Instance.GetEsoterica(it.EsotericaID);
            EsoteriacDef def = EsotericaMgr.Instance.GetEsotericaTemplate(ed.TID);
            hasText = true;
            eqstr += TFMgr.Get("<font color=#D06508>[秘籍]</font>\n");
            eqstr += string.Format(TFMgr.Get("[color=#00FF00][装备后可参悟][/color]\n"));
            eqstr += string.Format(TFMgr.Get("提高道行:{0}\n"), ed.Difficulty);

            if (ed.GLevel > GongStateLevel.凡人)
            {
                hasText = true;
                if (npc != null)
                {
                    // With an owner NPC known, the NPC's own realm is shown beside the required
                    // realm, with a warning when it is lower.
                    eqstr += string.Format(TFMgr.Get("需求境界：{0}({1})\n"), GameDefine.GongStageLevelTxt[ed.GLevel], GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel]);
                    if (npc.PropertyMgr.Practice.GongStateLevel < ed.GLevel)
                    {
                        eqstr += TFMgr.Get("<font color=#FF0000>(境界不够，无法修炼)</font>\n");
                    }
                }
                else
                {
                    eqstr += string.Format(TFMgr.Get("需求境界：{0}\n"), GameDefine.GongStageLevelTxt[ed.GLevel]);
                }
            }

            eqstr += TFMgr.Get("秘籍内容:\n");
            eqstr += string.Format("<font color=#9e6404>{0}</font>\n", GameDefine.GetFixedStory(null, def.GetEffectDesc(ed)));
        }
        if (hasText)
            b += eqstr;

        //丹药
        hasText = false;
        eqstr = string.Empty;
        if (it.def.Item.Elixir != null)
        {
            ElixirData inf = it.def.Item.Elixir;
            // Unlike the sections above, elixir and treasure lines go straight into b, so their
            // headers appear even when no value line follows.
            b += TFMgr.Get("<font color=#D06508>[丹药]</font>\n");
            if (inf.RecoveryValue > 0)
            {
                b += string.Format(TFMgr.Get("治疗效率：{0:N2}\n"), inf.RecoveryValue);
            }

            if (inf.RecoveryDuration > 0)
            {
                b += string.Format(TFMgr.Get("持续时间：{0:N2}天\n"), inf.RecoveryDuration);
            }

            if (inf.Ling > 0)
            {
                b += string.Format(TFMgr.Get("灵气：{0}\n"), inf.Ling);
            }

            if (inf.ZhuJi > 0)
            {
                b += string.Format(TFMgr.Get("筑基值：{0}\n"), inf.ZhuJi);
            }

            if (inf.TreeExp > 0)
            {
                b += string.Format(TFMgr.Get("参悟经验：{0}\n"), inf.TreeExp);
            }

            if(inf.Fesistance != 1)
            {
                // Shown as 1 minus Fesistance in percent, e.g. 0.9 prints "10.00%"; a value of
                // exactly 1 is left out.
                b += string.Format(TFMgr.Get("耐药性：{0:P2}\n"), 1-inf.Fesistance);
            }
        }

        //法宝
        if(it.IsFaBao)
        {
            FabaoData fd = it.Fabao;
            b += TFMgr.Get("<font color=#D06508>[法宝]</font>\n");

            if(it.Fabao.Kind == g_emItemLable.FightFabao)
            {
                // Combat treasures also show how many tribulation refinements they have had.
                b += string.Format(TFMgr.Get("天劫洗练：{0}次\n"), fd.GodCount);
            }

            foreach (KeyValuePair<int, float> kp in fd.PS)
            {
                float pv = fd.GetProperty((g_emFaBaoP)kp.Key);

                if (it.Fabao.Kind == g_emItemLable.FightFabao)
                {
                    float bv = fd.GetBaseValue((g_emFaBaoP)kp.Key);

                    // The property name template takes the value as {0}, and for combat treasures
                    // the rating from GetFabaoValueDesc as {1}; durability is rated with fan set.
                    b += string.Format(FightDefine.TxtFabaoP[(g_emFaBaoP)kp.Key] + " ({1})\n", pv, GetFabaoValueDesc(pv,bv, kp.Key == (int)g_emFaBaoP.持久度));
                }
                else
                {
                    b += string.Format(FightDefine.TxtFabaoP[(g_emFaBaoP)kp.Key] + "\n", pv);
                }
            }
        }

        string rarestr = string.Empty;
        if(it.IsArt)
        {
            hasText = true;
            rarestr = TFMgr.Get("<font color=#80D5FF>[精品]</font>");
        }

        //基础信息
        b += string.Format(TFMgr.Get("<font color=#D06508>[物体]</font>\n灵气：{1:N0}\n聚灵：{4}\n美观：{0}\n品阶：{3}\n品质：{2}\n"), GetBeautyDesc(it.Beauty), it.LingV, GetQualityDesc(it.GetQuality()), GetRateDesc(it.Rate), GetLingPower(it.def));
        //制作人
        if (!string.IsNullOrEmpty(it.Author))
        {
            b += TFMgr.Get("制作者：") + it.Author;
        }

        //调试信息
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift))
        {
            b += "\nDEBUG:\n";
            b += string.Format("ID:{2}\nFree:{0}\nLock:{1}\nStuff:{3}\nBurningPoint:{4}\n",it.FreeCount, it.Lock.LockCount, it.ID,it.StuffDef != null ? it.StuffDef.Name : string.Empty,it.BurningPoint);
            if(it.SpaceThing != null)
            {
                b += string.Format("SpaceFree:{0}/{1} SpaceLock:{2}\n", it.SpaceThing.Lock.FreeCount, it.SpaceThing.Lock.ToltalCount, it.SpaceThing.Lock.LockCount);
            }
        }

        UIInfo.m_ThingInfoTxt.text = b;
    }

    /// <summary>
    /// Stores the thing's ID, and the owner's ID when given, on the component, so a roll-over later
    /// finds the objects by ID rather than keeping references.
    /// </summary>
    public void AddBind(GComponent ct,Thing t,Npc owner = null)
    {
        ct.onRollOver.Add(OnBindRollOver);
        ct.onRollOut.Add(OnBindRollOut);
        ct.data2 = t.ID;
        if (owner != null)
            ct.data3 = owner.ID;
    }

    /// <summary>
    /// Must pair with AddBind on the same component; it detaches both handlers and clears the
    /// stored IDs.
    /// </summary>
    public void RemoveBind(GComponent ct)
    {
        ct.onRollOver.Remove(OnBindRollOver);
        ct.onRollOut.Remove(OnBindRollOut);
        ct.data2 = null;
        ct.data3 = null;
    }

    void OnBindRollOver(EventContext context)
    {
        // A missing owner ID gives a null owner; the panel is shown in stay mode, so it stays open
        // until the roll-out handler hides it.
        int id = (int)((context.sender as GComponent).data2);
        object ownerId = (context.sender as GComponent).data3;
        Thing owner = ownerId != null ? ThingMgr.Instance.FindThingByID((int)ownerId) : null;
        ShowOrUpdate(ThingMgr.Instance.FindThingByID(id), owner, true);
    }

    void OnBindRollOut(EventContext context)
    {
        Hide();
    }

    /// <summary>
    /// Runs every frame: hides on an invalid object, counts down keep unless in stay mode, waits
    /// 0.3 seconds before the first render, then refreshes every 0.5 seconds; all timers use
    /// unscaled time, so pausing the game does not freeze them.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (thing == null || thing.IsValid == false)
        {
            Hide();
            return;
        }

        // With keep at 0.1 and the first render at 0.3 seconds, a non-stay panel only becomes
        // visible if OnShowUpdate keeps being called during the hover.
        if (stay == false && keep > 0)
        {
            keep -= Time.unscaledDeltaTime;
            if (keep <= 0)
                Hide();
        }

        if (waitshow < 0.3f)
        {
            waitshow += Time.unscaledDeltaTime;
            // Stay mode renders on the first tick instead of waiting for the full delay.
            if (waitshow >= 0.3f || stay == true)
            {
                UpdateData();
                contentPane.visible = true;
            }
        }
        if (contentPane.visible)
        {
            if (updatawait > 0)
            {
                updatawait -= Time.unscaledDeltaTime;
            }
            if (updatawait <= 0)
            {
                UpdateData();
                updatawait = 0.5f;
            }
        }
    }

    /// <summary>
    /// Clears the highlight of the current object and resets stay and the show delay, so the next
    /// show starts its wait again; the object reference itself is kept until OnShowUpdate replaces
    /// it.
    /// </summary>
    protected override void OnHide()
    {
        EventMgr.Instance.EventTrigger(g_emEvent.UpdateThingHUD, thing, false);
        stay = false;
        waitshow = 0;
        contentPane.visible = false;
    }
}
