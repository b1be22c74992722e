/*
 * Defines TangMasteryDef entries (TangDefs root, List of Tang) and scores how well an Npc fits
 * one. GetLevel adds up five kinds of terms: each listed skill level minus 15 and each listed base
 * value minus 5, both clamped to ±5; a per-stage bonus parsed from GRank; the Npc's DaoHang
 * divided by the entry's DaoHang; and a flat 5 when the Npc's Gong has GongSkill. GetPowerDesc
 * turns the same terms into text, opening with the TangMasterPowerDesc entry for GetLevel's
 * result.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using UnityEngine;
using i32 = System.Int32;
using f32 = System.Single;
namespace XiaWorld
{
    public class TangMasteryDef
    {
        public static TangMasteryDef _Base = new TangMasteryDef()
        {
            _Init = true,
            DaoHang = 0,
        };
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;

        public string Desc;
        public string Icon;
        public string DisplayName;

        [XmlArrayItem("li")]
        public List<g_emNpcSkillType> Skills;
        [XmlArrayItem("li")]
        public List<g_emNpcBasePropertyType> FiveBases;
        public string GRank;
        /// <summary>
        /// Cache for GetGRank, filled on the first call and never refreshed, so later changes to
        /// GRank are not seen.
        /// </summary>
        [XmlIgnore]
        private int[] GRankA;
        public string GongSkill;
        public string AreaModifierWai;
        public string AreaModifierNei;
        public string Modifier;
        public f32 DaoHang = f32.MinValue;
        [XmlIgnore]
        public bool _Init = false;

        /// <summary>
        /// Splits GRank on commas into a five-slot array. Missing slots stay 0, an empty GRank
        /// gives all zeros, and at most five values fit. Example: "3,6" yields [3,6,0,0,0].
        /// </summary>
        public int[] GetGRank()
        {
            if (this.GRankA != null) return this.GRankA;
            this.GRankA = new int[5];
            if (!string.IsNullOrEmpty(this.GRank))
            {
                string[] sp = this.GRank.Split(',');
                for (int i = 0; i < sp.Length; i++)
                {
                    this.GRankA[i] = int.Parse(sp[i]);
                }
            }
            return GRankA;
        }

        public string GetPowerDesc(Npc npc)
        {
            // npc is dereferenced throughout, so a null npc is not accepted.
            string r = string.Format(TFMgr.Get("[color=#bf642f]分堂掌管能力：{0}[/color]\n"), GameDefine.GetValueByMap
            (GameDefine.TangMasterPowerDesc, this.GetLevel(npc)));
            if (this.Skills != null)
            {
                foreach (var item in this.Skills)
                {
                    // Same clamp as GetLevel: skill level 18 shows +3, and level 5 shows -5
                    // because -10 is clamped.
                    r += string.Format(TFMgr.Get("{0}加成：{1}\n"), GameDefine.GetSkillName(item, npc.IsDisciple),
                    GameUlt.GetPlusFlagString(Mathf.Clamp(npc.PropertyMgr.SkillData.GetSkillLevel(item) - 15, -5, 5), 0, 1));
                }
            }
            if (this.FiveBases != null)
            {
                foreach (var item in this.FiveBases)
                {
                    r += string.Format(TFMgr.Get("{0}加成：{1}\n"), GameDefine.GetBasePropertyName(item),
                    GameUlt.GetPlusFlagString(Mathf.Clamp(npc.PropertyMgr.BaseData.GetValue(item) - 5, -5, 5), 0, 1));
                }
            }
            if (!string.IsNullOrEmpty(this.GRank))
            {
                // Stage 0 adds nothing; stage n reads GRank slot n-1, so only stages 1 to 5 have
                // slots.
                var v5 = (i32)npc.PropertyMgr.Practice.GongStateLevel;
                if (v5 > 0)
                {
                    r += string.Format(TFMgr.Get("境界加成：{0}\n"), GameUlt.GetPlusFlagString(GetGRank()[v5 - 1], 0, 1));
                }
            }
            if (this.DaoHang > 0)
            {
                // Shown clamped to ±5, while GetLevel adds the ratio unclamped.
                r += string.Format(TFMgr.Get("道行加成：{0}\n"), GameUlt.GetPlusFlagString
                (Mathf.Clamp(npc.PropertyMgr.Practice.DaoHang / this.DaoHang, -5f, 5f), 0, 1));
            }
            if (!string.IsNullOrEmpty(this.GongSkill))
            {
                i32 v9 = 0;
                if (npc.PropertyMgr.Practice.Gong != null && npc.PropertyMgr.Practice.Gong.CheckSkill(this.GongSkill))
                {
                    v9 = 5;
                }
                r += string.Format(TFMgr.Get("功法加成：{0}\n"), GameUlt.GetPlusFlagString(v9, 0, 1));
            }
            return r;
        }

        /// <summary>
        /// Worked example: one skill at level 18 (+3), one base at 2 (-3), stage 2 with GRank "1,4"
        /// (+4), DaoHang 150 against 100 (+1.5) and the GongSkill present (+5) sum to 10.5, which
        /// the final cast truncates to 10.
        /// </summary>
        public i32 GetLevel(Npc npc)
        {
            // A float sum because the DaoHang ratio can be fractional.
            f32 r = 0f;
            if (this.Skills != null)
            {
                foreach (var item in this.Skills)
                {
                    r += Mathf.Clamp(npc.PropertyMgr.SkillData.GetSkillLevel(item) - 15, -5, 5);
                }
            }
            if (this.FiveBases != null)
            {
                foreach (var item in this.FiveBases)
                {
                    r += Mathf.Clamp(npc.PropertyMgr.BaseData.GetValue(item) - 5, -5, 5);
                }
            }
            if (!string.IsNullOrEmpty(this.GRank))
            {
                var v5 = (i32)npc.PropertyMgr.Practice.GongStateLevel;
                if (v5 > 0)
                {
                    r += GetGRank()[v5 - 1];
                }
            }
            // Only a positive DaoHang is used as the divisor, which also skips the float.MinValue
            // default.
            if (this.DaoHang > 0)
            {
                r += npc.PropertyMgr.Practice.DaoHang / this.DaoHang;
            }
            if (!string.IsNullOrEmpty(this.GongSkill))
            {
                if (npc.PropertyMgr.Practice.Gong != null && npc.PropertyMgr.Practice.Gong.CheckSkill(this.GongSkill))
                {
                    r += 5f;
                }
            }
            return (i32)r;
        }
    }
    [XmlRoot("TangDefs")]
    public class TangMasteryDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Tang")]
        public List<TangMasteryDef> Defs = new List<TangMasteryDef>();
    }
}
