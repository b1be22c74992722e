/*
 * NPC idle animation kinds, implicitly numbered upward from None = 0.
 */
using UnityEngine;

namespace XiaWorld
{
public enum g_emNpcAniIdleKind
{
    None = 0,
    Water,
    Fight,
    RH_Fight,
    DB_Fight,

    BOW_FIGHT,

}
}
