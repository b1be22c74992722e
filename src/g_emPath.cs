/*
 * Keeps the no-path result as a plain int constant, zero.
 */
namespace XiaWorld
{
    /// <summary>
    /// 寻路结果(Map.CheckPath返回到达的格子,None为无路可走)
    /// </summary>
    public static class g_emPath
    {
        public const int None = 0;
    }
}
