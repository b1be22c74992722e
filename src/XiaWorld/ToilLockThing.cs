/*
 * Reserves a count of a thing for the acting npc, or releases a count when Unlock is set, and
 * always finishes inside OnEnterToil. A lock is tied to the job: a Job.EventJobFinish handler
 * releases everything the actor holds on the thing however the job ends. After a load that handler
 * is added again if the lock had been taken. Only the thing's ID is kept, and the thing is looked
 * up whenever it is needed.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilLockThing : ToilBase
	{
		[JsonProperty]
		int thingID;
		[JsonProperty]
		int Count;
		[JsonProperty]
		bool Unlock;
		[JsonProperty]
		object Param;


		public ToilLockThing() { }

		public ToilLockThing(Thing item, int count, bool unlock = false,object param=null)
		{
			thingID = item.ID;
			Count = count;
			// A count of zero means the thing's free count at construction time.
			if (Count == 0)
			{
				Count = item.Lock.FreeCount;
			}
			Unlock = unlock;
			Param = param;
		}

		public ToilLockThing(int itemID, int count, bool unlock = false, object param = null)
		{
			thingID = itemID;
			Thing item = ThingMgr.Instance.FindThingByID(thingID);
			Count = count;
			if (Count == 0)
			{
				Count = item.Lock.FreeCount;
			}
			Unlock = unlock;
			Param = param;
		}

		public override bool AlwaysSave { get { return true; } }

		protected override void OnAfterLoad(SaveLoad.SL_Toil data)
		{
			if (State == g_emJobToilState.Runing || State == g_emJobToilState.Succeeded)
			{
				if (!Unlock)
				{
					Thing t = ThingMgr.Instance.FindThingByID(thingID);
					if (t != null)
					{
						Job.EventJobFinish += (job, state) =>
						{
							t.Lock.UnLockAllByOwner(GetActor());
						};
					}
				}
			}
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			Thing t = ThingMgr.Instance.FindThingByID(thingID);
			if (t == null)
			{
				// A thing that no longer exists ends the step unsuccessfully.
				m_bDid = false;
				unit.IsFinished = true;
				return;
			}
			if (Unlock)
			{
				t.Lock.UnLock(GetActor(), Count);
			}
			else
			{
				t.Lock.Lock(GetActor(), Count);

				if (t.ThingType == g_emThingType.Space)
				{
					SpaceThing spt = t as SpaceThing;
					// A space with no locked def takes the def passed as Param. Its lockable total
					// becomes the smaller of the two MaxStack values, so 50 and 30 give 30.
					if (spt.LockThingDef == null)
					{
						spt.LockThingDef = (ThingDef)Param;
						spt.Lock.ChangeTotalCount(Mathf.Min(spt.def.MaxStack, spt.LockThingDef.MaxStack), true);
					}
				}
				
				Job.EventJobFinish += (job, state) =>
				{					
					t.Lock.UnLockAllByOwner(GetActor());
				};
			}
			unit.IsFinished = true;
			m_bDid = true;
		}
	}
}
