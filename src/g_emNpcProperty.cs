namespace XiaWorld
{
    /// <summary>
    /// 代码中直接读取的NPC属性名(PropertyDef中的名字)
    /// </summary>
    public enum g_emNpcProperty
    {
        IntelligenceSkillEXPConstant, //智力对技能经验的加成
    }
}
