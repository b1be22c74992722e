namespace XiaWorld
{
/// <summary>
/// 境界等级
/// </summary>
public enum g_emGongStageLevel
{
    None = 0,
    
    Qi = 1,//引气入体
    Dan1 = 2,//筑基金丹 
    Dan2 = 3,//金丹入神
    God = 4,//飞升
    God2 = 5,//神通
}
}
