/*
 * Records a change to a building's production queue: the building ID, the queue position, and
 * whether the change was a removal.
 */
namespace XiaWorld
{
    //建筑生产队列的改动
    public class ReplayCommandBuildingProduce : ReplayCommand
    {
        public int BuildingID;
        public int Index;
        public bool Remove;

        public ReplayCommandBuildingProduce(int buildingid, int index, bool remove)
        {
            BuildingID = buildingid;
            Index = index;
            Remove = remove;
        }
    }
}
