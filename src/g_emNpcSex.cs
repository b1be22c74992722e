namespace XiaWorld
{
/// <summary>
/// 性别
/// </summary>
public enum g_emNpcSex
{
    None = 0,
    Male = 1,
    Female = 2,
}
}
