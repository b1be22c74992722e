namespace XiaWorld
{
/// <summary>
/// 植物状态
/// </summary>
public enum g_emPlantState
{
    Hide,//隐藏(未生长出)

    Growing,//生长中

    Riping,//成熟

    Riped,//完全成熟

    Wither,//枯萎

    HarvestedDie,//收获后死亡

    FireDie,//火烧死
    Grow = Growing,

    Curing = Riped,//此值及以下为存活

    Dying = Wither,

    stump = HarvestedDie,//树桩

    Destroied = FireDie,
}


}
