namespace XiaWorld
{
/// <summary>
/// 天气类型
/// </summary>
public enum g_emWeatherKind
{
	None = 0,
   
    //气候
	Rain = 1, //下雨
	Snow = 2, //下雪
	Hail = 3, //冰雹

	//风
	SandMist = 4,//沙尘
}
}
