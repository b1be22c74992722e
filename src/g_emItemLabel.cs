namespace XiaWorld
{
    /// <summary>
    /// 物品类型
    /// </summary>
    public enum g_emItemLable
    {
        None = 0,

        Wood = 1,       //木材
        WoodBlock,      //木块
        Rock,           //石料
        RockBlock,      //石块
        Metal,          //金属
        Plant,          //植物
        PlantProduct,   //植物产物
        Ingredient,     //调料
        Meat,           //肉类
        Leather,        //皮
        Cloth,          //布料
        Bone,           //骨类
        Weapon,         //武器
        FightFabao,     //攻击法宝
        TreasureFabao,  //飞行法宝
        Hat,            //帽
        Clothes,        //衣服
        Trousers,       //裤子
        Food,           //吃的
        Drug,           //毒药
        Dan,            //丹药
        Spell,          //神符
        Tool,           //工具
        MetalBlock,     //金块
        Esoterica,      //功法
        LeftoverMaterial,//产生的杂料
        SpellPaper,      //层板纸
        LingStone,      //灵石
        Garbage,         //建筑垃圾(废料)
        SoulCrystal,     //神魂晶
        Other = 100,
        Any = -1,       //任意
    }
}
