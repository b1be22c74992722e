/*
 * Moves an npc into one work space of a building, or out of it when jumpout is set. Going in,
 * OnEnterToil builds a nested ToilGoto to the space's position, locks the space and puts the npc
 * in the building. OnStepToil drives the nested goto, and GoToilFinish records its result,
 * releasing the space and jumping the npc out on failure. On success OnLeaveToil places and turns
 * the npc and may play a work animation. The building is saved by ID, while the nested goto is
 * serialized and rewired after a load.
 */
using Newtonsoft.Json;
using UnityEngine;



namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilJump2Building : ToilBase
	{
		BuildingThing m_cBuilding;
		[JsonProperty]
		int spaceindex;

		[JsonProperty]
		bool jumpout;

		[JsonProperty]
		ToilGoto Toil;

		g_emJobToilState finish;

		public ToilJump2Building() { }

		public ToilJump2Building(BuildingThing building, int index, bool jt = false)
		{
			m_cBuilding = building;
			spaceindex = index;
			jumpout = jt;
		}

		public override bool AlwaysSave { get { return true; } }
		
		/// <summary>
		/// The nested goto calls this when it ends; until then finish stays None, which keeps
		/// OnStepToil running.
		/// </summary>
		void GoToilFinish(ToilBase toil, g_emJobToilState state)
		{
			if (state != g_emJobToilState.Succeeded)
			{
				m_cBuilding.LockWorkSpace(npc, spaceindex, true);
				npc.JumpOutFromBuilding(false);
			}
			finish = state;
		}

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

			if (Toil != null)
			{
				Toil.Job = Job;
				Toil.npc = npc;

				Toil.FinishEvent += GoToilFinish;

				Toil.AfterLoad();
			}

			// After a load, the job-finish handler is added again for a toil that had already put
			// the npc into the building.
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
				
				Toil = ToilGoto.GotoPosition(m_cBuilding.GetWorkSpacePos(spaceindex),g_emPathEndMode.Immediately,null);
				Toil.FinishEvent += GoToilFinish;
				Toil.Job = Job;
				Toil.npc = npc;
				m_cBuilding.LockWorkSpace(npc, spaceindex, true);
				npc.JumpInBuilding(m_cBuilding, spaceindex, false);
				// If the whole job ends in any state other than Succeeded, the npc is taken out of
				// the building.
				Job.EventJobFinish += (job, state) =>
				{
					if (state != g_emJobToilState.Succeeded)
					{
						npc.JumpOutFromBuilding(false);
					}
				};
			}
			else
			{
				npc.JumpOutFromBuilding(false);
				m_bDid = true;
				unit.IsFinished = true;
			}

			
		}
		
		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			if (Toil != null)
			{
				Toil.Step(dt);
			}
			if (finish != g_emJobToilState.None)
			{
				// m_bDid records whether the goto succeeded; OnLeaveToil places the npc only when
				// it did.
				m_bDid = finish == g_emJobToilState.Succeeded;
				unit.IsFinished = true;
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			if (!jumpout)
			{
				if (m_bDid)
				{
					Vector3 pos = m_cBuilding.GetWorkSpacePos(spaceindex);
					npc.SetPostion(pos);
					
					float ang = m_cBuilding.GetWorkSpaceAng(spaceindex);
					// With a zero angle the npc faces the building's view position instead.
					if (ang != 0)
					{
						npc.view.Face2Pos(ang);
					}
					else
					{
						npc.view.Face2Pos(m_cBuilding.ViewPos, true);
					}

					if (!string.IsNullOrEmpty(m_cBuilding.def.Building.WorkAnimation))
					{
						string[] strAni = m_cBuilding.def.Building.WorkAnimation.Split(',');
						// WorkAnimation is a comma-separated list, and one entry is picked with
						// World.RandomRange over its length.
						npc.PlayAnimation(strAni[World.RandomRange(0, strAni.Length)]);
					}
				}
			}
		}

		public override string GetDesc()
		{
			return TFMgr.Get("进入建筑");
		}
	}
}
