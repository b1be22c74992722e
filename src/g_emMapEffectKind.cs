namespace XiaWorld
{
public enum g_emMapEffectKind
{
    Light = 0,                 //明亮
    Tempture = 1,              //温度
    Ling = 2,                  //灵脉
    LingAddion = 3,            //环境灵气.灵机
    Fertility = 4,             //肥沃
    Beauty = 5,                //环境（美丽）

    MoveLock = 6,              //土地移动锁，
    Jin = 7,                      //五行影响
    Mu = 8,
    Shui = 9,
    Huo = 10,
    Tu = 11,

    Chaos = 12,                //混沌
    Ganling = Jin,             //感灵:五行影响的起始
}
}
