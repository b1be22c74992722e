/*
 * Practice behaviour kinds, implicitly numbered 1–3 after None = 0.
 */
using UnityEngine;

namespace XiaWorld
{
    public enum g_emPracticeBehaviourKind
    {
        None = 0,
        Practice,       // 收气-可以推动水平线
        Quiet,          // 悟道-可以推动感悟线
        Skill,          // 战技-可以推动战技

    }
}
