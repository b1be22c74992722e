/*
 * Map grid directions numbered implicitly: Null is 0, Up through Left are 1–4, and the diagonals
 * are 5–8.
 */
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 地图坐标方向
    /// </summary>
    public enum g_emGridDir
    {
        Null = 0,
        Up,
        Right,
        Down,
        Left,
        LeftUp,
        LeftDown,
        RightUp,
        RightDown,
    }
}
