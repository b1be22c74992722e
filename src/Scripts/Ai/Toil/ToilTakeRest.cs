/*
 * Runs an NPC's sleep. Entry marks the NPC as sleeping, picks a random dream time, adopts a bed
 * from the building the NPC is in, sets moods about who shares that bed, and subscribes to the
 * sleep-disturbed event. Each step refills the Rest need at a rate set by the bed and checks
 * temperature, bad feng shui and dreams. Sleep ends when rest reaches 100, a nightmare strikes or
 * the school schedule calls the NPC up. Leaving undoes the entry state and unsubscribes. With
 * treat set, sleep continues past full rest while the NPC is unhealthy or below 0.7 health.
 */
using KEngine;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Modifier;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilTakeRest : ToilBase
	{
		/// <summary>
		/// The bed in use. It is not serialized but restored from the saved ID after loading, and
		/// it is null when the NPC sleeps without one.
		/// </summary>
		private BuildingThing SleepBuilding;
		[JsonProperty]
		private float dreamtime;
		[JsonProperty]
		private bool dream;
		/// <summary>
		/// Set by any disturbance; a normal finish at full rest adds the Sleep1 mood only if this
		/// stayed false.
		/// </summary>
		[JsonProperty]
		private bool isDisturbed;
		[JsonProperty]
		private bool treat;
		/// <summary>
		/// Accumulates dt so that the feng shui damage roll runs about once per second.
		/// </summary>
		private float damagecheck;

		public ToilTakeRest()
		{
		
		}

		public ToilTakeRest(bool treatrest = false)
		{
			treat = treatrest;
		}

        public override string ToilAnimation
        {
            get
            {
				if(npc.Race.RaceType == g_emNpcRaceType.Wisdom)
                {
					// Wisdom-race NPCs pick sleep001 with a 60% chance and sleep002 otherwise.
					if (World.RandomRate(0.6f))
                    {
						return "sleep001";
					}
					return "sleep002";
				}
				return "Sleep";
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
			if (SleepBuilding != null)
				data.nP1 = SleepBuilding.ID;
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
			SleepBuilding = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as BuildingThing;
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{


			Job.NeedCMD = false;
			npc.IsSleeping = true;
			dreamtime = World.RandomRange(30f, 100f);
			if (treat)
			{
				npc.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_TREATSLEEP, 1);
			}
			// A bed the NPC is already in is adopted only if no bed was restored from a save.
			if (npc.InBuilding != null && npc.InBuilding.def.Building.IsBed > 0 && SleepBuilding == null)
            {
				SleepBuilding = npc.InBuilding;
			}
			if (SleepBuilding != null)
            {
				// Result 0 marks the sleep as disturbed, while 2 and 3 add moods naming another
				// owner of the bed; other values add nothing.
				int dr = GameDefine.CanShareThisBed(SleepBuilding, npc);
				if(dr == 0) {					
					isDisturbed = true;
					npc.AddMood("SleepWithWhat", "");
				}
				if (dr == 2 || dr == 3)
				{
					Npc him = null;
					// The partner is the first entry of Owners that is not this NPC; codes 2 and 3
					// expect one to exist.
					foreach (var own in SleepBuilding.Owners)
                    {
						if(own != npc)
                        {
							him = own;
							break;
                        }
                    }
					if(dr == 2)
					    npc.AddMood("SleepWithSpouse", him.GetName());
					if (dr == 3)
						npc.AddMood("SleepWithLover", him.GetName());
				}
			}
			// The matching RemoveEvent in OnLeaveToil must take this same handler.
			EventMgr.Instance.RegisterEvent(g_emEvent.NpcSleepBeDisturbed, OnSleepBeDisturbed);
		}

		private void OnSleepBeDisturbed(Thing t, object[] objs)
        {
			// Only the sleeping NPC reacts, and only while it is in normal health.
			if (t != npc || npc.HealthState != NpcHealthState.Normal)
            {
				return;
            }
			npc.AddMood("Sleep3", "");
			isDisturbed = true;
        }

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			bool treating = false;
			if (treat)
			{
				// While unhealthy, treatment sleep cannot be interrupted. Once health is normal,
				// sleep still counts as treatment below 0.7 health but can be interrupted.
				if (npc.HealthState != NpcHealthState.Normal)
				{
					Job.CantInterruptJob = true;
					treating = true;
				}
				else
				{
					Job.CantInterruptJob = false;
					if ((double)npc.HealthValue < 0.7)
					{
						treating = true;
					}
				}
			}
			if (!treating)
			{
				// While treating, the progress bar keeps its last value.
				SetProgress(npc.Needs.GetNeedValue(g_emNeedType.Rest) / 100f);
			}
			// A bed that stops being valid ends sleep at once as done but disturbed. The bed is
			// then dropped, so OnLeaveToil also adds Sleep6.
			if (SleepBuilding != null && !SleepBuilding.IsValid)
			{
				isDisturbed = true;
				npc.AddMood("Sleep3", "");
				unit.IsFinished = true;
				m_bDid = true;
				SleepBuilding = null;
				return;
			}
			damagecheck += dt;
			// Once per second, at night in a room, the chance of harm is 0.0001 for Bad, 0.0002
			// for VeryBad and 0.0005 for Worst feng shui. Disciples take a random meridian injury
			// and others a heart damage.
			if ((double)damagecheck > 1.0)
			{
				damagecheck = 0;
				if(npc.AtRoom != null && World.Instance.IsNight())
                {
					float fc = 0;
					g_emFengshuiRank f = npc.AtRoom.FengShui;
					if (f == g_emFengshuiRank.Bad)
					{
						fc = 0.0001f;
					}
					if (f == g_emFengshuiRank.VeryBad)
					{
						fc = 0.0002f;
					}
					if (f == g_emFengshuiRank.Worst)
					{
						fc = 0.0005f;
					}
					if (fc > 0f)
					{
						if (World.RandomRate(fc))
						{
							if (npc.IsDisciple)
							{
								NpcBodyData.NpcDamage damage = npc.PropertyMgr.BodyData.RandomDamage(1f, "LingSpillsInjury", g_emBodyPartKind.Meridian);
								damage.From = TFMgr.Get("凶宅");
							}
							else
							{
								NpcBodyData.NpcDamage npcDamage = npc.PropertyMgr.BodyData.AddDamage("Heart", "Palpitation", 1f, true, false, 0f, 0f);
								npcDamage.From = TFMgr.Get("凶宅"); 
							}
						}
					}
				}
				
			}
			float num = 0.7f;
			// A bed's RestEffectiveness replaces the default 0.7 only when it is positive.
			if (SleepBuilding != null && (double)SleepBuilding.RestEffectiveness > 0.0)
			{
				num = SleepBuilding.RestEffectiveness;
			}
			float temperature = npc.map.GetTemperature(npc.Key);
			// Cold disturbs sleep only at 10 degrees below ComfyTMin, but heat disturbs it as soon
			// as the temperature passes ComfyTMax.
			if ((double)temperature < npc.GetProperty("ComfyTMin") - 10.0)
			{
				isDisturbed = true;
				npc.AddMood("Sleep4", "");
			}
			if ((double)temperature > npc.GetProperty("ComfyTMax"))
			{
				isDisturbed = true;
				npc.AddMood("Sleep5", "");
			}
			// Rest gain per step is 0.417 times effectiveness times dt times
			// FatigueRecoveryConstant; e.g. a 0.7 bed and a constant of 1 give about 0.29 per
			// second, roughly 343 seconds to gain 100.
			float num2 = npc.Needs.AddNeedValue(g_emNeedType.Rest, 0.417f * num * dt * npc.GetProperty("FatigueRecoveryConstant"));
			if (num2 >= 100f && !treating)
			{
				if (!isDisturbed)
				{
					npc.AddMood("Sleep1", "");
				}
				unit.IsFinished = true;
				m_bDid = true;
			}
			else
			{
				// Until the dream time is reached, or once the dream roll has run, only the
				// schedule check runs. A player's Wisdom-race NPC that is not being treated wakes
				// when the plan is set and not Sleep and rest is above 30.
				if (dream || !((double)unit.keeptime >= dreamtime))
				{
					if (npc.IsPlayerThing && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
					{
						g_emTimePlanning timePlanning = SchoolMgr.Instance.GetTimePlanning();
						if (!treating && timePlanning != g_emTimePlanning.Undefined && timePlanning != g_emTimePlanning.Sleep && num2 > 30f)
						{
							unit.IsFinished = true;
							m_bDid = true;
						}
						return;
					}
					return;
				}
				// The dream roll runs once. Nice dream and nightmare are rolled independently,
				// with chances raised by the school feng shui table, and a nightmare ends sleep
				// unless the NPC is being treated.
				dream = true;
				float del = 0f;
				float nmr = 0f;
				if (World.RandomRate(npc.GetProperty("NiceDreamHappenPercent") + del + GameDefine.SchoolFengShuiEffect[(int)SchoolMgr.Instance.FengShui][5]))
				{
					// A nice dream clears earlier disturbance, but a nightmare in the same roll
					// sets it again.
					isDisturbed = false;
					npc.AddMood("Sleep8", "");
				}
				if (World.RandomRate(npc.GetProperty("NightmareHappenPercent") + nmr + GameDefine.SchoolFengShuiEffect[(int)SchoolMgr.Instance.FengShui][4]))
				{
					isDisturbed = true;
					npc.AddMood("Sleep2", "");
					if (!treating)
					{
						unit.IsFinished = true;
						m_bDid = true;
					}
				}
				if (npc.IsPlayerThing && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					g_emTimePlanning timePlanning2 = SchoolMgr.Instance.GetTimePlanning();
					if (!treating && timePlanning2 != g_emTimePlanning.Undefined && timePlanning2 != g_emTimePlanning.Sleep && num2 > 30f)
					{
						unit.IsFinished = true;
						m_bDid = true;
					}
				}
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{

			// Clean-up runs whether the sleep finished or was interrupted.
			npc.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_TREATSLEEP);
			npc.IsSleeping = false;
			npc.JumpOutFromBuilding();
			EventMgr.Instance.RemoveEvent(g_emEvent.NpcSleepBeDisturbed, OnSleepBeDisturbed);
			// Sleeping without a bed or outside a room each adds its own mood on leaving, and an
			// interrupted sleep also adds Sleep3.
			if (SleepBuilding == null)
			{
				npc.AddMood("Sleep6", "");
				isDisturbed = true;
			}
			if (npc.AtRoom == null)
			{
				npc.AddMood("Sleep7", "");
				isDisturbed = true;
			}
			if (!m_bDid)
			{
				npc.AddMood("Sleep3", "");
			}
		}

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("睡觉"));
		}

        public override string GetToilKey()
		{
			return "sleep";
		}
    }
}
