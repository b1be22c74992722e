/*
 * NPC animation kinds: Idle is 0 and Move follows as 1.
 */
using UnityEngine;

namespace XiaWorld
{
    public enum g_emNpcAniKind
    {
        Idle = 0,
        Move,

    }
}
