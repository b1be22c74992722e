/*
 * Moves some or all of the stack the actor is holding into a target thing: a building's bag, a
 * space, or the ground. The target and an optional bag request are stored as IDs so the toil
 * serializes, and they are looked up again through ThingMgr when needed. The transfer happens as
 * soon as the toil is entered. Stepping only waits 0.2 seconds for the animation.
 */
using KEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilPutDown : ToilBase
	{
		[JsonProperty]
		private int Count;
		[JsonProperty]
		private int thingID;
		[JsonProperty]
		public int[] getdataID;
		public ToilPutDown()
		{
            
		}

        public ToilPutDown(int count = 0, Thing t = null, ThingsBag.GetingData gd = null)
        {
            Count = count;
            thingID = t.ID;
			gettingdata = gd;
        }

        /// <summary>
        /// Stores a request as {OwnerID, ID}. For example, {5, 3} resolves by finding thing 5 and
        /// asking its bag for request 3. If thing 5 no longer exists, the getter returns null.
        /// </summary>
        public ThingsBag.GetingData gettingdata
        {
            get
			{
				if (getdataID != null)
				{
					Thing thing = ThingMgr.Instance.FindThingByID(getdataID[0]);
					if (thing == null)
					{
						return null;
					}
					return thing.Bag.GetGetingData(getdataID[1]);
				}
				return null;
			}
			
            set {
				if (value == null)
				{
					getdataID = null;
				}
				else
				{
					getdataID = new int[2] { value.OwnerID, value.ID };
				}
			}
        }

        public override string ToilAnimation
        {
            get
            {
                return "gain";
            }
        }

        protected override bool OnCheckCondition()
        {
			// A target that has vanished does not fail the check. Only a target that still exists
			// but is invalid, or an invalid request, stops the toil.
			Thing TargetThing = ThingMgr.Instance.FindThingByID(thingID);
			if (TargetThing != null && !TargetThing.IsValid)
			{
				return false;
			}
			if (gettingdata != null && !gettingdata.IsVaild)
			{
				return false;
			}
			return true;
        }

        protected override void OnEnterToil(KStateQUnit unit)
		{
			Npc actor = GetActor();
			if (GException.G_LogProcessError(actor.ItemInHand != null))
			{
			}
			if (GException.G_LogProcessError(actor.ItemInHand.FreeCount >= Count))
			{
			}
			// A Count of zero means putting down everything free in the hand.
			if (Count == 0)
			{
				Count = actor.ItemInHand.FreeCount;
			}
			ItemThing newitem = actor.PutDownItem(Count);
			Thing TargetThing = ThingMgr.Instance.FindThingByID(thingID);
			// With no target left, the item falls at the actor's own cell.
			if (TargetThing == null)
			{
				actor.map.DropItem(newitem, actor.Key);
				return;
			}
            if (TargetThing.ThingType == g_emThingType.Building)
            {
				((BuildingThing)TargetThing).Bag.AddItem(newitem, gettingdata);
            }
			
			if (TargetThing.ThingType == g_emThingType.Space)
			{
				SpaceThing st = (SpaceThing)TargetThing;
				// A space that already holds a different def gets nothing. The item is dropped on
				// the floor instead, so different defs are not mixed.
				if (st.CurThing != null && st.CurThing.def != newitem.def)
				{
					actor.map.DropItem(newitem, actor.Key);
				}
				else
				{
					((SpaceThing)TargetThing).PutInThing(newitem);
				}
				
			}
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// Progress runs over 0.2 seconds, so a keeptime of 0.1 shows 0.5.
			SetProgress(unit.keeptime / 0.2f);
			if (unit.keeptime >= 0.2f)
			{
				unit.IsFinished = true;
				m_bDid = true;
				return;
			}
			return;
		}

		public override string GetDesc()
		{
            return TFMgr.Get("放下");
        }
	}
}
