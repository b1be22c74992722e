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
    }
}
