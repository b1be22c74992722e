/*
 * A job placed on a thing, which characters look for, lock and finish. InitParam sets the def and
 * Init binds the owner, so InitParam must come first if the Delay and flags are to apply. The
 * owner is kept as an ID and found again on demand. IsValid and CheckCouldBeFind decide whether a
 * character may take the command: subclasses add their own rules through CheckRemoveAble and
 * CouldBeFind. FinishCommand marks the command done once, runs OnFinished and releases every lock.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    //放在物体上的命令：被角色找到、锁定、完成
    [JsonObject(MemberSerialization.OptIn)]
    public class Command : CommandBase
    {
        [JsonProperty] public int m_nOwnerID;
        /// <summary>
        /// Created by Init with one slot, so by default one character at a time can hold the
        /// command. CommandCarry replaces it with a larger lock.
        /// </summary>
        [JsonProperty] public LockTool m_cLock;
        [JsonProperty] public bool m_bFinished;
        [JsonProperty] public bool m_bValid = true;
        /// <summary>
        /// Set by FinishCommand when the finish came from debug or the command is OnlyWorkOn. It is
        /// not saved.
        /// </summary>
        public bool m_bDebugRemove;

        /// <summary>
        /// Runtime parameters. WorkParam0 is also reached through WorkParam. The default OnInit
        /// fills 1 to 3. Subclasses' CouldBeFind methods may overwrite them with things they found.
        /// </summary>
        public object WorkParam0;
        public object WorkParam1;
        public object WorkParam2;
        public object WorkParam3;

        //存档只存简单的参数；临时找到的物体不存，读档后再找
        [JsonProperty("WorkParam0")] private object SaveParam0 { get { return SaveAble(WorkParam0); } set { WorkParam0 = FixNumber(value); } }
        [JsonProperty("WorkParam1")] private object SaveParam1 { get { return SaveAble(WorkParam1); } set { WorkParam1 = FixNumber(value); } }
        [JsonProperty("WorkParam2")] private object SaveParam2 { get { return SaveAble(WorkParam2); } set { WorkParam2 = FixNumber(value); } }
        [JsonProperty("WorkParam3")] private object SaveParam3 { get { return SaveAble(WorkParam3); } set { WorkParam3 = FixNumber(value); } }

        [JsonProperty] public int Priority { get; set; }
        [JsonProperty] public bool OnlyWorkOn { get; set; }
        [JsonProperty] public bool DisCheckAct { get; set; }
        [JsonProperty] public bool ActDisable { get; set; }
        [JsonProperty] public string Icon { get; set; }
        [JsonProperty] public float CreateTime { get; protected set; }

        private Thing m_cOwner;

        public Command()
        {
        }

        public object WorkParam
        {
            get { return WorkParam0; }
            set { WorkParam0 = value; }
        }

        public Thing OwnerThing
        {
            get
            {
                // Looks the owner up again when nothing is cached or the cached thing's ID no
                // longer matches. An ID of 0 means no owner, and no lookup is made.
                if ((m_cOwner == null || m_cOwner.ID != m_nOwnerID) && m_nOwnerID != 0)
                    m_cOwner = ThingMgr.Instance.FindThingByID(m_nOwnerID);
                return m_cOwner;
            }
        }

        public virtual int GridKey
        {
            // With no owner this is key 0, so Pos also falls back to the position of key 0.
            get { return OwnerThing != null ? OwnerThing.Key : 0; }
        }

        public virtual int IconGridKey
        {
            get { return GridKey; }
        }

        public Vector3 Pos
        {
            get { return World.Instance.Key2Position(GridKey); }
        }

        public bool IsLocked
        {
            get { return m_cLock != null && m_cLock.IsLocked; }
        }

        public bool HaveLocked
        {
            get { return IsLocked; }
        }

        public void InitParam(CommandTypeDef d)
        {
            // Sets def before Init, so that Init can read the Delay parameter from it.
            def = d;
            OnlyWorkOn = d.GetParam<bool>("OnlyWorkOn", false);
            DisCheckAct = d.GetParam<bool>("DisCheckAct", false);
        }

        public void Init(Thing thing, params object[] objs)
        {
            m_cOwner = thing;
            m_nOwnerID = thing.ID;
            // A new lock with one slot replaces any old one, and both flags are reset, so calling
            // Init again starts the command fresh.
            m_cLock = new LockTool(1, this);
            m_bValid = true;
            m_bFinished = false;
            // With a Delay of 10 placed at world second 100, CreateTime is 110, and
            // CheckCouldBeFind hides the command until then.
            RefushCreateTime(def != null ? def.GetParam<float>("Delay", 0f) : 0f);
            // A null argument list becomes an empty array, so overrides can read objs.Length
            // without a null check.
            OnInit(objs ?? new object[0]);
        }

        //默认记下放置时给的参数（物体记其编号），依次放在 WorkParam1~3
        protected virtual void OnInit(params object[] objs)
        {
            // Only the first three arguments are kept, and WorkParam0 is left alone. For (tree,
            // 5), WorkParam1 gets the tree's ID and WorkParam2 gets 5.
            for (int i = 0; i < objs.Length && i < 3; i++)
            {
                object o = objs[i] is Thing ? (object)((Thing)objs[i]).ID : objs[i];
                if (i == 0) WorkParam1 = o;
                else if (i == 1) WorkParam2 = o;
                else WorkParam3 = o;
            }
        }

        public virtual void OnAfterLoad()
        {
        }

        public virtual void OnAfterLoad2()
        {
        }

        protected virtual void OnFinished(bool did)
        {
        }

        protected virtual bool CheckRemoveAble()
        {
            return false;
        }

        public bool IsValid()
        {
            // Checked in order: the command's own flags, then an owner that still exists and is
            // valid, and last the subclass rule.
            if (m_bFinished || !m_bValid)
                return false;
            Thing owner = OwnerThing;
            if (owner == null || !owner.IsValid)
                return false;
            return !CheckRemoveAble();
        }

        public bool CheckCouldBeFind(Npc npc)
        {
            if (npc == null || !IsValid() || ActDisable)
                return false;
            // A CreateTime of 0 means no wait. ClearCreateTime uses this to make a command
            // available at once.
            if (CreateTime > 0 && World.Instance.TolSecond < CreateTime)
                return false;
            return CouldBeFind(npc);
        }

        protected virtual bool CouldBeFind(Npc npc)
        {
            if (m_cLock == null)
                return true;
            // Findable while a lock slot is free, or when this character already holds one, so a
            // character can find its own command again.
            return m_cLock.FreeCount > 0 || m_cLock.IsLockedBy(npc);
        }

        public void UnLockAllByOwner(ILockUnit unit)
        {
            if (m_cLock != null)
                m_cLock.UnLockAllByOwner(unit);
        }

        public void FinishCommand(bool interrupt = false, bool debug = false)
        {
            // Repeated calls do nothing. The flags are set before OnFinished, so a finish started
            // again from inside it returns here.
            if (m_bFinished)
                return;
            m_bFinished = true;
            m_bValid = false;
            m_bDebugRemove = debug || OnlyWorkOn;
            // An exception from a subclass is logged, so the locks below are still released.
            try
            {
                // The argument is true when the command was not interrupted.
                OnFinished(!interrupt);
            }
            catch (System.Exception e)
            {
                KLog.Err(e.ToString());
            }
            if (m_cLock != null)
                m_cLock.UnLockAll();
        }

        //在被找到之前等待的时间
        public void RefushCreateTime(float delay)
        {
            // With no world, the delay alone is stored as an absolute time.
            CreateTime = World.Instance != null ? World.Instance.TolSecond + delay : delay;
        }

        public void ClearCreateTime()
        {
            CreateTime = 0;
        }

        //清掉角色已不再执行本命令时留下的锁
        public void DebugFix(Npc npc)
        {
            if (npc == null || m_cLock == null)
                return;
            JobBase job = npc.JobEngine != null ? npc.JobEngine.CurJob : null;
            // Releases this character's locks when it has no current job, or when its job is for
            // another command.
            if (job == null || job.CMD != this)
                m_cLock.UnLockAllByOwner(npc);
        }

        public void SetIcon(string icon = null)
        {
            // An explicit icon always wins. Otherwise the def's icon is used only if none is set
            // yet.
            if (!string.IsNullOrEmpty(icon))
                Icon = icon;
            else if (string.IsNullOrEmpty(Icon) && def != null)
                Icon = def.Icon;
        }

        public string GetDebugLog()
        {
            Thing owner = OwnerThing;
            return string.Format("{0} ID:{1} Owner:{2} Key:{3} Lock:{4}/{5} Valid:{6} Finished:{7}", CommandType, ID,
                owner != null ? owner.GetName() : "null", GridKey, m_cLock != null ? m_cLock.LockCount : 0,
                m_cLock != null ? m_cLock.ToltalCount : 0, IsValid(), m_bFinished);
        }

        private static object SaveAble(object o)
        {
            return o == null || o is string || o.GetType().IsPrimitive || o.GetType().IsEnum ? o : null;
        }

        //Json 把整数读成 long、小数读成 double，转回 int、float
        private static object FixNumber(object o)
        {
            // Json.NET reads integers into object as long and decimals as double. 5L becomes int
            // 5. A long outside the int range stays long.
            if (o is long && (long)o >= int.MinValue && (long)o <= int.MaxValue)
                return (int)(long)o;
            if (o is double)
                return (float)(double)o;
            return o;
        }
    }
}
