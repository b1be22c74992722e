/*
 * Removes the floor at a stored terrain key after a work time that shrinks as work efficiency
 * grows. The terrain is changed only in OnLeaveToil, and only if stepping reached the end.
 */
using KEngine;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ToilRemoveFloor : ToilBase
    {
		[JsonProperty]
		private int key;

		public ToilRemoveFloor()
        {
			
		}

		public ToilRemoveFloor(int k)
        {
			key = k;
        }

        public override string ToilAnimation
        {
            get
            {
                return "wakeng";
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
		{
			return;
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			// The duration is 24 divided by efficiency, so an efficiency of 2 gives 12 seconds.
			float num = 24f / npc.GetWorkEfficiency(Job);
			SetProgress(unit.keeptime / num);
			if (unit.keeptime >= num)
			{
				unit.IsFinished = true;
				m_bDid = true;
			}
			return;
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			// Leaving before the work finished keeps the floor.
			if (m_bDid)
			{
				npc.map.Terrain.RemoveTerrain(key);
			}
			return;
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("移除地板"));
		}

		public override string GetToilKey()
		{
			return "removefloor";
		}
	}
}
