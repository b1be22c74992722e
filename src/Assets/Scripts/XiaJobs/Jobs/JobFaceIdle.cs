/*
 * Holds the worker idle while facing another thing, for a set time with an optional description
 * and animation. The init arguments are read in order and saved. Only the facing target's ID is
 * kept, and it is looked up again on entry and on each step. The worker turns once on entry and
 * keeps turning every step only when Follow is set.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //面朝某人发呆（被施法、被治疗、被夺舍……），参数：面对的物体、时间、描述、动作、是否一直转向对方
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFaceIdle : JobBase
    {
        [JsonProperty]
        private int FaceID;

        [JsonProperty]
        private float Keep;

        [JsonProperty]
        private string Desc;

        [JsonProperty]
        private string Ani;

        [JsonProperty]
        private bool Follow;

        protected override void OnInit(params object[] objs)
        {
            Thing face = objs.Length > 0 ? objs[0] as Thing : null;
            FaceID = face != null ? face.ID : 0;
            // A missing or null second argument gives 10 seconds; a non-null value must be a boxed
            // float, or the unboxing cast throws.
            Keep = objs.Length > 1 && objs[1] != null ? (float)objs[1] : 10f;
            Desc = objs.Length > 2 ? objs[2] as string : null;
            Ani = objs.Length > 3 ? objs[3] as string : null;
            Follow = objs.Length > 4 && objs[4] is bool && (bool)objs[4];
            // Every instance is flagged as not interruptible, whatever arguments it was given.
            CantInterruptJob = true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            Thing face = ThingMgr.Instance.FindThingByID(FaceID);
            if (face != null && Worker.view != null)
                Worker.view.Face2Pos(face.ViewPos, false);
        }

        /// <summary>
        /// Each step the worker turns again toward the target, but only while Follow is set, a view
        /// exists and the target is still valid.
        /// </summary>
        protected override void OnStepJob(float dt, KStateQUnit unit)
        {
            if (!Follow || Worker.view == null)
                return;
            Thing face = ThingMgr.Instance.FindThingByID(FaceID);
            if (face != null && face.IsValid)
                Worker.view.Face2Pos(face.ViewPos, false);
        }

        protected override List<ToilBase> GetToilList()
        {
            return new List<ToilBase>()
            {
                new ToilIdle(Keep, false, Desc, Ani),
            };
        }

        public override string GetDesc()
        {
            return string.IsNullOrEmpty(Desc) ? base.GetDesc() : Desc;
        }
    }
}
