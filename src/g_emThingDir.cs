/*
 * Initial facing of a thing: None is 0, then Up, Right, Down and Left are 1–4.
 */
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 物品初始方向
    /// </summary>
    public enum g_emThingDir
    {
        None = 0,
        Up,
        Right,
        Down,
        Left
    }
}
