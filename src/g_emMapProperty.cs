using UnityEngine;

namespace XiaWorld
{ 
/// <summary>
/// 地图属性类型
/// </summary>
public enum g_emMapProperty
{
    None = 0,

    IntensityOfFire = 1,//火势强度

    LightAddP,//光照强度
    TempAddV,//温度
    FertilityAddP,//肥沃度
    LingAddtionAddV,//灵机

    JinAddP,
    MuAddP,
    ShuiAddP,
    HuoAddP,
    TuAddP,

    LoveRate,   //度化修正系数
    NoneBroken, //混沌修正 
    JinBroken,  //混沌修正
    MuBroken,   //混沌修正
    ShuiBroken, //混沌修正
    HuoBroken,  //混沌修正
    TuBroken,   //混沌修正
    ChaosBroken,//混沌修正

    EnvironmentDiseaseAddP, //环境疾病增加概率
}
}
