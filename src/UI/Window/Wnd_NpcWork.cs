/*
 * Builds a table of worker npcs against work kinds. A header row, built once, and a row per npc
 * use the same filtered range of kinds, so a column index means the same kind everywhere; the
 * hover highlight depends on this. Ticking a box turns a behaviour on or off for that npc. The
 * combo box sets the npc's VIP work, and on success the whole table is rebuilt. A time-plan panel
 * shows, updates and hides along with the window.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_NpcWork : Window
{
	protected override void OnInit()
	{
		this.UIInfo = UI_WindowNpcWork.CreateInstance();
		this.contentPane = this.UIInfo;
		this.closeButton = this.UIInfo.m_frame.m_n5;
		this.PanelTime = new Panel_TimePlan(this.UIInfo.m_n24);
		this.UIInfo.m_n23.RemoveChildrenToPool();
		// Kinds from OutFire up to Max, except Xiulian, Rest, Care and Clean. OnShowUpdate must
		// skip the same kinds to keep the columns aligned.
		for (g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.OutFire; kind < g_emBehaviourWorkKind.Max; kind++)
		{
			if (kind != g_emBehaviourWorkKind.Xiulian && kind != g_emBehaviourWorkKind.Rest && kind != g_emBehaviourWorkKind.Care && kind != g_emBehaviourWorkKind.Clean)
			{
				UI_ItemTextOnlyWork ui_ItemTextOnlyWork = this.UIInfo.m_n23.AddItemFromPool() as UI_ItemTextOnlyWork;
				ui_ItemTextOnlyWork.title = GameDefine.GetWorkName(kind, false);
				ui_ItemTextOnlyWork.tooltips = GameDefine.workBehaviourDesc[kind];
			}
		}
		this.Center();
	}

	private void __clickVIP(EventContext context)
	{
		UI_ComboBox ui_ComboBox = context.sender as UI_ComboBox;
		Npc npc = ui_ComboBox.data as Npc;
		if (!npc.IsValid || npc.Rank != g_emNpcRank.Worker)
		{
			return;
		}
		// The combo value is the kind as an int string, and entry 0 means no VIP work. A
		// successful change rebuilds every row.
		g_emBehaviourWorkKind vip = (g_emBehaviourWorkKind)int.Parse(ui_ComboBox.value);
		if (ui_ComboBox.selectedIndex == 0)
		{
			vip = g_emBehaviourWorkKind.None;
		}
		if (npc.JobEngine.SetVipWork(vip))
		{
			this.PanelTime.OnHide();
			this.OnShowUpdate(new object[0]);
		}
	}

	protected override void OnShowUpdate(params object[] objs)
	{
		// Rows are made only for workers at G who are not visitors, puppets or zombies. m_Die is 1
		// for dead, 0 for able to act and 2 otherwise.
		UILogicMgr.Instance.ShowMiniHelp(5, true);
		List<Npc> npcList = ThingMgr.Instance.NpcList;
		this.UIInfo.m_n15.RemoveChildrenToPool();
		for (int i = 0; i < npcList.Count; i++)
		{
			Npc npc = npcList[i];
			if (npc.AtG && npc.Rank == g_emNpcRank.Worker && !npc.IsVistor && !npc.IsPuppet && !npc.IsZombie)
			{
				UI_NpcWorkCheckList ui_NpcWorkCheckList = this.UIInfo.m_n15.AddItemFromPool() as UI_NpcWorkCheckList;
				ui_NpcWorkCheckList.m_n14.text = npc.Name;
				if (npc.IsDeath)
				{
					ui_NpcWorkCheckList.m_Die.selectedIndex = 1;
				}
				else if (npc.CanDoAction)
				{
					ui_NpcWorkCheckList.m_Die.selectedIndex = 0;
				}
				else
				{
					ui_NpcWorkCheckList.m_Die.selectedIndex = 2;
				}
				// A pooled row whose combo already has items has its handler already, so
				// __clickVIP is added only on the first fill.
				bool firstBuild = ui_NpcWorkCheckList.m_n17.items.Length == 0;
				// Two parallel lists of names and values: "none" is 0 and Treat is fixed at 2.
				// Each kind from Cooking up to Wall that the npc has a setting for adds its own
				// int value.
				List<string> list = new List<string>
				{
					TFMgr.Get("无")
				};
				List<string> list2 = new List<string>
				{
					0.ToString()
				};
				list.Add(GameDefine.GetWorkName(g_emBehaviourWorkKind.Treat, false));
				list2.Add(2.ToString());
				for (g_emBehaviourWorkKind kind = g_emBehaviourWorkKind.Cooking; kind < g_emBehaviourWorkKind.Wall; kind++)
				{
					if (npc.JobEngine.BehaviouSetting.ContainsKey(kind))
					{
						list.Add(GameDefine.GetWorkName(kind, false));
						list2.Add(((int)kind).ToString());
					}
				}
				ui_NpcWorkCheckList.m_n17.items = list.ToArray();
				ui_NpcWorkCheckList.m_n17.values = list2.ToArray();
				if (firstBuild)
				{
					ui_NpcWorkCheckList.m_n17.onChanged.Add(new EventCallback1(this.__clickVIP));
				}
				// Selects the current VIP work by its value string.
				ui_NpcWorkCheckList.m_n17.value = ((int)npc.JobEngine.VipWork).ToString();
				ui_NpcWorkCheckList.m_n17.data = npc;
				ui_NpcWorkCheckList.m_n13.RemoveChildrenToPool();
				Dictionary<g_emBehaviourWorkKind, int> behaviouSetting = npc.JobEngine.BehaviouSetting;
				for (g_emBehaviourWorkKind workKind = g_emBehaviourWorkKind.OutFire; workKind < g_emBehaviourWorkKind.Max; workKind++)
				{
					if (workKind != g_emBehaviourWorkKind.Xiulian && workKind != g_emBehaviourWorkKind.Rest && workKind != g_emBehaviourWorkKind.Care && workKind != g_emBehaviourWorkKind.Clean)
					{
						UI_NpcWorkCheckbox ui_NpcWorkCheckbox = ui_NpcWorkCheckList.m_n13.AddItemFromPool() as UI_NpcWorkCheckbox;
						ui_NpcWorkCheckbox.m_Love.selectedIndex = 0;
						// A kind with no setting still gets a disabled, blank checkbox, so the
						// columns stay aligned.
						if (!behaviouSetting.ContainsKey(workKind) || npc.JobEngine.CheckBehaviourBan(workKind))
						{
							ui_NpcWorkCheckbox.enabled = false;
						}
						else
						{
							ui_NpcWorkCheckbox.enabled = true;
						}
						if (behaviouSetting.ContainsKey(workKind))
						{
							int num = behaviouSetting[workKind];
							// A setting of 0 or more means enabled.
							ui_NpcWorkCheckbox.selected = (num >= 0);
							int selectedIndex = 0;
							string title = string.Empty;
							string text = GameDefine.GetWorkName(workKind, false) + "\n";
							if (npc.JobEngine.VipWork == workKind)
							{
								text += TFMgr.Get("(特别关注)\n");
							}
							if (GameDefine.BehaviourLinkSkill.ContainsKey(workKind))
							{
								g_emNpcSkillType skillType = GameDefine.BehaviourLinkSkill[workKind];
								text += string.Format(TFMgr.Get("技能关联:{0}"), GameDefine.GetSkillDesc(skillType, npc));
								// The love level comes from the linked skill. The level text is
								// shown only when the kind is not banned, as the ceiling of the
								// evaluate x: 3.2 shows "4".
								selectedIndex = npc.PropertyMgr.SkillData.GetSkillLove(skillType);
								if (!npc.JobEngine.CheckBehaviourBan(workKind))
								{
									title = Mathf.CeilToInt(npc.PropertyMgr.SkillData.GetSkillEvaluate(skillType).x).ToString();
								}
							}
							else
							{
								text += string.Format(TFMgr.Get("技能关联:无"), new object[0]);
							}
							ui_NpcWorkCheckbox.m_level.text = title;
							ui_NpcWorkCheckbox.m_Love.selectedIndex = selectedIndex;
							ui_NpcWorkCheckbox.tooltips = text + "\n\n" + GameDefine.workBehaviourDesc[workKind];
							ui_NpcWorkCheckbox.data = npc;
							ui_NpcWorkCheckbox.data2 = workKind;
							if (npc.JobEngine.VipWork == workKind)
							{
								ui_NpcWorkCheckbox.m_VIP.selectedIndex = 1;
							}
							else
							{
								ui_NpcWorkCheckbox.m_VIP.selectedIndex = 0;
							}
							ui_NpcWorkCheckbox.onClick.Add(new EventCallback1(this.ClickItem));
							ui_NpcWorkCheckbox.onRollOver.Add(new EventCallback1(this.ItemRoolOver));
							ui_NpcWorkCheckbox.onRollOut.Add(new EventCallback1(this.ItemRoolOut));
						}
					}
				}
			}
		}
		this.PanelTime.OnShow(null);
	}

	private void ClickItem(EventContext context)
	{
		UI_NpcWorkCheckbox ui_NpcWorkCheckbox = context.sender as UI_NpcWorkCheckbox;
		// In teach mode a box cannot be unticked, so it is ticked again.
		if (GameMain.Instance.TeachMode && !ui_NpcWorkCheckbox.selected)
		{
			ui_NpcWorkCheckbox.selected = true;
			return;
		}
		Npc npc = ui_NpcWorkCheckbox.data as Npc;
		if (!npc.IsValid || npc.Rank != g_emNpcRank.Worker)
		{
			return;
		}
		g_emBehaviourWorkKind kind = (g_emBehaviourWorkKind)ui_NpcWorkCheckbox.data2;
		npc.JobEngine.ChangeBehaviourEnable(kind, ui_NpcWorkCheckbox.selected);
		if (kind == g_emBehaviourWorkKind.Carry)
		{
			// Carry also switches Clean, which has no column of its own.
			npc.JobEngine.ChangeBehaviourEnable(g_emBehaviourWorkKind.Clean, ui_NpcWorkCheckbox.selected);
		}
	}

	private void ItemRoolOver(EventContext context)
	{
		UI_NpcWorkCheckbox ui_NpcWorkCheckbox = context.sender as UI_NpcWorkCheckbox;
		// Highlights the whole column by finding the same child index in every row and in the
		// header.
		int childIndex = (ui_NpcWorkCheckbox.parent as GList).GetChildIndex(ui_NpcWorkCheckbox);
		foreach (UI_NpcWorkCheckList ui_NpcWorkCheckList in this.UIInfo.m_n15.GetChildren())
		{
			UI_NpcWorkCheckbox checkbox = ui_NpcWorkCheckList.m_n13.GetChildAt(childIndex) as UI_NpcWorkCheckbox;
			if (checkbox != null)
			{
				checkbox.m_HighLight.selectedIndex = 1;
			}
		}
		UI_ItemTextOnlyWork header = this.UIInfo.m_n23.GetChildAt(childIndex) as UI_ItemTextOnlyWork;
		if (header != null)
		{
			header.m_HighLight.selectedIndex = 1;
		}
	}

	private void ItemRoolOut(EventContext context)
	{
		UI_NpcWorkCheckbox ui_NpcWorkCheckbox = context.sender as UI_NpcWorkCheckbox;
		int childIndex = (ui_NpcWorkCheckbox.parent as GList).GetChildIndex(ui_NpcWorkCheckbox);
		foreach (UI_NpcWorkCheckList ui_NpcWorkCheckList in this.UIInfo.m_n15.GetChildren())
		{
			(ui_NpcWorkCheckList.m_n13.GetChildAt(childIndex) as UI_NpcWorkCheckbox).m_HighLight.selectedIndex = 0;
		}
		(this.UIInfo.m_n23.GetChildAt(childIndex) as UI_ItemTextOnlyWork).m_HighLight.selectedIndex = 0;
	}

	protected override void OnHide()
	{
		this.PanelTime.OnHide();
		// Clears the map selection when the window closes.
		UILogicMode_Select.Instance.ClearSelect();
	}

	protected override void OnUpdate()
	{
		this.PanelTime.OnUpdate(Time.deltaTime);
		base.OnUpdate();
	}

	public static Wnd_NpcWork Instance
	{
		get
		{
			return UILogicMgr.GetWindow<Wnd_NpcWork>();
		}
	}

	public UI_WindowNpcWork UIInfo;

	private Panel_TimePlan PanelTime;
}
