/*
 * Shows the details of one Npc in a window whose tabs (mood and relations, health, practice,
 * equipment) are switched by the m_Mode controller. OnShowUpdate takes the npc and an optional tab
 * index. It sets which tab buttons are visible, refreshes every panel, rebuilds the relation list
 * and registers three event handlers, which OnHide removes. OnUpdate ticks only the panel for the
 * current mode. Three toggle buttons open extra lists (all properties, elixir resistance, all
 * relations), and each of these is rebuilt only while it is visible. The children of the relation
 * list stay index-aligned with lisRelationNpcs, so a clicked child index picks its npc.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_NpcInfo : Window
{
	protected override void OnInit()
	{
		// Each panel wraps one sub-component of the generated UI, and all of them share the npc
		// passed to UpdateData.
		this.UIInfo = UI_NpcInfo.CreateInstance();
		this.contentPane = this.UIInfo;
		this.closeButton = this.UIInfo.m_frame.m_n5;
		this.MoodPanel = new Panel_NpcMood(this.UIInfo.m_n116);
		this.PropertyPanel = new Panel_NpcInfoPanel(this.UIInfo.m_NpcInfo);
		this.RelationPanel = new Panel_NpcRelation(this.UIInfo.m_n121);
		// The memory list draws its items through this renderer once numItems is set, which
		// __onModeChanged and OnUpdate do in mode 1.
		this.RelationPanel.Panel.m_n106.itemRenderer = new ListItemRenderer(this.RenderMemeryListItem);
		this.HealthPanel = new Panel_NpcHealth(this.UIInfo.m_Heath);
		this.EquptPanel = new Panel_Equpt(this.UIInfo.m_equpt);
		this.PracticePanel = new Panel_NpcPractice(this.UIInfo.m_Practice);
		this.RelationPanel.Panel.m_n130.asList.onClickItem.Add(new EventCallback1(this.__clickSelectRelation));
		// Toggle pattern: flip visibility and rebuild the content only when it becomes visible, so
		// a hidden list is not refilled.
		this.UIInfo.m_n133.asButton.onClick.Add(delegate()
		{
			this.UIInfo.m_AllProperty.visible = !this.UIInfo.m_AllProperty.visible;
			if (this.UIInfo.m_AllProperty.visible)
			{
				this.UpdateAllP();
			}
		});
		this.UIInfo.m_n134.onClick.Add(delegate()
		{
			this.UIInfo.m_Drug.visible = !this.UIInfo.m_Drug.visible;
			if (this.UIInfo.m_Drug.visible)
			{
				this.UpdateAllDrug();
			}
		});
		this.UIInfo.m_n142.asButton.onClick.Add(delegate()
		{
			this.UIInfo.m_AllRelation.visible = !this.UIInfo.m_AllRelation.visible;
			if (this.UIInfo.m_AllRelation.visible)
			{
				this.UpdateAllRelation();
			}
		});
		// Tab buttons hidden in OnShowUpdate collapse instead of leaving gaps.
		this.UIInfo.m_NpcInfoBnts.foldInvisibleItems = true;
		this.UIInfo.m_Mode.onChanged.Add(new EventCallback0(this.__onModeChanged));
		// Turning opaque off keeps the empty areas of these two buttons from catching touches.
		this.UIInfo.m_n133.asButton.opaque = false;
		this.UIInfo.m_n134.asButton.opaque = false;
		this.LeftBottom();
	}

	private void __clickSelectRelation(EventContext context)
	{
		// The child index lines up with lisRelationNpcs because UpdateRelationList adds one list
		// item and one npc together, in the same order.
		GButton button = (GButton)context.data;
		int childIndex = this.RelationPanel.Panel.m_n130.asList.GetChildIndex(button);
		this.relationIndex = childIndex;
		this.RelationPanel.UpdateData(this.npc, this.lisRelationNpcs[this.relationIndex]);
	}

	private void __onModeChanged()
	{
		// Mode 1 drives the mood and relation panels, 2 health, 3 practice and 4 equipment (see
		// OnUpdate). m_SizeMode is 1 for mode 1, and 2 for practice of a disciple without
		// WorkBroken. Otherwise it is 0.
		int selectedIndex = this.UIInfo.m_Mode.selectedIndex;
		if (selectedIndex == 1)
		{
			this.UIInfo.m_SizeMode.selectedIndex = 1;
			if (this.npc != null)
			{
				this.RelationPanel.Panel.m_n106.numItems = this.npc.MemeriesList.Count;
				if (this.npc.MemeriesList.Count > 0)
				{
					// Index 0 shows the newest memory, because RenderMemeryListItem reverses the
					// order.
					this.RelationPanel.Panel.m_n106.ScrollToView(0);
				}
			}
		}
		else if (selectedIndex == 3)
		{
			if (this.npc.IsDisciple && !this.npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
			{
				this.UIInfo.m_SizeMode.selectedIndex = 2;
			}
			else
			{
				this.UIInfo.m_SizeMode.selectedIndex = 0;
			}
		}
		else
		{
			this.UIInfo.m_SizeMode.selectedIndex = 0;
		}
		// Each of modes 1, 2 and 3 shows its own mini help; modes 0 and 4 show none.
		int selectedIndex2 = this.UIInfo.m_Mode.selectedIndex;
		if (selectedIndex2 != 1)
		{
			if (selectedIndex2 != 2)
			{
				if (selectedIndex2 == 3)
				{
					UILogicMgr.Instance.ShowMiniHelp(15, true);
				}
			}
			else
			{
				UILogicMgr.Instance.ShowMiniHelp(14, true);
			}
		}
		else
		{
			UILogicMgr.Instance.ShowMiniHelp(13, true);
		}
		// Tells listeners which npc and tab are now shown.
		EventMgr.Instance.EventTrigger(g_emEvent.ShowNpcInfoUI, this.npc, new object[]
		{
			this.UIInfo.m_NpcInfoBnts.selectedIndex
		});
	}

	private void UpdateRelationList()
	{
		// Lists every other valid player-active npc on the map at G. Each bar shows relation +
		// 100: a relation of -40 displays 60, and an npc with no relation data displays 100.
		this.RelationPanel.Panel.m_n130.asList.RemoveChildrenToPool();
		List<Npc> playerActiveNpcs = World.Instance.map.Things.GetPlayerActiveNpcs();
		this.lisRelationNpcs.Clear();
		for (int i = 0; i < playerActiveNpcs.Count; i++)
		{
			Npc npc = playerActiveNpcs[i];
			if (npc.IsValid && npc.AtG)
			{
				if (npc != this.npc)
				{
					UI_Bnt_NpcFavour ui_Bnt_NpcFavour = this.RelationPanel.Panel.m_n130.asList.AddItemFromPool() as UI_Bnt_NpcFavour;
					ui_Bnt_NpcFavour.title = npc.Name;
					NpcRelation.NpcRelationData relationData = this.npc.PropertyMgr.RelationData.GetRelationData(npc);
					if (relationData != null)
					{
						ui_Bnt_NpcFavour.m_n89.value = (double)(relationData.Value + 100f);
					}
					else
					{
						ui_Bnt_NpcFavour.m_n89.value = 100.0;
					}
					// The bar is for display only and must not react to touch.
					ui_Bnt_NpcFavour.m_n89.touchable = false;
					this.lisRelationNpcs.Add(npc);
				}
			}
		}
		// Selects the first entry and shows its relation, or clears the panel when the list is
		// empty.
		if (this.lisRelationNpcs.Count > 0)
		{
			this.RelationPanel.Panel.m_n130.selectedIndex = 0;
			this.relationIndex = 0;
			this.RelationPanel.UpdateData(this.npc, this.lisRelationNpcs[this.relationIndex]);
		}
		else
		{
			this.RelationPanel.UpdateData(null, null);
		}
	}

	private void RenderMemeryListItem(int index, GObject obj)
	{
		try
		{
			// Reverses the order: with 5 memories, index 0 draws entry 4 and index 4 draws entry
			// 0. Clamp keeps the index within range, and data keeps the real index for the
			// tooltip. Any exception leaves the item as it was.
			int num = Mathf.Clamp(this.npc.MemeriesList.Count - 1 - index, 0, this.npc.MemeriesList.Count - 1);
			Npc.NpcMemery npcMemery = this.npc.MemeriesList[num];
			UI_ItemTextMemery ui_ItemTextMemery = obj as UI_ItemTextMemery;
			string text = npcMemery.Txt;
			// The memory text holds colour placeholder tokens that are swapped for hex colours.
			text = text.Replace("MYCOLOR", "#FFFFFF");
			text = text.Replace("OBJCOLOR", "#d08033");
			text = text.Replace("HECOLOR", "#ffe5a1");
			ui_ItemTextMemery.title = text;
			ui_ItemTextMemery.m_n110.text = npcMemery.TimeDesc;
			ui_ItemTextMemery.data = num;
			ui_ItemTextMemery.SetTooltip(new Func<GObject, object, string>(this.GetMemeryTip), null);
		}
		catch (Exception)
		{
		}
	}

	private string GetMemeryTip(GObject gobj, object obj)
	{
		// gobj.data is the real memory index stored by RenderMemeryListItem.
		Npc.NpcMemery npcMemery = this.npc.MemeriesList[(int)gobj.data];
		string txt = npcMemery.Txt;
		return string.Format("{0}\n{1}", npcMemery.TimeDesc, txt);
	}

	protected override void OnShowUpdate(params object[] objs)
	{
		// objs[0] must be a valid Npc, or the window hides. objs[1], when given, is the tab index
		// to select.
		this.npc = null;
		if (objs.Length == 0)
		{
			this.Hide();
			return;
		}
		this.npc = (Npc)objs[0];
		if (this.npc == null || !this.npc.IsValid)
		{
			this.Hide();
			return;
		}
		base.modal = false;
		foreach (GObject gobject in this.UIInfo.m_NpcInfoBnts.asCom.GetChildren())
		{
			// Info and Equpt show only for the Wisdom race, and Mood also excludes puppets and
			// zombies. Health always shows. "Parctice" falls through to the last assignment:
			// player thing or disciple, and not a puppet or zombie. Other names are left
			// untouched.
			string name = gobject.name;
			if (name != null)
			{
				if (!(name == "Info"))
				{
					if (!(name == "Equpt"))
					{
						if (!(name == "Mood"))
						{
							if (name == "Health")
							{
								gobject.visible = true;
								continue;
							}
							if (!(name == "Parctice"))
							{
								continue;
							}
						}
						else
						{
							gobject.visible = (this.npc.Race.RaceType == g_emNpcRaceType.Wisdom && !this.npc.IsPuppet && !this.npc.IsZombie);
							continue;
						}
					}
					else
					{
						gobject.visible = (this.npc.Race.RaceType == g_emNpcRaceType.Wisdom);
						continue;
					}
				}
				else
				{
					gobject.visible = (this.npc.Race.RaceType == g_emNpcRaceType.Wisdom);
					continue;
				}
				gobject.visible = ((this.npc.IsPlayerThing || this.npc.IsDisciple) && !this.npc.IsPuppet && !this.npc.IsZombie);
			}
		}
		this.UIInfo.m_frame.title = this.npc.GetName();
		// The tab index is read before the panels refresh and is applied after their OnShow calls.
		int num = this.UIInfo.m_NpcInfoBnts.selectedIndex;
		if (objs.Length > 1)
		{
			num = (int)objs[1];
		}
		this.MoodPanel.UpdateData(this.npc);
		this.PropertyPanel.UpdateData(this.npc);
		this.HealthPanel.UpdateData(this.npc);
		this.EquptPanel.UpdateData(this.npc);
		this.PracticePanel.UpdateData(this.npc);
		this.UpdateRelationList();
		this.PropertyPanel.OnShow(objs);
		this.MoodPanel.OnShow(objs);
		this.RelationPanel.OnShow(objs);
		this.PracticePanel.OnShow(objs);
		this.HealthPanel.OnShow(objs);
		this.EquptPanel.OnShow(objs);
		this.UIInfo.m_NpcInfoBnts.selectedIndex = num;
		// Extra lists that are already open are refilled for the new npc.
		if (this.UIInfo.m_AllProperty.visible)
		{
			this.UpdateAllP();
		}
		if (this.UIInfo.m_Drug.visible)
		{
			this.UpdateAllDrug();
		}
		if (this.UIInfo.m_AllRelation.visible)
		{
			this.UpdateAllRelation();
		}
		// The reincarnation marker shows, with its description as tooltip, only for a positive id
		// whose description is non-empty.
		if (this.npc.Reaincarnate > 0)
		{
			ReincarnateData reincarnateDataByID = NpcMgr.Instance.GetReincarnateDataByID(this.npc.Reaincarnate);
			if (!string.IsNullOrEmpty(reincarnateDataByID.Desc))
			{
				this.UIInfo.m_n144.visible = true;
				this.UIInfo.m_n144.tooltips = reincarnateDataByID.Desc;
			}
			else
			{
				this.UIInfo.m_n144.visible = false;
			}
		}
		else
		{
			this.UIInfo.m_n144.visible = false;
		}
		// The title area shows for disciples or npcs with titles. Editing is enabled only for
		// player non-visitor npcs.
		this.UIInfo.m_npctitle.visible = (this.npc.IsDisciple || (this.npc.Titles != null && this.npc.Titles.Count > 0));
		this.UIInfo.m_n149.enabled = (this.npc.IsPlayerThing && !this.npc.IsVistor);
		this.UIInfo.m_n149.onClick.Add(new EventCallback0(this.SetTitle));
		this.UpdateTitle();
		// These handlers are added on every show; OnHide removes each of them.
		EventMgr.Instance.RegisterEvent(g_emEvent.SelectNpc, new EventMgr.EventHandler(this.OnSelectNpc));
		EventMgr.Instance.RegisterEvent(g_emEvent.NpcPracticeChange, new EventMgr.EventHandler(this.OnNpcPracticeChange));
		EventMgr.Instance.RegisterEvent(g_emEvent.NpcPropertyChange, new EventMgr.EventHandler(this.OnNpcPropertyChange));
		EventMgr.Instance.EventTrigger(g_emEvent.ShowNpcInfoUI, this.npc, new object[]
		{
			this.UIInfo.m_NpcInfoBnts.selectedIndex
		});
	}

	private void SetTitle()
	{
		// The names are built in Titles order, so a selected index maps straight back to Titles.
		// item is the position of the current title to preselect, or -1 for none.
		int item = -1;
		List<string> titles = new List<string>();
		if (this.npc.Titles != null)
		{
			foreach (Npc.NpcTitle npcTitle in this.npc.Titles)
			{
				titles.Add(npcTitle.GetTitle());
				if (npcTitle.Id == this.npc.CurTitlte)
				{
					item = titles.Count - 1;
				}
			}
		}
		Wnd_SelectCommon.Instance.Select(titles, delegate(List<int> rs)
		{
			// A non-empty result sets the chosen title's id and an empty non-null result sets 0. A
			// null result leaves the title as it was. The label is refreshed in every case.
			if (rs != null && rs.Count > 0)
			{
				this.npc.SetTitle(this.npc.Titles[rs[0]].Id);
			}
			else if (rs != null)
			{
				this.npc.SetTitle(0);
			}
			this.UpdateTitle();
		}, 0, 1, (item >= 0) ? new List<int>
		{
			item
		} : null, null, null, null, TFMgr.Get("选择称号"), delegate(UI_NormlSelectItem selectItem, int index)
		{
			selectItem.icon = "res/sprs/object/object_shuahua01";
			Npc.NpcTitle npcTitle2 = this.npc.Titles[index];
			// The tooltip takes its colour from the title's level and adds the description when
			// there is one.
			string text = GameDefine.BindUBBColor(GameDefine.RateColors[npcTitle2.GetLevel()], titles[index]);
			if (!string.IsNullOrEmpty(npcTitle2.desc))
			{
				text = text + "\n" + npcTitle2.desc;
			}
			selectItem.tooltips = text;
		});
	}

	private void UpdateTitle()
	{
		Npc.NpcTitle curTitle = this.npc.GetCurTitle();
		if (curTitle == null)
		{
			this.UIInfo.m_n149.text = TFMgr.Get("无称号");
			return;
		}
		this.UIInfo.m_n149.text = curTitle.GetTitle();
	}

	private void OnNpcPropertyChange(Thing t, params object[] objs)
	{
		// Changes to other things are ignored. Only the open property list and the title label
		// depend on this npc.
		if (t != this.npc)
		{
			return;
		}
		if (this.UIInfo.m_AllProperty.visible)
		{
			this.UpdateAllP();
		}
		this.UpdateTitle();
	}

	private void UpdateAllP()
	{
		// One line per property with ShowInUI > 0. Without a display name, the raw key and value
		// are shown. Otherwise DisplayValue is used as the format string for the value.
		this.UIInfo.m_ps.RemoveChildrenToPool();
		foreach (KeyValuePair<string, PropertyDef> keyValuePair in PropertyMgr.Instance.m_mapProperties)
		{
			if (keyValuePair.Value.ShowInUI > 0)
			{
				UI_ItemTextOnly ui_ItemTextOnly = this.UIInfo.m_ps.AddItemFromPool() as UI_ItemTextOnly;
				if (string.IsNullOrEmpty(keyValuePair.Value.DisplayName))
				{
					ui_ItemTextOnly.text = string.Format("{0} : {1}", keyValuePair.Key, this.npc.GetProperty(keyValuePair.Key));
				}
				else
				{
					ui_ItemTextOnly.text = string.Format("{0} : {1}", keyValuePair.Value.DisplayName, string.Format(keyValuePair.Value.DisplayValue, this.npc.GetProperty(keyValuePair.Key)));
				}
				ui_ItemTextOnly.tooltips = keyValuePair.Value.Desc;
			}
		}
	}

	private void UpdateAllRelation()
	{
		this.UIInfo.m_rs.RemoveChildrenToPool();
		// When the cached ID finds a live Npc, its name, sex and relation name are used. Otherwise
		// the cached PName + SName and sex are shown, and Y <= 0 is passed to GetRelationName.
		foreach (NpcRelation.NpcRelationCache npcRelationCache in this.npc.PropertyMgr.RelationData.m_mapNameCache)
		{
			UI_RelationItem ui_RelationItem = this.UIInfo.m_rs.AddItemFromPool() as UI_RelationItem;
			NpcRelationDef npcRelationDef = NpcMgr.Instance.GetRelationDef(npcRelationCache.R);
			Npc npc = null;
			if (npcRelationCache.ID > 0)
			{
				npc = (ThingMgr.Instance.FindThingByID(npcRelationCache.ID) as Npc);
			}
			if (npc != null)
			{
				Debug.Log(npcRelationDef.Name);
				ui_RelationItem.m_rname.text = npcRelationDef.GetRelationName(this.npc, npc);
				ui_RelationItem.m_n22.text = npc.GetName();
				if (npc.Sex == g_emNpcSex.Male)
				{
					ui_RelationItem.m_Sex.selectedIndex = 0;
				}
				else
				{
					ui_RelationItem.m_Sex.selectedIndex = 1;
				}
			}
			else
			{
				ui_RelationItem.m_rname.text = npcRelationDef.GetRelationName(this.npc, npcRelationCache.Sex, npcRelationCache.Y <= 0);
				ui_RelationItem.m_n22.text = npcRelationCache.PName + npcRelationCache.SName;
				if (npcRelationCache.Sex == g_emNpcSex.Male)
				{
					ui_RelationItem.m_Sex.selectedIndex = 0;
				}
				else
				{
					ui_RelationItem.m_Sex.selectedIndex = 1;
				}
			}
		}
	}

	private void UpdateAllDrug()
	{
		this.UIInfo.m_drugList.RemoveChildrenToPool();
		// Keys are item def names, and entries with no item def are skipped. The shown figure is 1
		// - value as a percent with two decimals: 0.25 shows as "75.00%".
		foreach (KeyValuePair<string, float> keyValuePair in this.npc.ElixirFesistance)
		{
			ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, keyValuePair.Key);
			if (def != null)
			{
				UI_ItemTextWithIcon ui_ItemTextWithIcon = this.UIInfo.m_drugList.AddItemFromPool() as UI_ItemTextWithIcon;
				ui_ItemTextWithIcon.icon = def.GetTexPath(0);
				ui_ItemTextWithIcon.m_icon.color = def.Color;
				ui_ItemTextWithIcon.title = string.Format("{0}: {1:P2}", def.ThingName, 1f - keyValuePair.Value);
				ui_ItemTextWithIcon.tooltips = def.Desc;
			}
		}
	}

	private void OnSelectNpc(Thing t, params object[] objs)
	{
		// Follows a different npc selected elsewhere, then reapplies the mode so the size, mini
		// help and event match it.
		if (!base.isShowing)
		{
			return;
		}
		if (t == this.npc)
		{
			return;
		}
		this.ShowOrUpdate(new object[]
		{
			t
		});
		this.__onModeChanged();
	}

	private void OnNpcPracticeChange(Thing t, params object[] objs)
	{
		if (!base.isShowing)
		{
			return;
		}
		if (t != this.npc)
		{
			return;
		}
		// Same rule as the practice branch of __onModeChanged, but it checks for a Gong instead of
		// IsDisciple.
		if (this.UIInfo.m_Mode.selectedIndex == 3)
		{
			if (this.npc.PropertyMgr.Practice.Gong != null && !this.npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
			{
				this.UIInfo.m_SizeMode.selectedIndex = 2;
			}
			else
			{
				this.UIInfo.m_SizeMode.selectedIndex = 0;
			}
		}
	}

	protected override void OnHide()
	{
		this.MoodPanel.OnHide();
		this.RelationPanel.OnHide();
		this.HealthPanel.OnHide();
		this.EquptPanel.OnHide();
		this.PropertyPanel.OnHide();
		this.PracticePanel.OnHide();
		EventMgr.Instance.RemoveEvent(g_emEvent.SelectNpc, new EventMgr.EventHandler(this.OnSelectNpc));
		EventMgr.Instance.RemoveEvent(g_emEvent.NpcPracticeChange, new EventMgr.EventHandler(this.OnNpcPracticeChange));
		EventMgr.Instance.RemoveEvent(g_emEvent.NpcPropertyChange, new EventMgr.EventHandler(this.OnNpcPropertyChange));
		base.OnHide();
	}

	protected override void OnUpdate()
	{
		if (!base.isShowing)
		{
			return;
		}
		// Only the visible mode's panel is ticked. Mode 1 also resets numItems so that new
		// memories appear.
		switch (this.UIInfo.m_Mode.selectedIndex)
		{
		case 0:
			break;
		case 1:
			this.MoodPanel.OnUpdate(Time.deltaTime);
			this.RelationPanel.OnUpdate(Time.deltaTime);
			if (this.npc != null)
			{
				this.RelationPanel.Panel.m_n106.numItems = this.npc.MemeriesList.Count;
			}
			break;
		case 2:
			this.HealthPanel.OnUpdate(Time.deltaTime);
			break;
		case 3:
			this.PracticePanel.OnUpdate(Time.deltaTime);
			break;
		default:
			if (this.UIInfo.m_Mode.selectedIndex == 4)
			{
				this.EquptPanel.OnUpdate(Time.deltaTime);
			}
			break;
		}
		base.OnUpdate();
	}

	public static Wnd_NpcInfo Instance
	{
		get
		{
			return UILogicMgr.GetWindow<Wnd_NpcInfo>();
		}
	}

	public UI_NpcInfo UIInfo;

	private Panel_NpcMood MoodPanel;

	private Panel_NpcInfoPanel PropertyPanel;

	private Panel_NpcRelation RelationPanel;

	private Panel_NpcHealth HealthPanel;

	private Panel_Equpt EquptPanel;

	public Panel_NpcPractice PracticePanel;

	private Npc npc;

	/// <summary>
	/// Holds the npcs in the same order as the children of the relation list.
	/// </summary>
	private List<Npc> lisRelationNpcs = new List<Npc>();

	/// <summary>
	/// Stays -1 until a relation list with entries is built.
	/// </summary>
	private int relationIndex = -1;
}
