/*
 * Shows one NPC's cultivation state: current gong and its stage bottlenecks, learned magics,
 * visible fight skills, derived fabao and spell stats, and a row of indicators for the factors
 * behind practice speed. The caller first stores the target with UpdateData(Npc), and OnShow then
 * builds the slow-changing parts through UpdateData() and subscribes to NpcPracticeChange so they
 * are rebuilt when that NPC's practice changes. OnUpdate runs each frame, picks the panel mode and
 * refreshes live numbers. The npc field is shared by every member, and ColdDown carries the active
 * bottleneck's countdown label from UpdateData() to OnUpdate. OnHide unsubscribes and drops that
 * label.
 */
using DG.Tweening;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using XiaWorld;
using XiaWorld.Fight;
using XiaWorld.UI.InGame;

public class Panel_NpcPractice : Panel_Base
{
    private UI_NpcPracticePanel Panel;
    private Npc npc;
    /// <summary>
    /// The eight nick items on m_n106, one per possible bottleneck of the current stage; flags[i]
    /// is paired with CurStage.Necks[i].
    /// </summary>
    private UI_NickItem[] flags;
    /// <summary>
    /// Countdown label of the bottleneck button that is currently active, or null; set in
    /// UpdateData(), rewritten every frame in OnUpdate, cleared in OnHide.
    /// </summary>
    private GObject ColdDown;
    public Panel_NpcPractice(UI_NpcPracticePanel p)
    {
        Panel = p;
        // Promotes the NPC to disciple only while disciples plus those waiting to be received stay
        // under the school maximum; with a maximum of 10, 8 disciples and 2 waiting already reach
        // the limit, so the message is shown and nothing changes.
        Panel.m_n149.onClick.Add(() =>
        {
            if (SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple) + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.WaitReceive) >= SchoolMgr.Instance.GetDiscipleMax())
            {
                Wnd_Message.Show(string.Format(TFMgr.Get("内门弟子数量达到上限:{0}。\n内门弟子数量受门派规模影响。\n你可以扩大门派规模或者将其他弟子踢出门派。"), SchoolMgr.Instance.GetDiscipleMax()));
                return;
            }
            SchoolMgr.Instance.UpNpc2Disciple(npc);
            Wnd_NpcInfo.Instance.Hide();
        });
        // Array order matters: index i here must match the bottleneck index used in UpdateData().
        flags = new UI_NickItem[] { Panel.m_n106.m_nick1, Panel.m_n106.m_nick2, Panel.m_n106.m_nick3, Panel.m_n106.m_nick4, Panel.m_n106.m_nick5, Panel.m_n106.m_nick6, Panel.m_n106.m_nick7, Panel.m_n106.m_nick8 };
        Panel.m_gongname.onClick.Add(() => { ShowGong(); });
        Panel.m_stagename.onClick.Add(() => { ShowGong(); });
        Panel.m_n249.onClick.Add(() =>
        {
            Wnd_SkillTree.Instance.ShowTree(npc);
        });

        // The checkbox is inverted relative to the flag: selected means CloseEatP is false,
        // matching how UpdateData() sets it.
        Panel.m_n261.onClick.Add(() =>
        {
            if (npc != null) npc.CloseEatP = !Panel.m_n261.selected;
        });
        Panel.m_n262.onClick.Add(() =>
        {
            if (npc != null) npc.HardZJ = Panel.m_n262.selected;
        });
    }
    private void ShowGong()
    {
        // Opens the gong selection window for this NPC, passing the name of the gong it currently
        // practises.
        Wnd_SelectGongs2.Instance.Select(npc, null, npc.PropertyMgr.Practice.Gong.Name);
    }
    private void OnSelectMaster(List<int> npcids)
    {
        // A null or empty list does nothing; when several ids arrive only the first is used, and
        // the found thing is cast to Npc before being passed as the master.
        if (npcids != null && npcids.Count > 0)
        {
            int k = npcids[0];
            npc.PropertyMgr.Practice.PreApprentice(null, ThingMgr.Instance.FindThingByID(k) as Npc);
        }
    }
    private void UpdateData()
    {
        // The eating toggle is usable only for player-owned NPCs that are not visitors, puppets or
        // zombies, and the m_n262 toggle is shown under exactly the same condition.
        Panel.m_n261.enabled = npc.IsPlayerThing && !npc.IsVistor && !npc.IsPuppet && !npc.IsZombie;
        Panel.m_n261.selected = !npc.CloseEatP;
        Panel.m_n262.visible = Panel.m_n261.enabled;
        Panel.m_n262.selected = npc.HardZJ;
        Panel.m_canwu.visible = npc.Race.RaceType == g_emNpcRaceType.Wisdom;
        // GongStateLevel is used directly as an index into the stage level text table.
        Panel.m_prank.text = GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel];
        // Reset first so that, when no bottleneck qualifies below, OnUpdate stops rewriting a
        // label left from an earlier call.
        ColdDown = null;
        NpcPractice prac = npc.PropertyMgr.Practice;
        if (prac.Gong != null)
        {
            Panel.m_gongelement.m_Fouls.selectedIndex = (int)prac.Gong.ElementKind;
            Panel.m_gongname.title = prac.Gong.DisplayName;
            Panel.m_gongname.tooltips = prac.Gong.Desc;
            if (prac.CurStage != null)
            {
                // Every flag is hidden and grayed before the check, so flags beyond Necks.Count
                // stay hidden after the stage changes to one with fewer bottlenecks.
                for (int i = 0; i < flags.Length; i++)
                {
                    var flag = flags[i];
                    flag.visible = false;
                    // Which side's button carries the title depends on the flag's direction
                    // controller: index 0 uses the right button, any other index the left one.
                    var bnt = flag.m_Dir.selectedIndex == 0 ? flag.m_right.asButton : flag.m_left.asButton;
                    flag.m_left.grayed = true;
                    flag.m_right.grayed = true;
                    if (i < prac.CurStage.Necks.Count)
                    {
                        flag.visible = true;
                        var neck = prac.CurStage.Necks[i];
                        bnt.title = string.Format("{0}", neck.DisplayName);
                        // Places the flag along the vertical bar, measured up from its bottom;
                        // with bar y 100, height 200 and Location 0.25 the flag goes to 100 + 200
                        // - 50 = 250.
                        flag.SetXY(flag.x, Panel.m_n106.m_bar_v.y + Panel.m_n106.m_bar_v.height - Panel.m_n106.m_bar_v.height * neck.Location);
                        flag.tooltips = neck.Desc;
                        var child = bnt.GetChild("ColdDown");
                        child.text = string.Empty;
                        // Only the bottleneck at NeckIndex is made active, and only while the NPC
                        // is touching it, can do magic and belongs to the player.
                        if (prac.NeckIndex == i && prac.TouchNeck && npc.CanDoMagic() && npc.IsPlayerThing)
                        {
                            bnt.grayed = false;
                            // Clearing first keeps repeated UpdateData() calls from stacking
                            // several handlers on the same button.
                            bnt.onClick.Clear();
                            bnt.GetTransitionAt(0).Play();
                            if (npc.IsPlayerThing && !npc.IsVistor)
                            {
                                bnt.onClick.Add(() =>
                                {
                                    // Guards against clicks once the button has been grayed again
                                    // by a later refresh.
                                    if (bnt.grayed) return;
                                    Wnd_BrokenNeck.Instance.ShowOrUpdate(npc);
                                });
                            }
                            // A countdown is shown only when the bottleneck defines one and the
                            // NPC lacks FLAG_PRACTICEDIE; the label is then kept in ColdDown for
                            // per-frame updates.
                            if (neck.NeckCountdown > 0 && !npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
                            {
                                child.text = GameDefine.Time2String(prac.GetNeckCountdown(), false);
                                ColdDown = child;
                            }
                        }
                        else
                        {
                            // Inactive bottlenecks stop the highlight transition that an earlier
                            // active state may have started.
                            bnt.GetTransitionAt(0).Stop();
                        }
                    }
                }
            }
        }
        // The pooled lists are emptied and refilled on every call, so entries never pile up across
        // refreshes.
        Panel.m_mijis.RemoveChildrenToPool();
        if (npc.PropertyMgr.Practice.Magics != null)
        {
            for (int i = 0; i < npc.PropertyMgr.Practice.Magics.Count; i++)
            {
                var magicid = npc.PropertyMgr.Practice.Magics[i];
                var def = PracticeMgr.Instance.GetMagicDef(magicid);
                UI_ItemMiji item = Panel.m_mijis.AddItemFromPool() as UI_ItemMiji;
                item.title = def.DisplayName;
                item.tooltips = def.Desc;
                item.icon = def.Icon;
            }
        }

        Panel.m_shufa.RemoveChildrenToPool();
        if (npc.FightBody.Skills.Count > 0)
        {
            foreach (var v in npc.FightBody.Skills)
            {
                FightSkillDef def = FightMgr.Instance.GetSkillDef(v.Key);
                // Skills whose ShowInUI is zero or negative are kept out of the list.
                if (def.ShowInUI <= 0)
                {
                    continue;
                }
                UI_ItemMiji item = Panel.m_shufa.AddItemFromPool() as UI_ItemMiji;
                item.title = def.DisplayName;
                item.tooltips = FightDefine.GetSkillDesc(def.Name, npc);
                item.icon = def.GetIcon();
            }
        }
        //战力
        string[] FightPowerDesc = new string[] { TFMgr.Get("法宝战斗强度:{0:N0}"), TFMgr.Get("法宝灵气容量:{0:N0}"), TFMgr.Get("法宝回灵速度:{0:F1}/秒"), TFMgr.Get("法宝攻击间隔:{0:F1}秒"), TFMgr.Get("法宝飞行速度:{0:F0}米/秒"), TFMgr.Get("法宝转弯速度:{0:F0}度/秒"), TFMgr.Get("术法伤害加成:{0:P1}"), TFMgr.Get("术法冷却缩短:{0:P1}"), TFMgr.Get("术法消耗加成:{0:P1}"), TFMgr.Get("护盾强度:{0:N2}点/灵气") };
        // The attack fabao feeds the first six rows; the remaining rows depend only on NPC
        // properties.
        var fabao = npc.Equip.GetEquip(g_emEquipType.AtkFabao);
        // Row i of m_FightPs uses FightPowerDesc[i] as its format and case i of the switch as its
        // value, so the three must stay in the same order.
        for (int i = 0; i < Panel.m_FightPs.numChildren; i++)
        {
            GLabel lab = Panel.m_FightPs.GetChildAt(i).asLabel;
            float value = 0f;
            // Without an attack fabao the six fabao rows show 0 instead of reading from a missing
            // item.
            if (fabao == null && i >= 0 && i <= 5)
            {
                value = 0f;
            }
            else
            {
                switch(i)
                {
                    case 0://法宝战斗强度
                        // Base fabao value scaled by (1 + bonus); an attack power of 100 with a
                        // bonus of 0.2 shows 120.
                        value = fabao.Fabao.GetProperty(g_emFaBaoP.AttackPower) * (1f + npc.GetProperty("NpcFight_FabaoPowerAddP"));
                        break;
                    case 1://法宝灵气容量
                        value = fabao.MaxLing;
                        break;
                    case 2://法宝回灵速度
                        value = fabao.Fabao.GetProperty(g_emFaBaoP.LingRecover) * (1f + npc.GetProperty("NpcFight_FabaoLingRecoverAddP"));
                        break;
                    case 3://法宝攻击间隔
                        value = fabao.Fabao.GetProperty(g_emFaBaoP.AttackRate) * (1f + npc.GetProperty("NpcFight_FabaoCoolDownAddP"));
                        break;
                    case 4://法宝飞行速度（米/秒）
                        value = fabao.Fabao.GetProperty(g_emFaBaoP.FlySpeed) * (1f + npc.GetProperty("NpcFight_FabaoFlySpeedAddP"));
                        break;
                    case 5://法宝转弯速度（度/秒）
                        value = fabao.Fabao.GetProperty(g_emFaBaoP.RotSpeed) * (1f + npc.GetProperty("NpcFight_FabaoTurnSpeedAddP"));
                        break;
                    case 6://术法伤害加成
                        value = npc.GetProperty("NpcFight_SpellPowerAddP");
                        break;
                    case 7://术法冷却缩短
                        value = npc.GetProperty("NpcFight_SpellCoolDownAddP");
                        break;
                    case 8://术法消耗加成
                        value = npc.GetProperty("NpcFight_SpellLingCostAddP");
                        break;
                    case 9://护盾强度（灵气/点护盾）
                        // Shield strength is rate × (1 + bonus) + equipment addition; with 2, 0.5
                        // and 0.5 that gives 2 × 1.5 + 0.5 = 3.5.
                        value = npc.GetProperty("NpcFight_ShieldConversionRate") * (1f+npc.GetProperty("NpcFight_ShieldConversionRateAddP")) + npc.GetProperty("NpcFight_ShieldConversionEquipAdd");
                        break;
                }
            }
            lab.title = string.Format(FightPowerDesc[i], value);
            // The tooltip repeats the label, so text cut off by the label width can still be read.
            lab.tooltips = lab.title;
        }
    }
    #region 
    public override void OnShow(object[] objs = null)
    {
        UpdateData();
        // The data is built before subscribing, and OnHide removes this same handler, so the two
        // calls must stay paired.
        EventMgr.Instance.RegisterEvent(g_emEvent.NpcPracticeChange, OnNpcPracticeChange);
    }

    private void OnNpcPracticeChange(Thing t, params object[] objs)
    {
        // The event fires for any thing; only changes to the displayed NPC trigger a rebuild.
        if (t != npc) return;
        UpdateData();
    }

    public override void OnHide()
    {
        ColdDown = null;
        EventMgr.Instance.RemoveEvent(g_emEvent.NpcPracticeChange, OnNpcPracticeChange);
    }

    public override void OnUpdate(float dt)
    {
        var prac = npc.PropertyMgr.Practice;
        // Mode 1 shows the cultivation view when the NPC has a gong and is not waiting to be
        // received, or is already a disciple (&& binds before ||); otherwise mode 0 shows
        // foundation progress.
        Panel.m_Mode.selectedIndex = (npc.PropertyMgr.Practice.Gong != null && !npc.HasSpecialFlag(g_emNpcSpecailFlag.WaitReceive) || npc.IsDisciple) ? 1 : 0;
        // Mode 0 becomes 3 when school practice is off, and WorkBroken then overrides any mode
        // with 2.
        if(Panel.m_Mode.selectedIndex==0&&!SchoolMgr.Instance.Practice)
        {
            Panel.m_Mode.selectedIndex = 3;
        }
        if(npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
        {
            Panel.m_Mode.selectedIndex = 2;
        }
        if ( Panel.m_Mode.selectedIndex == 1)
        {
            Panel.m_n251.visible = npc.PropertyMgr.Practice.TreeActived;
            // Progress through the current stage as a percentage; 300 of 1200 gives 25.
            Panel.m_n106.value = prac.StageValue / prac.CurStage.Value*100;
            Panel.m_n126.text = string.Format("{0:0}/{1}", prac.StageValue, prac.CurStage.Value);
            Panel.m_stagename.title = prac.CurStage.DisplayName;
            Panel.m_stagename.tooltips = prac.CurStage.Desc;
            // MasterRank is zero-based, so rank 0 is shown as the first generation.
            Panel.m_masterrank.text = string.Format(TFMgr.Get("{0}代弟子"),GameUlt.Num2Chinese(prac.MasterRank + 1));
            // Shows the next stage if one exists; otherwise either a "none" text when GodCount is
            // 0, or the number of times ascension has been delayed.
            if (prac.NextStage != null)
            {
                Panel.m_nextstage.title = prac.NextStage.DisplayName;
                Panel.m_nextstage.tooltips = prac.NextStage.Desc;
            }
            else if (npc.PropertyMgr.Practice.GodCount == 0)
            {
                Panel.m_nextstage.tooltips = string.Empty;
                Panel.m_nextstage.title = TFMgr.Get("无");
            }
            else 
            {
                Panel.m_nextstage.tooltips = TFMgr.Get("飞升滞留次数");
                Panel.m_nextstage.title = string.Format(TFMgr.Get("滞留{0}次"), npc.PropertyMgr.Practice.GodCount); 
            }
            Panel.m_n127.value = npc.Needs.GetNeedValue(g_emNeedType.MindState);
            int mind = npc.Needs.GetNeedLevel(g_emNeedType.MindState);
            // The mind-state need level is used as an index into its text table.
            Panel.m_n119.text = GameDefine.MindState2Txt[mind];
            if (prac.Master != null)
            {
                Panel.m_master.visible = true;
                Panel.m_master.text = TFMgr.Get("师父:")+npc.PropertyMgr.Practice.Master.GetName();
            }
            else
            {
                Panel.m_master.visible = false;
            }

            // A positive GoldLevel shows the golden-core grade and its ling amount; zero hides the
            // whole group.
            if (prac.GoldLevel > 0)
            {
                Panel.m_Gold.visible = true;
                Panel.m_n155.text = string.Format(TFMgr.Get("{0}品"), GameUlt.Num2BigString(prac.GoldLevel));
                Panel.m_n226.tooltips = string.Format(TFMgr.Get("金丹灵气：{0:N0}\n上品金丹(1-3)：丹成上品，此世有成仙之契机。\n中品金丹(4-6):丹成中品，修成元婴已是极限，若想飞升，倍加艰难。\n下品金丹(7-9):丹成下品，想修成元婴也将阻难重重。"), prac.GoldLing);
            }
            else
            {
                Panel.m_Gold.visible = false;
                Panel.m_n155.text = string.Empty;
            }
            Panel.m_Neck.selectedIndex = prac.TouchNeck ? 1 : 0;
            // Only the active bottleneck's label ticks down here; UpdateData() decides which one
            // that is.
            if (ColdDown != null)
            {
                ColdDown.text = GameDefine.Time2String(prac.GetNeckCountdown(), false);
            }
            Panel.m_tianqian.text = string.Format("     {0:F0}", npc.PropertyMgr.Practice.GetPenalty());
            UpdataSpeed();
        }
        else if (Panel.m_Mode.selectedIndex == 0)
        {
            // Foundation progress is measured against a fixed 25000, so a ZhuJiValue of 5000 fills
            // the bar to 20.
            Panel.m_zhuji.value = prac.ZhuJiValue / 25000*100;
            Panel.m_n125.text= string.Format("{0:0}/{1}", prac.ZhuJiValue, 25000);

            Panel.m_n149.visible = npc.PropertyMgr.Practice.IsZhuJi;
            // The promote button is disabled while the NPC waits to be received or cannot act; the
            // status text then names the master and its current job, with an idle text when the
            // master has no job.
            Panel.m_n149.enabled = !(npc.PropertyMgr.Practice.IsWaitReceive() || !npc.CanDoAction);
            if (!Panel.m_n149.enabled)
            {
                Npc master = npc.PropertyMgr.Practice.Master;
                if (master != null)
                {
                    string txt = TFMgr.Get("发呆");
                    if (master.JobEngine.CurJob != null)
                    {
                        txt = master.JobEngine.CurJob.jobdef.DisplayName;
                    }
                    Panel.m_n156.text = string.Format(TFMgr.Get("等待师父{1}完成{0}。"), txt, master.GetName());
                }
                else
                {
                    Panel.m_n156.text = TFMgr.Get("正在感悟天地");
                }
            }
            else
            {
                Panel.m_n156.text = string.Empty;
            }
        }
        else if (Panel.m_Mode.selectedIndex == 2)
        {
            // Outside real mode the bar shows UnderstandV against 500, so 250 gives 50 and the
            // text "50%"; in real mode the progress is hidden as unknown.
            if (!World.Instance.IsRealMode)
            {
                Panel.m_broken.value = prac.UnderstandV / 500 * 100;
                Panel.m_n163.text = string.Format("{0:P0}", Panel.m_broken.value / 100);
            }
            else
            {
                Panel.m_broken.value = 0;
                Panel.m_n163.text = TFMgr.Get("未知");
            }
        }

        base.OnUpdate(dt);
    }

    /// <summary>
    /// Turns each practice speed factor into a 0–10 indicator via GetPlusFlag, each with its own
    /// neutral baseline and step size.
    /// </summary>
    private void UpdataSpeed()
    {
        float v = npc.PropertyMgr.Practice.GetFiveBaseEfficiency();
        Panel.m_n215.m_Mode.selectedIndex = GetPlusFlag(v, 1f, 0.1f);
        v = 1f;
        // A gong with no element counts as neutral (1) instead of reading map element power.
        if(npc.PropertyMgr.Practice.Gong.ElementKind!=g_emElementKind.None)
        {
            float p = npc.map.GetElementPower(npc.Key, npc.PropertyMgr.Practice.Gong.ElementKind);
            v = GameDefine.GetValueByMap(GameDefine.ElementPower2PracticeEfficiency, p);
        }
        Panel.m_n212.m_Mode.selectedIndex = GetPlusFlag(v, 1f, 0.1f);
        v = npc.PropertyMgr.Practice.GetMasterEffect();
        Panel.m_n213.m_Mode.selectedIndex = GetPlusFlag(v, 1f, 0.1f);
        v = 1f;
        if (npc.InBuilding != null)
        {
            v = npc.InBuilding.PracticeEffectiveness;
        }
        else
        {
            TerrainDef d = npc.map.Terrain.GetTerrain(npc.Key);
            v = d.PracticeEffectiveness;
        }
        Panel.m_n208.m_Mode.selectedIndex = GetPlusFlag(v, 1f, 0.3f);
        float ling = npc.map.GetLing(npc.Key);
        // Ling is mapped to 0.2 + ling/50 and compared with a baseline of 1.2; ling 100 gives 2.2,
        // a difference of 1.0 that is 10 steps of 0.1, clamped to 5, so the indicator shows 10.
        v = 0.2f + ling / 50;
        Panel.m_n209.m_Mode.selectedIndex = GetPlusFlag(v, 1.2f, 0.1f);
        v = npc.GetProperty("EmotionEfficiency");
        Panel.m_n210.m_Mode.selectedIndex = GetPlusFlag(v, 0.9f, 0.1f);
        int mind = npc.Needs.GetNeedLevel(g_emNeedType.MindState);
        v = GameDefine.MindState2PracticeSpeed[mind];
        Panel.m_n211.m_Mode.selectedIndex = GetPlusFlag(v, 1f, 0.1f);
        v = npc.PropertyMgr.Practice.Season2Practice(g_emElementKind.None);
        Panel.m_n259.m_Mode.selectedIndex = GetPlusFlag(v, 1f, 0.06f);
    }

    /// <summary>
    /// Returns 5 for a value at the baseline, plus or minus the number of whole-or-partial steps
    /// away, capped at 5 each side; with a baseline of 1 and a step of 0.1, a value of 1.25 gives
    /// ceil(2.5) = 3, so 8, and 0.85 gives ceil(1.5) = 2, so 3.
    /// </summary>
    private int GetPlusFlag(float v,float b,float offset)
    {
        int s = 0;
        int f = 1;
        if (v >= b)
        {
            v -= b;
            s = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.CeilToInt(v / offset), 0, 5);
        }
        else
        {
            v = b - v;
            s = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.CeilToInt(v / offset), 0, 5);
            f = -1;
        }
        return s*f+5;
    }
    #endregion
    /// <summary>
    /// Only stores the target NPC; it must run before OnShow, because UpdateData() and OnUpdate
    /// dereference npc without checking it.
    /// </summary>
    public void UpdateData(Npc me)
    {
        npc = me;
    }
}
