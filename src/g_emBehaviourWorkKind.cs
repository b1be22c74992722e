namespace XiaWorld
{
    /// <summary>
    /// 工作类型(界面从OutFire循环到Max,存档与下拉框以整数保存)
    /// </summary>
    public enum g_emBehaviourWorkKind
    {
        None = 0,
        OutFire = 1,    //灭火
        Treat = 2,      //医疗
        Care,           //看护
        Xiulian,        //修炼
        Rest,           //休息
        Clean,          //清洁
        Cooking,        //烹饪
        Hunting,        //狩猎
        Plant,          //种植
        Mine,           //采矿
        Build,          //建造
        Smithing,       //锻造
        Handwork,       //手工
        Sew,            //缝制
        Cutoff,         //砍伐
        Carry,          //搬运
        Max = 17,
        Wall = Max,     //可指定为专职工作的边界
    }
}
