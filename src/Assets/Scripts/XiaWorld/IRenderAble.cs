namespace XiaWorld
{
    /// <summary>
    /// 每帧需要刷新表现的对象
    /// </summary>
    public interface IRenderAble
    {
        void Render(float dt);
    }
}
