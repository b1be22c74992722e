namespace XiaWorld
{
    /// <summary>
    ///  基础属性，算法在各自的类里面;
    ///  注意： 基础属性也会跟随Lerp(AI)而增加，属性可以随着年龄衰弱而降低
    /// </summary>
    public enum g_emNpcBasePropertyType
    {
        Perception = 0, 			// 感知力                此属性主要影响工匠流的效率
        Physique = 1,				// 体魄  			  此属性主要影响肉体流的效率
        Charisma = 2,				// 个体魅力			  此属性主要影响外交效率
        Intelligence = 3,			// 智力				  此属性主要影响修炼效率
        Luck = 4,					// 运气				  此属性主要影响战斗能力
        _FUNCTIONBEGIN = 5,			// 身体功能
        Pain = 6,				  //疼痛
        Consciousness = 7, //意识
        Meridian = 8,    //经脉
        Movement = 9,    //移动
        Operation = 10,   //操作
        Feeling = 11,    //感觉
        Count,						// 总数
        Agility = Luck,             // 基础属性的末位
    }
}
