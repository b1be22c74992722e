/*
 * Names the statistics events passed to GameWatch.BuryingPoint, which writes each event's name and
 * its value to the log.
 */
namespace XiaWorld
{
    //埋点(统计)事件类型
    public enum BuryingPointType
    {
        StartNewGame,
        SchoolCreate,
        SchoolSuffix,
        SchoolPrestige,
        GameSchoolDestory,
        Up2Disciple,
        StartGasMeridianOrCoreFormation,
        BrokenNeck,
        Thunder,
        God,
        GodCount,
        GodHit,
        Esoterica,
        Magic,
        PaintCharm,
        Refining,
        Explore,
        Eat,
        Kill,
        Die,
    }
}
