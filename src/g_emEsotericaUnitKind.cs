namespace XiaWorld
{
    /// <summary>
    /// 秘籍效果单元类型
    /// </summary>
    public enum g_emEsotericaUnitKind
    {
        Property = 0,   //属性
        SkillExp,       //技能经验
        Flag,           //标记
        Dan,            //丹方
        Spell,          //符咒
        FiveBase,       //五行根基
        FightSkill,     //战斗技能
    }
}
