namespace XiaWorld
{
    /// <summary>
    /// 建筑状态(BuildingThing按数值区间判断:6,7为工作中)
    /// </summary>
    public enum g_emBuildingState
    {
        Init = 0,           //初始
        Plan = 1,           //蓝图
        JustBuild = Plan,   //刚放置
        WaitMats = 2,       //等待建造材料
        Wait = WaitMats,
        WaitingMats = 3,    //缺乏建造材料
        WaitStuff = WaitingMats,
        WaitBuild = 4,      //等待建造
        Building = 5,       //建造中
        Used_Begin = Building, //此值及以下为不可使用
        Working = 6,        //正常工作
        Complete = Working,
        Stoped = 7,         //停止工作
        EndBuilded = 8,     //工作区间结束
        WaitMove = 9,       //等待被移动
        WaitMoveHere = 10,  //等待安装
        Moving = 11,        //移动中
        Exist = 12,         //存在(不在地上)
        Destroied = 13,     //被摧毁
    }
}
