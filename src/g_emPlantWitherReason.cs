/*
 * Combinable bit flags for why a plant withers; Temperature, Blockage, Soil and Season are aliases
 * of Temp, Ling, Fertility and Sesson.
 */
namespace XiaWorld
{
    /// <summary>
    /// 植物凋零原因
    /// </summary>
    [System.Flags]
    public enum g_emPlantWitherReason
    {                         
        None = 0,
        Temp = 1 << 1, //温度
        Ling = 1 << 2, //灵气
        Fertility = 1 << 3, //肥沃会使植物
        Sesson = 1 << 4, //季节           
        Temperature = Temp,
        Blockage = Ling,
        Soil = Fertility,
        Season = Sesson,
    }
}
