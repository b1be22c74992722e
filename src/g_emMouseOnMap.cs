namespace XiaWorld
{
    public enum g_emMouseOnMap
    {
        //模拟鼠标按键模式
        OnMapClick = 0, // 在地图上按一下
        OnMapDragBegin = 1, // 在地图上按下开始拖动
        OnMapDraging = 2,   // 在地图上按下拖动中
        OnMapDragEnd = 3,   // 在地图上按下拖动结束
    }
}
