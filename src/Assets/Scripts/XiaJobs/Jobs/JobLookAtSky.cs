/*
 * A leisure job of looking at the sky, a room, a book or dancing. A healthy worker may first walk
 * to a random spot in the activity scope, then runs a ToilGetFun for one fun entry with the given
 * look type. GetDesc turns the look type into status text. Once the "Doing" toil has begun
 * indoors, it switches to a ceiling text, unless the type is ReadBook. OnToilBegin sets the
 * serialized doing flag when that toil starts.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JobLookAtSky : JobBase
    {
        /// <summary>
        /// looktype and doing are serialized. FunID is not, and OnInit resets it to 0.
        /// </summary>
        [JsonProperty]
        private g_emFunLookSkyType looktype;

        [JsonProperty]
        bool doing;

        public int FunID;

        public JobLookAtSky()
        {
        }

        /// <summary>
        /// objs[0] must be a g_emFunLookSkyType.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            this.doing = false;
            this.FunID = 0;
            this.looktype = (g_emFunLookSkyType)objs[0];
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> toils = new List<ToilBase>();
            // A positive FunID selects the fun entry; otherwise the command's WorkParam1, cast to
            // int, is used.
            FunBase lookfun = Worker.Fun.GetFunBase(FunID > 0?FunID:(int)CMD.WorkParam1);

            // Only Healthy workers try the walk; anyone else runs the fun toil where they stand.
            if (Worker.HealthState == g_emNpcHealthState.Healthy)
            {
                List<int> scope = Worker.map.GetActivityScope();
                // A random key from the activity scope is kept only if CheckKeyStayOK accepts it
                // and its squared distance from the worker is at most 400, that is 20 apart.
                int k = scope[World.RandomRange(0, scope.Count)];
                if (!Worker.CheckKeyStayOK(k))
                    k = 0;
                if (k != 0 && GridMgr.Inst.sqrDistance(k, Worker.Key) <= 400)
                {
                    // The goto toil is added only if a path exists; otherwise the fun toil starts
                    // in place.
                    if (Worker.map.CheckPath(Worker, k, g_emPathEndMode.OnPos, false, true) > 0)
                    {
                        var gotoToil = ToilGoto.GotoGrid(k, g_emPathEndMode.OnPos);
                        toils.Add(gotoToil);
                    }
                }
            }

            // The "Doing" flag is what OnToilBegin watches to switch GetDesc to the indoor text.
            var toil = new ToilGetFun(lookfun, this.looktype);
            toil.SetFlag("Doing");
            toils.Add(toil);

            return toils;
        }

        /// <summary>
        /// The indoor text needs all three conditions: the fun toil has begun, the worker is in a
        /// room, and the type is not ReadBook.
        /// </summary>
        public override string GetDesc()
        {
            //重载状态描述
            if (doing && this.Worker.AtRoom != null && looktype != g_emFunLookSkyType.ReadBook)
                return TFMgr.Get("看天花板");
            else
            {
                switch (looktype)
                {
                    case g_emFunLookSkyType.SunRise:
                        return TFMgr.Get("晨观日出");
                    case g_emFunLookSkyType.SunDown:
                        return TFMgr.Get("暮观日落");
                    case g_emFunLookSkyType.Moon:
                        return TFMgr.Get("赏月");
                    case g_emFunLookSkyType.Sky:
                        return TFMgr.Get("凝神望天");
                    case g_emFunLookSkyType.Star:
                        return TFMgr.Get("夜观星象");
                    case g_emFunLookSkyType.Cloud:
                        return TFMgr.Get("观云卷云舒");
                    case g_emFunLookSkyType.Rain:
                        return TFMgr.Get("听雨");
                    case g_emFunLookSkyType.Snow:
                        return TFMgr.Get("赏雪");
                    case g_emFunLookSkyType.Room:
                        return TFMgr.Get("随便看看");
                    case g_emFunLookSkyType.ReadBook:
                        return TFMgr.Get("读书品卷");
                    case g_emFunLookSkyType.Dance:
                        return TFMgr.Get("翩然起舞");
                }
            }

            // A look type not covered by the switch falls through to this default text.
            return TFMgr.Get("发呆");
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {

            }
        }

        protected override void OnToilBegin(ToilBase toil)
        {
            if (toil.Flag == "Doing")
            {
                doing = true;
            }
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {

        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }
    }
}
