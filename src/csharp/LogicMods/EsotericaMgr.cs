/*
 * Data types for esoterica: a learning requirement, a template that turns its unit kind into
 * effect text, and an instance record with per-NPC experience. EsotericaData.Desc reads the
 * description through EsotericaMgr from the template named by TID.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
	public class EsotericLearnData
	{
		public string Id;
		public int NeedExp;
	}
	public class EsotericaTemplateData : EsoteriacDef
	{
		/// <summary>
		/// Indexed by level 0 to 3; any other level throws KeyNotFoundException for the Property
		/// and SkillExp texts.
		/// </summary>
		static Dictionary<int, string> ValueDesc = new Dictionary<int, string>(){
			{0,TFMgr.Get("少量的")},{1,TFMgr.Get("较多的")},{2,TFMgr.Get("大量的")},{3,TFMgr.Get("巨量的")}
		};
		public g_emEsotericaUnitKind Kind;
		public string PName;
		public List<float> Values;
		public bool IsAddv;
		public string[] MidNames;

		/// <summary>
		/// The level is clamped to the last entry, so level 5 with 3 values reads Values[2]. A null
		/// list gives 0, and an empty list indexes -1 and throws.
		/// </summary>
		public float GetValue(int level)
		{
			if(Values == null)
				return 0;
			return Values[Mathf.Min(Values.Count-1,level)];
		}

		public override bool IsSysEsoteriac => false;
		/// <summary>
		/// PName must be a valid enum name for SkillExp and FiveBase, or Enum.Parse throws.
		/// FiveBase shows data.Value with one decimal, and any kind not handled falls back to Desc.
		/// </summary>
		public override string GetEffectDesc(EsotericaData data,Npc npc = null)
		{
			int level = data.LvL;
			float v = data.Value;

			if(Kind == g_emEsotericaUnitKind.Property)
			{
				var def = PropertyMgr.Instance.GetDef(PName);
				return string.Format("{0}{1}",ValueDesc[level],string.IsNullOrEmpty(Desc) ? def.DisplayName : Desc);
			}
			else if(Kind == g_emEsotericaUnitKind.SkillExp)
			{
				var t =(g_emNpcSkillType)Enum.Parse(typeof(g_emNpcSkillType),PName);
				return string.Format(TFMgr.Get("{0}{1}经验"),ValueDesc[level],GameDefine.GetSkillName(t,true));
			}
			else if(Kind == g_emEsotericaUnitKind.Flag)
				return Desc;
			else if(Kind == g_emEsotericaUnitKind.Dan)
				return string.Format(TFMgr.Get("获得配方：{0}"),Desc);
			else if(Kind == g_emEsotericaUnitKind.Spell)
				return string.Format(TFMgr.Get("习得符咒：{0}"),Desc);
			else if(Kind == g_emEsotericaUnitKind.FiveBase)
			{
				var t =(g_emNpcBasePropertyType)Enum.Parse(typeof(g_emNpcBasePropertyType),PName);
				return string.Format(TFMgr.Get("{0:F1}点{1}"),v,GameDefine.GetBasePropertyName(t));
			}
			else if(Kind == g_emEsotericaUnitKind.FightSkill)
			{
				return TFMgr.Get("(技能)") + XiaWorld.Fight.FightDefine.GetSkillDesc(data.SValue,npc);
			}
			return Desc;
		}
	}

	public class EsotericaData
	{
		public string Name;
		public string DisplayName ;
		public g_emGongStageLevel GLevel = g_emGongStageLevel.Qi;
		public g_emEsotericaType Type;
		public int Difficulty = 1;
		public g_emElementKind Element;
		public int Exp;
		public string TID;
		public string SValue;
		public float Value;
		public int LvL;

		//npc:exp
		public Dictionary<int , float> NpcExp;
		public bool Learned;
		public bool IsSys;
		/// <summary>
		/// Read from the template on every access, so it is left out of JSON.
		/// </summary>
		[JsonIgnore]
		public string Desc
		{
			get
			{
				if(!string.IsNullOrEmpty(TID))
				{
					var dat = EsotericaMgr.Instance.GetEsotericaTemplate(TID);
					return dat.Desc;
				}
				return null;
			}
		}
		/// <summary>
		/// Adds exp to the NPC's running total and returns the new total, so 3 and then 2 gives 5.
		/// </summary>
		public float NpcLearnIt(int npcid,float exp)
		{
			if(NpcExp  == null)
				NpcExp = new Dictionary<int, float>();
			if(!NpcExp.ContainsKey(npcid))
			{
				NpcExp[npcid] = exp;
			}else
				NpcExp[npcid] += exp;

			return NpcExp[npcid];
		}

		/// <summary>
		/// Gives 0 for NPCs with no record.
		/// </summary>
		public float GetNpcExp(int npcid)
		{
			if(NpcExp == null)
				return 0;
			float res = 0;
			NpcExp.TryGetValue(npcid,out res);
			return res;
		}
	}
}
