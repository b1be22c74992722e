/*
 * Grid walkability where Obstacle is 0 and Walkable is 1, so the default value is Obstacle.
 */
namespace XiaWorld
{
    public enum g_emWalkType
    {
        Obstacle = 0,//障碍
        Walkable = 1,//可通行
    }

}
