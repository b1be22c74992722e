namespace XiaWorld
{
    public enum g_emSelectMode
    {
        None = 0,

        Single,     //单点模式
        Line,       //连续“直线”模式
        Straight,        //直线模式
        Rect,            //矩形模式
        Ellipse,         //椭圆模式
        One = Single,    //单选
        //法术选择模式
        NoSelect = None,     //无需选择
        Thing = Single,      //选择物体
        OneObject = Single,  //单个目标
        Continue = Line,     //连续选择
    }
}
