/*
 * Records a button press on a thing's panel. It keeps only IDs and values, so the command holds no
 * live object.
 */
namespace XiaWorld
{
    //物体面板上的按钮操作
    public class ReplayCommandThingBnt : ReplayCommand
    {
        public int ThingID;
        public int AreaID;
        public g_emSelectThingSort ThingSort;
        public int Index;
        public bool IsCommand;

        public ReplayCommandThingBnt(Thing thing, AreaBase area, g_emSelectThingSort sort, int index, bool iscommand)
        {
            // A missing thing or area is stored as ID 0.
            ThingID = thing != null ? thing.ID : 0;
            AreaID = area != null ? area.ID : 0;
            ThingSort = sort;
            Index = index;
            IsCommand = iscommand;
        }
    }
}
