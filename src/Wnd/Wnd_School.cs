/*
 * Runs the sect window. OnInit builds the UI and wires its permanent buttons once. OnShown
 * subscribes to the UpdateSchool event, whose handler reruns OnShowUpdate, and OnHide unsubscribes
 * and writes the food and auto-cook choices back to SchoolMgr. OnShowUpdate shows creation mode
 * while no sect exists; otherwise it rebuilds the disciple tree, the relation sliders, the
 * statistics list and the branch (Tang) structure list, while OnUpdate keeps the score panel live.
 * Every edit is sent to SchoolMgr from the callbacks of the Wnd_SelectNpc, Wnd_SelectCommon and
 * Wnd_Message pickers.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using UnityEngine;

/// <summary>
/// UIInfo and _treeView are created in OnInit; every other value shown is read from SchoolMgr,
/// ThingMgr or SchoolGlobleMgr at refresh time, so the window keeps no game state of its own.
/// </summary>
public class Wnd_School : Window
{
    private UI_WindowSchool UIInfo;
    private TreeView _treeView;
    /// <summary>
    /// Resolved through UILogicMgr on every access rather than cached in a field.
    /// </summary>
    public static Wnd_School Instance { get => UILogicMgr.GetWindow<Wnd_School>(); }

    /// <summary>
    /// Read only by GetMasterPowerDesc, indexed by the candidate's GongStateLevel cast to int; six
    /// entries cover indices 0 to 5, so level 3 reads 3, which is shown through GetPlusFlagString
    /// as the realm bonus line.
    /// </summary>
    static int[] GRank2MasterPower = { 0, 0, 1, 3, 5, 5 }; // 大于这个阶段有掌管能力加成

    /// <summary>
    /// Handlers added here live for the whole window lifetime, unlike the per-refresh handlers
    /// added in UpdateJiegou and RenderTreeNode.
    /// </summary>
    protected override void OnInit()
    {
        UIInfo = UI_WindowSchool.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        UIInfo.m_n103.onClick.Add(() => { Wnd_SelectGongs2.Instance.Select(null,null,null,null); });
        // The render callback must be assigned before UpdateNpcs adds any nodes, because
        // RenderTreeNode is what fills each cell.
        _treeView = new TreeView(this.UIInfo.m_n46);
        this._treeView.treeNodeRender = this.RenderTreeNode;
        // UpdateNpcs reads m_n115.selected to decide whether dead, puppet and zombie NPCs are
        // listed, so toggling it rebuilds the tree.
        this.UIInfo.m_n115.onChanged.Add(UpdateNpcs);
        // Delegates straight to SchoolMgr; the window does not refresh itself here.
        UIInfo.m_create.onClick.Add(SchoolMgr.Instance.CreateSchool);

        UIInfo.m_n114.onClick.Add(() => 
        {
            SchoolMgr.Instance.SelectSchoolName(false); 
        });

        // 设置掌门
        UIInfo.m_n136.onClick.Add(delegate ()
        {
            // Unlike ChangeTangMaster, which passes 0 and clears the head on an empty result, this
            // passes 1 and ignores an empty result, so this button can replace the sect master but
            // never clear it.
            Wnd_SelectNpc.Instance.Select(delegate (List<int> rs)
            {
                // Only the first returned ID is used; a null or empty list leaves the current
                // master in place.
                if (rs != null && rs.Count > 0)
                {
                    // The "as Npc" cast yields null when the ID resolves to a thing that is not an
                    // Npc, and that null is what SetMaster receives.
                    SchoolMgr.Instance.SetMaster(ThingMgr.Instance.FindThingByID(rs[0]) as Npc);
                }

            }, g_emNpcRank.Profession, 1, 1, new List<int>() {SchoolMgr.Instance.MasterID}, (npc)=> 
            {
                // Candidates must be living, valid disciples on the map who are not puppets,
                // zombies, visitors or ascended; ChangeTangMaster applies the same test.
                if(npc != null && !npc.IsDeath && npc.IsDisciple && !npc.IsPuppet && !npc.IsZombie && npc.IsValid && !npc.IsVistor && !npc.IsGod && npc.AtG)
                {
                    return true;
                }
                return false;
            }, null,(npc)=> 
            {
                // Each candidate's extra text is its master-power breakdown, so the player can
                // compare candidates before choosing.
                string ret = string.Format("{0}\n", GetMasterPowerDesc(npc));
                return ret;
            });
        });

        Center();
    }

    /// <summary>
    /// The {3} slot comes first and shows the TangMasterPowerDesc entry for GetMasterPower.
    /// Charisma minus 5 and the SocialContact skill level minus 15 are each clamped to [-5, 5]:
    /// charisma 8 gives +3, charisma 12 gives 7, clamped to 5, and skill 10 gives -5. The npc is
    /// dereferenced at once, so it must be a live Npc.
    /// </summary>
    string GetMasterPowerDesc(Npc npc)
    {
        string ret = (string.Format(TFMgr.Get("[color=#bf642f]掌管能力：{3}[/color]\n魅力加成：{0}\n处世加成：{1}\n境界加成：{2}\n"), GameUlt.GetPlusFlagString(Mathf.Clamp(npc.PropertyMgr.BaseData.GetValue(g_emNpcBasePropertyType.Charisma) - 5, -5, 5)), GameUlt.GetPlusFlagString(Mathf.Clamp(npc.PropertyMgr.SkillData.GetSkillLevel(g_emNpcSkillType.SocialContact) - 15, -5, 5)), GameUlt.GetPlusFlagString(GRank2MasterPower[(int)npc.PropertyMgr.Practice.GongStateLevel]), GameDefine.GetValueByMap<string>(GameDefine.TangMasterPowerDesc, SchoolMgr.Instance.GetMasterPower(npc))));
        return ret;
    }

    /// <summary>
    /// A double-click on a folder node flips its expanded state; single clicks and leaf nodes are
    /// ignored.
    /// </summary>
    void __clickNode(EventContext context)
    {
        var node = (TreeNode)context.data;
        if (context.inputEvent.isDoubleClick && node.isFolder)
        {
            node.expanded = !node.expanded;
        }
    }

    /// <summary>
    /// Only in created-sect mode (Mode 1) with the first Show page selected does this refresh
    /// score, alignment and feng shui, so those values stay current while that page is visible.
    /// </summary>
    protected override void OnUpdate()
    {
        if(UIInfo.m_Mode.selectedIndex == 1 && UIInfo.m_Show.selectedIndex == 0)
        {
            UpdateBaseData();
        }
    }

    /// <summary>
    /// Tooltip callback that UpdateJiegou attaches with the Tang as obj: branch pressure is mapped
    /// through TangMasterPressureDesc, and the mastery definition describes what the branch head
    /// contributes.
    /// </summary>
    string GetTangInfo(GObject gobj, object obj)
    {
        SchoolMgr.Tang tang = obj as SchoolMgr.Tang;
        Npc master = ThingMgr.Instance.FindThingByID(tang.Master) as Npc;
        TangMasteryDef tangMasteryDef = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);

        string ret = string.Format(TFMgr.Get("[color=#bf642f]分堂掌管压力：{0}[/color]\n{1}"), GameDefine.GetValueByMap<string>(GameDefine.TangMasterPressureDesc, tang.GetTangMasterPressure()), tangMasteryDef.GetPowerDesc(master));

        return ret;
    }

    /// <summary>
    /// Same layout as GetTangInfo but for the whole sect, combining the school-wide pressure with
    /// GetMasterPowerDesc; UpdateJiegou attaches it only after the master lookup has succeeded.
    /// </summary>
    string GetMasterInfo(GObject gobj, object obj)
    {
        Npc master = ThingMgr.Instance.FindThingByID(SchoolMgr.Instance.MasterID) as Npc;


        string ret = string.Format(TFMgr.Get("[color=#bf642f]掌管压力：{0}[/color]\n{1}"), GameDefine.GetValueByMap<string>(GameDefine.TangMasterPressureDesc, SchoolMgr.Instance.GetMasterPressure()), GetMasterPowerDesc(master));

        return ret;
    }

    /// <summary>
    /// Rebuilds the structure page: first the sect-master button, then one pooled unit per Tang,
    /// then a trailing unit for creating a new branch. Each clickable child stores the Tang Id in
    /// data, so the shared handlers recover their branch through context.sender.
    /// </summary>
    void UpdateJiegou()
    {
        Npc master = null;
        // A MasterID of 0 or less means no master, so the lookup is skipped.
        if(SchoolMgr.Instance.MasterID > 0)
        {
            master = ThingMgr.Instance.FindThingByID(SchoolMgr.Instance.MasterID) as Npc;
        }
        if (master != null)
        {
            UIInfo.m_n136.text = master.GetName();
            UIInfo.m_n136.SetTooltip(GetMasterInfo);
        }
        else
        {
            UIInfo.m_n136.text = TFMgr.Get("选择掌门");
            // Both the plain tooltip string and the tooltip callback are cleared, so no previous
            // master's information stays on the button.
            UIInfo.m_n136.tooltips = null;
            UIInfo.m_n136.SetTooltip(null);
        }

        // Returns the units to the pool; AddItemFromPool below reuses them, which is why every
        // field is set again on each pass.
        UIInfo.m_n133.RemoveChildrenToPool();
        if (SchoolMgr.Instance.Tangs != null)
        {
            foreach (var t in SchoolMgr.Instance.Tangs)
            {
                var unit = UIInfo.m_n133.AddItemFromPool() as UI_SchoolJiegouUnit;
                unit.data = t.Id;
                unit.m_n168.data = t.Id;
                unit.m_n168.onClick.Add(ChangeTangMaster);
                unit.m_n144.data = t.Id;
                unit.m_n144.onClick.Add(ChangeMastery);
                unit.m_n132.m_n134.data = t.Id;
                unit.m_n132.m_n134.onClick.Add(SetTangNpc);
                unit.m_n170.data = t.Id;
                unit.m_n170.onClick.Add(ChangeTangName);
                unit.m_n159.data = t.Id;
                unit.m_n159.onClick.Add(RemoveTang);

                // Mode 1 is the layout for an existing branch; the trailing create unit uses Mode
                // 0.
                unit.m_Mode.selectedIndex = 1;
                unit.m_n170.text = t.Name;

                unit.m_Active.selectedIndex = t.IsActive() ? 1 : 0;
                // For an inactive branch, the tooltip is built from three checks: sect master,
                // branch mastery and branch head. A branch with a mastery but no head, under a
                // sect that has a master, lists only the missing head.
                if (unit.m_Active.selectedIndex == 0)
                {
                    unit.m_n177.text = TFMgr.Get("未激活");
                    string tips = string.Empty;
                    if(SchoolMgr.Instance.MasterID == 0)
                    {
                        tips += string.Format(TFMgr.Get("[color=#FF0000]未指定掌门[/color]\n"));
                    }
                    if(string.IsNullOrEmpty(t.Mastery))
                    {
                        tips += string.Format(TFMgr.Get("[color=#FF0000]未指定专精[/color]\n"));
                    }
                    if (t.Master == 0)
                    {
                        tips += string.Format(TFMgr.Get("[color=#FF0000]未指定堂主[/color]\n"));
                    }
                    unit.m_n177.tooltips = tips;
                }
                else
                {
                    unit.m_n177.text = TFMgr.Get("已激活");
                    unit.m_n177.tooltips = null;
                }

                // The master variable is reused for the branch head; a Master of 0 finds nothing
                // and leads to the "set head" label.
                master = ThingMgr.Instance.FindThingByID(t.Master) as Npc;
                if (master != null)
                {
                    unit.m_n168.text = master.GetName();
                    unit.m_n168.SetTooltip(GetTangInfo, t);
                }
                else
                {
                    unit.m_n168.text = TFMgr.Get("设置堂主");
                    unit.m_n168.SetTooltip(null);
                    unit.m_n168.tooltips = null;
                }

                // Without a mastery the button shows a fixed placeholder sprite; otherwise it
                // shows the definition's icon, name and description.
                if(string.IsNullOrEmpty(t.Mastery))
                {
                    unit.m_n144.icon = "Res/Sprs/ui/xrui_bg42";
                    unit.m_n144.tooltips = TFMgr.Get("更换分堂专精");
                }
                else
                {
                    var tangMasteryDef = SchoolGlobleMgr.Instance.GetTangMasteryDef(t.Mastery);
                    unit.m_n144.icon = tangMasteryDef.Icon;
                    unit.m_n144.tooltips = tangMasteryDef.DisplayName + "\n" + tangMasteryDef.Desc;
                }

                unit.m_n132.m_n132.RemoveChildrenToPool();
                // Member IDs that no longer resolve to an Npc are skipped, so no head icon is
                // drawn for them.
                if (t.Npcs != null)
                {
                    foreach (var n in t.Npcs)
                    {
                        var npc = ThingMgr.Instance.FindThingByID(n) as Npc;
                        if (npc != null)
                        {
                            var item = unit.m_n132.m_n132.AddItemFromPool() as UI_Bnt_NpcHead;
                            Wnd_GameMain.UpdateNpcHead(item, npc);
                        }
                    }
                }
            }

        }
        // Added after the loop, even when Tangs is null, so the create-branch unit is always at
        // the end of the list.
        var newTang = UIInfo.m_n133.AddItemFromPool() as UI_SchoolJiegouUnit;
        newTang.m_Mode.selectedIndex = 0;
        newTang.m_n155.onClick.Add(CreateTang);
    }

    /// <summary>
    /// Branches require sect level Level3. The name prompt accepts only characters in the CJK range
    /// 一 to 龥, up to 5 of them. An empty result or "0" is ignored; otherwise the branch is created
    /// and the list rebuilt at once.
    /// </summary>
    void CreateTang()
    {
        if(SchoolMgr.Instance.Level < g_emSchoolLevel.Level3)
        {
            Wnd_Message.Show(TFMgr.Get("门派规模达到洞天才可以建立分堂。"));
            return;
        }

        Wnd_Message.Show(TFMgr.Get("分堂名"), 2, delegate (string name) {
            if (!string.IsNullOrEmpty(name) && name != "0")
            {
                SchoolMgr.Instance.CreateTang(name);
                UpdateJiegou();
            }
        }, true, TFMgr.Get("输入分堂名称"), 1).SetInputRestrict("^[一-龥]*$").SetInputLength(5);
    }

    /// <summary>
    /// The removal runs only when the confirmation returns "1"; any other result leaves the branch.
    /// </summary>
    void RemoveTang(EventContext context)
    {
        int tangid = (int)(context.sender as GObject).data;
        var tang = SchoolMgr.Instance.GetTang(tangid);
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要取消[{0}]吗？"), tang.Name), 2, delegate (string rs) 
        {
            if (rs == "1")
            {
                SchoolMgr.Instance.RemoveTang(tangid);
            }

        });
    }

    /// <summary>
    /// Uses the same CJK-only, five-character input limits as CreateTang and ignores an empty or
    /// "0" result; the current branch name is shown as the prompt text.
    /// </summary>
    void ChangeTangName(EventContext context)
    {
        int tangid = (int)(context.sender as GObject).data;
        var tang = SchoolMgr.Instance.GetTang(tangid);
        Wnd_Message.Show(tang.Name, 2, delegate (string name) {
            if (!string.IsNullOrEmpty(name) && name != "0")
            {
                SchoolMgr.Instance.ChangeTangName(tangid, name);
            }
        }, true, TFMgr.Get("输入分堂名称"), 1).SetInputRestrict("^[一-龥]*$").SetInputLength(5);
    }

    /// <summary>
    /// The current members are passed as the preselection, and the returned list replaces the
    /// membership through SetTangNpcs. A null result leaves the members unchanged, while an empty
    /// list is passed on.
    /// </summary>
    void SetTangNpc(EventContext context)
    {
        int tangid = (int)(context.sender as GObject).data;
        var tang = SchoolMgr.Instance.GetTang(tangid);
        
        Wnd_SelectNpc.Instance.Select(delegate (List<int> rs)
        {
            if (rs != null)
            {
                SchoolMgr.Instance.SetTangNpcs(tangid, rs);
            }

        }, g_emNpcRank.Normal, 0, 50, tang.Npcs, delegate (Npc npc)
        {
            // NPCs who are gone, dead, puppets, zombies, visitors or ascended are rejected, unless
            // they are already in this branch; that lets existing members still appear so they can
            // be deselected. A null npc returns before any member is read.
            if (npc == null || npc.IsDeath || npc.IsPuppet || npc.IsZombie || !npc.IsValid || npc.IsVistor || npc.IsGod || !npc.AtG)
            {
                // 人物不存在 或者已死亡 或者 傀儡 或者殭屍 或者離開世界 或者是訪客 或者飛升
                if(npc == null || !tang.Npcs.Contains(npc.ID))
                {
                    return false;
                }
            }

            // Anyone who heads a branch, and the sect master, cannot be picked as an ordinary
            // member.
            if(npc.TangMaster.Count > 0)
            {
                return false;
            }

            if(SchoolMgr.Instance.MasterID == npc.ID)
            {
                return false;
            }

            return true;
        }
        , null, (n) => 
        {
            string ret = string.Empty;
            // NPCs already in another branch are labelled with that branch's name but are not
            // filtered out here.
            if(n.TangJoined > 0 && n.TangJoined != tangid)
            {
                var ot = SchoolMgr.Instance.GetTang(n.TangJoined);
                return string.Format(TFMgr.Get("[color=#bf642f]已归属：{0}[/color]"), ot.Name);
            }
            return ret;
        }, null, false, (item, npc) => 
        {
            // Shows the list item's m_n45 marker under the same condition as the label above:
            // already in another branch.
            item.m_n45.visible = npc.TangJoined > 0 && npc.TangJoined != tangid;
        }, true);
    }

    /// <summary>
    /// The picker returns indexes into names, so names[index] converts them back to mastery IDs.
    /// FindIndex gives -1 when the branch has no mastery yet, and that -1 is passed as the
    /// preselection. The item callback fills each row from its mastery definition.
    /// </summary>
    void ChangeMastery(EventContext context)
    {
        int tangid = (int)(context.sender as GObject).data;
        var tang = SchoolMgr.Instance.GetTang(tangid);

        var names = SchoolGlobleMgr.Instance.GetTangMasteryName();

        Wnd_SelectCommon.Instance.Select(names, delegate (List<int> name) {
            if (name != null && name.Count > 0)
            {
                SchoolMgr.Instance.ChangeTangMastery(tangid, names[name[0]]);
            }
        }, 1, 1, new List<int>() { names.FindIndex(n => n == tang.Mastery) }, null, null, null, TFMgr.Get("选择分堂专精"), (item, index) => 
        {
            var masteryDef = SchoolGlobleMgr.Instance.GetTangMasteryDef(names[index]);
            item.icon = masteryDef.Icon;
            item.title = masteryDef.DisplayName;
            item.tooltips = masteryDef.Desc;
        });
    }

    /// <summary>
    /// The mastery guard also ensures that the candidate-text callback below has a mastery ID to
    /// look up. An empty result clears the head by passing null.
    /// </summary>
    void ChangeTangMaster(EventContext context)
    {
        int tangid = (int)(context.sender as GObject).data;
        var tang = SchoolMgr.Instance.GetTang(tangid);

        if (string.IsNullOrEmpty(tang.Mastery))
        {
            Wnd_Message.Show(TFMgr.Get("请先为分堂选择专精。"));
            return;
        }

        Wnd_SelectNpc.Instance.Select(delegate (List<int> rs)
        {
            if (rs != null && rs.Count > 0)
            {
                SchoolMgr.Instance.ChangeTangMaster(tangid, ThingMgr.Instance.FindThingByID(rs[0]) as Npc);
            }
            else
            {
                SchoolMgr.Instance.ChangeTangMaster(tangid, null);
            }

        }, g_emNpcRank.Profession, 0, 1, new List<int>() { tang.Master }, (npc) => 
        {
            if (npc != null && !npc.IsDeath && npc.IsDisciple && !npc.IsPuppet && !npc.IsZombie && npc.IsValid && !npc.IsVistor && !npc.IsGod && npc.AtG)
            {
                return true;
            }
            return false;
        }, null, (npc) => {

            var master = SchoolGlobleMgr.Instance.GetTangMasteryDef(tang.Mastery);
            string ret = master.GetPowerDesc(npc) + "\n";
            return ret;
        });
    }

    /// <summary>
    /// Score is shown without decimals and also mapped through SchoolScore2EnemeyLevel; that value,
    /// cast to int, indexes the level text table.
    /// </summary>
    void UpdateBaseData()
    {
        float score = SchoolMgr.Instance.Score;
        UIInfo.m_n97.text = string.Format("{0:F0}", score);
        UIInfo.m_n98.tooltips = string.Format(TFMgr.Get("门派声望：{0:F0}\n声望来自于门派各个方面的行为。\n声望会影响来袭敌人的强度。\n声望会影响门派规模:\n山寨: 0\n门派: 500\n洞天: 2000"), score);
        var l = (int)GameDefine.GetValueByMap<float>(GameDefine.SchoolScore2EnemeyLevel, SchoolMgr.Instance.Score);
        UIInfo.m_n95.text = GameDefine.SchoolScoreLevelTxts[l];

        // Each bar is one side's score divided by the good-plus-bad total. Both bars are zeroed
        // when that total is zero, which avoids a division by zero, and also when the score is not
        // positive.
        if (score > 0)
        {
            if (SchoolMgr.Instance.BadScore + SchoolMgr.Instance.GoodScore > 0)
            {
                UIInfo.m_n81.m_bad.fillAmount = SchoolMgr.Instance.BadScore / (SchoolMgr.Instance.BadScore + SchoolMgr.Instance.GoodScore);
            }
            else
            {
                UIInfo.m_n81.m_bad.fillAmount = 0;
            }

            if (SchoolMgr.Instance.BadScore + SchoolMgr.Instance.GoodScore > 0)
            {
                UIInfo.m_n81.m_good.fillAmount = SchoolMgr.Instance.GoodScore / (SchoolMgr.Instance.BadScore + SchoolMgr.Instance.GoodScore);
            }
            else
            {
                UIInfo.m_n81.m_good.fillAmount = 0;
            }
        }
        else
        {
            UIInfo.m_n81.m_bad.fillAmount = 0;
            UIInfo.m_n81.m_good.fillAmount = 0;
        }
        UIInfo.m_n81.tooltips = string.Format(TFMgr.Get("正邪倾向:\n正 {0:F0}  邪 {1:F0}\n正邪倾向会影响事件的选择和发展方向"), SchoolMgr.Instance.GoodScore, SchoolMgr.Instance.BadScore);
        UIInfo.m_n110.title = GameDefine.PrestigeTxts[SchoolMgr.Instance.PrestigeRank];

        // The FengShui value is used both as the controller page (after an int cast) and as the
        // key into SchoolFengshuiTxts, so the two must stay aligned.
        UIInfo.m_n87.m_Fs.selectedIndex = (int)SchoolMgr.Instance.FengShui;
        UIInfo.m_n94.title = GameDefine.SchoolFengshuiTxts[SchoolMgr.Instance.FengShui];
        UIInfo.m_n87.tooltips = TFMgr.Get("门派风水\n风水会影响整个门派方方面面");
    }

    /// <summary>
    /// Binds the children of m_FightPs by position: indexes 0 to 15 each show one statistic, and
    /// any further children are left untouched, so the child order must match these cases.
    /// </summary>
    void UpdateData()
    {
        for (int i = 0; i < UIInfo.m_FightPs.numItems; ++i)
        {
            var comp = UIInfo.m_FightPs.GetChildAt(i) as UI_FightInfoLable;
            switch (i)
            {
                case 0:
                    comp.title = string.Format(TFMgr.Get("规模：{0}"), GameDefine.SchoolLevelTxts[SchoolMgr.Instance.Level]);
                    comp.tooltips = string.Format(TFMgr.Get("门派规模会影响门派的人数上限。\n山寨: {0}个\n门派: {1}个\n洞天: {2}个"), GameDefine.SchoolMaxNpc[(int)g_emSchoolLevel.Level1], GameDefine.SchoolMaxNpc[(int)g_emSchoolLevel.Level2], GameDefine.SchoolMaxNpc[(int)g_emSchoolLevel.Level3]);
                    break;
                case 1:
                    Npc master = null;
                    if(SchoolMgr.Instance.MasterID > 0)
                    {
                        master = ThingMgr.Instance.FindThingByID(SchoolMgr.Instance.MasterID) as Npc;
                    }
                    comp.title = string.Format(TFMgr.Get("掌门：{0}"), master != null ? master.GetName() : TFMgr.Get("无"));
                    comp.tooltips = TFMgr.Get("门派掌门");
                    break;
                case 2:
                    // The count is workers plus disciples, shown against the cap for the current
                    // sect level.
                    comp.title = string.Format(TFMgr.Get("弟子数量：{0}/{1}"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumWorker) + SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple), GameDefine.GetSchoolMaxNpc(SchoolMgr.Instance.Level));
                    comp.tooltips = string.Format(TFMgr.Get("门派弟子总数\n人数上限受门派规模影响：\n山寨: {0}个\n门派: {1}个\n洞天: {2}个"), GameDefine.SchoolMaxNpc[(int)g_emSchoolLevel.Level1], GameDefine.SchoolMaxNpc[(int)g_emSchoolLevel.Level2], GameDefine.SchoolMaxNpc[(int)g_emSchoolLevel.Level3]);
                    break;
                case 3:
                    comp.title = string.Format(TFMgr.Get("外门弟子：{0}"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumWorker));
                    comp.tooltips = TFMgr.Get("门派外门弟子总数");
                    break;
                case 4:
                    comp.title = string.Format(TFMgr.Get("内门弟子：{0}"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDisciple));
                    comp.tooltips = TFMgr.Get("门派内门弟子总数");
                    break;
                case 5:
                    comp.title = string.Format(TFMgr.Get("死亡弟子：{0}"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.NumDie));
                    comp.tooltips = TFMgr.Get("门派已死亡弟子个数");
                    break;
                case 6:
                    comp.title = string.Format(TFMgr.Get("击败普通人：{0}个"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.KillNormal));
                    comp.tooltips = TFMgr.Get("在战斗中击败普通敌人的数量");
                    break;
                case 7:
                    comp.title = string.Format(TFMgr.Get("击败修行者：{0}个"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.KillDisciple));
                    comp.tooltips = TFMgr.Get("在战斗中击败修行敌人的数量");
                    break;
                case 8:
                    comp.title = string.Format(TFMgr.Get("提供帮助：{0}次"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.Help));
                    comp.tooltips = TFMgr.Get("给路人提供帮助的次数");
                    break;
                case 9:
                    comp.title = string.Format(TFMgr.Get("历练次数：{0}次"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.Explore));
                    comp.tooltips = TFMgr.Get("派遣内门弟子历练的次数");
                    break;
                case 10:
                    comp.title = string.Format(TFMgr.Get("发现地点：{0}个"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.FoundPlace));
                    comp.tooltips = TFMgr.Get("在世界发现新地点的个数");
                    break;
                case 11:
                    comp.title = string.Format(TFMgr.Get("发现秘籍：{0}本"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.FoundEsoterica));
                    comp.tooltips = TFMgr.Get("发现并练习新秘籍的数量");
                    break;
                case 12:
                    comp.title = string.Format(TFMgr.Get("炼制法宝：{0}件"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.Fabao));
                    comp.tooltips = TFMgr.Get("炼制成功的法宝数量");
                    break;
                case 13:
                    comp.title = string.Format(TFMgr.Get("炼制丹药：{0}颗"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.Danyao));
                    comp.tooltips = TFMgr.Get("炼制成功的丹药数量");
                    break;
                case 14:
                    comp.title = string.Format(TFMgr.Get("绘制符咒：{0}张"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.Fu));
                    comp.tooltips = TFMgr.Get("绘制符咒的张数");
                    break;
                case 15:
                    comp.title = string.Format(TFMgr.Get("施展神通：{0}次"), SchoolMgr.Instance.GetSchoolData(g_emSchoolData.Magic));
                    comp.tooltips = TFMgr.Get("施展神通的次数");
                    break;
            }
        }
    }

    /// <summary>
    /// A node with null data is a folder header (inner or outer sect); otherwise its data holds an
    /// NPC ID. onClick is cleared because cells are reused between renders.
    /// </summary>
    private void RenderTreeNode(TreeNode node)
    {
        var treeNode = (UI_NpcTreeNode)node.cell;
        treeNode.text = (string)node.data2;
        treeNode.onClick.Clear();
        if(node.data != null)
        {
            var npc = ThingMgr.Instance.FindThingByID((int)node.data) as Npc;
            treeNode.m_Sex.selectedIndex = npc.Sex == g_emNpcSex.Male ? 0 : 1;
            // Dead, corpse, puppet and zombie NPCs are greyed out, lose the kick button and get
            // the "died at age" tooltip instead of race and age.
            treeNode.grayed = npc.IsCorpse || npc.IsDeath || npc.IsPuppet || npc.IsZombie;
            treeNode.m_n11.visible = !treeNode.grayed;
            treeNode.m_Mode.selectedIndex = npc.IsDisciple ? 1 : 0;
            if (treeNode.grayed)
            {
                treeNode.tooltips = string.Format(TFMgr.Get("{0}\n已死亡\n享年{1:N0}岁"), npc.GetName(), npc.Age);
            }
            else
            {
                treeNode.tooltips = string.Format(TFMgr.Get("{0}\n{2}\n{1:N0}岁\n{3}"), npc.GetName(), npc.Age, npc.Sex == g_emNpcSex.Female ? npc.Race.FemaleName : npc.Race.MaleName, npc.IsGod ? TFMgr.Get("(已飞升)") : string.Empty);
            }

            if (treeNode.m_n11.visible)
            {
                // The ID is copied into a local for the kick callback; the kick happens only when
                // the confirmation returns "1".
                int id = npc.ID;
                treeNode.m_n11.onClick.Clear();
                treeNode.m_n11.onClick.Add(() => {
                    Wnd_Message.Show(string.Format(TFMgr.Get("要将{0}驱逐出门派么？这将影响其他角色的情绪。"), npc.GetName()), 2, delegate (string rs) {
                        if (rs == "1")
                        {
                            SchoolMgr.Instance.KickNpc(id);
                        }
                    }, true, TFMgr.Get("驱逐"));
                });
            }
        }
        else
        {
            treeNode.tooltips = null;
            treeNode.grayed = false;
            treeNode.m_n11.visible = false;
            // The header style is chosen by comparing the label with the translated inner-sect
            // label, so this text and the one set in UpdateNpcs must come from the same key.
            if ((string)node.data2 == TFMgr.Get("内门"))
            {
                treeNode.m_Mode.selectedIndex = 1;
            }
            else
            {
                treeNode.m_Mode.selectedIndex = 0;
            }
        }
    }

    /// <summary>
    /// Runs when the window is shown and again on every UpdateSchool event.
    /// </summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        UILogicMgr.Instance.ShowMiniHelp(6, true);

        UIInfo.m_gongGroup.visible = SchoolMgr.Instance.GongList.Count > 0;

        UIInfo.m_Mode.selectedIndex = SchoolMgr.Instance.Created ? 1 : 0;
        // Without a sect, creation is enabled only when there is at least one disciple; the early
        // return leaves the other lists as they were.
        if (!SchoolMgr.Instance.Created)
        {
            UIInfo.m_create.enabled = SchoolMgr.Instance.DiscipleCount > 0;
            UIInfo.m_createtip.visible = SchoolMgr.Instance.DiscipleCount == 0;
            return;
        }

        if(SchoolMgr.Instance.Created)
        {
            UIInfo.m_frame.title = SchoolMgr.Instance.Name;
        }

        // Restores the saved auto-cook and food choices; OnHide writes them back.
        UIInfo.m_n32.selected = SchoolMgr.Instance.AutoCook;
        UIInfo.m_n31.AddSelection(SchoolMgr.Instance.FoodIndex, false);

        UpdateNpcs();
        UpdateSchoolRelation();
        UpdateData();
        UpdateJiegou();
    }

    /// <summary>
    /// Two root folders are rebuilt from scratch. Only player-owned non-visitor NPCs are listed,
    /// and when m_n115 is off, puppets, zombies and the dead without an apprentice list are
    /// skipped. Non-disciples go under the outer folder unless their race is Puppet, and disciples
    /// are collected into a dictionary first.
    /// </summary>
    void UpdateNpcs()
    {
        _treeView.root.RemoveChildren();
        var ns = new TreeNode(true);
        ns.data2 = TFMgr.Get("内门");
        ns.data = null;

        var ws = new TreeNode(true);
        ws.data2 = TFMgr.Get("外门");
        ws.data = null;

        _treeView.root.AddChild(ns);
        _treeView.root.AddChild(ws);
        Dictionary<Npc, TreeNode> other = new Dictionary<Npc, TreeNode>();

        foreach (Npc npc in ThingMgr.Instance.NpcList)
        {
            if (!npc.IsPlayerThing || npc.IsVistor)
            {
                continue;
            }

            if (!UIInfo.m_n115.selected)
            {
                if (((npc.IsDeath && npc.PropertyMgr.Practice.ApprenticeList == null) || npc.IsPuppet || npc.IsZombie))
                {
                    continue;
                }
            }
            if (!npc.IsDisciple)
            {
                if(npc.Race.RaceType != g_emNpcRaceType.Puppet)
                {
                    ws.AddChild(new TreeNode(false) { data2 = npc.GetName(), data = npc.ID });
                }
                continue;
            }
            // A disciple becomes a folder node when it has at least one apprentice, so its
            // apprentices can be nested under it.
            other[npc] = new TreeNode(npc.PropertyMgr.Practice.ApprenticeList != null && npc.PropertyMgr.Practice.ApprenticeList.Count > 0) { data2 = npc.GetName(), data = npc.ID };
        }
        // This second pass attaches each disciple to its master's node once every node exists,
        // whatever the order of NpcList. Disciples whose master was not collected, who have no
        // master, or who carry the WaitReceive flag go directly under the inner folder.
        foreach (var kv in other)
        {
            if(kv.Key.PropertyMgr.Practice.Master == null || kv.Key.HasSpecialFlag(g_emNpcSpecailFlag.WaitReceive))
            {
                ns.AddChild(kv.Value);
            }
            else if (kv.Key.PropertyMgr.Practice.Master != null)
            {
                TreeNode lis = null;
                if (other.TryGetValue(kv.Key.PropertyMgr.Practice.Master, out lis) && lis != null)
                {
                    lis.AddChild(kv.Value);
                }
                else
                {
                    ns.AddChild(kv.Value);
                }
            }
        }
        _treeView.ExpandAll(_treeView.root);
    }

    /// <summary>
    /// Only relations whose school ID resolves to data get a slider; touchable is false, so the
    /// slider is display-only.
    /// </summary>
    void UpdateSchoolRelation()
    {
        UIInfo.m_relation.RemoveChildrenToPool();
        if(SchoolMgr.Instance.SchoolRelation != null)
        {
            foreach (var kv in SchoolMgr.Instance.SchoolRelation)
            {
                var schoolData = SchoolGlobleMgr.Instance.GetSchoolData(kv.Key);
                if (schoolData != null)
                {
                    var item = UIInfo.m_relation.AddItemFromPool() as UI_SchoolSlider;
                    item.touchable = false;
                    item.m_schoolname.text = schoolData.Name;
                    // Maps the value onto a 0 to 100 slider: -1200 gives 0, 0 gives 50 and 600
                    // gives 75.
                    item.value = (kv.Value + 1200f) / 2400f * 100f;
                    item.m_value.text = kv.Value.ToString();
                    item.tooltips = string.Format(TFMgr.Get("与{0}的好感度为:{1:N0}"), schoolData.Name, kv.Value);
                }
            }
        }
    }

    /// <summary>
    /// Paired with OnShown. The food index is clamped to 0 to 2 before it is stored, and the
    /// selection mode is cleared.
    /// </summary>
    protected override void OnHide()
    {
        EventMgr.Instance.RemoveEvent(g_emEvent.UpdateSchool, OnUpdateSchool);
        SchoolMgr.Instance.FoodIndex = (Mathf.Clamp(UIInfo.m_n31.selectedIndex, 0, 2));
        SchoolMgr.Instance.AutoCook = UIInfo.m_n32.selected;
        UILogicMode_Select.Instance.ClearSelect();
    }

    /// <summary>
    /// The event arguments are ignored; any UpdateSchool event triggers a full refresh.
    /// </summary>
    private void OnUpdateSchool(Thing t, object[] objs)
    {
        OnShowUpdate();
    }

    /// <summary>
    /// Registered here and removed in OnHide, so OnShowUpdate reruns on school changes only while
    /// the window is open.
    /// </summary>
    protected override void OnShown(params object[] objs)
    {
        EventMgr.Instance.RegisterEvent(g_emEvent.UpdateSchool, OnUpdateSchool);
    }
}
