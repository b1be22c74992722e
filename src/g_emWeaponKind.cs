namespace XiaWorld
{
//武器类型定义
public enum g_emWeaponKind
{
        None,
        Sword,  //剑
        Spear,  //枪
        Glove,  //拳
        Bow,    //弓
        Double, //双持法宝
}
}
