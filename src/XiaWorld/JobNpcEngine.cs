/*
 * Runs one NPC's job and its ordered list of behaviours. FindJob scans behaviours by ascending
 * Priority and returns the first job a behaviour's Check produces. BeginJob interrupts the current
 * job, registers the new one and subscribes OnEventCurJobFinish. That handler clears CurJob and,
 * for a child job, either interrupts the parent or makes it current again. BehaviouSetting keeps
 * each work kind's main priority, with its sign as the enabled flag. The NPC and the current job
 * are saved only by ID, and AfterLoad rebuilds the job chain from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobNpcEngine
	{
		/// <summary>
		/// 0 means no NPC. The Npc property looks the thing up in ThingMgr on every access.
		/// </summary>
		[JsonProperty]
		private int NpcID;

		/// <summary>
		/// Kept in step with CurJob by its setter: 0 when there is no job.
		/// </summary>
		[JsonProperty]
		public int CurJobID;

		/// <summary>
		/// The magnitude is the main priority and the sign is the enabled flag. For example, 3 is
		/// enabled and -3 is disabled; a value of 0 also counts as disabled.
		/// </summary>
		[JsonProperty]
		public Dictionary<g_emBehaviourWorkKind, int> BehaviouSetting = new Dictionary<g_emBehaviourWorkKind, int>();
		/// <summary>
		/// Banned work kinds, stored as ints.
		/// </summary>
		[JsonProperty]
		public List<int> BehaviouBan = new List<int>();

		/// <summary>
		/// Work kind raised to main priority 2, or None.
		/// </summary>
		[JsonProperty]
		public g_emBehaviourWorkKind VipWork { get; private set; }

		public JobNpcEngine(Npc npc)
		{
			Npc = npc;
		}

		public bool Inited;
		
		private JobBase _curjob;
		private List<BehaviourBase> m_lisBehaviours = new List<BehaviourBase>();

		public JobBase CurJob
		{
			get { return _curjob; }
			private set
			{
				_curjob = value;
				if (_curjob != null)
					CurJobID = _curjob.ID;
				else
					CurJobID = 0;
			}
		}

		public Npc Npc
		{
			get { return NpcID == 0 ? null : ThingMgr.Instance.FindThingByID(NpcID) as Npc; }
			set
			{
				if (value == null)
					NpcID = 0;
				else
					NpcID = value.ID;
			}
		}

		/// <summary>
		/// Returns false when kind is already the VIP. Otherwise it drops the old VIP (and Clean,
		/// if the old one was Carry) back to 3, then raises kind to 2 (Clean too for Carry) if
		/// BehaviouSetting knows it. An unknown kind or None still returns true but leaves VipWork
		/// at None.
		/// </summary>
		public bool SetVipWork(g_emBehaviourWorkKind kind)
		{
			if (VipWork == kind)
				return false;

			if (VipWork != g_emBehaviourWorkKind.None)
			{
				SetWorkMainPriority(VipWork, 3);
			}
			
			if (VipWork == g_emBehaviourWorkKind.Carry)
			{
				SetWorkMainPriority(g_emBehaviourWorkKind.Clean, 3);
			}

			if (BehaviouSetting.ContainsKey(kind) && kind != g_emBehaviourWorkKind.None)
			{
				SetWorkMainPriority(kind, 2);
				VipWork = kind;

				if (VipWork == g_emBehaviourWorkKind.Carry)
				{
					SetWorkMainPriority(g_emBehaviourWorkKind.Clean, 2);
				}
			}
			else
			{
				VipWork = g_emBehaviourWorkKind.None;
			}
			
			return true;
			
		}

		/// <summary>
		/// Writes v into BehaviouSetting with the old sign kept, so -3 with v=2 becomes -2 and
		/// stays disabled. The write sits inside the loop, so with no behaviours the setting is
		/// left unchanged.
		/// </summary>
		void SetWorkMainPriority(g_emBehaviourWorkKind kind,int v)
		{
			for (int i = 0; i < m_lisBehaviours.Count; i++)
			{
				if (m_lisBehaviours[i].BehaviourWorkKind == kind)
				{
					m_lisBehaviours[i].ChangeMainPriority(v);
				}

				int g = 1;
				if (BehaviouSetting.ContainsKey(kind))
				{
					if (BehaviouSetting[kind] < 0)
						g = -1;
				}

				BehaviouSetting[kind] = v * g;
			}
		}
		
		public void AfterLoad()
		{
			// Rebinds the saved job by ID, resubscribes the finish handler and restarts it with
			// LoadStart before walking up its parents.
			if (CurJobID > 0)
			{
				CurJob = JobMgr.Instance.FindJobByID(CurJobID);
				CurJob.EventJobFinish += OnEventCurJobFinish;
				CurJob.LoadStart(Npc);
				JobMgr.Instance.RegisterJob(CurJob);
				
				ParentAfterLoad(CurJob);
			}

			if (VipWork != g_emBehaviourWorkKind.None)
			{
				// Reaches behaviours only if they were added before this call.
				SetWorkMainPriority(VipWork, 2);
			}
		}

		public bool IsInJob(string name)
		{
			if (CurJob == null || CurJob.jobdef == null)
				return false;
			return CurJob.jobdef.Name == name;
		}

		/// <summary>
		/// Recurses up the parent chain. Each ancestor is re-registered and also subscribed to
		/// OnEventCurJobFinish.
		/// </summary>
		private void ParentAfterLoad(JobBase job)
		{
			if (job.ParentJobID > 0)
			{
				JobBase parent = JobMgr.Instance.FindJobByID(job.ParentJobID);
				parent.EventJobFinish += OnEventCurJobFinish;
				JobMgr.Instance.RegisterJob(parent);
				parent.LoadStart(Npc);
				ParentAfterLoad(parent);
			}
		}

		public void ClearBehaviour(bool clearjob = false)
		{
			if (clearjob)
			{
				if (CurJob != null)
					InterruptJob();
			}
			// BehaviouBan is not cleared here.
			m_lisBehaviours.Clear();
			BehaviouSetting.Clear();
		}

		public void AddBehaviour(BehaviourBase bh)
		{
			m_lisBehaviours.Add(bh);
			// The child priority is the behaviour's 1-based position in insertion order.
			bh.ChangeChildPriority(m_lisBehaviours.Count);

			// Outside loading, the behaviour's main priority overwrites the setting. While
			// loading, the saved setting's sign and the ban list are applied to the behaviour
			// instead.
			if(!WorldMgr.Instance.IsLoading)
				BehaviouSetting[bh.BehaviourWorkKind] = bh.MainPriority;
			if (WorldMgr.Instance.IsLoading)
			{
				if (BehaviouSetting.ContainsKey(bh.BehaviourWorkKind))
					bh.IsEnable = BehaviouSetting[bh.BehaviourWorkKind] > 0;

				if (BehaviouBan.Contains((int) bh.BehaviourWorkKind))
					bh.IsBan = true;
			}
		}

		public void ChangeBehaviourEnable(g_emBehaviourWorkKind kind, bool v = true)
		{
			// Unknown kinds and kinds already in the requested state are left as they are.
			// Otherwise the sign flips, for example 3 to -3 to disable.
			if(!BehaviouSetting.ContainsKey(kind))
				return;
			
			if (!v)
			{
				if (BehaviouSetting[kind] < 0)
					return;
			}

			if (v)
			{
				if (BehaviouSetting[kind] > 0)
					return;
			}

			BehaviouSetting[kind] *= -1;
			
			for(int i = 0; i < m_lisBehaviours.Count; i++)
			{
				if (m_lisBehaviours[i].BehaviourWorkKind == kind)
				{
					m_lisBehaviours[i].IsEnable = v;
				}
			}

			NpcMgr.Instance.CheckWorkFree();
		}

		public void ChangeBehaviourBan(g_emBehaviourWorkKind kind, bool v = true)
		{
			if (v)
			{
				if(!BehaviouBan.Contains((int)kind))
					BehaviouBan.Add((int)kind);
			}
			else
			{
				BehaviouBan.Remove((int)kind);
			}
			
			for(int i = 0; i < m_lisBehaviours.Count; i++)
			{
				if (m_lisBehaviours[i].BehaviourWorkKind == kind)
				{
					m_lisBehaviours[i].IsBan = v;
				}
			}

			NpcMgr.Instance.CheckWorkFree();
		}

		public bool CheckBehaviourEnable(g_emBehaviourWorkKind kind)
		{
			// Kinds with no setting count as enabled.
			if (!BehaviouSetting.ContainsKey(kind))
				return true;
			return BehaviouSetting[kind] > 0;
		}

		public bool CanInterruptJob()
		{
			if (CurJob != null)
				return CurJob.CanInterruptJob();
			return true;
		}

		public bool CheckBehaviourBan(g_emBehaviourWorkKind kind)
		{
			return BehaviouBan.Contains((int)kind);
		}

		public int EnableBehaviourCount()
		{
			int cd = 0;
			for (int i = 0; i < m_lisBehaviours.Count; i++)
			{
				// Banned behaviours are counted along with enabled ones.
				if (m_lisBehaviours[i].IsEnable || m_lisBehaviours[i].IsBan)
				{
					cd++;
				}
			}

			return cd;
		}

		public void BeginChildJob(JobBase job, JobBase parent = null)
		{
			// Without an explicit parent the current job becomes the parent. With none at all this
			// falls back to BeginJob. The parent is neither interrupted nor replaced in JobMgr.
			if (parent == null)
				parent = CurJob;
			if (parent == null)
			{
				BeginJob(job);
				return;
			}
			
			JobMgr.Instance.RegisterJob(job);
			CurJob = job;
			CurJob.SetParentJob(parent);
			CurJob.EventJobFinish += OnEventCurJobFinish;
			CurJob.Start(Npc);
		}
		
		public void BeginJobImmediately(JobBase job)
		{
			if (!Npc.CanDoAction)
				return;
			BeginJob(job);
		}
		
		public void BeginJob(JobBase job)
		{
			if (CurJob != null)
			{
				// If the current job refuses interruption, the new job is dropped without being
				// registered.
				if(CurJob.InterruptJob("BeginNew") == false)
					return;
			}
			JobMgr.Instance.RegisterJob(job);
			CurJob = job;
			CurJob.EventJobFinish += OnEventCurJobFinish;
			CurJob.Start(Npc);
		}

		void OnEventCurJobFinish(JobBase finishjob, g_emJobToilState state)
		{
			if (CurJob != null)
			{
				CurJob.EventJobFinish -= OnEventCurJobFinish;
				CurJob = null;
			}
			// The finished job is removed from JobMgr whether or not it was CurJob.
			JobMgr.Instance.RemoveJob(finishjob);

			if (finishjob.ParentJobID > 0)
			{
				// An interrupted child interrupts its parent. Any other end makes the parent
				// current again and resumes its animation: ParentAni if set, else the parent's
				// current toil animation.
				if (state == g_emJobToilState.Interrupt)
				{
					JobBase p = JobMgr.Instance.FindJobByID(finishjob.ParentJobID);
					if (p != null)
						p.InterruptJob("Interrupt", true);
				}
				else
				{
					CurJob = JobMgr.Instance.FindJobByID(finishjob.ParentJobID);
					if (!string.IsNullOrEmpty(finishjob.ParentAni))
						Npc.PlayAnimation(finishjob.ParentAni,true);
					else
						Npc.PlayAnimation(CurJob.GetCurToil().ToilAnimation,true);
				}
			}
		}

		public void Step(float dt)
		{
			if (CurJob != null)
			{
				try
				{
					CurJob.Step(dt);

					// CurJob is checked again because Step may run the finish handler, which nulls
					// CurJob or swaps in the parent.
					if (CurJob != null && CurJob.IsFinished)
					{
						CurJob = null;
					}
				}
				catch (Exception  e)
				{
					KLog.Err(e.ToString());
					// A throwing job is logged, force-interrupted and dropped, so the exception
					// does not reach the caller.
					if (CurJob != null)
					{
						CurJob.InterruptJob("Catch",false);
						CurJob = null;
					}
				}
			}
		}
		
		public void InterruptJob(string msg = "System",bool checkInterrupt = true)
		{
			if(CurJob!=null)
			{
				// Read before the call, since the call may run the finish handler and replace
				// CurJob. For a child job, CurJob is left to that handler.
				bool hasParent = CurJob.ParentJobID > 0;
				if(CurJob.InterruptJob(msg,checkInterrupt))
				{
					if(!hasParent)
						CurJob = null;
				}
			}
		}
		
		public void ClearJob()
		{
			InterruptJob("ClearJob",false);
			// Clears CurJob even when the job has a parent.
			CurJob = null;
		}

		private JobBase FindJob(bool tryfind = false)
		{
			if (!Npc.CanDoAction)
				return null;
			
			// Sorted ascending, so the lowest Priority is checked first.
			m_lisBehaviours.Sort((BehaviourBase a, BehaviourBase b) => a.Priority.CompareTo(b.Priority));

			float op = Npc.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Operation);
			float mo = Npc.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Movement);

			bool canMagic = true;
			if (Npc.Rank == g_emNpcRank.Disciple)
				canMagic = Npc.CanDoMagic();
			for (int i = 0; i < m_lisBehaviours.Count; i++)
			{
				BehaviourBase bh = m_lisBehaviours[i];
				// In try mode only behaviours ahead of the current job count. For example, with
				// BehavioursSort 5, priorities 5 and up are skipped.
				if (!bh.IsEnable || bh.IsBan || (tryfind && CurJob != null && bh.Priority >= CurJob.BehavioursSort))
					continue;
			
				if (!canMagic && bh.BehaviourKind == g_emBehaviourKind.Magic)
					continue;
				
				// Any health state other than None leaves only Need behaviours.
				if(Npc.HealthState != g_emNpcHealthState.None)
					if (bh.BehaviourKind != g_emBehaviourKind.Need)
						continue;
				
				if (bh.BehaviourKind != g_emBehaviourKind.Need && bh.BehaviourKind != g_emBehaviourKind.Free && bh.BehaviourKind != g_emBehaviourKind.Magic)
				{
					// Behaviours other than Need, Free and Magic require both Operation and
					// Movement to be above zero.
					if(op <= 0 || mo <= 0)
						continue;					
				}

				JobBase job = null;
				try
				{
					job = bh.Check(Npc);
				}catch(Exception  e)
				{
					KLog.Err(e.ToString());
					continue;
				}
				if (job != null)
				{
					// Tags the job with its source so that try mode can compare against it later.
					job.BehaviourWorkKind = bh.BehaviourWorkKind;
					job.BehavioursSort = bh.Priority;
					return job;
				}
			}

			return null; 
		}

		public JobBase TryFindJob()
		{
			// Returns a better-ranked candidate without starting it.
			JobBase job = (FindJob(true));
			if (job != null)
				return job;
			return null;
		}

		public bool FindAndStartJob()
		{
			JobBase job = (FindJob());
			if (job != null)
			{
				BeginJob(job);
				return true;
			}		
			return false;
		}
		
		public void Destroy()
		{
			InterruptJob("Destroy", false);
		}
	}
}
