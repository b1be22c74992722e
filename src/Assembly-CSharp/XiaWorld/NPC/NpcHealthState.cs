/*
 * Gives the normal health state a shorter name.
 */
namespace XiaWorld
{
    // 健康状态的简称
    public static class NpcHealthState
    {
        public const g_emNpcHealthState Normal = g_emNpcHealthState.Normal;
    }
}
