/*
 * NPC body shapes, with None = 0 as the default value.
 */
using UnityEngine;

namespace XiaWorld
{
    public enum g_emNpcBodyType
    {
        None = 0,
        Normal = 1,     //. 普通
        Strong = 2,     //. 苗条
        Big = 3,        //. 肥胖
    }
}
