/*
 * Saved building state: a list of owner numbers, the values nP1 and fP1, and the production queue.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 建筑存档数据
    /// </summary>
    public class SL_Building
    {
        public List<int> Owners;
        public int nP1;
        public float fP1;
        //生产队列
        public List<BuildingProduce.BuildingProduceData> Produces;
    }
}
