/*
 * Aliases the None stage level under a named constant.
 */
namespace XiaWorld
{
    // 境界等级的中文名
    public static class GongStateLevel
    {
        public const g_emGongStageLevel 凡人 = g_emGongStageLevel.None;
    }
}
