/*
 * Steps the actor in a straight line toward the world position of one grid key and marks the toil
 * done on arrival; the key is the only saved state.
 */
using KEngine;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilMoveTo : ToilBase
	{
		[JsonProperty]
		private int nextgrid;

		public ToilMoveTo()
		{
			
		}

		public ToilMoveTo(int key)
		{
			nextgrid = key;
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			// The actor must not be inside a building when the move starts.
			GException.G_Assert(GetActor().InBuilding == null);
			return;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			Npc actor = GetActor();
			Vector3 target = npc.world.Key2Position(nextgrid);

			// Speed is 5 units per second, and MoveTowards never passes the target.
			actor.SetPostion(Vector3.MoveTowards(actor.Pos, target, 5f * dt), false);
			// The arrival radius equals one step's length, e.g. dt 0.02 gives 0.1.
			bool arrived = Vector3.Distance(actor.Pos, target) < 5f * dt;
			if (arrived)
			{
				m_bDid = true;
				unit.IsFinished = true;
			}
			return;
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			return;
		}
	}
}
