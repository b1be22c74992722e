/*
 * Loads NPC experience definitions from XML, resolves their parent inheritance on demand, and
 * hands experiences out to NPCs against a point budget. RandomNpcExperiences draws through
 * RandomExperience with filters and adds each pick through the NPC's PropertyMgr. DoExperience
 * applies a definition's equipment, items, gongs and esoterics to the NPC and the map.
 */
using System;
using System.Collections.Generic;
using XiaWorld;

public class NpcExperienceMgr
{
	public Dictionary<string, NpcExperienceDef> m_mapcExperienceDefs = new Dictionary<string, NpcExperienceDef>();

	public NpcExperienceMgr()
	{
		this.m_mapcExperienceDefs.Clear();
		// A later file defining the same name replaces the earlier definition.
		ModsMgr.Instance.LoadXmlDefs<NpcExperienceDefs>("Settings/Npc/Experience", delegate(NpcExperienceDefs races, int flag)
		{
			foreach (NpcExperienceDef def in races.Defs)
			{
				if (!this.m_mapcExperienceDefs.ContainsKey(def.Name))
				{
					this.m_mapcExperienceDefs.Add(def.Name, def);
				}
				else
				{
					this.m_mapcExperienceDefs[def.Name] = def;
				}
			}
		}, "*.xml");
		ModsMgr.Instance.DoXmlDefsLanguage<NpcExperienceDef>("Settings/Npc/Experience", this.m_mapcExperienceDefs);
	}

	/// <summary>
	/// Missing names log an error and return null. On first use a definition is merged over its
	/// parent, found by a recursive GetDef, or over _Base, and is then marked _Init.
	/// </summary>
	public NpcExperienceDef GetDef(string name)
	{
		if (!this.m_mapcExperienceDefs.ContainsKey(name))
		{
			KLog.Err("cant find NpcExperienceDef:{0}", name);
			return null;
		}
		NpcExperienceDef npcExperienceDef = this.m_mapcExperienceDefs[name];
		if (!npcExperienceDef._Init)
		{
			NpcExperienceDef @base = NpcExperienceDef._Base;
			if (!string.IsNullOrEmpty(npcExperienceDef.Parent))
			{
				@base = this.GetDef(npcExperienceDef.Parent);
			}
			npcExperienceDef = GameUlt.InheritClass(npcExperienceDef, @base, null);
			npcExperienceDef._Init = true;
		}
		return npcExperienceDef;
	}

	/// <summary>
	/// First draws one experience from group "G3" that costs no more than point and, when vip, is
	/// not negative. It then keeps drawing non-hidden, not-yet-owned, valid ones until the budget
	/// is spent or nothing fits. With point 5, a G3 pick costing 2 leaves 3, and a pick costing 3
	/// leaves 0 and ends the loop. A negative Point raises the remaining budget.
	/// </summary>
	public void RandomNpcExperiences(Npc npc, int point, bool vip = false)
	{
		NpcExperienceDef experience = this.RandomExperience(delegate(NpcExperienceDef def)
		{
			if (def.Point > point)
			{
				return false;
			}
			if (vip && def.Point < 0)
			{
				return false;
			}
			return true;
		}, "G3");
		if (experience != null && npc.PropertyMgr.CheckExperienceVaild(experience.Name))
		{
			npc.PropertyMgr.AddExperience(experience.Name);
			point -= experience.Point;
		}
		while (point > 0)
		{
			experience = this.RandomExperience(delegate(NpcExperienceDef def)
			{
				if (def.Point > point || def.Hide > 0)
				{
					return false;
				}
				if (npc.PropertyMgr.ExperienceList.Contains(def))
				{
					return false;
				}
				if (!npc.PropertyMgr.CheckExperienceVaild(def.Name))
				{
					return false;
				}
				return true;
			});
			if (experience == null)
			{
				break;
			}
			npc.PropertyMgr.AddExperience(experience.Name);
			point -= experience.Point;
		}
	}

	/// <summary>
	/// With a group, picks uniformly among the definitions in that group that pass Check.
	/// </summary>
	private NpcExperienceDef RandomExperience(Func<NpcExperienceDef, bool> Check = null, string group = null)
	{
		if (!string.IsNullOrEmpty(group))
		{
			List<NpcExperienceDef> list = new List<NpcExperienceDef>();
			foreach (KeyValuePair<string, NpcExperienceDef> mMapcExperienceDef in this.m_mapcExperienceDefs)
			{
				if (mMapcExperienceDef.Value.Group == group && Check(mMapcExperienceDef.Value))
				{
					list.Add(mMapcExperienceDef.Value);
				}
			}
			if (list.Count == 0)
			{
				return null;
			}
			return list[World.RandomRange(0, list.Count)];
		}
		// Without a group, it starts at a random entry and walks the dictionary circularly for at
		// most Count entries, returning the first one that passes. With 5 entries and a start of
		// 3, it tries 3, 4, 5, 1, 2.
		Dictionary<string, NpcExperienceDef>.Enumerator enumerator = this.m_mapcExperienceDefs.GetEnumerator();
		int num = World.RandomRange(1, this.m_mapcExperienceDefs.Count + 1);
		for (int i = 0; i < num; i++)
		{
			enumerator.MoveNext();
		}
		for (int j = 0; j < this.m_mapcExperienceDefs.Count; j++)
		{
			KeyValuePair<string, NpcExperienceDef> current = enumerator.Current;
			if (Check == null || Check(current.Value))
			{
				return current.Value;
			}
			if (!enumerator.MoveNext())
			{
				enumerator = this.m_mapcExperienceDefs.GetEnumerator();
				enumerator.MoveNext();
			}
		}
		return null;
	}

	/// <summary>
	/// Equipped items go through npc.EquipItem with type None. Other items drop at the map's
	/// BornCenter, where a Count of zero or less means one full stack of the definition's MaxStack.
	/// </summary>
	public static void DoExperience(Npc npc, NpcExperienceDef def)
	{
		if (def.Equips != null)
		{
			foreach (ItemGroup equip in def.Equips)
			{
				ItemThing itemThing = ItemRandomMachine.RandomItem(equip.Name, equip.Stuff, equip.MinRate, equip.MaxRate, equip.Quality, 1);
				if (itemThing != null)
				{
					npc.EquipItem(itemThing, g_emEquipType.None);
				}
			}
		}
		if (def.Items != null)
		{
			foreach (ItemGroup item in def.Items)
			{
				int num = item.Count;
				string name = item.Name;
				if (num <= 0)
				{
					num = ThingMgr.Instance.GetDef(g_emThingType.Item, name).MaxStack;
				}
				World.Instance.map.DropItems(name, item.Stuff, num, World.Instance.map.BornCenter, true, true, 0f, item.Quality, true);
			}
		}
		if (def.Gongs != null)
		{
			foreach (string gong in def.Gongs)
			{
				SchoolMgr.Instance.UnLockGong(gong, false);
			}
		}
		if (def.Esoterics != null)
		{
			foreach (string item2 in def.Esoterics)
			{
				ItemThing itemThing2 = ThingMgr.Instance.AddSysEsotericaItem(0, item2, World.Instance.map);
				if (itemThing2 != null)
				{
					World.Instance.map.DropItem(itemThing2, World.Instance.map.BornCenter, true, true, false, true, 0f);
				}
			}
		}
	}
}
