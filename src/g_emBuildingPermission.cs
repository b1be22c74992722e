namespace XiaWorld
{
    /// <summary>
    /// 建筑使用权限(与界面m_Permission的页序号对应)
    /// </summary>
    public enum g_emBuildingPermission
    {
        All = 0,    //所有人
    }
}
