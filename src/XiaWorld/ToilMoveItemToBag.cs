/*
 * A single-call step that moves the item in the npc's hand into its bag and ends at once; the
 * building argument is not kept.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilMoveItemToBag : ToilBase
	{
		public ToilMoveItemToBag() { }

		public ToilMoveItemToBag(BuildingThing _building)
		{
			
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			npc.MoveItemInHand2Bag();
			unit.IsFinished = true;
			m_bDid = true;
		}
	}
}
