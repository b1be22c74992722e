using UnityEngine;

namespace XiaWorld
{
/// <summary>
/// NPC流程决定
/// </summary>
    public enum g_emNpcRank
    {
        Normal = 0,//流民
        Worker = 1,//工人
        Disciple = 2,//门徒
        Joiner = 3, //入侵者
        None = -1,//不限
        Common = Normal,
        Profession = Disciple,
    }
}
