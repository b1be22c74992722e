using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 生产工作类型
    /// </summary>
    public enum g_emProduceKind
    {
        None = 0,
        Cooking,    //烹饪
        Smithing,   //锻造
        Handwork,   //手工
        Sew = 4,    //缝制
        StoneWork,  //石工
        DrugProduct,//药剂
        CutWood,    //木工
        RefiningDan,//炼丹
        Sacrifice,//祭祀
    }
}
