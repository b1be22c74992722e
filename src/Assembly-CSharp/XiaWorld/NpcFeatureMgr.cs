/*
 * Loads NPC feature definitions from XML, keeps the names of Normal-type features in a separate
 * list for random rolls, and resolves each definition's parent inheritance when it is first
 * requested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public class NpcFeatureMgr
	{
		private Dictionary<string, NpcFeatureDef> m_mapFeatureDefs = new Dictionary<string, NpcFeatureDef>();

		/// <summary>
		/// Names of Normal features. The loader removes a redefined name before re-adding it, so a
		/// redefinition doesn't duplicate the name, and one that is no longer Normal drops out.
		/// </summary>
		private List<string> m_lisNormalFeatures = new List<string>();

		public NpcFeatureMgr()
		{
			this.m_mapFeatureDefs.Clear();
			this.m_lisNormalFeatures.Clear();
			ModsMgr.Instance.LoadXmlDefs<NpcFeatureDefs>("Settings/Npc/Features", delegate(NpcFeatureDefs races, int flag)
			{
				foreach (NpcFeatureDef def in races.Defs)
				{
					if (!this.m_mapFeatureDefs.ContainsKey(def.Name))
					{
						this.m_mapFeatureDefs.Add(def.Name, def);
					}
					else
					{
						this.m_mapFeatureDefs[def.Name] = def;
						this.m_lisNormalFeatures.Remove(def.Name);
					}
					if (def.Type == g_emNpcFeatureDefType.Normal)
					{
						this.m_lisNormalFeatures.Add(def.Name);
					}
				}
			}, "*.xml");
			ModsMgr.Instance.DoXmlDefsLanguage<NpcFeatureDef>("Settings/Npc/Features", this.m_mapFeatureDefs);
		}

		/// <summary>
		/// Asserts that the name exists, then on first use merges the definition over its parent or
		/// _Base and marks it _Init.
		/// </summary>
		public NpcFeatureDef GetDef(string name)
		{
			GException.G_Assert(this.m_mapFeatureDefs.ContainsKey(name), name);
			NpcFeatureDef npcFeatureDef = this.m_mapFeatureDefs[name];
			if (!npcFeatureDef._Init)
			{
				NpcFeatureDef @base = NpcFeatureDef._Base;
				if (!string.IsNullOrEmpty(npcFeatureDef.Parent))
				{
					@base = this.GetDef(npcFeatureDef.Parent);
				}
				npcFeatureDef = GameUlt.InheritClass(npcFeatureDef, @base, null);
				npcFeatureDef._Init = true;
			}
			return npcFeatureDef;
		}

		/// <summary>
		/// A uniform pick among the Normal features, or null when there are none.
		/// </summary>
		public string GetRandomFeature()
		{
			if (this.m_lisNormalFeatures.Count > 0)
			{
				List<string> list = this.m_lisNormalFeatures;
				return list[World.RandomRange(0, list.Count)];
			}
			return null;
		}

		/// <summary>
		/// Logs one tab-separated line per Normal feature: the name, the display name, the
		/// modifier's BaseFive or an empty string, the comma-joined mutex list, and the
		/// description.
		/// </summary>
		public void DebugPrint()
		{
			string text = string.Empty;
			foreach (string mLisNormalFeature in this.m_lisNormalFeatures)
			{
				NpcFeatureDef def = this.GetDef(mLisNormalFeature);
				string text2 = string.Empty;
				if (def.Mutex != null)
				{
					foreach (string item in def.Mutex)
					{
						if (string.IsNullOrEmpty(text2))
						{
							text2 = item;
						}
						else
						{
							text2 = text2 + "," + item;
						}
					}
				}
				text += $"{def.Name}\t{def.DisplayName}\t{((def.ModifierDef != null) ? def.ModifierDef.BaseFive : string.Empty)}\t{text2}\t{def.Desc}\n";
			}
			Debug.Log(text);
		}
	}
}
