namespace XiaWorld
{
public enum g_emNpcRaceType
{
    Animal = 0,  //动物
    Monster = 1,  //妖兽
    Wisdom = 2, //灵属
    Puppet = 3, //侍者
    Special = 4, //鬼王
    Natural = Animal, //自然生灵
    Dumb = Animal,    //不通灵智
}
}
