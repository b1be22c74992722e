/*
 * Bit flags for what a magic may target and under which conditions; combine members with bitwise
 * OR and test them with AND.
 */
using UnityEngine;

namespace XiaWorld
{
    [System.Flags]
    public enum g_emMagicTarget
    {
        None = 0,
        /// <summary>
        /// Flags start at 1 &lt;&lt; 1, so the value 1 belongs to no member.
        /// </summary>
        Point                 = 1 << 1,  //鼠标指定点
        NoBuilding            = 1 << 2,
        InLight               = 1 << 3,
        PlayerThing           = 1 << 4,
        Item                  = 1 << 5,  //物品
        Npc                   = 1 << 6,  //NPC
        Building              = 1 << 7,  //建筑
        Plant                 = 1 << 8,  //植物
        Walkable              = 1 << 9,  //可通行
        PathFind              = 1 << 10,  //只能选择路径内的
        NoItem                = 1 << 11,  //物品
        NoPlant               = 1 << 12
    }
}
