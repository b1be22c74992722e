/*
 * Loads job definitions from the mod XML and creates jobs by name through reflection. It also
 * keeps a registry of the jobs in progress, keyed by ID, which is written to and restored from the
 * save. Init must run first, because it sets the static Instance and fills the definition map that
 * CreateJob reads. CreateJob hands out IDs from a counter but does not register the job, so
 * callers add it with RegisterJob and drop it with RemoveJob. Load raises the counter past every
 * restored ID, so new jobs never reuse a saved ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    //工作管理：按名字创建工作，登记进行中的工作，按ID查找，并随存档保存
    public class JobMgr : IManagerModule
    {
        public static JobMgr Instance { get; private set; }

        /// <summary>
        /// Second accessor for the same singleton; it is null before Init and after Destroy.
        /// </summary>
        public static JobMgr Inst
        {
            get { return Instance; }
        }

        /// <summary>
        /// Definitions keyed by JobDef.Name; a later def with the same name replaces the earlier
        /// one.
        /// </summary>
        private Dictionary<string, JobDef> m_mapDefs = new Dictionary<string, JobDef>();
        /// <summary>
        /// Registered jobs in progress; only RegisterJob, RemoveJob and Load change it.
        /// </summary>
        private Dictionary<int, JobBase> m_mapJobs = new Dictionary<int, JobBase>();
        /// <summary>
        /// Last ID handed out. IDs start at 1 because of the pre-increment, so 0 can stand for "no
        /// job".
        /// </summary>
        private int m_nJobID;

        public override void Init()
        {
            Instance = this;
            ModsMgr.Instance.LoadXmlDefs<JobDefs>("Settings/JobDef", (defs, flag) =>
            {
                foreach (JobDef def in defs.Defs)
                {
                    m_mapDefs[def.Name] = def;
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/JobDef", m_mapDefs);
            KLog.Log(KLogLevel.Load, "Load JobDef Count:" + m_mapDefs.Count);
        }

        public JobDef GetDef(string name)
        {
            JobDef def;
            // Returns null for an unknown name; a null name throws, as TryGetValue does for null
            // keys.
            m_mapDefs.TryGetValue(name, out def);
            return def;
        }

        //工作类为定义的DriverClass，没有定义时就是名字本身(命名空间XiaWorld)
        public JobBase CreateJob(string name, Command cmd = null, params object[] objs)
        {
            JobDef def = GetDef(name);
            // For example, "JobCarry" with no DriverClass resolves to the type XiaWorld.JobCarry,
            // looked up in this assembly only.
            string cls = def != null && !string.IsNullOrEmpty(def.DriverClass) ? def.DriverClass : name;
            Type type = typeof(JobMgr).Assembly.GetType("XiaWorld." + cls);
            GException.G_Assert(type != null && typeof(JobBase).IsAssignableFrom(type), "Job class:" + cls);
            JobBase job = (JobBase)Activator.CreateInstance(type);
            // The ID is assigned before Init, so OnInit can already use it.
            job.ID = ++m_nJobID;
            job.Init(def, cmd, objs);
            return job;
        }

        public void RegisterJob(JobBase job)
        {
            m_mapJobs[job.ID] = job;
        }

        public void RemoveJob(JobBase job)
        {
            m_mapJobs.Remove(job.ID);
        }

        public JobBase FindJobByID(int id)
        {
            JobBase job;
            m_mapJobs.TryGetValue(id, out job);
            return job;
        }

        public override void Save(SL_GAME data)
        {
            // Stores a copy of the map, so later registrations do not change the saved set.
            data.Jobs = new Dictionary<int, JobBase>(m_mapJobs);
        }

        public override IEnumerator Load(SL_GAME data)
        {
            // The ID counter is not reset here; it is only raised below.
            m_mapJobs.Clear();
            if (data.Jobs != null)
            {
                foreach (KeyValuePair<int, JobBase> kv in data.Jobs)
                {
                    m_mapJobs[kv.Key] = kv.Value;
                    // With saved keys 3 and 7, m_nJobID becomes 7, and the next CreateJob gives 8.
                    m_nJobID = Math.Max(m_nJobID, kv.Key);
                }
            }
            yield break;
        }

        public override void Destroy()
        {
            m_mapJobs.Clear();
            Instance = null;
        }
    }
}
