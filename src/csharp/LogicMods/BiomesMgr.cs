/*
 * Sets itself as the static Instance and loads biome definitions from mod XML, where a later
 * definition with the same name replaces an earlier one. It then builds plant groups from the
 * PlantGroups table as group → area → distinct plant names. GetBiomenDef resolves parent
 * inheritance the first time a definition is asked for, and GetPlantFromGroup falls back to the
 * current map's biome lists.
 */
using System.Collections.Generic;
using UnityEngine;
using XLua;
using System;

namespace XiaWorld
{
	[LuaCallCSharp]
	public class BiomenMgr : IManagerModule
	{
		public static BiomenMgr Instance;
		//biomendef
		private Dictionary<string,BiomeDef> m_mapBiomenDefs = new Dictionary<string, BiomeDef>();

		//plantgroup
		private Dictionary<string,Dictionary<string,List<string>>> m_mapPlantGroup = new Dictionary<string, Dictionary<string, List<string>>>();
		public BiomenMgr()
		{
		}

		public override void Init()
		{
			KLog.Log(KLogLevel.Init,"Load BiomenDef");
			Instance = this;
			ModsMgr.Instance.LoadXmlDefs<BiomeDefs>("Settings/Biomes", (biomes, flag) =>
			{
				foreach (BiomeDef biome in biomes.Biomes)
				{
					if (!m_mapBiomenDefs.ContainsKey(biome.Name))
					{
						m_mapBiomenDefs.Add(biome.Name, biome);
					} else
						m_mapBiomenDefs[biome.Name] = biome;
				}
			});

			KLog.Log(KLogLevel.Init,"Load BiomenDef Count:" + m_mapBiomenDefs.Count);
			InitPlantGroups();
		}

		private void InitPlantGroups()
		{
			m_mapPlantGroup.Clear();
			// Rows start at 3, and a row missing Group, Area or Name is skipped; a row that throws
			// is logged with its file and row.
			ModsMgr.Instance.LoadTable("Settings/PlantGroups",(tab , flag , filepath) => {
				for (int i = 3; i <= tab.Row; i++)
				{
					try{
						string group = tab.GetValue<string>(i, "Group");
						string area = tab.GetValue<string>(i,"Area");
						string name = tab.GetValue<string>(i,"Name");
						if(string.IsNullOrEmpty(group) || string.IsNullOrEmpty(area) || string.IsNullOrEmpty(name))
							continue;
						Dictionary<string , List<string>> grp = null;
						if(!m_mapPlantGroup.TryGetValue(group,out grp))
						{
							grp = new Dictionary<string, List<string>>();
							m_mapPlantGroup[group] = grp;
						}

						List<string> arealist = null;
						if(!grp.TryGetValue(area,out arealist))
						{
							arealist = new List<string>();
							grp[area] = arealist;
						}
						if(!arealist.Contains(name))
						{
							arealist.Add(name);
						}
					}catch(Exception e)
					{
						KLog.Err(filepath + "\nROW:" + i + "\n" + e);
					}
				}
			});
		}

		/// <summary>
		/// An empty Group means "Normal". If the pair is missing, "Plant" and "DisciplePlant" fall
		/// back to the current map's biome definition, and any other area returns null.
		/// </summary>
		public List<string> GetPlantFromGroup(string Group,string Area)
		{
			List<string> lst = null;
			Dictionary<string , List<string>> ls = null;
			if(string.IsNullOrEmpty(Group))
				Group = "Normal";
			if(m_mapPlantGroup.TryGetValue(Group,out ls))
			{
				ls.TryGetValue(Area,out lst);
			}
			if(lst == null)
			{
				if(Area == "Plant")
					return WorldMgr.Instance.curWorld.map.Biomedef.PlantAble;
				else if(Area == "DisciplePlant")
					return WorldMgr.Instance.curWorld.map.Biomedef.DisciplePlantAble;
			}
			return lst;
		}

		/// <summary>
		/// The name must be registered, or the assert fires. On first use the definition is merged
		/// onto its parent, resolved the same way, or onto BiomeDef._Base. _Init is set only after
		/// the parent recursion returns, so a cycle of parents would never end.
		/// </summary>
		public BiomeDef GetBiomenDef(string name)
		{
			GException.G_Assert(m_mapBiomenDefs.ContainsKey(name));
			var def = m_mapBiomenDefs[name];
			if(!def._Init)
			{
				BiomeDef par = BiomeDef._Base;
				if(!string.IsNullOrEmpty(def.Parent)) 
				{
					par = GetBiomenDef(def.Parent);
				}
				def = GameUlt.InheritClass<BiomeDef>(def,par);
				def._Init = true;
			}
			return def;
		}
		
		public override void Destroy()
		{
			Instance = null;
		}
	}
}
