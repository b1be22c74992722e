/*
 * Walks the worker to the command's grid. There it searches a valid plant standing on that grid
 * or, with no such plant, idles for 3 seconds. The command is finished when the job completes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //探索：走到指定地点，调查那里的东西
    [JsonObject(MemberSerialization.OptIn)]
    public class JobExplore : JobBase
    {
        protected override void OnInit(params object[] objs)
        {
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            int key = CMD.GridKey;
            list.Add(ToilGoto.GotoGrid(key, g_emPathEndMode.Touch).SetFogFind(false));
            // The plant is looked up when the list is built, so a plant that appears on that grid
            // later is not searched.
            PlantThing plant = Worker.map.Things.GetThingAtGrid(key, g_emThingType.Plant) as PlantThing;
            if (plant != null && plant.IsValid)
                list.Add(new ToilSeach(plant));
            else
                list.Add(new ToilIdle(3f, false, TFMgr.Get("探索"), "gain"));
            return list;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
                CMD.FinishCommand(false, false);
        }
    }
}
