/*
 * Per-NPC save data: the orientation Ang, integer fields for building, hand contents, bed and
 * Practice, plus equipment, need values and boredom values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// NPC存档数据
    /// </summary>
    public class SL_Npc
    {
        public Vector3 Ang;
        public int InBuilding;
        public int ItemInHand;
        public int NpcInHand;
        public int Bed;
        public int Practice;

        public SL_NpcEquip Equip;
        /// <summary>
        /// Needs starts empty. Funs has no initializer and stays null until something assigns it.
        /// </summary>
        public Dictionary<g_emNeedType, float> Needs = new Dictionary<g_emNeedType, float>();
        //娱乐项目 -> 厌倦值
        public Dictionary<string, float> Funs;
    }
}
