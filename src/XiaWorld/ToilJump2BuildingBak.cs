/*
 * Puts an npc into a building work space, or takes it out with jumpout, entirely inside
 * OnEnterToil; the step and leave hooks do nothing. Going in happens only when the building
 * reports the space valid; otherwise the step ends with m_bDid false. A job-finish handler takes
 * the npc out again if the job does not succeed, and it is added again after a load.
 */
using Newtonsoft.Json;



namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilJump2BuildingBak : ToilBase
	{
		BuildingThing m_cBuilding;
		[JsonProperty]
		int spaceindex;

		[JsonProperty]
		bool jumpout;

		public ToilJump2BuildingBak() { }

		public ToilJump2BuildingBak(BuildingThing building, int index,bool jt= false)
		{
			m_cBuilding = building;
			spaceindex = index;
			jumpout = jt;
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
				if (!jumpout && m_bDid)
				{
					Job.EventJobFinish += (job, state) =>
					{
						if (state != g_emJobToilState.Succeeded)
						{
							npc.JumpOutFromBuilding(false);
						}
					};
				}
			}
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			if (!jumpout)
			{
				if (m_cBuilding.CheckWorkSpaceVaild(spaceindex))
				{
					npc.JumpInBuilding(m_cBuilding, spaceindex, true);
					Job.EventJobFinish += (job, state) =>
					{
						if (state != g_emJobToilState.Succeeded)
						{
							npc.JumpOutFromBuilding(false);
						}
					};
					m_bDid = true;
				}
			}
			else
			{
				npc.JumpOutFromBuilding(false);
				m_bDid = true;
			}
			// The step ends in the entry call whether or not the jump happened.
			unit.IsFinished = true;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{

			
		}


	}
}
