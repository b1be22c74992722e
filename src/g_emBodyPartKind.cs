namespace XiaWorld
{
    /// <summary>
    /// 身体部位类型
    /// </summary>
    public enum g_emBodyPartKind
    {
        None = 0,
        Any,        //任意
        Flesh,      //皮肉
        Bone,       //骨骼
        Organ,      //脏器
        Meridian,   //经脉
        Avc,        //窍穴
        Core,       //丹田
        Virtual,    //虚体
    }
}
