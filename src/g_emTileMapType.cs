using UnityEngine;

namespace XiaWorld
{
    //地图Layer(图层)
public enum g_emTileMapType
{
	TerrainUnder = 0,  //地底层
	TerrainTop= 1,	   //地表层	

    FloorEdge = 2, //地板边缘
    Floor = 3,     //地板
    FloorSnow = 4, //地板降雪

    Area = 5,      //土地                      
    PlantBuildingEdge = 6, //建筑边缘                       
    PlantBuilding = 7, //植物和建筑层
    PlantBuildingTop = 8, //建筑顶层
    PlantBuildingRoof = 9, //建筑屋顶                        

    LightObs = 10,  //光障碍
	FogObs = 11,    //迷雾障碍
	MissileObs = 12,//魔法障碍
    Ling = 13,      //灵气

	SelectUI       = 14,
	BuildingUI     = 15,
	BuildingShowUI = 16,
	BuildingShow   = 17,
	PathObs = 18,
    FloorInfo = 19, //地板信息
}
}
