namespace XiaWorld
{
    public enum g_emPlantKind
    {
        None = 0,
        HighPlant,  //高秆植物
        LowPlant,   //低矮植物
        Mine,       //矿石植物
        Object,     //物品型植物
    }
}
