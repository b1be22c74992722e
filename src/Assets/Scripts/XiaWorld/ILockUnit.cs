namespace XiaWorld
{
    /// <summary>
    /// 能锁定物体的单位（角色、命令……），以 ID 区分
    /// </summary>
    public interface ILockUnit
    {
        int ID { get; }
    }
}
