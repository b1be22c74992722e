/*
 * Locks a building work space for the npc, or unlocks it when Unlock is set, finishing inside
 * OnEnterToil. With no index given, the building's CheckWorkSpace picks one, and a result of -1
 * ends the step unsuccessfully. A taken lock is released by a Job.EventJobFinish handler when the
 * job ends, and that handler is added again after a load.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilLockWorkSpace : ToilBase
	{
		BuildingThing m_cBuilding;

		[JsonProperty]
		int lockspacekey = -1;
		[JsonProperty]
		bool Unlock;
		public ToilLockWorkSpace() { }

		public ToilLockWorkSpace(BuildingThing building,int index = -1, bool unlock = false)
		{
			m_cBuilding = building;
			Unlock = unlock;
			if (index != -1) 
			{
				lockspacekey = index;
			}
		}

		public override bool AlwaysSave { get { return true; } }

		protected override void OnGetSaveData(SaveLoad.SL_Toil data)
		{
			if (m_cBuilding != null)
			{
				data.nP1 = m_cBuilding.ID;
			}
		}

		protected override void OnAfterLoad(SaveLoad.SL_Toil data)
		{
			m_cBuilding = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as BuildingThing;

			if (State == g_emJobToilState.Runing || State == g_emJobToilState.Succeeded)
			{
				if (!Unlock)
				{
					Job.EventJobFinish += (job, state) =>
					{
						m_cBuilding.LockWorkSpace(npc, lockspacekey, true);
					};
				}
			}
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			if (m_cBuilding == null)
			{
				m_bDid = false;
				unit.IsFinished = true;
				return;
			}

			if (Unlock)
			{
				// Passing true as the third argument is the form this class uses for releasing,
				// the same form the job-finish handler uses.
				m_cBuilding.LockWorkSpace(npc, lockspacekey, true);
			}
			else 
			{
				if (lockspacekey == -1)
				{
					lockspacekey = m_cBuilding.CheckWorkSpace();
					if (GException.G_LogProcessError(lockspacekey != -1))
					{
						m_bDid = false;
						unit.IsFinished = true;
						return;
					}
				}
				m_cBuilding.LockWorkSpace(npc, lockspacekey);
				Job.EventJobFinish += (job, state) =>
				{
					m_cBuilding.LockWorkSpace(npc, lockspacekey, true);
				};
			}
			unit.IsFinished = true;
			m_bDid = true;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
		}

	}
}
