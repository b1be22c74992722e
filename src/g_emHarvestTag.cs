namespace XiaWorld
{
    public enum g_emHarvestTag
    {
        None = 0,   //无
        SquatCollection,//蹲采
        StandCollection,//站采
        Harvest,        //收割
        Cut,            //砍伐
        Dig,            //挖掘
        Slaughter,      //力畜
        Open,           //开采
    }
}
