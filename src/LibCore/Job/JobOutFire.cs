/*
 * Sends a worker to put out fire at the command's grid, optionally first fetching water from a
 * building (where 1) or a terrain grid (where 2) taken from the command's work parameters. The
 * worker walks to the fire and idles in a toil flagged "ing", which marks the job as
 * extinguishing. OnLeaveJob then settles the outcome: it clears fire around the grid, queues
 * further OutFire commands for burning neighbours, or scalds the worker on failure. Move speed is
 * raised on entry and lowered by the same amount on leaving.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobOutFire : JobBase
	{
		protected override void OnInit(params object[] objs)
		{
			this.building = null;
			this.where = 0;
			this.terrainkey = 0;
			// WorkParam2 picks the water source: 1 means a building in WorkParam1, 2 means a
			// terrain key in WorkParam1, and any other value keeps no source.
			this.where = (int)this.CMD.WorkParam2;
			if (this.where == 1)
			{
				this.building = (BuildingThing)this.CMD.WorkParam1;
				return;
			}
			if (this.where == 2)
			{
				this.terrainkey = (int)this.CMD.WorkParam1;
			}
		}

		protected override bool OnCheckFaildCondition()
		{
			// Reports false once no fire power is left at the grid; while extinguishing from a
			// building source it also depends on that building staying valid.
			if (base.Worker.map.Spread.GetSpreadPower(this.CMD.GridKey, g_emSpreadKind.Fire) == 0)
			{
				return false;
			}
			if (this.outfiring)
			{
				if (this.where == 1)
				{
					return this.building.IsValid;
				}
			}
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			List<ToilBase> list = new List<ToilBase>();
			int num = 0;
			if (this.where == 1)
			{
				num = this.building.CheckWorkSpace(false);
				list.Add(new ToilLockWorkSpace(this.building, num, false));
				list.Add(ToilGoto.GotoThing(this.building, g_emPathEndMode.Touch, num, false, null));
				list.Add(new ToilJump2Building(this.building, num, false));
			}
			if (this.where == 2)
			{
				list.Add(ToilGoto.GotoGrid(this.terrainkey, g_emPathEndMode.Touch, null));
			}
			if (this.where == 1 || this.where == 2)
			{
				list.Add(new ToilDo("_OnToilDo", 2f, TFMgr.Get("打水"), "assemble"));
				list.Add(new ToilJump2Building(this.building, num, true));
			}
			list.Add(ToilGoto.GotoGrid(this.CMD.GridKey, g_emPathEndMode.TouchOnly, null));
			// Without a water source the idle lasts 15 / (efficiency × DisasterFightingSpeed),
			// capped at 5 seconds; for example, 1 × 2 gives 7.5, capped to 5, and 2 × 2 gives
			// 3.75. With a source it lasts 0.5.
			list.Add(new ToilIdle((this.where == 0) ? Mathf.Min(5f, 15f / (base.Worker.GetWorkEfficiency(this) * base.Worker.GetProperty("DisasterFightingSpeed"))) : 0.5f, false, TFMgr.Get("灭火"), (base.Worker.Rank == g_emNpcRank.Disciple) ? "OutFireD" : "kszdpugong2", false, 0f).SetFlag("ing"));
			return list;
		}

		public static void _OnToilDo(ToilDo data, bool did)
		{
			data.npc.AddSpecialFlag(g_emNpcSpecailFlag.OutFireCount, 5);
		}

		protected override void OnEnterJob(KStateQUnit unit)
		{
			// The +0.3 here is undone by the -0.3 at the end of OnLeaveJob, so both values must
			// change together.
			base.Worker.PropertyMgr.ModifierProperty("MoveSpeed", 0f, 0.3f, 0f, 0f);
			base.OnEnterJob(unit);
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (this.Did && this.CMD != null)
			{
				if (base.Worker.Rank == g_emNpcRank.Disciple)
				{
					// Disciples restart their 60-second DOutFire timer only when it has run out.
					// They then pass 0 to AddFireAtKey for the grid and every grid within 3, with
					// no chance roll.
					if (base.Worker.DOutFire - base.Worker.world.TolSecond < 0f)
					{
						base.Worker.DOutFire = base.Worker.world.TolSecond + 60f;
					}
					base.Worker.map.Spread.AddFireAtKey(this.CMD.GridKey, 0, false);
					this.CMD.FinishCommand(false, false);
					foreach (int key in GridMgr.Inst.GetAroundGrid(this.CMD.GridKey, 3, false))
					{
						base.Worker.map.Spread.AddFireAtKey(key, 0, false);
					}
				}
				else
				{
					float num = 1f;
					// Runs with a water source (where 1 to 3) use up one OutFireCount charge. Only
					// where 0 rolls DisasterFightingSuccessChance; every other value uses a chance
					// of 1.
					if (this.where > 0 && this.where < 4)
					{
						base.Worker.AddSpecialFlag(g_emNpcSpecailFlag.OutFireCount, -1);
					}
					if (this.where == 0)
					{
						num = base.Worker.GetProperty("DisasterFightingSuccessChance");
					}
					if (World.RandomRate(num))
					{
						this.CMD.FinishCommand(false, false);
						base.Worker.map.Spread.AddFireAtKey(this.CMD.GridKey, 0, false);
						foreach (int num2 in GridMgr.Inst.GetAroundGrid(this.CMD.GridKey, 1, false))
						{
							if (this.where == 4)
							{
								base.Worker.map.Spread.AddFireAtKey(num2, 0, false);
							}
							else if (base.Worker.map.Spread.GetSpreadPower(num2, g_emSpreadKind.Fire) > 0 && base.Worker.map.CheckPath(base.Worker, num2, g_emPathEndMode.OnPos, false, true) > 0)
							{
								CommandMgr.Instance.AddSingleCMD("OutFire", num2, new object[0]);
							}
						}
					}
					else
					{
						// Scald3 overrides at 20%; otherwise Scald2 applies at 50%. This gives 20%
						// Scald3, 40% Scald2 and 40% Scald1.
						string text = "Scald1";
						if (World.RandomRate(0.5f))
						{
							text = "Scald2";
						}
						if (World.RandomRate(0.2f))
						{
							text = "Scald3";
						}
						NpcBodyData.NpcDamage npcDamage = base.Worker.PropertyMgr.BodyData.RandomDamage(World.RandomRange(0.3f, 0.8f), text, g_emBodyPartKind.Flesh);
						if (npcDamage != null)
						{
							npcDamage.From = TFMgr.Get("灭火失败");
						}
					}
				}
			}
			base.Worker.PropertyMgr.ModifierProperty("MoveSpeed", 0f, -0.3f, 0f, 0f);
		}

		protected override void OnToilBegin(ToilBase toil)
		{
			if (toil.Flag == "ing")
			{
				this.outfiring = true;
				NpcMgr.Instance.TriggerNpcStory("OutFire", base.Worker, null, null, false, false);
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}

		private BuildingThing building;

		private int where;

		private int terrainkey;

		[JsonProperty]
		private bool outfiring;
	}
}
