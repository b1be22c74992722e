/*
 * Generic timed toil: it waits Duration and then calls, by reflection, a static method named by
 * act on the job's type, passing the toil and its success flag. With Duration zero it finishes on
 * enter. Its description and animation are the strings given at construction.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    
    public class ToilDo : ToilBase
    {
        /// <summary>
        /// Serialized so that the callback can read them from the toil it is passed.
        /// </summary>
        [JsonProperty]
        public ExParam P1;
        [JsonProperty]
        public ExParam P2;
        [JsonProperty]
        public ExParam P3;

        [JsonProperty]
        private string act;
        [JsonProperty]
        private float Duration;
        [JsonProperty]
        private string Desc;
        [JsonProperty]
        private string Ani;

        public ToilDo()
        {
        }

        /// <summary>
        /// A zero duration finishes on enter and a null animation means none is played; the
        /// description is returned as given.
        /// </summary>
        public ToilDo(string actname, float t = 0, string dec = null, string ani = null)
        {
            act = actname;
            Duration = t;
            Desc = dec;
            Ani = ani;
        }

        public override string ToilAnimation
        {
            get { return Ani; }
        }

        protected override void OnGetSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            data.sP1 = act;
        }

        /// <summary>
        /// act is also serialized directly; the copy in sP1 restores it on the SL_Toil path.
        /// </summary>
        protected override void OnLoadSaveData(XiaWorld.SaveLoad.SL_Toil data)
        {
            act = data.sP1;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // Zero duration completes the unit on entry as a success.
            if (Duration == 0)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // keeptime is the time the unit has run; reaching Duration counts as success.
            if (unit.keeptime >= Duration)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (!string.IsNullOrEmpty(act))
            {
                try
                {
                    // The method is looked up by name among the static members, public or not, of
                    // the job's runtime type, and gets this toil and m_bDid on success and on
                    // interrupt alike. Any failure, including no matching method, is caught and
                    // logged.
                    MethodInfo method = Job.GetType().GetMethod(act, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    method.Invoke(Job, new object[] { this, m_bDid });
                }
                catch (System.Exception E)
                {
                    KLog.Err(E.ToString());
                }
            }
        }
        public override string GetDesc()
        {
            return Desc;
        }
    }
}
