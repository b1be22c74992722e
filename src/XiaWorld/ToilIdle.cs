/*
 * A timed wait, optionally with the npc knocked down and an animation playing. The constructor
 * fixes the duration: for a non-looping clip, or when noloop is set, the wait is stretched to at
 * least the clip length. That length is kept in aniL so OnStepToil can switch the npc back to Idle
 * once the clip has played. A down npc loses one Consciousness on entry and gets it back on leave,
 * so the two calls pair up.
 */
using Newtonsoft.Json;


namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilIdle:ToilBase
	{
		[JsonProperty]
		float keeptime;
		[JsonProperty]
		bool down;
		[JsonProperty]
		string desc;
		[JsonProperty]
		public string aniname;
		[JsonProperty]
		public float aniL;

		public ToilIdle() { }

		public ToilIdle(float t, bool d = false, string des = null,string ani=null,bool noloop=false,float anil=0.0f)
		{
			keeptime = t;
			down = d;
			desc = des;
			aniname = ani;
			aniL=anil;
			var naniData = NpcMgr.Instance.AniData.GetAnimationData(aniname);
			if (naniData != null && (naniData.loop == false||noloop))
			{
				aniL = naniData.length;
				if (keeptime<aniL)
				{
					// For example, t = 1 with a 2.5 second clip waits 2.5 seconds.
					keeptime = aniL;
				}
			}
			else
			{
				// A looping or unknown animation gives no natural end, so a zero duration is
				// asserted against.
				GException.G_Assert(keeptime!=0);
			}
		}

		public override string ToilAnimation
		{
			get
			{
				if (!string.IsNullOrEmpty(aniname))
				{
					return aniname;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		protected override void OnNpcStoryTrigger()
		{
			
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			if (down)
			{
				npc.PropertyMgr.BaseData.AddAddion(g_emNpcBasePropertyType.Consciousness, -1);
			}
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			
			if (aniL>0 && unit.keeptime>= aniL)
			{
				aniL = 0;
				npc.PlayAnimation("Idle");
			}
				// The progress bar shows only for waits longer than half a second, and not inside
				// the JobFree job.
				if (keeptime > 0.5f && Job.jobdef.Name != "JobFree")
				{
					SetProgress(unit.keeptime / keeptime);
				}
			
			// With keeptime zero the step does not finish on its own here.
			if (keeptime > 0 &&unit.keeptime >= keeptime)
			{
				unit.IsFinished = true;
				m_bDid = true;
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			if (down)
			{
				npc.PropertyMgr.BaseData.AddAddion(g_emNpcBasePropertyType.Consciousness, 1);
			}
		}

		public override string GetDesc()
		{
			if (!string.IsNullOrEmpty(desc))
			{
				return desc;
			}
			else
			{
				return string.Format(down ? TFMgr.Get("倒地") : TFMgr.Get("发呆"));
			}
		}

		public override string GetToilKey()
		{
			return "idle";
		}
	}
}
