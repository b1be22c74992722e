/*
 * Shows a disciple NPC's skill-tree window with three parts: one list of equipped esoterica items
 * followed by the esoterica the NPC has already learned, a fixed list of five work skills, and the
 * nodes of the NPC's gong tree laid out in rows. ShowTree stores the npc and calls ShowOrUpdate.
 * OnShowUpdate registers the equip and esoterica event handlers and rebuilds everything through
 * UpdateDate. OnUpdate refreshes the same widgets in place once per second, and OnHide removes
 * both handlers. Each click handler acts only when the button's State controller is 0, asks for
 * confirmation through Wnd_Message, calls a Practice learning method, and then rebuilds through
 * OnShowUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;
using FairyGUI;
using System.Linq;

using System;

public class Wnd_SkillTree : Window
{
    UI_WindowSkillTree UIInfo;
    Npc npc;
    /// <summary>
    /// Seconds accumulated in OnUpdate since the last in-place refresh; reset to 0 once it reaches
    /// 1.
    /// </summary>
    float latupdatedate = 0;
    /// <summary>
    /// Parallel to skillicons and to the children of m_workskill by index: UpdateDate reads child i
    /// for AddSkills[i], so that list needs at least this many children.
    /// </summary>
    List<g_emNpcSkillType> AddSkills = new List<g_emNpcSkillType> { g_emNpcSkillType.Fabao,
        g_emNpcSkillType.FightSkill, g_emNpcSkillType.Barrier, g_emNpcSkillType.Medicine, g_emNpcSkillType.Manual};

    /// <summary>
    /// Icon path for AddSkills[i] at the same index.
    /// </summary>
    string[] skillicons = new string[] { "res/Sprs/ui/icon_jichuyujian","res/Sprs/ui/icon_jichushufa","res/Sprs/ui/icon_jichuhuti",
        "res/Sprs/ui/icon_jichuliandan","res/Sprs/ui/icon_jichulianqi"};
    public static Wnd_SkillTree Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_SkillTree>();
        }
    }


    /// <summary>
    /// Builds the content pane once and wires the click handlers. With foldInvisibleItems off,
    /// hidden node buttons still take up their layout slot, so a node placed by column index keeps
    /// its position in its row.
    /// </summary>
    protected override void OnInit()
    {
        UIInfo = UI_WindowSkillTree.CreateInstance();
        contentPane = UIInfo;
        closeButton = UIInfo.m_frame.m_n5;
        foreach (var v in UIInfo.m_tree.GetChildren())
        {
            var row = v as UI_SkillTreeRow;
            row.m_n144.foldInvisibleItems = false;
            row.m_n144.onClickItem.Add(OnClickItem);
        }
        UIInfo.m_workskill.onClickItem.Add(OnClickSkillItem);
        UIInfo.m_equptskill.onClickItem.Add(OnClickEquptItem);
        Center();

    }

    /// <summary>
    /// The npc must be set before ShowOrUpdate, because every update and click handler reads it.
    /// </summary>
    public void ShowTree(Npc n)
    {
        npc = n;
        ShowOrUpdate();
        UIInfo.m_frame.title = string.Format(TFMgr.Get("秘籍参悟({0})"), npc.GetName());
    }

    /// <summary>
    /// Learns the clicked equipped esoterica. The button's data is the ItemThing assigned in
    /// UpdateDate, and the cost comes from the esoterica's Difficulty, as in the tooltip.
    /// </summary>
    void OnClickEquptItem(EventContext context)
    {
        var bnt = context.data as UI_BntSkillTree;
        var thing = bnt.data as ItemThing;
        // UpdateDate sets State 0 only when every learn condition holds. State 1 means blocked and
        // 2 means already learned.
        if (bnt.m_State.selectedIndex != 0)
        {
            return;
        }
        // Only the player's own NPCs that are not visitors can spend points.
        if (!npc.IsPlayerThing || npc.IsVistor)
        {
            return;
        }
        var data = EsotericaMgr.Instance.GetEsoterica(thing.EsotericaID);
        float need = npc.PropertyMgr.Practice.GetTreeExpNeed(data.Difficulty);
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要消耗{0:F0}点参悟值领悟{1}么？\n这将消耗掉这本秘籍。"),
            need, data.DisplayName), 2,
            (s) =>
            {
                if (s == "1")
                {
                    if (World.Instance.NewBee)
                    {
                        TeachMgr.Instance.FinishTask(23);
                    }
                    // The confirmation text says the item is consumed, and the list is rebuilt
                    // right afterwards.
                    npc.PropertyMgr.Practice.LearnTreeEquptNode(thing);
                    OnShowUpdate();
                }
            });
    }

    /// <summary>
    /// Also runs after every successful learn, so the handlers are registered again on each call.
    /// </summary>
    protected override void OnShowUpdate(params object[] objs)
    {
        UILogicMgr.Instance.ShowMiniHelp(39);
        UpdateDate();
        EventMgr.Instance.RegisterEvent(g_emEvent.EquipUpdate, OnEquipUpdate);
        EventMgr.Instance.RegisterEvent(g_emEvent.EsotericaChanged, OnEquipUpdate);
    }

    /// <summary>
    /// With updatevalue false, both esoterica sections are cleared and rebuilt from the pool. With
    /// true, existing children are reused by running index and new ones are added only when needed,
    /// which lets the per-second refresh avoid rebuilding the list.
    /// </summary>
    void UpdateDate(bool updatevalue = false)
    {
        // Non-disciples close the window before any widget is touched.
        if (!npc.IsDisciple)
        {
            Hide();
            return;
        }
        if (!updatevalue)
        {
            UIInfo.m_equptskill.RemoveChildrenToPool();
        }

        int index = 0;
        // Walks equip types from Tool1 up to value 1006 and keeps only slots holding an esoterica
        // item.
        for (var type = g_emEquipType.Tool1; (int)type < 1007; type++)
        {
            var thing = npc.GetEquip(type);
            if (thing == null || !thing.IsEsoterica)
            {
                continue;
            }
            var data = EsotericaMgr.Instance.GetEsoterica(thing.EsotericaID);

            UI_BntSkillTree bnt = null;
            if (!updatevalue)
            {
                bnt = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
            }
            else
            {
                if (index < UIInfo.m_equptskill.numItems)
                {
                    bnt = UIInfo.m_equptskill.GetChildAt(index) as UI_BntSkillTree;
                }
                else
                {
                    bnt = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
                }
            }
            index++;
            bnt.title = data.DisplayName;
            var template = EsotericaMgr.Instance.GetEsotericaTemplate(data.TID);
            float need = npc.PropertyMgr.Practice.GetTreeExpNeed(data.Difficulty);
            string tip = string.Format(TFMgr.Get("提高道行: {0}\n"), data.Difficulty);
            tip += TFMgr.Get("秘籍内容:\n");
            bnt.m_icon.url = template.GetIcon();
            bnt.m_Level.selectedIndex = Mathf.Clamp(template.StarLevel, 0, 2);
            // State is 0 only if the cost is at most TreeExp, the esoterica's GLevel is at most
            // the NPC's GongStateLevel, CheckDaoHang passes and the NPC is alive. Otherwise it is
            // 1, and the check below can raise it to 2.
            bnt.m_State.selectedIndex = need <= npc.PropertyMgr.Practice.TreeExp &&
                (int)data.GLevel <= (int)npc.PropertyMgr.Practice.GongStateLevel &&
                npc.PropertyMgr.Practice.CheckDaoHang(data.Difficulty) && !npc.IsDeath ? 0 : 1;
            if (npc.PropertyMgr.Practice.CheckIsLearnedEsoteric(data.Name))
            {
                bnt.m_State.selectedIndex = 2;
            }
            // The body is built first. Each later Format passes the existing tip as its last
            // argument, so lines added later appear above it: the dao-limit warning, then the
            // required realm, then the points line.
            tip += string.Format("[{2}]\n<font color=#9e6404>{0}</font>\n{1}",
            GameDefine.GetFixedStory(null, template.GetEffectDesc(data)), data.Desc, data.DisplayName);
            if (need > npc.PropertyMgr.Practice.TreeExp)
            {
                tip = string.Format(TFMgr.Get("[color=#ff0000]参悟值：{0:F0}/{1:F0}[color]\n{2}"),
                 need, npc.PropertyMgr.Practice.TreeExp,
               tip);
            }
            else
            {
                tip = string.Format(TFMgr.Get("参悟值：{0:F0}/{1:F0}\n{2}"),
                  need, npc.PropertyMgr.Practice.TreeExp,
                tip);
            }

            if ((int)data.GLevel > (int)npc.PropertyMgr.Practice.GongStateLevel)
            {
                tip = string.Format(TFMgr.Get("[color=#ff0000]所需境界：{0}[color]\n{1}"),
                 GameDefine.GongStageLevelTxt[data.GLevel], tip);
            }
            else
            {
                tip = string.Format(TFMgr.Get("所需境界：{0}\n{1}"),
                 GameDefine.GongStageLevelTxt[data.GLevel], tip);
            }
            if (!npc.PropertyMgr.Practice.CheckDaoHang(data.Difficulty))
            {
                tip = string.Format(TFMgr.Get("[color=#ff0000]已达到道行上限[color]\n{0}"),
                  tip);
            }

            bnt.tooltips = tip;
            bnt.data = thing;
        }

        // Learned esoterica continue at the same index after the equipped ones. Their templates
        // with Hide > 0 are skipped, and every shown entry is fixed at State 2.
        if (npc.PropertyMgr.Practice.EsotericaList != null)
        {
            foreach (var v in npc.PropertyMgr.Practice.EsotericaList)
            {
                var data = EsotericaMgr.Instance.GetEsoterica(v);
                var template = EsotericaMgr.Instance.GetEsotericaTemplate(data.TID);
                if (template.Hide > 0)
                {
                    continue;
                }
                UI_BntSkillTree bnt = null;
                if (!updatevalue)
                {
                    bnt = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
                }
                else
                {
                    if (index < UIInfo.m_equptskill.numItems)
                    {
                        bnt = UIInfo.m_equptskill.GetChildAt(index) as UI_BntSkillTree;
                    }
                    else
                    {
                        bnt = UIInfo.m_equptskill.AddItemFromPool() as UI_BntSkillTree;
                    }
                }
                index++;
                bnt.m_icon.url = template.GetIcon();
                bnt.m_Level.selectedIndex = Mathf.Clamp(template.StarLevel, 0, 2);
                bnt.m_State.selectedIndex = 2;
                bnt.title = data.DisplayName;

                string tip = TFMgr.Get("[color=#0000FF]已参悟[/color]\n");
                tip += string.Format(TFMgr.Get("提高道行: {0}\n"), data.Difficulty);
                tip += string.Format(TFMgr.Get("[{2}]\n所需境界:{3}\n<font color=#9e6404>{0}</font>\n{1}"),
                GameDefine.GetFixedStory(null, template.GetEffectDesc(data)), data.Desc, data.DisplayName, GameDefine.GongStageLevelTxt[data.GLevel]);

                bnt.tooltips = tip;
            }
        }


        // Work skill buttons are pre-placed children of m_workskill and are only refreshed here,
        // never added.
        for (int i = 0; i < AddSkills.Count; i++)
        {
            var bnt = UIInfo.m_workskill.GetChildAt(i) as UI_BntSkillTree;
            var level = npc.PropertyMgr.SkillData.GetSkillLevel(AddSkills[i]);
            bnt.title = string.Format("{0}({1})", GameDefine.GetSkillName(AddSkills[i], npc.IsDisciple), level);
            bnt.data = AddSkills[i];
            bnt.m_icon.url = skillicons[i];
            string tip = GameDefine.GetSkillDesc(AddSkills[i], npc);
            // Level 20 and above counts as maxed: State 2, with no cost line.
            if (level >= 20)
            {
                bnt.m_State.selectedIndex = 2;
            }
            else
            {
                // The dao difficulty step rises every five levels. Level 4 gives ceil(5/5) = 1,
                // and level 5 gives ceil(6/5) = 2.
                int diff = Mathf.CeilToInt((level + 1) / 5f);
                float need = npc.PropertyMgr.Practice.GetTreeExpNeed(diff);
                // Skill love lowers the cost. With p = 1 a need of 100 becomes 71, and with p = 2
                // it becomes 33.
                var p = npc.PropertyMgr.SkillData.GetSkillLove(AddSkills[i]);
                if (p == 1)
                {
                    need *= 0.71f;
                }
                if (p == 2)
                {
                    need *= 0.33f;
                }
                bnt.m_State.selectedIndex = need <= npc.PropertyMgr.Practice.TreeExp && !npc.IsDeath
                && npc.PropertyMgr.Practice.CheckDaoHang(diff)
                 ? 0 : 1;
                if (bnt.m_State.selectedIndex == 1)
                {
                    // The placeholders are ordered need, TreeExp, description, diff, so diff ({3})
                    // prints above the description ({2}).
                    tip = string.Format(TFMgr.Get("[color=#ff0000]下一级参悟值：{0:F0}/{1:F0}[color]\n提高道行: {3}\n{2}"), need,
                   npc.PropertyMgr.Practice.TreeExp, tip, diff);
                }
                else
                {
                    tip = string.Format(TFMgr.Get("下一级参悟值：{0:F0}/{1:F0}\n提高道行: {3}\n{2}"), need,
                   npc.PropertyMgr.Practice.TreeExp, tip, diff);
                }
                if (!npc.PropertyMgr.Practice.CheckDaoHang(diff))
                {
                    tip = string.Format(TFMgr.Get("[color=#ff0000]已达到道行上限[color]\n{0}"),
                    tip);
                }
            }
            bnt.tooltips = tip;
        }

        // Without a gong, the method returns here, so neither the tree nor the points text
        // (m_n155) is updated.
        var gongname = npc.PropertyMgr.Practice.Gong;
        if (gongname == null)
            return;
        var list = PracticeMgr.Instance.SkillTree.GetGongTree(gongname.Name);
        // Reset pass. Rows with an index at or above GongStateLevel are grayed (with
        // GongStateLevel 2, rows 0 and 1 stay normal), and every node is hidden and has its data
        // cleared, so only nodes in this gong's list reappear.
        for (var it = 0; it < UIInfo.m_tree.numItems; it++)
        {
            var v = UIInfo.m_tree.GetChildAt(it) as UI_SkillTreeRow;
            v.m_n144.foldInvisibleItems = false;
            v.grayed = it >= (int)npc.PropertyMgr.Practice.GongStateLevel;
            foreach (var v1 in v.m_n144.GetChildren())
            {
                var item = v1 as UI_BntSkillTree;
                item.visible = false;
                item.data = null;
            }
        }
        if (list != null)
        {
            foreach (var v in list)
            {
                var info = PracticeMgr.Instance.SkillTree.GetDef(v);
                // info.Level is 1-based and selects the row, while info.Index selects the slot
                // within that row.
                var row = UIInfo.m_tree.GetChildAt((int)info.Level - 1) as UI_SkillTreeRow;
                var unit = row.m_n144.GetChildAt(info.Index) as UI_BntSkillTree;
                unit.visible = true;
                // Mode 0 marks a node tied to an esoterica. Only Mode 0 nodes get an icon, a star
                // level, a tooltip callback, a State and clickable behaviour.
                unit.m_Mode.selectedIndex = string.IsNullOrEmpty(info.Esoteriac) ? 1 : 0;
                if (unit.m_Mode.selectedIndex == 0)
                {
                    var esoData = EsotericaMgr.Instance.GetSysEsoterica(info.Esoteriac);
                    // If the esoterica is missing, an error is logged and the icon and level are
                    // left untouched.
                    if (esoData == null)
                    {
                        KLog.Err("cant find esoterica:" + info.Esoteriac);
                    }
                    else
                    {
                        var template = EsotericaMgr.Instance.GetEsotericaTemplate(esoData.TID);
                        unit.m_Level.selectedIndex = template.StarLevel;
                        unit.m_icon.url = template.GetIcon();
                    }
                }
                unit.data = info;
                unit.title = info.DisplayName;
                UpdateUniteLine(unit, info.Line);
                if (unit.m_Mode.selectedIndex == 0)
                {
                    unit.SetTooltip(GetTip);
                    // The result maps as follows: 0 gives learned (State 2), a negative value
                    // gives locked (State 1), and a positive value gives clickable (State 0).
                    int rs = npc.PropertyMgr.Practice.CheckTreeUnitCanLearn(v);
                    if (rs == 0)
                    {
                        unit.m_State.selectedIndex = 2;//开启状态
                    }
                    else if (rs < 0)
                    {
                        unit.m_State.selectedIndex = 1;//关闭状态
                    }
                    else
                    {
                        unit.m_State.selectedIndex = 0;//可以点击状态
                    }
                }
                else
                {
                    unit.SetTooltip(null);
                }
            }
        }
        UIInfo.m_n155.text = string.Format(TFMgr.Get("参悟值：{0:F0}"), npc.PropertyMgr.Practice.TreeExp);
    }
    /// <summary>
    /// Ignores events for any other Thing and does a full rebuild for this NPC.
    /// </summary>
    void OnEquipUpdate(Thing t, object[] objs)
    {
        if (t != npc)
        {
            return;
        }
        UpdateDate();
    }


    /// <summary>
    /// Tooltip callback for Mode 0 tree nodes, run when the tooltip is shown. It reads the
    /// NpcSkillTreeDef stored in the button's data, so Esoteriac is non-empty here. An unlearned
    /// node shows the cost, the effect, the reason from GetTreeUnitCanLearnString and the
    /// template's description. A learned node shows the esoterica's own description and then the
    /// effect.
    /// </summary>
    string GetTip(GObject gobj, object obj)
    {
        var bnt = gobj as UI_BntSkillTree;
        var tree = gobj.data as NpcSkillTreeDef;
        var eso = EsotericaMgr.Instance.GetSysEsoterica(tree.Esoteriac);
        var temp = EsotericaMgr.Instance.GetEsotericaTemplate(eso.TID);
        string tip = string.Empty;
        if (bnt.m_State.selectedIndex != 2)
        {
            tip = string.Format(TFMgr.Get("[{2}]\n参悟值：{0:F0}/{1:F0}"), npc.PropertyMgr.Practice.GetTreeExpNeed(tree),
                       npc.PropertyMgr.Practice.TreeExp, eso.DisplayName);
        }
        else
        {
            tip = string.Format(TFMgr.Get("[color=#0000FF]已参悟[/color][{0}]"), eso.DisplayName);
        }
        tip += string.Format(TFMgr.Get("\n提高道行: {0}"), eso.Difficulty);

        // Lists the display names of nodes marked as unable to coexist with this one, separated by
        // spaces.
        if (tree.MutexUnit != null && tree.MutexUnit.Count > 0)
        {
            tip = string.Format(TFMgr.Get("{0}\n[color=#9e6404]不能共存：[/color]"), tip);
            foreach (var v in tree.MutexUnit)
            {
                tip += PracticeMgr.Instance.SkillTree.GetDef(v).DisplayName + " ";
            }
            tip += "\n";
        }

        if (bnt.m_State.selectedIndex != 2)
        {
            return string.Format(tip + "\n{2}\n{0}\n[color=#ff0000]{1}[/color]",
            GameDefine.GetFixedStory(null, temp.GetEffectDesc(eso)),
            npc.PropertyMgr.Practice.GetTreeUnitCanLearnString(tree.Name), temp.Desc);
        }
        return string.Format(tip + "\n{0}\n{1}",
            eso.Desc, GameDefine.GetFixedStory(null, temp.GetEffectDesc(eso)));
    }

    /// <summary>
    /// Draws the connectors around a node. The button has eight of them (B0 to B3, then S0 to S3),
    /// and the comma-separated line string drives them by position. For "0,1,2", B0 stays hidden,
    /// B1 shows arrow state 0 and B2 shows arrow state 1.
    /// </summary>
    void UpdateUniteLine(UI_BntSkillTree unit, string line)
    {
        List<UI_TreeLine> linelist = new List<UI_TreeLine>() { unit.m_B0,unit.m_B1,unit.m_B2,unit.m_B3,
                unit.m_S0,unit.m_S1,unit.m_S2,unit.m_S3 };
        // All connectors are hidden first, so an empty line string leaves none visible.
        foreach (var v in linelist)
        {
            v.visible = false;
        }
        if (string.IsNullOrEmpty(line))
            return;
        var list = line.Split(',');
        for (int index = 0; index < list.Length; index++)
        {
            string str = list[index];
            if (str == "0")
                continue;
            linelist[index].visible = true;
            linelist[index].m_Arraw.selectedIndex = str == "1" ? 0 : 1;
        }
    }

    /// <summary>
    /// Raises a work skill by one level. The cost is computed the same way as in UpdateDate, so
    /// both places must change together or the prompt will disagree with the button state.
    /// </summary>
    void OnClickSkillItem(EventContext context)
    {
        var bnt = context.data as UI_BntSkillTree;
        var skill = (g_emNpcSkillType)bnt.data;
        if (bnt.m_State.selectedIndex != 0)
        {
            return;
        }
        if (!npc.IsPlayerThing || npc.IsVistor)
        {
            return;
        }
        var lv = npc.PropertyMgr.SkillData.GetSkillLevel(skill);
        // lv is read before learning, so the success message reports lv + 1 as the new level.
        float need = npc.PropertyMgr.Practice.GetTreeExpNeed(Mathf.CeilToInt((lv + 1) / 5f));
        var p = npc.PropertyMgr.SkillData.GetSkillLove(skill);
        if (p == 1)
        {
            need *= 0.71f;
        }
        if (p == 2)
        {
            need *= 0.33f;
        }

        Wnd_Message.Show(string.Format(TFMgr.Get("确定要消耗{0:F0}点参悟值提高{1}等级么？"),
            need, GameDefine.GetSkillName(skill, true)), 2,
            (s) =>
            {
                if (s == "1")
                {
                    if (World.Instance.NewBee)
                    {
                        TeachMgr.Instance.FinishTask(23);
                    }
                    npc.PropertyMgr.Practice.LearnTreeSkillNode(skill);
                    Wnd_Message.Show(string.Format(TFMgr.Get("成功将{0}提升到{1}级！"), GameDefine.GetSkillName(skill, true), lv + 1),
                        1, null, true, TFMgr.Get("参悟"));
                    OnShowUpdate();
                }
            });
    }

    /// <summary>
    /// Learns a gong tree node. Both Mode and State must be 0, which excludes nodes without an
    /// esoterica as well as locked and learned nodes.
    /// </summary>
    void OnClickItem(EventContext context)
    {
        var bnt = context.data as UI_BntSkillTree;
        var tree = bnt.data as NpcSkillTreeDef;
        if (bnt.m_Mode.selectedIndex != 0)
        {
            return;
        }
        if (bnt.m_State.selectedIndex != 0)
        {
            return;
        }
        if (!npc.IsPlayerThing || npc.IsVistor)
        {
            return;
        }
        Wnd_Message.Show(string.Format(TFMgr.Get("确定要消耗{0:F0}点参悟值参悟{1}么？"),
            npc.PropertyMgr.Practice.GetTreeExpNeed(tree), tree.DisplayName), 2,
            (s) =>
            {
                if (s == "1")
                {
                    npc.PropertyMgr.Practice.LearnTreeNode(tree, 1f, true);
                    if (World.Instance.NewBee)
                    {
                        TeachMgr.Instance.FinishTask(23);
                    }
                    OnShowUpdate();
                }
            });
    }

    /// <summary>
    /// Does nothing while the window is hidden or the main manager is not running. Otherwise it
    /// refreshes widgets in place once accumulated time reaches one second.
    /// </summary>
    protected override void OnUpdate()
    {
        if (!isShowing || !MainManager.Instance.Runing)
            return;
        latupdatedate += Time.deltaTime;
        if (latupdatedate >= 1)
        {
            UpdateDate(true);
            latupdatedate = 0;
        }
        base.OnUpdate();
    }
    /// <summary>
    /// Calls RefuseTreeActive only for disciples, and removes both handlers that OnShowUpdate
    /// registered.
    /// </summary>
    protected override void OnHide()
    {
        if (npc.IsDisciple)
        {
            npc.PropertyMgr.Practice.RefuseTreeActive();
        }
        EventMgr.Instance.RemoveEvent(g_emEvent.EquipUpdate, OnEquipUpdate);
        EventMgr.Instance.RemoveEvent(g_emEvent.EsotericaChanged, OnEquipUpdate);
    }





}
