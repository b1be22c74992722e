namespace XiaWorld
{
    /// <summary>
    /// 装备位
    /// </summary>
    public enum g_emEquipType
    {
        None = 0,
        Weapon = 1,     //武器
        AtkFabao = 2,   //攻击法宝
        Clothes = 3,    //衣服
        Hat = 4,        //帽子
        Trousers = 5,   //裤子
        Esoterica = 6,  //秘籍
        Fu1 = 7,        //符
        Fu2 = 8,
        Fu3 = 9,
        Max = 10,
        Pants = Max,    //身上装备位的结束

        Tool1 = 1000,   //工具位
        Tool7 = 1006,
        NeckORing = Tool7,
        ToolMax = 1007,
    }
}
