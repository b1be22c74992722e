namespace XiaWorld
{
/// <summary>
/// UI显示逻辑模式
/// </summary>
public enum g_emUILogicMode
{
    None = 0,
    Select = 1, //选择模式
    Command = 2, //指令模式
    Build = 3, //建造模式
    Area = 4, //区域模式
    IndividualCommand = 5,//单体命令模式
	MagicCommand = 6,			  // 魔法指令
}
}
