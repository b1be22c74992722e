/*
 * Runs a timed action described by a CommandSimpleAction: the worker either enters a building work
 * space or walks next to the command owner, then idles for the command's Dt with its animation.
 * While that last toil runs, Doing lets OnStepJob grant per-second effects. OnLeaveJob applies the
 * result chosen by the command's Flag, such as starting a story, calling Open or Close on a
 * BuildingHelperZhen, or ringing an alarm. Every 5 seconds the job checks whether a job with a
 * lower BehavioursSort is available and gives way to it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobSimpleAction : JobBase
	{
		protected override void OnInit(params object[] objs)
		{
			this.Doing = false;
		}

		protected override bool OnCheckFaildCondition()
		{
			// At most every 5 seconds of world time, this asks the job engine for another job and
			// returns false when that job's BehavioursSort is numerically lower. newjobT starts at
			// 0, so the first check runs as soon as TolSecond reaches 5.
			if (World.Instance.TolSecond - this.newjobT >= 5f)
			{
				this.newjobT = World.Instance.TolSecond;
				JobBase jobBase = base.Worker.JobEngine.TryFindJob();
				if (jobBase != null && (int)jobBase.BehavioursSort < (int)this.BehavioursSort)
				{
					return false;
				}
			}
			return true;
		}

		protected override void LockCommand()
		{
			// Lock and unlock both skip commands whose MaxDid is 0 or less, which keeps the pair
			// balanced.
			if ((this.CMD as CommandSimpleAction).MaxDid > 0)
			{
				base.LockCommand();
			}
		}

		protected override void UnLockCommand()
		{
			if ((this.CMD as CommandSimpleAction).MaxDid > 0)
			{
				base.UnLockCommand();
			}
		}

		private string GetAni()
		{
			CommandSimpleAction commandSimpleAction = this.CMD as CommandSimpleAction;
			// For Bury, P1 holds the body's ID. "ketou" is chosen only for an older Wisdom-race
			// body, and for a disciple worker only when the body is also a disciple; otherwise
			// "ksXL" is used.
			if (commandSimpleAction.Flag == "Bury")
			{
				Npc npc = ThingMgr.Instance.FindThingByID(commandSimpleAction.P1.Get<int>()) as Npc;
				if (npc.Age > base.Worker.Age && npc.Race.RaceType == g_emNpcRaceType.Wisdom && (base.Worker.Rank != g_emNpcRank.Disciple || npc.Rank == g_emNpcRank.Disciple))
				{
					return "ketou";
				}
				return "ksXL";
			}
			else
			{
				if (commandSimpleAction.Flag == "God")
				{
					return (base.Worker.PropertyMgr.Practice.LogicStage > 0) ? "dazuo" : "ketou";
				}
				return commandSimpleAction.Ani;
			}
		}

		protected override List<ToilBase> GetToilList()
		{
			CommandSimpleAction commandSimpleAction = this.CMD as CommandSimpleAction;
			List<ToilBase> list = new List<ToilBase>();
			BuildingThing buildingThing = null;
			// For TingJiang, a Practice building is searched near the command grid, inside the
			// owner's room when it has one and across the map otherwise.
			if (commandSimpleAction.Flag == "TingJiang")
			{
				if (this.CMD.OwnerThing.AtRoom == null)
				{
					buildingThing = base.Worker.map.Things.FindBuilding(base.Worker, 8, "Practice", this.CMD.GridKey, true, false, 0, 9999, null, null, true);
				}
				else
				{
					buildingThing = this.CMD.OwnerThing.AtRoom.FindBuilding(base.Worker, 8, "Practice", this.CMD.GridKey, true, false, 0, 9999, null, null);
				}
			}
			if (buildingThing != null || (commandSimpleAction.WorkSpace && this.CMD.OwnerThing is BuildingThing))
			{
				if (buildingThing == null)
				{
					buildingThing = (this.CMD.OwnerThing as BuildingThing);
				}
				int num = buildingThing.CheckWorkSpace(false);
				// A slot of 0 or less means no free space; the worker still walks to the building
				// but neither reserves nor enters it.
				if (num > 0)
				{
					list.Add(new ToilLockWorkSpace(buildingThing, num, false));
				}
				list.Add(ToilGoto.GotoThing(buildingThing, g_emPathEndMode.Touch, num, false, null));
				if (num > 0)
				{
					list.Add(new ToilJump2Building(buildingThing, num, false));
				}
			}
			else
			{
				// This short GoThing idle holds the place of the walk; when it finishes,
				// OnToilFinish appends a goto to a walkable grid touching the owner.
				list.Add(new ToilIdle(0.1f, false, null, null, false, 0f).SetFlag("GoThing"));
			}
			list.Add(new ToilIdle(commandSimpleAction.Dt, false, commandSimpleAction.Dec, this.GetAni(), false, 0f).SetFlag("Begin"));
			return list;
		}

		public int GetWalkAbleTouchGrid(int okey)
		{
			// Falls back to the owner's own key when the map finds no walkable touching grid.
			int num = base.Worker.map.GetWalkAbleTouchGrid(base.Worker.Key, okey, true);
			if (num <= 0)
			{
				num = okey;
			}
			return num;
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (this.Did && this.CMD != null)
			{
				CommandSimpleAction commandSimpleAction = this.CMD as CommandSimpleAction;
				commandSimpleAction.NpcDid(base.Worker);
				if (commandSimpleAction.Flag == "ThingStory")
				{
					// P1 indexes the owner def's StoryBnts. Seeding the random generator with the
					// owner's ID before the story makes its rolls repeat for the same thing, and
					// the callback reseeds randomly afterwards. StoryCMD is reset even when the
					// entry has no story.
					MenuData menuData = commandSimpleAction.OwnerThing.def.StoryBnts[commandSimpleAction.P1.Get<int>()];
					World.SetRandomSeed(commandSimpleAction.OwnerThing.ID);
					if (!string.IsNullOrEmpty(menuData.Story))
					{
						MapStoryMgr instance = MapStoryMgr.Instance;
						string story = menuData.Story;
						Npc worker = base.Worker;
						string ownerPlace = string.IsNullOrEmpty(menuData.Place) ? "_InMap" : menuData.Place;
						SecretData secretData = new SecretData();
						secretData.Bind = commandSimpleAction.OwnerThing.ID;
						secretData.DoBind = base.Worker.ID;
						instance.TriggerStorySelection(story, worker, ownerPlace, secretData, delegate(bool jump)
						{
							World.SetRandomSeed(UnityEngine.Random.Range(-9999999, 9999999));
						});
					}
					commandSimpleAction.OwnerThing.StoryCMD = 0;
					return;
				}
				if (commandSimpleAction.Flag == "Sacrificial")
				{
					base.Worker.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_SACRIFICIAL, 1);
					return;
				}
				if (commandSimpleAction.Flag == "ZhenOpen")
				{
					((this.CMD.OwnerThing as BuildingThing).Helper as BuildingHelperZhen).Open();
					return;
				}
				if (commandSimpleAction.Flag == "ZhenClose")
				{
					((this.CMD.OwnerThing as BuildingThing).Helper as BuildingHelperZhen).Close();
					return;
				}
				if (commandSimpleAction.Flag == "NeedTeach")
				{
					this.ShowTeach();
					return;
				}
				if (commandSimpleAction.Flag == "DrewWater")
				{
					base.Worker.map.DropItems("Item_Water", null, 60, base.Worker.Key, true, true, 0f, -1f, false);
					return;
				}
				if (commandSimpleAction.Flag == "Alarmbell")
				{
					this.CMD.OwnerThing.AddCommand("Alarmbell", new object[0]);
					// Every non-disciple player NPC on the map is interrupted with Alarmbell, and
					// the owner gets an Alarmbell command.
					List<Npc> playerActiveNpcs = base.Worker.map.Things.GetPlayerActiveNpcs();
					foreach (Npc npc in playerActiveNpcs)
					{
						if (npc.Rank != g_emNpcRank.Disciple)
						{
							npc.JobEngine.InterruptJob("Alarmbell", true);
						}
					}
					EffectPool.Instance.GetEffect(100004, new Vector3?(this.CMD.OwnerThing.ViewPos), 5f, false);
					return;
				}
				if (commandSimpleAction.Flag == "Firecracker")
				{
					BuildingThing buildingThing = this.CMD.OwnerThing as BuildingThing;
					(buildingThing.Helper as BuildingHelperFirecracker).TurnOn(false);
				}
			}
		}

		private void ShowTeach()
		{
			Npc npc = this.CMD.OwnerThing as Npc;
			// Each tip shown sets TeachFlag to a negative value, so a negative flag reaches a tip
			// again only while its building or Room area is still missing. For example, a flag of
			// 3 with no Bonfire, no MaterialWorkPlace and no Room fails 3 < 2 and 3 < 3 and shows
			// tip 10002. A flag of 4 with all present shows 10005 and sets -4, after which only
			// random teachers appear.
			int num = npc.CheckSpecialFlag(g_emNpcSpecailFlag.TeachFlag);
			if (num <= -4)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetRandomTeacher(), null);
				return;
			}
			if (base.Worker.world.Warehouse.GetBuildingCount("Bonfire") == 0 && num < 2)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10000), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -1);
				return;
			}
			if (base.Worker.world.Warehouse.GetBuildingCount("MaterialWorkPlace") == 0 && num < 3)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10001), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -2);
				return;
			}
			if (!AreaMgr.Instance.CheckArea((AreaBase a) => a.def.Name == "Room") && num < 4)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10002), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -3);
				return;
			}
			if (num == 4)
			{
				Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10005), null);
				npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, -4);
				return;
			}
			Wnd_TalkPanel.Talk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetRandomTeacher(), null);
		}

		protected override void OnToilBegin(ToilBase toil)
		{
			CommandSimpleAction commandSimpleAction = this.CMD as CommandSimpleAction;
			// Doing, which starts the per-second effects, is set only for actions outside a work
			// space; work-space actions also skip turning to face the owner.
			if (toil.Flag == "Begin" && !commandSimpleAction.WorkSpace)
			{
				base.Worker.view.Face2Pos(this.CMD.OwnerThing.Pos, true);
				this.Doing = true;
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
			if (toil.Flag == "GoThing")
			{
				int walkAbleTouchGrid = this.GetWalkAbleTouchGrid(this.CMD.OwnerThing.Key);
				base.AddToil(ToilGoto.GotoGrid(walkAbleTouchGrid, g_emPathEndMode.OnPos, null).SetMoveLock(true).SetMinDis(World.RandomRange(0f, 0.5f)));
			}
		}

		protected override void OnStepJob(float dt, KStateQUnit unit)
		{
			base.OnStepJob(dt, unit);
			if (this.Doing)
			{
				this.tdt += dt;
				// tdt is reset to 0 rather than reduced by 1, so overshoot is dropped: with a dt
				// of 0.3 it reaches 1.2 on the fourth step and the extra 0.2 is lost. For
				// TingJiang, each tick gives 50 tree exp and a 2E-05 chance of Story_JiangDao.
				if (this.tdt >= 1f)
				{
					this.tdt = 0f;
					CommandSimpleAction commandSimpleAction = this.CMD as CommandSimpleAction;
					if (commandSimpleAction.Flag == "TingJiang")
					{
						base.Worker.PropertyMgr.Practice.AddTreeExp(50f, false);
						if (World.RandomRate(2E-05f))
						{
							MapStoryMgr.Instance.TriggerStorySelection("Story_JiangDao", base.Worker, null, null, null);
						}
					}
				}
			}
		}

		public JobSimpleAction()
		{
		}

		private float newjobT;

		/// <summary>
		/// Only Doing carries [JsonProperty]; newjobT and tdt are not serialized.
		/// </summary>
		[JsonProperty]
		public bool Doing;

		private float tdt;
	}
}
