/*
 * Picks up part or all of an item. The constructor fixes a count, and entry may widen it by an
 * extra amount bounded by what is still free. Entry then splits that many off, hands them to the
 * actor and optionally moves them to the bag, after which a 0.2-second timer ends the toil. The
 * item reference is not serialized; it is found again by its ID after loading.
 */
using KEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilPickUp : ToilBase
	{
		[JsonProperty]
		private int pickcount;
		[JsonProperty]
		private int trypick;
		[JsonProperty]
		private bool bag;
		[JsonProperty]
		private bool ccmd;

		private ItemThing item;

		public ToilPickUp()
		{
			
		}

		/// <summary>
		/// A count of 0 means every unit free at construction time; _item is read here, so it must
		/// not be null.
		/// </summary>
		public ToilPickUp(ItemThing _item, int count = 0,int trymore = 0,bool tobag = false, bool notsplitcmd=false)
		{
			pickcount = count;
			if (pickcount == 0)
			{
				pickcount = _item.FreeCount;
			}
			item = _item;
			trypick = trymore;
			ccmd = notsplitcmd;
            bag = tobag;
        }

        public override string ToilAnimation
        {
            get
            {
                if (item != null && item.AtG)
                {
                    return "gain";
                }
                return null;
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
		{
			if (item != null)
				data.nP1 = item.ID;
		}

		protected override void OnAfterLoad(SL_Toil data)
        {
			item = ThingMgr.Instance.FindThingByID(data.nP1) as ItemThing;
			if (item == null)
			{
				KLog.Err("ToilPickUp OnAfterLoad");
			}
		}

		protected override void OnEnterToil(KStateQUnit unit)
        {
			npc.view.Face2Pos(item.ViewPos, false);
			if (trypick > 0)
			{
				// Caps the extra so the total stays within FreeCount, e.g. FreeCount 10, pickcount
				// 7 and trypick 5 give trypick 3 and pickcount 10; both fields are saved with the
				// new values.
				if (item.FreeCount - pickcount < trypick)
				{
					trypick = item.FreeCount - pickcount;
				}
				pickcount += trypick;
			}
			ItemThing newitem = item.Split(pickcount,!ccmd);
			GetActor().PickItem(newitem, false);
            if (bag)
            {
                GetActor().MoveItemInHand2Bag();
            }
        }

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// Progress runs from 0 to 1 over 0.2 seconds of keeptime.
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
            return TFMgr.Get("拾取");
        }

	}
}
