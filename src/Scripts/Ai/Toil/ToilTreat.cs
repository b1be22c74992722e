/*
 * Treats one damage on a patient with a drug. Entry faces the job command's owner and falls back
 * to the item in hand when no drug was given. Stepping waits 24 divided by efficiency times
 * TreatSpeed. Leaving consumes one unit of the drug and rolls TreatSuccessChance: success applies
 * the drug's treatment, while failure may worsen the damage. Leaving also grants Medicine
 * experience. The drug, the patient and the damage are saved as three IDs.
 */
using KEngine;
using Newtonsoft.Json;
using System;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class ToilTreat : ToilBase
	{
		private ItemThing drug;
		private NpcBodyData.NpcDamage damage;

		public ToilTreat()
		{
			
		}
		
		public ToilTreat(NpcBodyData.NpcDamage d, ItemThing drugitem = null)
        {
			damage = d;
			drug = drugitem;
        }

        public override string ToilAnimation
        {
            get
            {
				return "assemble";
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
			if (drug != null)
				data.nP1 = drug.ID;
			if (damage != null)
            {
				// The damage is saved as its owner's ID plus its own ID, because after loading it
				// is found again through that NPC's body data.
				data.nP2 = damage.Part.Owner.ID;
				data.nP3 = damage.ID;
			}
            else
            {
				KLog.Err("OnGetSaveData errr");
            }
        }

		protected override void OnAfterLoad(SL_Toil data)
		{
			drug = ThingMgr.Instance.FindThingByID(TempLoadData.nP1) as ItemThing;
			Npc p = ThingMgr.Instance.FindThingByID(TempLoadData.nP2) as Npc;
			if (p != null)
			{
				damage = p.PropertyMgr.BodyData.GetDamage(TempLoadData.nP3);
			}
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			Npc target = Job.CMD.OwnerThing as Npc;
			npc.view.Face2Pos(target.ViewPos, false);
			// Without a given drug, the item in hand is used, and entry asserts that one exists.
			if (drug == null)
            {
				drug = npc.ItemInHand;
			}
			GException.G_Assert(drug != null);
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			float num = 24f / (npc.GetWorkEfficiency(Job) * npc.GetProperty("TreatSpeed"));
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
            // One unit is consumed whether or not the treatment finished or succeeded.
            if (drug != null)
            {
				drug.SubCount(1);
			}
			// Without a damage, neither an outcome nor experience is applied.
			if (damage == null)
			{
				return;
			}

			if (m_bDid && World.RandomRate(npc.GetProperty("TreatSuccessChance")))
			{
				if (drug != null)
                {
					// Duration is the drug's Duration times 600 and is also used for the modifier
					// on the patient. Quality is the drug value plus TreatmentExpectQuality times
					// a random percent, e.g. value 10, expectation 20 and percent 0.5 give 20.
					damage.TreatDuration = drug.def.Item.Drug.Duration * 600;
					damage.Treat = drug.def.Item.Drug.Value + npc.GetProperty("TreatmentExpectQuality") * World.RandomRange(npc.GetProperty("TreatmentRealQualityPercentMin"), npc.GetProperty("TreatmentRealQualityPercentMax"));
					Npc p = damage.Part.Owner;

					var mbase = p.PropertyMgr.AddModifier("Sys_DrugTime", 1);
					mbase.Name = drug.def.ThingName;
					mbase.Desc = string.Format(TFMgr.Get("{0}正在发挥药效"), drug.def.ThingName);
					mbase.Duration = damage.TreatDuration;
				}
				// Any successful treatment adds favour, whether or not a drug was applied.
				damage.Part.Owner.AddFavour(npc, "ThankTreat");
			}
			else if(World.RandomRate(0.6f))
			{
				// On failure or interruption there is a 60% chance that progress grows by up to
				// 40% of itself, capped at 0.9; e.g. 0.5 becomes a value between 0.5 and 0.7.
				damage.Progress = UnityEngine.Mathf.Clamp(damage.Progress + (damage.Progress * World.RandomRange(0f, 0.4f)), 0f, 0.9f);
			}
			float num = 1f;
			num = npc.GetProperty("WorkKindEXPContent_Treat");
			// Experience is a fixed 24 times WorkKindEXPContent_Treat and is given even when the
			// toil did not finish.
			npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Medicine, num * 24f);
			Job.DoLoveJob();
		}

        

		public override string GetDesc()
		{
			return string.Format(TFMgr.Get("治疗:{0}上的{1}"), damage.Part.def.DisplayName, damage.def.DisplayName);
		}

		public override string GetToilKey()
		{
			return "treat";
		}

		protected override void OnNpcStoryTrigger()
		{
			NpcMgr.Instance.TriggerNpcStory("Treat", npc, damage.Part.Owner, string.Format(TFMgr.Get("{0}的{1}"), damage.Part.Owner.GetName(), damage.Part.def.DisplayName));
		}
	}
}
