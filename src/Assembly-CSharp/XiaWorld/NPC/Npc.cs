/*
 * Implements the NPC game entity, a Thing subclass that owns a property manager, needs, job
 * engine, equipment, bag, fight body and view, and advances them once per tick from OnStep.
 * InitNpc either builds these parts fresh or, while the world is loading, reattaches the
 * deserialized ones. InitNpcReal and InitBehaviour then install needs and a behaviour list chosen
 * by race, rank, camp and visitor status; ChangeRank, Change2Puppet and Change2Zombie rerun
 * InitBehaviour whenever the role changes. Saved state is the opt-in JSON members plus an SL_Npc
 * record written by OnGetSaveData, whose IDs OnAfterLoad turns back into object references. Death
 * goes from DoDeath through an optional lingering countdown to ChangeToCorpse and a second, decay
 * countdown, and an integer-keyed SpecialFlag dictionary holds counters and markers read
 * throughout.
 */
using System;
using XiaWorld.Modifier;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using DG.Tweening;
namespace XiaWorld
{
	/// <summary>
	/// Opt-in serialization: only members marked JsonProperty are written, so a new field that must
	/// survive save and load needs the attribute.
	/// </summary>
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	[XLua.LuaCallCSharp(XLua.GenFlag.No)]
	public class Npc : Thing
	{
		/// <summary>
		/// Created lazily on first access. OnDestroy destroys and nulls the helper, so any access
		/// after that builds a new one.
		/// </summary>
		public NpcLuaHelper LuaHelper
		{
			get
			{
				if (this._LuaHelper == null)
				{
					this._LuaHelper = new NpcLuaHelper(this);
				}
				return this._LuaHelper;
			}
		}

		/// <summary>
		/// True while the body counts as dead but has not yet become a corpse, for example during
		/// the 300-second window that DoDeath gives disciples. EatItem uses it to refuse elixirs
		/// that do not allow lingering.
		/// </summary>
		public bool IsLingering
		{
			get
			{
				return this.IsDeath && !this.IsCorpse;
			}
		}

		/// <summary>
		/// True for the puppet race and also for any body converted by Change2Puppet, which sets
		/// BodyPuppet.
		/// </summary>
		public bool IsPuppet
		{
			get
			{
				return this.Race.RaceType == g_emNpcRaceType.Puppet || this.BodyPuppet;
			}
		}

		public bool IsZombie
		{
			get
			{
				return this.BodyZombie;
			}
		}

		/// <summary>
		/// Derived from the practice stage rather than from Rank, so an NPC can have Rank Disciple
		/// while this is false, and the reverse.
		/// </summary>
		public bool IsDisciple
		{
			get
			{
				return this.PropertyMgr.Practice.LogicStage > 0;
			}
		}

		public float Scale
		{
			get
			{
				return 1f + this.ScaleAdd;
			}
		}

		public string Nick
		{
			get
			{
				return this.m_szName;
			}
			// Writes through SetName into m_szName, which GetName prefers over the generated
			// PropertyMgr name.
			set
			{
				this.SetName(value);
			}
		}

		public NpcEquipData Equip { get; private set; }

		public ItemThing ItemInHand
		{
			get
			{
				return this.m_cItemInHand;
			}
			// Moves the destroy subscription from the old item to the new one, so only the item
			// actually held can clear the hand through ItemInHandDestroy. Assigning null just
			// unsubscribes.
			set
			{
				if (this.m_cItemInHand != null)
				{
					this.m_cItemInHand.EventOnDestroy -= this.ItemInHandDestroy;
				}
				this.m_cItemInHand = value;
				if (this.m_cItemInHand != null)
				{
					this.m_cItemInHand.EventOnDestroy += this.ItemInHandDestroy;
				}
			}
		}

		public BuildingThing MyBed { get; set; }

		public BuildingThing MyPractice { get; set; }

		public BuildingThing InBuilding { get; protected set; }

		public NpcNeeds Needs { get; private set; }

		[JsonProperty]
		public bool IsSleeping { get; set; }

		[JsonProperty]
		public bool IsBrokenNeck { get; set; }

		[JsonProperty]
		public bool IsMoving { get; set; }

		[JsonProperty]
		public g_emNpcHealthState HealthState { get; private set; }

		public NpcFun Fun { get; private set; }

		/// <summary>
		/// Lerp clamps its factor, so growth stops at AdultAge. Example: Scale 1, Age 5, AdultAge
		/// 20 gives factor 0.25, Lerp 0.625, clamped up to 0.8. ScaleAddIM is added after the clamp
		/// and can push the result outside 0.8 to 1.2.
		/// </summary>
		public float AgeScale
		{
			get
			{
				return Mathf.Clamp(this.Scale * Mathf.Lerp(0.5f, 1f, this.Age / this.Race.AdultAge), 0.8f, 1.2f) + this.ScaleAddIM;
			}
		}

		public bool CanFly
		{
			get
			{
				// CanDoMagic already requires the Wisdom race, so the animal test here is an extra
				// guard. Carrying another NPC also blocks flight.
				return this.PropertyMgr.Practice.Gong != null && this.Race.RaceType != g_emNpcRaceType.Animal && this.CanDoMagic() && this.NpcInHand == null && !this.IsPuppet && !this.IsZombie;
			}
		}

		[JsonProperty]
		public NpcPropertyMgr PropertyMgr { get; private set; }

		public void RestHp()
		{
			this.Hp = this.MaxHp;
		}

		[JsonProperty]
		public string CurAni { get; private set; }

		[JsonProperty]
		public bool IsFlying { get; private set; }

		[JsonProperty]
		public g_emEnemyType EnemyType { get; set; }

		[JsonProperty]
		public int BornGrid { get; set; }

		[JsonProperty]
		public bool InTomb { get; set; }

		/// <summary>
		/// Falls back to the logical Pos when the NPC has no view, for example before it is drawn
		/// or after OnClearDraw.
		/// </summary>
		public override Vector3 ViewHitPos
		{
			get
			{
				if (this.view != null)
				{
					return this.view.SpinePos;
				}
				return this.Pos;
			}
		}

		/// <summary>
		/// Duplicate ids are ignored. Slot 0 of TangMasterData is written only while it is zero, so
		/// an NPC holding several posts keeps the day it first became master. RemoveTangMaster uses
		/// that day to size the debuff.
		/// </summary>
		public void AddTangMaster(int id)
		{
			if (this.TangMaster.Contains(id))
			{
				return;
			}
			if (this.TangMasterData[0] == 0)
			{
				this.TangMasterData[0] = this.world.DayCount;
			}
			this.TangMaster.Add(id);
			this.AddTitle(null, id, g_emNpcTitleType.TangMaster, 4, null, false);
			this.AddTitle(null, id, g_emNpcTitleType.Tang, 4, null, false);
		}

		/// <summary>
		/// Keeps a running maximum in slot 1. RemoveTangMaster later uses it as the debuff's stack
		/// count.
		/// </summary>
		public void SetMaxTangPressure(int v)
		{
			if (v > this.TangMasterData[1])
			{
				this.TangMasterData[1] = v;
			}
		}

		/// <summary>
		/// Player-owned NPCs that are not visitors report -1 whatever the SchoolID field holds.
		/// </summary>
		public int GetSchoolID()
		{
			if (this.IsPlayerThing && !this.IsVistor)
			{
				return -1;
			}
			return this.SchoolID;
		}

		/// <summary>
		/// Removes the id and both titles tied to it. The debuff is applied only when the last post
		/// goes, some pressure was recorded, and the removal falls on a different day from the
		/// start day.
		/// </summary>
		public void RemoveTangMaster(int id)
		{
			this.TangMaster.Remove(id);
			this.RemoveTitleByType(g_emNpcTitleType.TangMaster, new int?(id));
			this.RemoveTitleByType(g_emNpcTitleType.Tang, new int?(id));
			if (this.TangMaster.Count == 0 && this.TangMasterData[1] > 0 && this.world.DayCount != this.TangMasterData[0])
			{
				// The stack is the highest pressure recorded by SetMaxTangPressure.
				ModifierBase modifierBase = this.AddModifier("Modifier_Sys_TangZhuDebuff_Old", 1f, false, this.TangMasterData[1]);
				if (modifierBase != null)
				{
					// Duration is the days served, clamped to 14..84, times 600. Example: start
					// day 10, removal day 40 gives 30 days and 18000. Removal on day 12 clamps to
					// 14 days, giving 8400.
					modifierBase.Duration = (float)Mathf.Clamp(this.world.DayCount - this.TangMasterData[0], 14, 84) * 600f;
				}
				// Both slots are cleared only inside this branch, so the next AddTangMaster
				// records a new start day. A same-day removal leaves them as they were.
				this.TangMasterData[0] = 0;
				this.TangMasterData[1] = 0;
			}
		}

		/// <summary>
		/// Replaces the Tang title of the previous tang with one for the new id. An id of zero or
		/// less removes the old title and adds none.
		/// </summary>
		public void SetJoinedTang(int id)
		{
			if (this.TangJoined > 0)
			{
				this.RemoveTitleByType(g_emNpcTitleType.Tang, new int?(this.TangJoined));
			}
			this.TangJoined = id;
			if (this.TangJoined > 0)
			{
				this.AddTitle(null, this.TangJoined, g_emNpcTitleType.Tang, 4, null, false);
			}
		}

		/// <summary>
		/// Does nothing unless TangJoined is positive. Otherwise it drops the Tang title and asks
		/// SchoolMgr to remove this NPC from that tang.
		/// </summary>
		public void LevelTang()
		{
			if (this.TangJoined > 0)
			{
				this.RemoveTitleByType(g_emNpcTitleType.Tang, new int?(this.TangJoined));
				SchoolMgr.Instance.TangRemoveNpc(this.TangJoined, this);
			}
		}

		/// <summary>
		/// A null target counts as valid. The NPC whose ID is in KillNpc is always valid, whatever
		/// its camp. Any other target must be in a different camp: TargetMode 0 accepts only
		/// non-disciples, 1 accepts only disciples, and any other value accepts both. Example: mode
		/// 1 against a non-disciple enemy returns false.
		/// </summary>
		public bool CheckEnemyVaild(Npc npc)
		{
			return npc == null || this.KillNpc == npc.ID || (npc.Camp != this.Camp && (this.TargetMode != 0 || !npc.IsDisciple) && (this.TargetMode != 1 || npc.IsDisciple));
		}

		/// <summary>
		/// Raised through InvokeMessageRemoveEven on destroy, on death under the newer message
		/// system, on corpse decay, and on puppet or zombie conversion.
		/// </summary>
		public event Npc.NpcEven MessageRemoveEven;

		public override Vector3 ViewPos
		{
			get
			{
				if (this.view != null)
				{
					return this.view.Pos;
				}
				return this.Pos;
			}
		}

		public bool IsVistor
		{
			get
			{
				return this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR);
			}
		}

		public Npc() : base(g_emThingType.Npc, null, g_emThingDir.Down)
		{
		}

		public Npc(Map map) : base(g_emThingType.Npc, map, g_emThingDir.Down)
		{
		}

		public NpcView view { get; private set; }

		/// <summary>
		/// Reports locked when this NPC's own flag is set or when the NPC it carries is locked. The
		/// setter writes only the own flag. GetSpeed returns 0 while this is true.
		/// </summary>
		public bool LockMove
		{
			get
			{
				return (this.NpcInHand != null && this.NpcInHand.LockMove) || this.m_bLockMove;
			}
			set
			{
				this.m_bLockMove = value;
			}
		}

		/// <summary>
		/// Resolves the room through the assigned bed. A missing or invalid bed gives null, which
		/// GetMyRoomSatisfiedValue turns into 0.
		/// </summary>
		public AreaRoom MyRoom
		{
			get
			{
				if (this.MyBed != null && this.MyBed.IsValid)
				{
					return this.MyBed.AtRoom;
				}
				return null;
			}
		}

		/// <summary>
		/// Takes the item off the map and remembers only its ID. DropAllAwardItem looks the IDs up
		/// through ThingMgr later.
		/// </summary>
		public void AddAwardItem(ItemThing item)
		{
			if (this.AwardItems == null)
			{
				this.AwardItems = new List<int>();
			}
			item.PickUp();
			this.AwardItems.Add(item.ID);
		}

		/// <summary>
		/// Returns false for a missing or empty list. While the NPC is on the ground and alive,
		/// each item is dropped at its grid and the method returns true. Otherwise the items are
		/// removed from the game and it returns false. Both paths empty the list.
		/// </summary>
		public bool DropAllAwardItem()
		{
			if (this.AwardItems == null || this.AwardItems.Count == 0)
			{
				return false;
			}
			if (this.AtG && !this.IsDeath)
			{
				foreach (int id in this.AwardItems)
				{
					this.map.DropItem(ThingMgr.Instance.FindThingByID(id) as ItemThing, this.Key, true, true, true, true, 0f);
				}
				this.AwardItems.Clear();
				return true;
			}
			foreach (int id2 in this.AwardItems)
			{
				ThingMgr.Instance.RemoveThing(ThingMgr.Instance.FindThingByID(id2), false, false);
			}
			this.AwardItems.Clear();
			return false;
		}

		/// <summary>
		/// Throttled to one reaction per 5 seconds of world time, and skipped while BrokenNeck is
		/// set. The hit reaction is a 0.2-second JobIdle child job marked DontDrop. LastBeHit moves
		/// only when the job actually starts.
		/// </summary>
		public void BeHit()
		{
			if (this.world.TolSecond - this.LastBeHit < 5f || this.HasSpecialFlag(g_emNpcSpecailFlag.BrokenNeck))
			{
				return;
			}
			JobBase job = JobMgr.Instance.CreateJob("JobIdle", null, new object[]
			{
				0.2f,
				"Bat",
				TFMgr.Get("被击")
			});
			job.DontDrop = true;
			this.JobEngine.BeginChildJob(job, null);
			this.LastBeHit = this.world.TolSecond;
		}

		public int CheckSpecialFlag(g_emNpcSpecailFlag name)
		{
			return this.CheckSpecialFlag((int)name);
		}

		/// <summary>
		/// An absent key reads as 0 through TryGetValue, so callers never need ContainsKey.
		/// </summary>
		public int CheckSpecialFlag(int name)
		{
			int result = 0;
			this.SpecialFlag.TryGetValue(name, out result);
			return result;
		}

		/// <summary>
		/// Only positive values count as set, so a counter driven to zero or below reads as absent.
		/// </summary>
		public bool HasSpecialFlag(g_emNpcSpecailFlag name)
		{
			return this.CheckSpecialFlag(name) > 0;
		}

		public bool HasSpecialFlag(int name)
		{
			return this.CheckSpecialFlag(name) > 0;
		}

		public void AddSpecialFlag(g_emNpcSpecailFlag name, int count = 1)
		{
			this.AddSpecialFlag((int)name, count);
		}

		/// <summary>
		/// Overwrites the value. Setting 0 keeps the key with value 0, unlike SubSpecialFlag, which
		/// removes a key that reaches zero. Both read as not set.
		/// </summary>
		public void SetSpecialFlag(int name, int v = 1)
		{
			this.SpecialFlag[name] = v;
		}

		/// <summary>
		/// Adds count to the stored value, which may already be negative; a missing key starts at
		/// count. Key 9 then drives thresholds: at 0 or below its message is removed, at 8 or more
		/// a message is posted, and at 10 or more a player NPC starts GoingDefection.
		/// </summary>
		public void AddSpecialFlag(int name, int count = 1)
		{
			if (!this.SpecialFlag.ContainsKey(name))
			{
				this.SpecialFlag[name] = count;
			}
			else
			{
				// The compound form reads the current value and writes back the sum under the same
				// key.
				Dictionary<int, int> specialFlag;
				(specialFlag = this.SpecialFlag)[name] = specialFlag[name] + count;
			}
			if (name == 9)
			{
				if (this.SpecialFlag[name] <= 0 && !MessageMgr.UseOldMessage)
				{
					MessageMgr.Instance.RemoveMessage(41, new List<Thing>
					{
						this
					});
				}
				// Example: a value of 7 plus 1 reaches 8 and posts the message. Further additions
				// repost it on every call while the value stays at 8 or above.
				if (this.SpecialFlag[name] >= 8)
				{
					if (MessageMgr.UseOldMessage)
					{
						MsgMgr.Instance.AddMsg(33, this, null, 0, true, false);
					}
					else
					{
						MessageMgr.Instance.AddMessage(41, new List<Thing>
						{
							this
						}, null, -1, 0, 0);
					}
				}
				// The WaitDefection test stops repeated defection starts once the value has passed
				// 10.
				if (this.IsPlayerThing && this.SpecialFlag[name] >= 10 && !this.HasSpecialFlag(g_emNpcSpecailFlag.WaitDefection))
				{
					this.GoingDefection();
				}
			}
		}

		/// <summary>
		/// Only marks WaitDefection as 1. OnStep later performs the defection during sleep time,
		/// with a small random chance per step.
		/// </summary>
		public void GoingDefection()
		{
			if (!this.HasSpecialFlag(g_emNpcSpecailFlag.WaitDefection))
			{
				this.SetSpecialFlag(g_emNpcSpecailFlag.WaitDefection, 1);
			}
		}

		public void SetSpecialFlag(g_emNpcSpecailFlag name, int v = 1)
		{
			this.SetSpecialFlag((int)name, v);
		}

		/// <summary>
		/// No-op when already flying or when CanFly fails. Adds the flying modifier and sets
		/// IsFlying, which switches GetSpeed to its flying formula.
		/// </summary>
		public void EnterFlying()
		{
			if (this.IsFlying || !this.CanFly)
			{
				return;
			}
			this.PlayAnimation("FlyEnter" + World.RandomRange(1, 3), true);
			if (this.view != null)
			{
				this.view.EnterFly();
			}
			this.PropertyMgr.AddModifier("SysFlyingModifier", 1f, false, 1);
			this.IsFlying = true;
			// A running goto toil is told to refresh its path so that it matches the new flying
			// state.
			if (this.JobEngine.CurJob != null && this.JobEngine.CurJob.GetCurToil() != null && this.JobEngine.CurJob.GetCurToil() is ToilGoto)
			{
				(this.JobEngine.CurJob.GetCurToil() as ToilGoto).FindPathFlag();
			}
		}

		/// <summary>
		/// Landing is refused while FLAG_FLYGAWALY is set. After landing on a grid that cannot be
		/// walked, the NPC moves to a walkable grid within 10. If none is found (a result of zero
		/// or less), it stays put.
		/// </summary>
		public void LeaveFlying()
		{
			if (!this.IsFlying || this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FLYGAWALY))
			{
				return;
			}
			this.PlayAnimation("Run", true);
			if (this.view != null)
			{
				this.view.LeaveFly();
			}
			this.PropertyMgr.RemoveModifier("SysFlyingModifier", false);
			this.IsFlying = false;
			if (!this.map.CheckGridWalkAble(this.Key, false))
			{
				int walkableAround = this.map.GetWalkableAround(this.Key, 10, false, 0, null);
				if (walkableAround > 0)
				{
					this.SetPostion(walkableAround, false, true);
				}
			}
		}

		public void SubSpecialFlag(g_emNpcSpecailFlag name, int count = 1)
		{
			this.SubSpecialFlag((int)name, count);
		}

		/// <summary>
		/// An absent key is ignored. The key is removed only when the value lands exactly on zero,
		/// so subtracting past zero leaves a negative value stored. Example: value 1, subtract 2,
		/// stored -1.
		/// </summary>
		public void SubSpecialFlag(int name, int count = 1)
		{
			if (!this.SpecialFlag.ContainsKey(name))
			{
				return;
			}
			Dictionary<int, int> specialFlag;
			(specialFlag = this.SpecialFlag)[name] = specialFlag[name] - count;
			if (this.SpecialFlag[name] == 0)
			{
				this.SpecialFlag.Remove(name);
			}
		}

		public void RemoveSpecialFlag(int name)
		{
			this.SpecialFlag.Remove(name);
		}

		public void RemoveSpecialFlag(g_emNpcSpecailFlag name)
		{
			this.RemoveSpecialFlag((int)name);
		}

		public bool CanDoAction
		{
			get
			{
				// Any health bit, including Demon, blocks actions, because HealthState must equal
				// Normal exactly. FLAG_MAGICING also blocks.
				return this.IsValid && !this.Hide && this.AtG && this.HealthState == g_emNpcHealthState.Normal && !this.IsDeath && !this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGICING);
			}
		}

		public bool CanDoAni
		{
			get
			{
				// Same as CanDoAction except that Demon is allowed and the magic flag is not
				// checked, so a demon NPC still animates.
				return this.IsValid && !this.Hide && this.AtG && (this.HealthState == g_emNpcHealthState.Normal || this.HealthState == g_emNpcHealthState.Demon) && !this.IsDeath;
			}
		}

		public bool CanDoMagic()
		{
			// Requires a gong, the Wisdom race, CanDoAction, no WorkBroken flag and a zero
			// FLAG_NOMAGIC counter.
			return this.PropertyMgr.Practice.Gong != null && this.AtG && !this.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken) && this.CanDoAction && this.Race.RaceType == g_emNpcRaceType.Wisdom && this.CheckSpecialFlag(g_emNpcSpecailFlag.FLAG_NOMAGIC) == 0;
		}

		public g_emNpcSex Sex
		{
			get
			{
				return this.PropertyMgr.Sex;
			}
		}

		public float Age
		{
			get
			{
				return this.PropertyMgr.Age;
			}
		}

		public RaceDef Race
		{
			get
			{
				return this.PropertyMgr.racedef;
			}
		}

		public string Name
		{
			get
			{
				return this.GetName();
			}
		}

		public float HealthValue
		{
			get
			{
				if (this.IsDeath)
				{
					return 0f;
				}
				return this.PropertyMgr.BodyData.HealthValue;
			}
		}

		public override bool IsDeath
		{
			get
			{
				// Dead when in a tomb, when the body data says dead, or once turned into a corpse.
				// Lingering NPCs satisfy the second test.
				return this.InTomb || (this.PropertyMgr.BodyData.Dead || this.IsCorpse);
			}
		}

		public override float MaxHp
		{
			get
			{
				// Corpses use a fixed 100. Before PropertyMgr exists, the base Thing value is
				// used.
				if (this.IsCorpse)
				{
					return 100f;
				}
				if (this.PropertyMgr == null)
				{
					return base.MaxHp;
				}
				return this.PropertyMgr.GetProperty("MaxHp", false);
			}
		}

		public override float MaxLing
		{
			get
			{
				// Chosen by Rank rather than by IsDisciple: only Rank Disciple reads the property,
				// and every other rank uses the def's LingMax.
				if (this.Rank == g_emNpcRank.Disciple)
				{
					return this.PropertyMgr.GetProperty("NpcLingMaxValue", false);
				}
				return this.def.LingMax;
			}
		}

		public float MaxAge
		{
			get
			{
				return this.PropertyMgr.GetProperty("MaxAge", false);
			}
		}

		[JsonProperty]
		public g_emNpcRank Rank { get; private set; }

		/// <summary>
		/// Re-ranks the NPC and keeps school head counts in step. Counts change only for
		/// player-owned NPCs that are not visitors and not WorkBroken. Passing checksame false
		/// forces the whole path even when the rank does not change.
		/// </summary>
		public void ChangeRank(g_emNpcRank rank, bool changerank = true, bool vistor = false, bool checksame = true)
		{
			if (checksame && this.Rank == rank)
			{
				return;
			}
			if (rank == g_emNpcRank.Disciple)
			{
				// Swaps the rank feature and removes the NegativeTime modifier when promoting to
				// disciple.
				this.PropertyMgr.RemoveFeature("Sys_Worker");
				this.PropertyMgr.AddFeature("Sys_Disciple");
				this.PropertyMgr.RemoveModifier("NegativeTime", false);
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.RemoveMsg(29, this);
					MsgMgr.Instance.RemoveMsg(30, this);
					MsgMgr.Instance.RemoveMsg(31, this);
					MsgMgr.Instance.RemoveMsg(32, this);
					MsgMgr.Instance.RemoveMsg(16, this);
				}
				else
				{
					MessageMgr.Instance.RemoveMessage(26, new List<Thing>
					{
						this
					});
				}
				// Tops the practice need up to Physique times 50. Example: Physique 2 targets 100,
				// so a need of 70 gets 30 added and a need above 100 is left alone.
				float num = this.PropertyMgr.Physique * 50f;
				if (this.Needs != null)
				{
					float needValue = this.Needs.GetNeedValue(g_emNeedType.Practice);
					if (needValue < num)
					{
						this.Needs.AddNeedValue(g_emNeedType.Practice, num - needValue);
					}
				}
				if (this.IsPlayerThing && !this.IsVistor && !this.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
				{
					// The worker count drops only when the NPC came from Worker. The disciple
					// count rises in either case.
					if (this.Rank == g_emNpcRank.Worker)
					{
						SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, -1);
					}
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDisciple, 1);
				}
			}
			else if (rank == g_emNpcRank.Worker)
			{
				this.PropertyMgr.RemoveFeature("Sys_Disciple");
				this.PropertyMgr.AddFeature("Sys_Worker");
				if (this.IsPlayerThing && !this.IsVistor && !this.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, 1);
				}
			}
			else if (this.IsPlayerThing && !this.IsVistor && !vistor)
			{
				// Reached for ranks other than Disciple and Worker, such as Joiner when defecting.
				// The vistor argument suppresses the count changes. The count of the rank being
				// left is decremented.
				if (this.Rank == g_emNpcRank.Disciple)
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDisciple, -1);
				}
				if (this.Rank == g_emNpcRank.Worker)
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, -1);
				}
			}
			// Rank must be assigned before InitBehaviour, which chooses the behaviour set from it.
			this.Rank = rank;
			this.InitBehaviour();
			if (this.IsPlayerThing)
			{
				// Global map modifiers and the work-free check are refreshed for player NPCs only.
				// ThingUpdate fires for every NPC.
				this.map.ApplyGlobleModifier(this);
				NpcMgr.Instance.CheckWorkFree();
			}
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
		}

		[JsonProperty]
		public bool IsCorpse { get; private set; }

		[JsonProperty]
		public float CorpseTime { get; private set; }

		/// <summary>
		/// Empty text is ignored. The list holds at most 100 entries; the oldest is dropped first.
		/// </summary>
		public void AddMemery(string txt, int about = 0)
		{
			if (string.IsNullOrEmpty(txt))
			{
				return;
			}
			if (this.MemeriesList.Count == 100)
			{
				this.MemeriesList.RemoveAt(0);
			}
			int num = Mathf.FloorToInt(this.world.DayHour);
			// The day shown is DayCount plus 1, and the minutes come from the fractional hour.
			// Example: day 0 at DayHour 13.75 gives day 1, 13:45.
			string timeDesc = string.Format(TFMgr.Get("{0}天 {1:D2}:{2:D2}"), this.world.DayCount + 1, num, (int)((this.world.DayHour - (float)num) * 60f));
			this.MemeriesList.Add(new Npc.NpcMemery
			{
				Txt = txt,
				About = about,
				TimeDesc = timeDesc
			});
		}

		/// <summary>
		/// Returns null when no memories exist.
		/// </summary>
		public Npc.NpcMemery GetRandomMemery()
		{
			if (this.MemeriesList.Count == 0)
			{
				return null;
			}
			return this.MemeriesList[World.RandomRange(0, this.MemeriesList.Count)];
		}

		/// <summary>
		/// Assigning the same bed is a no-op. The old bed and its room lose this owner, and a job
		/// running inside the old bed is interrupted. The new bed and its room gain the owner.
		/// Passing null only clears.
		/// </summary>
		public void SetBed(BuildingThing bed)
		{
			if (this.MyBed == bed)
			{
				return;
			}
			if (this.MyBed != null)
			{
				if (this.MyBed.AtRoom != null)
				{
					this.MyBed.AtRoom.RemoveOwner(this);
				}
				this.MyBed.RemoveOwner(this);
				if (this.InBuilding == this.MyBed)
				{
					this.JobEngine.InterruptJob("ChangeBed", false);
				}
			}
			this.MyBed = bed;
			if (this.MyBed != null)
			{
				this.MyBed.AddOwner(this);
				if (this.MyBed.AtRoom != null)
				{
					this.MyBed.AtRoom.AddOwner(this);
				}
				// In beginner mode, teach task 2 is finished once every active player NPC has a
				// bed. One bedless NPC stops the check.
				if (this.world.NewBee)
				{
					List<Npc> playerActiveNpcs = this.world.map.Things.GetPlayerActiveNpcs();
					bool flag = true;
					using (List<Npc>.Enumerator enumerator = playerActiveNpcs.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							if (enumerator.Current.MyBed == null)
							{
								flag = false;
								break;
							}
						}
					}
					if (flag)
					{
						TeachMgr.Instance.FinishTask(2);
					}
				}
			}
		}

		/// <summary>
		/// Same ownership swap as SetBed, without room ownership, job interruption or teaching
		/// checks.
		/// </summary>
		public void SetPracticePlace(BuildingThing bed)
		{
			if (this.MyPractice == bed)
			{
				return;
			}
			if (this.MyPractice != null)
			{
				this.MyPractice.RemoveOwner(this);
			}
			this.MyPractice = bed;
			if (this.MyPractice != null)
			{
				this.MyPractice.AddOwner(this);
			}
		}

		/// <summary>
		/// Stores references as IDs, which OnAfterLoad resolves back. NPCs in a tomb skip
		/// equipment, needs and fun. Corpses also skip hand, carried NPC, bed and practice place.
		/// Changes here must be mirrored in OnAfterLoad.
		/// </summary>
		protected override void OnGetSaveData(SL_Thing rs)
		{
			rs.Npc = new SL_Npc();
			if (this.view != null)
			{
				// The facing comes from the view, so an undrawn NPC saves the default angle.
				rs.Npc.Ang = this.view.targetdir;
			}
			if (this.InBuilding != null)
			{
				rs.Npc.InBuilding = this.InBuilding.ID;
			}
			if (!this.InTomb)
			{
				this.Equip.GetSaveData(rs.Npc);
			}
			if (!this.IsCorpse)
			{
				if (this.ItemInHand != null)
				{
					rs.Npc.ItemInHand = this.ItemInHand.ID;
				}
				if (this.NpcInHand != null)
				{
					rs.Npc.NpcInHand = this.NpcInHand.ID;
				}
				if (this.MyBed != null)
				{
					rs.Npc.Bed = this.MyBed.ID;
				}
				if (this.MyPractice != null)
				{
					rs.Npc.Practice = this.MyPractice.ID;
				}
				if (!this.InTomb && this.Needs != null)
				{
					this.Needs.GetSaveData(rs.Npc);
				}
				if (!this.InTomb && this.Fun != null)
				{
					this.Fun.GetSaveData(rs.Npc);
				}
			}
		}

		protected override void OnLoadSaveData(SL_Thing rs)
		{
		}

		/// <summary>
		/// Fills arrays that may be missing from the loaded data before anything reads them.
		/// InitNpc must run before the reference fixes below, because it creates Equip, and
		/// (through InitNpcReal and InitFun) Needs and Fun, which the AfterLoad calls use.
		/// </summary>
		protected override void OnAfterLoad(SL_Thing data)
		{
			if (this.TangMaster == null)
			{
				this.TangMaster = new List<int>();
			}
			if (this.TangMasterData == null)
			{
				this.TangMasterData = new int[2];
			}
			if (this.MasterData == null)
			{
				this.MasterData = new int[2];
			}
			RaceDef nameDef = NpcMgr.Instance.GetRaceDef(this.RaceDefName);
			this.InitNpc(nameDef, false, false, false, g_emNpcSex.None);
			if (!this.IsCorpse)
			{
				// A saved ID of zero or less means nothing was referenced.
				if (data.Npc.ItemInHand > 0)
				{
					this.PickItem(ThingMgr.Instance.FindThingByID(data.Npc.ItemInHand) as ItemThing, false);
				}
				if (data.Npc.NpcInHand > 0)
				{
					this.PickNpc(ThingMgr.Instance.FindThingByID(data.Npc.NpcInHand) as Npc);
				}
				if (data.Npc.Bed > 0)
				{
					this.MyBed = (ThingMgr.Instance.FindThingByID(data.Npc.Bed) as BuildingThing);
				}
				if (data.Npc.Practice > 0)
				{
					this.MyPractice = (ThingMgr.Instance.FindThingByID(data.Npc.Practice) as BuildingThing);
				}
				if (!this.InTomb)
				{
					this.Needs.AfterLoad(data.Npc);
				}
				if (!this.InTomb)
				{
					this.Fun.AfterLoad(data.Npc);
				}
				// Only for saves whose LoadVersion is positive and at most 0.9481: TargetMode is
				// set from IsDisciple, 1 for disciples and 0 otherwise.
				if (GameWatch.Instance.LoadVersion > 0f && GameWatch.Instance.LoadVersion <= 0.9481)
				{
					this.TargetMode = ((!this.IsDisciple) ? 0 : 1);
				}
			}
			if (data.Npc.InBuilding > 0)
			{
				this.InBuilding = (ThingMgr.Instance.FindThingByID(data.Npc.InBuilding) as BuildingThing);
			}
			if (!this.InTomb)
			{
				this.Equip.AfterLoad(data.Npc);
			}
			// Draw creates the view, so EnterFly, Face2Pos and the death animation are safe only
			// inside this on-ground branch.
			if (this.AtG)
			{
				this.Draw();
				if (this.IsFlying)
				{
					this.view.EnterFly();
				}
				this.view.Face2Pos(data.Npc.Ang);
				if (this.IsDeath)
				{
					this.PlayAnimation("Die", false);
				}
			}
			// An exploring NPC that PlacesMgr no longer tracks, in a save at version 0.9486 or
			// lower, is made visible again at its grid. One that PlacesMgr still tracks is put
			// back into the hidden exploring state.
			if (this.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
			{
				if (GameWatch.Instance.LoadVersion > 0f && GameWatch.Instance.LoadVersion <= 0.9486 && !PlacesMgr.Instance.CheckNpcExplore(this))
				{
					this.Hide = false;
					this.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE);
					this.SetPostion(this.Key, true, true);
					if (this.view != null)
					{
						this.view.fogunit.enabled = false;
					}
				}
				else if (PlacesMgr.Instance.CheckNpcExplore(this))
				{
					this.EnterMapExplore();
				}
			}
			// Leftover status messages are cleared for NPCs that loaded healthy.
			if (this.HealthState == g_emNpcHealthState.Normal)
			{
				MsgMgr.Instance.RemoveMsgByType("Zhuangtai", this);
			}
		}

		/// <summary>
		/// Scans the tool cells in order. A cell already holding the same def returns at once when
		/// the item is labelled Tool; otherwise the first empty cell is remembered. Example: Tool1
		/// holds another def and Tool2 is empty, so the result is Tool2. With every cell full and
		/// no match, the result is None.
		/// </summary>
		private g_emEquipType GetToolEquipCell(ItemThing item)
		{
			g_emEquipType result = g_emEquipType.None;
			for (g_emEquipType cell = g_emEquipType.Tool1; cell < g_emEquipType.ToolMax; cell++)
			{
				ItemThing equip = this.Equip.GetEquip(cell);
				if (equip != null && equip.def == item.def && item.def.Item.Lable == g_emItemLable.Tool)
				{
					return cell;
				}
				if (result == g_emEquipType.None && equip == null)
				{
					result = cell;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first empty Fu cell, or None when all are full.
		/// </summary>
		private g_emEquipType GetFuEquipCell(ItemThing item)
		{
			g_emEquipType result = g_emEquipType.None;
			for (g_emEquipType cell = g_emEquipType.Fu1; cell < g_emEquipType.Max; cell++)
			{
				ItemThing equip = this.Equip.GetEquip(cell);
				if (equip == null)
				{
					return cell;
				}
			}
			return result;
		}

		/// <summary>
		/// Fixed labels map to their own slot. Esoterica, and any label not listed, goes to the
		/// tool cells; Spell goes to the Fu cells. A null item or missing Equip gives None.
		/// </summary>
		public g_emEquipType CheckEquipCell(ItemThing item)
		{
			if (item == null || this.Equip == null)
			{
				return g_emEquipType.None;
			}
			g_emEquipType result;
			switch (item.def.Item.Lable)
			{
			case g_emItemLable.Weapon:
				result = g_emEquipType.Weapon;
				break;
			case g_emItemLable.Clothes:
				result = g_emEquipType.Clothes;
				break;
			case g_emItemLable.FightFabao:
				result = g_emEquipType.AtkFabao;
				break;
			case g_emItemLable.Hat:
				result = g_emEquipType.Hat;
				break;
			case g_emItemLable.Trousers:
				result = g_emEquipType.Trousers;
				break;
			case g_emItemLable.Esoterica:
				result = this.GetToolEquipCell(item);
				break;
			case g_emItemLable.Spell:
				result = this.GetFuEquipCell(item);
				break;
			default:
				result = this.GetToolEquipCell(item);
				break;
			}
			return result;
		}

		/// <summary>
		/// Each opposite-sex flag flips the result: a female with FLAG_OPPOSITESEXANI_F reports
		/// Male, and a male with FLAG_OPPOSITESEXANI_M reports Female. Without the flags the real
		/// sex is returned.
		/// </summary>
		public g_emNpcSex GetLogicSex()
		{
			int female;
			if (this.Sex == g_emNpcSex.Female)
			{
				female = (this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_F) ? 0 : 1);
			}
			else
			{
				female = (this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_OPPOSITESEXANI_M) ? 1 : 0);
			}
			return (female == 1) ? g_emNpcSex.Female : g_emNpcSex.Male;
		}

		/// <summary>
		/// Puts the item into the bag first if needed, so the bag gains the item even when no cell
		/// is found and the method returns false. A type of None is resolved through
		/// CheckEquipCell.
		/// </summary>
		public bool EquipItem(ItemThing item, g_emEquipType type = g_emEquipType.None)
		{
			if (item == null || this.Equip == null)
			{
				return false;
			}
			if (!this.Bag.ItemInBag(item))
			{
				this.Bag.AddItem(item, null);
			}
			if (type == g_emEquipType.None)
			{
				type = this.CheckEquipCell(item);
			}
			if (type == g_emEquipType.None)
			{
				return false;
			}
			this.Equip.EquipItem(item, type, false);
			return true;
		}

		public ItemThing GetEquip(g_emEquipType type)
		{
			if (this.Equip == null)
			{
				return null;
			}
			return this.Equip.GetEquip(type);
		}

		[JsonProperty]
		public List<Npc.NpcTitle> Titles { get; private set; }

		/// <summary>
		/// Zero means no title. A stale id, one whose title was removed, resets CurTitlte to 0 so
		/// later calls return early.
		/// </summary>
		public Npc.NpcTitle GetCurTitle()
		{
			if (this.CurTitlte == 0)
			{
				return null;
			}
			Npc.NpcTitle npcTitle = this.Titles.Find((Npc.NpcTitle t) => t.Id == this.CurTitlte);
			if (npcTitle == null)
			{
				this.CurTitlte = 0;
			}
			return npcTitle;
		}

		public void SetTitle(int id)
		{
			this.CurTitlte = id;
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
		}

		/// <summary>
		/// Named titles are deduplicated by name and type, and a duplicate returns 0. Unnamed
		/// titles, such as the Tang titles added with a null name, are never deduplicated. Ids come
		/// from TitleMID, so the first is 1. The first title added becomes current.
		/// </summary>
		public int AddTitle(string name, int p = 0, g_emNpcTitleType tp = g_emNpcTitleType.Normal, int l = 4, string desc = null, bool removetype = false)
		{
			if (removetype)
			{
				this.RemoveTitleByType(tp, null);
			}
			if (!string.IsNullOrEmpty(name) && this.Titles.Find((Npc.NpcTitle t) => t.title == name && t.type == tp) != null)
			{
				return 0;
			}
			this.Titles.Add(new Npc.NpcTitle
			{
				title = name,
				type = tp,
				Id = ++this.TitleMID,
				param = p,
				level = l,
				desc = desc
			});
			if (this.CurTitlte == 0)
			{
				this.SetTitle(this.TitleMID);
			}
			return this.TitleMID;
		}

		public void RemoveTitleByType(g_emNpcTitleType type, int? param = null)
		{
			// A null param removes every title of the type. Otherwise the title's param must also
			// match. Example: (Tang, 5) removes only the Tang title tied to id 5.
			this.Titles.RemoveAll((Npc.NpcTitle t) => t.type == type && (param == null || (t.param == param.GetValueOrDefault() && param != null)));
		}

		public void RemoveTitleByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			this.Titles.RemoveAll((Npc.NpcTitle t) => t.title == name);
		}

		public void RemoveTitleByID(int id)
		{
			this.Titles.RemoveAll((Npc.NpcTitle t) => t.Id == id);
		}

		/// <summary>
		/// Ensures Titles exists and resets HealthState to Normal. Fresh creation builds
		/// PropertyMgr, JobEngine and Bag; while loading, PropertyMgr.AfterLoad reattaches the
		/// deserialized manager instead. Equip is always rebuilt.
		/// </summary>
		public void InitNpc(RaceDef racedef, bool oncreate = false, bool justfight = false, bool random = false, g_emNpcSex sex = g_emNpcSex.None)
		{
			if (this.Titles == null)
			{
				this.Titles = new List<Npc.NpcTitle>();
			}
			this.RaceDefName = racedef.Name;
			this.HealthState = g_emNpcHealthState.Normal;
			this.m_cFeeling = new NpcFeeling(this);
			if (!WorldMgr.Instance.IsLoading)
			{
				this.PropertyMgr = new NpcPropertyMgr(this, racedef);
				this.JobEngine = new JobNpcEngine(this);
				this.Bag = new ThingsBag(this, 0);
			}
			else
			{
				this.PropertyMgr.AfterLoad(this, racedef);
			}
			this.Equip = new NpcEquipData();
			this.Equip.Init(this);
			if (!WorldMgr.Instance.IsLoading)
			{
				// A fresh fight body gets the NPC's camp and a warning range, 8 for zombies. A
				// loaded one is only reinitialized and given its range.
				FightBody fightBody = new FightBody();
				this.FightBody = fightBody;
				fightBody.Init(this, g_emFightBodyType.Npc);
				fightBody.SetCamp(this.Camp, false);
				fightBody.SetWarningRange(this.IsZombie ? 8f : racedef.WarningRange);
			}
			else if (this.FightBody != null)
			{
				this.FightBody.Init(this, g_emFightBodyType.Npc);
				this.FightBody.SetWarningRange(this.IsZombie ? 8f : racedef.WarningRange);
			}
			// justfight skips fun, oncreate skips needs and behaviours, and random rerolls age,
			// sex and name. Races without genders are forced to Male.
			if (!justfight)
			{
				this.InitFun();
			}
			if (!oncreate)
			{
				this.InitNpcReal();
			}
			if (random)
			{
				this.PropertyMgr.RandomAgeSexAndName((this.Race.HasGenders > 0) ? sex : g_emNpcSex.Male, true);
			}
			// The loading path ends here, so the def's BindModifier is added only on fresh
			// creation.
			if (WorldMgr.Instance.IsLoading)
			{
				this.JobEngine.AfterLoad();
				return;
			}
			if (!string.IsNullOrEmpty(this.def.BindModifier))
			{
				this.AddModifier(this.def.BindModifier, 1f, false, 1);
			}
		}

		public void FightWith(Thing from, bool kill = false)
		{
			if (this.FightBody == null)
			{
				return;
			}
			// Only Normal or Demon NPCs react.
			if (this.HealthState != g_emNpcHealthState.Normal && this.HealthState != g_emNpcHealthState.Demon)
			{
				return;
			}
			// KillNpc is set only for a kill request against an NPC that cannot act.
			// CheckEnemyVaild then accepts that NPC regardless of camp.
			if (from != null && from.ThingType == g_emThingType.Npc && !(from as Npc).CanDoAction && kill)
			{
				this.KillNpc = from.ID;
			}
			else
			{
				this.KillNpc = 0;
			}
			this.FightBody.SetTarget(from);
			// The target is always updated, but a new JobFight starts only when the NPC is not
			// already fighting or running away. Attackers are first given at least 30 of
			// AttackTime.
			if (this.FightBody.IsFighting || this.FightBody.RunAway > 0f)
			{
				return;
			}
			if (this.FightBody.IsAttacker)
			{
				this.FightBody.AttackTime = Mathf.Max(30f, this.FightBody.AttackTime);
			}
			this.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobFight", null, new object[0]));
		}

		public void CastSkill(string skill, Thing who = null, int key = 0)
		{
			// Assumes FightBody exists. JobFight starts only when the cast did not already leave
			// the NPC fighting.
			this.FightBody.CastSkill(skill, who, key);
			if (this.FightBody.IsFighting)
			{
				return;
			}
			this.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobFight", null, new object[0]));
		}

		public override bool ReduceDamage(float v, Npc from = null, g_emElementKind element = g_emElementKind.None, g_emDamageSource source = g_emDamageSource.None, Vector3? hitpos = null)
		{
			// A disciple hitting a non-disciple it is targeting takes a 0.02 practice penalty.
			// Puppet and zombie victims are exempt.
			if (!this.IsPuppet && !this.IsZombie && from != null && from.IsDisciple && !this.IsDisciple && from.FightBody.Target == this)
			{
				from.PropertyMgr.Practice.AddPenalty(0.02f);
			}
			bool result = true;
			float num = v;
			// While LingV exceeds 1, ling absorbs the hit. The damage is scaled by one minus the
			// element's resistance, then divided by the conversion rate to give the ling cost.
			if (this.LingV > 1f)
			{
				float num2 = 1f;
				switch (element)
				{
				case g_emElementKind.Jin:
					num2 -= this.GetProperty("NpcFight_ShieldResistanceToJin");
					break;
				case g_emElementKind.Mu:
					num2 -= this.GetProperty("NpcFight_ShieldResistanceToMu");
					break;
				case g_emElementKind.Shui:
					num2 -= this.GetProperty("NpcFight_ShieldResistanceToShui");
					break;
				case g_emElementKind.Huo:
					num2 -= this.GetProperty("NpcFight_ShieldResistanceToHuo");
					break;
				case g_emElementKind.Tu:
					num2 -= this.GetProperty("NpcFight_ShieldResistanceToTu");
					break;
				}
				float num3 = v * num2;
				// Example: v 100 and Jin resistance 0.2 give 80. A rate of 2 with AddP 0.5 plus
				// equip 1 is 2*1.5+1 = 4, so the cost is 20.
				float num4 = this.GetProperty("NpcFight_ShieldConversionRate") * (1f + this.GetProperty("NpcFight_ShieldConversionRateAddP")) + this.GetProperty("NpcFight_ShieldConversionEquipAdd");
				num3 /= num4;
				// With 50 ling, 20 is spent, no damage passes, and the method returns false. With
				// 10 ling, all of it is spent and num becomes 100 - 10*4 = 60, computed from the
				// unresisted v.
				if (num3 < this.LingV)
				{
					this.AddLing(-num3);
					num = 0f;
					result = false;
				}
				else
				{
					num -= this.LingV * num4;
					this.AddLing(-this.LingV);
				}
			}
			// Inside this method, num changes Hp only for puppets. For other NPCs it is not used
			// further here.
			if (num > 0f && this.IsPuppet)
			{
				this.AddPuppetHP(-num);
			}
			this.FightBody.OnBeReduceDamage(from);
			if (this.IsPlayerThing && from != null)
			{
				if (from.IsPlayerThing)
				{
					this.AddFavour(from, "BeAttack", null);
				}
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.AddMsg(35, this, null, 0, true, false);
				}
				else
				{
					MessageMgr.Instance.AddMessage(7, new List<Thing>
					{
						this
					}, null, -1, 0, 0);
				}
			}
			// A positive v counts as a real hit and plays the throttled hit reaction. Zero or
			// negative only raises the will-be-hit event. Both pass whether the shield absorbed
			// everything.
			if (v > 0f)
			{
				this.BeHit();
				EventMgr.Instance.EventTrigger(g_emEvent.FightBodyBeHit, this, new object[]
				{
					result,
					hitpos,
					from
				});
			}
			else
			{
				EventMgr.Instance.EventTrigger(g_emEvent.WillFightBodyBeHit, this, new object[]
				{
					result,
					hitpos,
					from
				});
			}
			return result;
		}

		/// <summary>
		/// Ignored in Build mode. The first call creates a whole-body abrasion damage entry and
		/// stores its ID. Later calls look it up and set its severity to 1 - Hp/MaxHp; example:
		/// 1500 of 2000 gives 0.25.
		/// </summary>
		public void AddPuppetHP(float v)
		{
			if (this.world.GameMode == g_emGameMode.Build)
			{
				return;
			}
			this.Hp += v;
			NpcBodyData.NpcDamage npcDamage = null;
			if (this.PuppetCoreDamage == 0)
			{
				npcDamage = this.AddDamage("TheWholeBody", "Puppet_Abrasion", 0f, false);
				this.PuppetCoreDamage = npcDamage.ID;
			}
			else
			{
				npcDamage = this.PropertyMgr.BodyData.GetDamage(this.PuppetCoreDamage);
			}
			if (npcDamage != null)
			{
				this.PropertyMgr.BodyData.UpdateDamageP(npcDamage, 1f - this.Hp / this.MaxHp);
			}
			else
			{
				// A lost core damage entry kills the puppet outright.
				this.PropertyMgr.BodyData.Kill(TFMgr.Get("丢失核心"), false);
				GException.G_Assert(false, "Puppet Core Missiong!");
			}
			if (this.Hp <= 0f)
			{
				this.PropertyMgr.BodyData.Kill(TFMgr.Get("丢失核心"), false);
			}
			EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, this, new object[0]);
		}

		/// <summary>
		/// HealthState is a bit set; a bit already present is ignored. CanDoAction is sampled
		/// before and after the change so that OnLostAct runs only on the transition from able to
		/// unable.
		/// </summary>
		public void AddHealthState(g_emNpcHealthState state)
		{
			if ((this.HealthState & state) > g_emNpcHealthState.Normal)
			{
				return;
			}
			bool canDoAction = this.CanDoAction;
			this.HealthState |= state;
			// The current job is interrupted unless the new state is Demon or the job is
			// JobMoveToBed, so being carried to bed is not cut short.
			if (this.JobEngine.CurJob != null && state != g_emNpcHealthState.Demon && this.JobEngine.CurJob.jobdef != JobMgr.Instance.GetDef("JobMoveToBed"))
			{
				this.JobEngine.InterruptJob("Health:" + state, true);
				if (this.IsPlayerThing)
				{
					switch (state)
					{
					// Downed, Coma and Dying share one message id under the newer system, told
					// apart by the 0, 1 and 2 parameter.
					case g_emNpcHealthState.Downed:
						if (MessageMgr.UseOldMessage)
						{
							MsgMgr.Instance.AddMsg(9, this, null, 0, true, false);
						}
						else
						{
							MessageMgr.Instance.AddMessage(23, new List<Thing>
							{
								this
							}, null, 0, 0, 0);
						}
						break;
					case g_emNpcHealthState.Coma:
						if (MessageMgr.UseOldMessage)
						{
							MsgMgr.Instance.AddMsg(10, this, null, 0, true, false);
						}
						else
						{
							MessageMgr.Instance.AddMessage(23, new List<Thing>
							{
								this
							}, null, 1, 0, 0);
						}
						break;
					case g_emNpcHealthState.Dying:
						if (MessageMgr.UseOldMessage)
						{
							MsgMgr.Instance.AddMsg(11, this, null, 0, true, false);
						}
						else
						{
							MessageMgr.Instance.AddMessage(23, new List<Thing>
							{
								this
							}, null, 2, 0, 0);
						}
						break;
					}
				}
			}
			bool canDoAction2 = this.CanDoAction;
			if (canDoAction2 != canDoAction && !canDoAction2)
			{
				this.OnLostAct();
				if (this.IsPlayerThing)
				{
					NpcMgr.Instance.CheckWorkFree();
				}
			}
		}

		/// <summary>
		/// Unequips the weapon, lands, and plays Down unless Demon is the only unhealthy bit.
		/// Falling while fighting changes the school score.
		/// </summary>
		private void OnLostAct()
		{
			if (this.Equip != null)
			{
				this.Equip.UnEquipItem(g_emEquipType.Weapon, true, 0);
			}
			this.LeaveFlying();
			if (!this.CheckHealthState(g_emNpcHealthState.Demon) || this.CheckHealthState(g_emNpcHealthState.Downed) || this.CheckHealthState(g_emNpcHealthState.Coma) || this.CheckHealthState(g_emNpcHealthState.Dying))
			{
				this.PlayAnimation("Down", false);
			}
			if (this.FightBody.IsFighting)
			{
				if (this.IsPlayerThing)
				{
					if (this.Rank == g_emNpcRank.Disciple)
					{
						// Scaled by the disciple count. Example: 4 disciples give a factor of 1 -
						// 0.05 = 0.95. A falling non-player attacker gives 1.01.
						SchoolMgr.Instance.ChangeBaseScoreP(1f - 0.2f / SchoolMgr.Instance.DiscipleCount);
						return;
					}
				}
				else if (this.FightBody.IsAttacker)
				{
					SchoolMgr.Instance.ChangeBaseScoreP(1.01f);
				}
			}
		}

		/// <summary>
		/// The bit's presence is checked first, so the XOR always clears it. Back at Normal, or
		/// Demon alone, work availability is rechecked and health messages are dropped.
		/// </summary>
		public void RemoveHealthState(g_emNpcHealthState state)
		{
			if ((this.HealthState & state) <= g_emNpcHealthState.Normal)
			{
				return;
			}
			this.HealthState ^= state;
			if (this.HealthState == g_emNpcHealthState.Normal || this.HealthState == g_emNpcHealthState.Demon)
			{
				if (this.IsPlayerThing)
				{
					NpcMgr.Instance.CheckWorkFree();
				}
				if (MessageMgr.UseOldMessage)
				{
					MsgMgr.Instance.RemoveMsgByType("Zhuangtai", this);
					return;
				}
				MessageMgr.Instance.RemoveMessage(23, null);
			}
		}

		public bool CheckHealthState(g_emNpcHealthState state)
		{
			// True when any of the given bits is set.
			return (this.HealthState & state) > g_emNpcHealthState.Normal;
		}

		protected override void OnPutToGround()
		{
			// BornGrid is refreshed on every put-down. Animal respawn and winter hiding use it as
			// the spawn point.
			this.BornGrid = this.Key;
			if (!WorldMgr.Instance.IsLoading)
			{
				if (!string.IsNullOrEmpty(this.Race.NormalAttack))
				{
					ItemThing normalWeapon = ThingMgr.Instance.GetNormalWeapon(this.Race.NormalAttack);
					this.Equip.SetNormalAttackWeapon(normalWeapon);
				}
				this.PropertyMgr.OnPutDown();
			}
			// Corpses do not reactivate their fight body.
			if (this.FightBody != null && !this.IsCorpse)
			{
				this.FightBody.OnPutDown();
			}
			EventMgr.Instance.EventTrigger(g_emEvent.NpcPutDown, this, new object[0]);
		}

		public float GetProperty(string name)
		{
			return this.PropertyMgr.GetProperty(name, false);
		}

		/// <summary>
		/// Behaviours are installed before needs. On fresh creation Hp is filled, and a non-player
		/// disciple may get a random title, with the chance looked up by GongStateLevel.
		/// </summary>
		public void InitNpcReal()
		{
			this.InitBehaviour();
			this.InitNeeds();
			if (!WorldMgr.Instance.IsLoading)
			{
				this.Hp = this.MaxHp;
				if (!this.IsPlayerThing && this.IsDisciple && World.RandomRate(GameDefine.NpcLevel2TitleRate[(int)this.PropertyMgr.Practice.GongStateLevel]))
				{
					this.AddTitle(NpcMgr.Instance.RandomTitle(this, -1), 0, g_emNpcTitleType.Normal, 4, null, false);
				}
			}
			if (this.view != null)
			{
				this.view.UpdateData();
			}
		}

		/// <summary>
		/// Returns a constant 500 whatever the def.
		/// </summary>
		public int GetCarryCount(ThingDef def)
		{
			return 500;
		}

		/// <summary>
		/// Drops any NPC already carried first. The carrier marks CarryKind 2 and stores its own ID
		/// in the carried NPC's FLAG_BEPICK. OnStep then moves the carried NPC to the carrier's
		/// position on every step.
		/// </summary>
		public void PickNpc(Npc him)
		{
			if (him == null)
			{
				return;
			}
			if (this.NpcInHand != null)
			{
				this.PutDownNpc();
			}
			this.NpcInHand = him;
			this.SetSpecialFlag(g_emNpcSpecailFlag.CarryKind, 2);
			him.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK, this.ID);
			if (this.view != null)
			{
				this.view.OnPickUpNpc(him, false);
			}
		}

		/// <summary>
		/// Reverses PickNpc. It reaches for the view without a null check, so it expects a drawn
		/// carrier.
		/// </summary>
		public void PutDownNpc()
		{
			if (this.NpcInHand == null)
			{
				return;
			}
			this.NpcInHand.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK, 0);
			this.view.OnPickUpNpc(this.NpcInHand, true);
			this.NpcInHand = null;
			this.SetSpecialFlag(g_emNpcSpecailFlag.CarryKind, 0);
		}

		/// <summary>
		/// QuickWork gives a flat 200. Otherwise the value is 4 scaled by the current driver's
		/// bonus; example: WorkAddp 0.25 gives 5.
		/// </summary>
		public float GetWorkEfficiency(JobBase job)
		{
			if (GameMain.Instance.QuickWork)
			{
				return 200f;
			}
			return 4f * (1f + GameEventMgr.Instance.GetCurDriver().WorkAddp);
		}

		/// <summary>
		/// Registers the NPC at a workspace slot. With setpos it also snaps the logical and view
		/// positions to the slot and turns to face its angle.
		/// </summary>
		public void JumpInBuilding(BuildingThing b, int index, bool setpos = true)
		{
			this.InBuilding = b;
			this.m_nWorkSpaceIndex = index;
			b.NpcJumpIn(this, this.m_nWorkSpaceIndex);
			if (setpos)
			{
				this.SetPostion(index, false, true);
				this.Pos = b.GetWorkSpacePos(index);
				this.view.SetPostion(this.Pos);
				this.view.Face2Pos(b.GetWorkSpaceAng(index));
			}
		}

		/// <summary>
		/// Unregisters from the building and resets the slot to the -1 sentinel. With movepos, an
		/// NPC left on a grid that cannot be walked moves to a walkable one within 5.
		/// </summary>
		public void JumpOutFromBuilding(bool movepos = false)
		{
			if (this.InBuilding == null)
			{
				return;
			}
			this.InBuilding.NpcJumpOut(this, this.m_nWorkSpaceIndex);
			this.m_nWorkSpaceIndex = -1;
			this.InBuilding = null;
			if (movepos && !this.map.CheckGridWalkAble(this.Key, false))
			{
				int walkableAround = WorldMgr.Instance.curWorld.map.GetWalkableAround(this.Key, 5, true, 0, null);
				if (walkableAround > 0)
				{
					this.SetPostion(walkableAround, false, true);
				}
			}
		}

		/// <summary>
		/// Zero while move is locked. Walking scales MoveSpeed, floored at 0, by 1 - cost*1.3/100
		/// with a floor of 0.5. Example: cost 20 gives 0.74, while cost 50 gives 0.35, raised to
		/// 0.5. Flying ignores MoveSpeed and terrain.
		/// </summary>
		public float GetSpeed()
		{
			if (this.LockMove)
			{
				return 0f;
			}
			float num = Mathf.Max(0f, this.PropertyMgr.GetProperty("MoveSpeed", false));
			if (this.IsFlying)
			{
				num = 3f + 5f * this.PropertyMgr.GetBodyFunction(g_emNpcBasePropertyType.Meridian);
			}
			else
			{
				int nodeWalkCost = this.map.GetNodeWalkCost(this.Key, false);
				num *= Mathf.Max(1f - ((float)nodeWalkCost * 1.3f / 100f), 0.5f);
				// Snow of 200 or more on water adds a flat 2.
				if (this.map.Snow.GetSnow(this.Key) >= 200 && this.map.Terrain.GetTerrain(this.Key).IsWater)
				{
					num += 2f;
				}
			}
			return num;
		}

		/// <summary>
		/// The view is told to show an empty hand even when there was nothing to store.
		/// </summary>
		public void MoveItemInHand2Bag()
		{
			if (this.ItemInHand != null)
			{
				this.Bag.AddItem(this.ItemInHand, null);
			}
			this.ItemInHand = null;
			if (this.view != null)
			{
				this.view.ChangeItemInHand(null);
			}
		}

		/// <summary>
		/// Puts the whole free stack down and drops it at the current grid.
		/// </summary>
		public void ClearHand()
		{
			if (this.ItemInHand == null)
			{
				return;
			}
			ItemThing t = this.PutDownItem(0);
			this.map.DropItem(t, this.Key, true, true, true, false, 60f);
		}

		/// <summary>
		/// Items not on the ground come out of the bag first. When the new item has the same def as
		/// the held stack, its count is merged in through SubCount with a negative amount and the
		/// picked thing is removed. Otherwise the old stack is dropped (dropold) or returned to the
		/// bag.
		/// </summary>
		public void PickItem(ItemThing item, bool dropold = false)
		{
			if (item != null && !item.AtG)
			{
				this.Bag.RemoveItem(item);
			}
			if (item != null)
			{
				item.PickUp();
			}
			if (this.ItemInHand != null)
			{
				if (item != null && this.ItemInHand.def == item.def)
				{
					this.ItemInHand.SubCount(-item.Count);
					ThingMgr.Instance.RemoveThing(item, false, false);
					this.view.ChangeItemInHand(this.ItemInHand.def);
					return;
				}
				if (dropold)
				{
					this.map.DropItem(this.ItemInHand, this.Key, false, true, false, false, 0f);
				}
				else
				{
					this.Bag.AddItem(this.ItemInHand, null);
				}
			}
			this.ItemInHand = item;
			if (this.view != null)
			{
				this.view.ChangeItemInHand(this.ItemInHand.def);
			}
		}

		/// <summary>
		/// Called through EventOnDestroy of the held item. Clears the hand and the view's item, and
		/// expects a view.
		/// </summary>
		private void ItemInHandDestroy(Thing t)
		{
			this.ItemInHand = null;
			this.view.ChangeItemInHand(null);
		}

		/// <summary>
		/// A count of 0 means all free units. A smaller count splits that many off and the hand
		/// keeps the rest; example: 10 free and count 3 returns 3 and leaves 7. A full count hands
		/// the stack itself over.
		/// </summary>
		public ItemThing PutDownItem(int count = 0)
		{
			if (this.ItemInHand == null)
			{
				return null;
			}
			if (count == 0)
			{
				count = this.ItemInHand.FreeCount;
			}
			GException.G_Assert(count <= this.ItemInHand.FreeCount, null);
			ItemThing result;
			if (count < this.ItemInHand.FreeCount)
			{
				result = this.ItemInHand.Split(count, true);
			}
			else
			{
				result = this.ItemInHand;
				this.ItemInHand = null;
			}
			// Also catches a held stack that the split left invalid, clearing the hand and the
			// view.
			if (this.ItemInHand == null || !this.ItemInHand.IsValid)
			{
				this.ItemInHand = null;
				this.view.ChangeItemInHand(null);
			}
			return result;
		}

		/// <summary>
		/// Adds every fun def whose sex requirement is None or matches the NPC's sex.
		/// </summary>
		private void InitFun()
		{
			this.Fun = new NpcFun(this);
			foreach (KeyValuePair<string, FunDef> keyValuePair in FunDefine.Instance.FunDefs)
			{
				if (keyValuePair.Value.SexNeed == g_emNpcSex.None || keyValuePair.Value.SexNeed == this.Sex)
				{
					this.Fun.AddFun(keyValuePair.Key);
				}
			}
		}

		/// <summary>
		/// Wisdom races get seven needs. Every other race gets the animal food and rest needs.
		/// </summary>
		private void InitNeeds()
		{
			this.Needs = new NpcNeeds(this);
			if (this.Race.RaceType == g_emNpcRaceType.Wisdom)
			{
				this.Needs.AddNeed(new FoodNeed(this));
				this.Needs.AddNeed(new WaterNeed(this));
				this.Needs.AddNeed(new RestNeed(this));
				this.Needs.AddNeed(new FunNeed(this));
				this.Needs.AddNeed(new DemonNeed(this));
				this.Needs.AddNeed(new MindStateNeed(this));
				this.Needs.AddNeed(new PracticeNeed(this));
				return;
			}
			this.Needs.AddNeed(new AnimalFoodNeed(this));
			this.Needs.AddNeed(new AnimalRestNeed(this));
		}

		/// <summary>
		/// Non-food, non-elixir items return false after a mood, 5 damage to the item, and a 30
		/// percent chance of abdominal pain.
		/// </summary>
		public bool EatItem(ItemThing item)
		{
			if (item.def.Item.Food == null && item.def.Item.Elixir == null)
			{
				this.AddMood("Eat1", string.Empty);
				item.ReduceDamage(5f, null, g_emElementKind.None, g_emDamageSource.None, null);
				if (World.RandomRate(0.3f))
				{
					this.AddDamage("TheWholeBody", "AbdominalPain", 0.5f, false);
				}
				return false;
			}
			if (item.TagData.CheckTag("_SHIT") > 0 && this.IsPlayerThing && !this.IsVistor)
			{
				GameWatch.Instance.Achievement.UnLockAchievement(2020);
				GameWatch.Instance.BuryingPoint(BuryingPointType.Eat, 1);
			}
			if (item.def.Item.Food != null)
			{
				FoodData food = item.def.Item.Food;
				// Food without practice nutrition can overfill. Example: nutrition 30 on a food
				// need of 140 reaches 170, which is over 160 and causes distention. The values are
				// still added afterwards.
				if (food.PracticeNutrition <= 0 && (food.Nutrition + this.Needs.GetNeedValue(g_emNeedType.Food) > 160f || food.Water + this.Needs.GetNeedValue(g_emNeedType.Water) > 160f))
				{
					this.AddMood("Hungry4", string.Empty);
					this.PropertyMgr.BodyData.AddDamage("TheWholeBody", "AbdominalDistention", 1f, true, false, 0f, 0f);
				}
				this.Needs.AddNeedValue(g_emNeedType.Food, food.Nutrition * this.GetProperty("NutritionRecoveryConstant"));
				this.Needs.AddNeedValue(g_emNeedType.Water, food.Water * this.GetProperty("WaterRecoveryConstant"));
				this.Needs.AddNeedValue(g_emNeedType.Practice, food.PracticeNutrition * this.GetProperty("PracticeFoodRecoveryConstant"));
				this.Needs.AddNeedValue(g_emNeedType.Fun, food.FunAddion);
				if (food.Moods != null)
				{
					for (int i = 0; i < food.Moods.Count; i++)
					{
						this.AddMood(food.Moods[i], item.GetName());
					}
				}
				if (food.Damages != null)
				{
					GameDefine.RandomDamage(this, food.Damages, 1f, string.Format(TFMgr.Get("食用了{0}"), item.GetName()), false, 1f);
				}
				if (!string.IsNullOrEmpty(food.Modifier))
				{
					this.PropertyMgr.AddModifier(food.Modifier, 1f, false, 1);
				}
				if (item.def.Item.Food.EatDirectable == 0)
				{
					this.AddMood("Eat4", item.GetName());
				}
			}
			// maxLing is read before any elixir modifier is applied, so the overflow check uses
			// the capacity from before eating.
			float num = 0f;
			float maxLing = this.MaxLing;
			// Elixirs can be limited to disciples, and are refused for lingering NPCs unless the
			// elixir allows it.
			if (item.def.Item.Elixir != null && (item.def.Item.Elixir.DiscipleOnly <= 0 || this.IsDisciple) && (item.def.Item.Elixir.Lingering > 0 || !this.IsLingering))
			{
				float num2 = 1f;
				// The stored resistance factor starts at 1. Each level of YouPower multiplies
				// potency by 1.2; example: YouPower 2 gives 1.44.
				if (!this.ElixirFesistance.TryGetValue(item.def.Name, out num2))
				{
					num2 = 1f;
				}
				if (item.YouPower > 0)
				{
					num2 *= Mathf.Pow(1.2f, item.YouPower);
				}
				num = item.def.Item.Elixir.Ling * num2;
				if (!string.IsNullOrEmpty(item.def.Item.Elixir.Modifier))
				{
					this.PropertyMgr.AddModifier(item.def.Item.Elixir.Modifier, num2, false, 1);
				}
				// Each time an elixir with Fesistance other than 1 is eaten, the stored factor is
				// multiplied by it. Example: 0.8 gives potency 1, 0.8, 0.64 on the first, second
				// and third use.
				if (item.def.Item.Elixir.Fesistance != 1f)
				{
					if (!this.ElixirFesistance.ContainsKey(item.def.Name))
					{
						this.ElixirFesistance[item.def.Name] = item.def.Item.Elixir.Fesistance;
					}
					else
					{
						Dictionary<string, float> elixirFesistance;
						(elixirFesistance = this.ElixirFesistance)[item.def.Name] = elixirFesistance[item.def.Name] * item.def.Item.Elixir.Fesistance;
					}
				}
				if (item.def.Item.Elixir.RecoveryLable != null && item.def.Item.Elixir.RecoveryLable.Count > 0)
				{
					this.PropertyMgr.BodyData.AddElixir(item.def, 1f);
				}
				if (item.def.Item.Elixir.ZhuJi > 0f && this.Rank != g_emNpcRank.Disciple)
				{
					this.PropertyMgr.Practice.AddZhuJi(item.def.Item.Elixir.ZhuJi * num2);
				}
				if (!string.IsNullOrEmpty(item.def.Item.Elixir.Script))
				{
					LuaMgr.Instance.NpcDoLua(this, item.def.Item.Elixir.Script, null);
				}
				if (item.def.Item.Elixir.TreeExp > 0 && this.IsDisciple)
				{
					this.PropertyMgr.Practice.AddTreeExp(item.def.Item.Elixir.TreeExp * num2, false);
				}
				if (item.def.Item.Elixir.BodyType != 0)
				{
					if (this.Race.RaceType == g_emNpcRaceType.Wisdom)
					{
						g_emNpcBodyType bodyType = this.BodyType;
						// Wisdom races shift body type within 1..3 and flag the view for a model
						// update when it changes.
						this.BodyType = (g_emNpcBodyType)Mathf.Clamp((int)this.BodyType + item.def.Item.Elixir.BodyType, 1, 3);
						if (bodyType != this.BodyType && this.view != null)
						{
							this.view.needUpdateMod = true;
						}
					}
					else
					{
						// Other races shift age by BodyType times 10, clamped so age stays at
						// least 1 and below MaxAge - 1. Example: age 5 with BodyType -1 gives -10,
						// clamped to -4.
						int num3 = item.def.Item.Elixir.BodyType * 10;
						num3 = (int)Mathf.Clamp((float)num3, -this.Age + 1f, Mathf.Max(0f, this.MaxAge - this.Age - 1f));
						if (num3 != 0)
						{
							this.PropertyMgr.AddAge(num3);
						}
					}
				}
				if (item.def.Item.Elixir.Reborn > 0)
				{
					NpcMgr.Instance.RebornNpc(this, false);
				}
			}
			// Rank disciples also absorb the item's own ling at a rate capped at 1.
			if (this.Rank == g_emNpcRank.Disciple)
			{
				float num4 = Mathf.Min(1f, this.GetProperty("LingAbsorbSpeed"));
				num += item.LingV * num4;
			}
			// Every full 40 percent of capacity spilled adds one injury. Example: maxLing 100 and
			// num 190 spill 90, which is 2 injuries.
			if (num > maxLing)
			{
				float f = num - maxLing;
				for (int j = Mathf.FloorToInt(f / (maxLing * 0.4f)), k = 0; k < j; k++)
				{
					NpcBodyData.NpcDamage npcDamage = this.PropertyMgr.BodyData.AddDamage("TheWholeBody", "LingSpillsInjury", 1f, true, false, 0f, 0f);
					if (npcDamage != null)
					{
						npcDamage.From = item.GetName() + TFMgr.Get("内灵气");
					}
				}
			}
			this.AddLing(num);
			return true;
		}

		/// <summary>
		/// Ignored for Rank Disciple. count becomes the modifier's stack.
		/// </summary>
		public void AddDissatisfaction(int count = 0)
		{
			if (this.Rank == g_emNpcRank.Disciple)
			{
				return;
			}
			this.AddModifier("Dissatisfaction", 1f, false, count);
		}

		/// <summary>
		/// Behaviour set for disciples who are not visitors and not in the enemy camp.
		/// </summary>
		private void InitDiscipleBehaviour()
		{
			this.JobEngine.AddBehaviour(new BehaviourMoveToBed(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourRobBody(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourMasterHelp(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourReceiveApprentice(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourAbsorbLing(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourAbsorbGong(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourTeachHim(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourMagicNormal(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourGoMapExplore(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3, g_emProduceKind.RefiningDan));
			this.JobEngine.AddBehaviour(new BehaviourRefiningFabao(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourMelting(g_emBehaviourKind.Magic, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourFeedHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourTreatHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourBuryHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourBasePractice(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
		}

		private void InitDiscipleVistorBehaviour()
		{
			this.JobEngine.AddBehaviour(new BehaviourMoveToBed(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourFeedHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourBasePractice(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
		}

		/// <summary>
		/// Each work behaviour is followed by a ChangeBehaviourBan for its work kind, so the
		/// player's job bans take effect.
		/// </summary>
		private void InitVistorWorkerBehaviour()
		{
			this.JobEngine.AddBehaviour(new BehaviourCleanFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Clean, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Clean, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Clean));
			this.JobEngine.AddBehaviour(new BehaviourMoveToBed(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Rest, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Rest, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Rest));
			this.JobEngine.AddBehaviour(new BehaviourFeedHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Care, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Care, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Care));
			this.JobEngine.AddBehaviour(new BehaviourCarryWater(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Carry, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Carry));
			this.JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
		}

		/// <summary>
		/// Each ChangeBehaviourBan follows every behaviour of its work kind, so it covers the whole
		/// group. Handwork's ban comes after its last behaviour, which also covers the Sacrifice
		/// maker added earlier.
		/// </summary>
		private void InitWorkerBehaviour()
		{
			this.JobEngine.AddBehaviour(new BehaviourBasePractice(g_emBehaviourKind.Need, g_emBehaviourWorkKind.Xiulian, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Xiulian, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Xiulian));
			this.JobEngine.AddBehaviour(new BehaviourCleanFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Clean, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Clean, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Clean));
			this.JobEngine.AddBehaviour(new BehaviourMoveToBed(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Rest, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Rest, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Rest));
			this.JobEngine.AddBehaviour(new BehaviourFeedHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Care, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Care, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Care));
			this.JobEngine.AddBehaviour(new BehaviourSlaughter(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Hunting, 3));
			this.JobEngine.AddBehaviour(new BehaviourHunting(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Hunting, 3));
			this.JobEngine.AddBehaviour(new BehaviourExplore(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Hunting, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Hunting, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Hunting));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Handwork, 3, g_emProduceKind.Sacrifice));
			this.JobEngine.AddBehaviour(new BehaviourBuryHim(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
			this.JobEngine.AddBehaviour(new BehaviourMoveNpc(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3, ThingsBag.emBegType.Drive));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3, ThingsBag.emBegType.None));
			this.JobEngine.AddBehaviour(new BehaviourCarryWater(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
			this.JobEngine.AddBehaviour(new BehaviourCarry(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Carry, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Carry));
			this.JobEngine.AddBehaviour(new BehaviourTreatHim(g_emBehaviourKind.Need, g_emBehaviourWorkKind.Treat, 3));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Treat, 3, g_emProduceKind.DrugProduct));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Treat, 3, ThingsBag.emBegType.MakeItem));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Treat, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Treat));
			this.JobEngine.AddBehaviour(new BehaviourMine(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Mine, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Mine, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Mine));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Cooking, 3, g_emProduceKind.Cooking));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Cooking, 3, ThingsBag.emBegType.MakeItem));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Cooking, 3, ThingsBag.emBegType.Drive));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Cooking, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Cooking));
			this.JobEngine.AddBehaviour(new BehaviourRemoveFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
			this.JobEngine.AddBehaviour(new BehaviourDismantle(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
			this.JobEngine.AddBehaviour(new BehaviourMoveBuilding(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
			this.JobEngine.AddBehaviour(new BehaviourBuild(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3, ThingsBag.emBegType.Build));
			this.JobEngine.AddBehaviour(new BehaviourFixBuilding(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Build, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Build));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Smithing, 3, g_emProduceKind.Smithing));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Smithing, 3, ThingsBag.emBegType.MakeItem));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Smithing, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Smithing));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Sew, 3, g_emProduceKind.Sew));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Sew, 3, ThingsBag.emBegType.MakeItem));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Sew, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Sew));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Handwork, 3, g_emProduceKind.StoneWork));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Handwork, 3, ThingsBag.emBegType.MakeItem));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Handwork, 3, g_emProduceKind.Handwork));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Handwork, 3, ThingsBag.emBegType.MakeItem));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Handwork, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Handwork));
			this.JobEngine.AddBehaviour(new BehaviourHarvest(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Plant, 3));
			this.JobEngine.AddBehaviour(new BehaviourPlant(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Plant, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Plant, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Plant));
			this.JobEngine.AddBehaviour(new BehaviourMakeItem(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Cutoff, 3, g_emProduceKind.CutWood));
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Cutoff, 3, ThingsBag.emBegType.MakeItem));
			this.JobEngine.AddBehaviour(new BehaviourCutoff(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Cutoff, 3));
			this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Cutoff, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.Cutoff));
			this.JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
		}

		public NpcBodyData.NpcDamage AddDamage(string partname, string name, float p = 1f, bool makemood = false)
		{
			return this.PropertyMgr.BodyData.AddDamage(partname, name, p, makemood, false, 0f, 0f);
		}

		public NpcMoodMgr.NpcMood AddMood(string name, string ex = "")
		{
			if (this.Race.RaceType != g_emNpcRaceType.Wisdom || this.IsDeath)
			{
				return null;
			}
			return this.PropertyMgr.MoodData.AddMood(name, ex);
		}

		public void DoSlaughter(Npc worker)
		{
			if (this.Race.SlaughterItems != null)
			{
				float num = worker.GetProperty("ButcherYieldEfficiency") * (1f + GameEventMgr.Instance.GetCurDriver().DropAddp);
				if (this.Age < this.Race.AdultAge)
				{
					num *= this.Age / this.Race.AdultAge;
				}
				float v = this.LingV * 0.4f;
				List<ItemThing> list = this.map.DropItems(this.Race.SlaughterItems, worker, this.Key, num, true, true, 0f, 0, true);
				if (list != null)
				{
					foreach (ItemThing itemThing in list)
					{
						Command command = itemThing.CheckCommandSingle("Carry", false);
						if (command != null)
						{
							command.Priority = 1;
							command.ClearCreateTime();
						}
					}
				}
			}
			this.DestroySelf();
		}

		public NpcRelation.NpcRelationData.FavourLable AddFavour(Npc him, string name, string extxt = null)
		{
			return this.PropertyMgr.RelationData.AddFavour(him, name, extxt);
		}

		public ModifierBase AddModifier(string name, float scale = 1f, bool makedesc = false, int stack = 1)
		{
			if (this.IsDeath)
			{
				return null;
			}
			return this.PropertyMgr.AddModifier(name, scale, makedesc, stack);
		}

		public void RemoveModifier(string name)
		{
			this.PropertyMgr.RemoveModifier(name, false);
		}

		/// <summary>
		/// Clears existing behaviours only when not loading, then rebuilds from the race def looked
		/// up by RaceDefName. Wisdom NPCs that are neither puppet nor zombie branch on Rank,
		/// visitor status and camp. Zombies get the free behaviour only. Other races get leave-map
		/// when enemy, plus their own set. Inited is set last.
		/// </summary>
		public void InitBehaviour()
		{
			if (!WorldMgr.Instance.IsLoading)
			{
				this.JobEngine.ClearBehaviour(!WorldMgr.Instance.IsLoading);
			}
			RaceDef nameDef = NpcMgr.Instance.GetRaceDef(this.RaceDefName);
			if (nameDef.RaceType == g_emNpcRaceType.Wisdom && !this.IsPuppet && !this.IsZombie)
			{
				// Joiners only rest and leave the map.
				if (this.Rank == g_emNpcRank.Joiner)
				{
					this.JobEngine.AddBehaviour(new BehaviourTakeRest(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					this.JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
				}
				else
				{
					if (!this.IsVistor)
					{
						if (this.Rank == g_emNpcRank.Disciple)
						{
							this.JobEngine.AddBehaviour(new BehaviourIamDemon(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
						}
						this.JobEngine.AddBehaviour(new BehaviourEatItem(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
						this.JobEngine.AddBehaviour(new BehaviourEquipItem(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					}
					// Fire, alarm and carry-to-bed duties are skipped for the enemy camp. Enemies
					// get leave-map instead of work.
					if (this.Camp != g_emFightCamp.Enemy)
					{
						if (!this.IsVistor)
						{
							this.JobEngine.AddBehaviour(new BehaviourZhenAction(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
						}
						if (this.Rank != g_emNpcRank.Disciple)
						{
							this.JobEngine.AddBehaviour(new BehaviourAlarmbell(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
						}
						this.JobEngine.AddBehaviour(new BehaviourOutFire(g_emBehaviourKind.Need, g_emBehaviourWorkKind.OutFire, 2));
						this.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.OutFire, this.PropertyMgr.IsJobBan(g_emBehaviourWorkKind.OutFire));
						this.JobEngine.AddBehaviour(new BehaviourCarryToBed(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 1));
					}
					this.JobEngine.AddBehaviour(new BehaviourDrinkWater(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					this.JobEngine.AddBehaviour(new BehaviourEatFood(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					if (this.Rank == g_emNpcRank.Disciple)
					{
						this.JobEngine.AddBehaviour(new BehaviourEatPractice(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					}
					this.JobEngine.AddBehaviour(new BehaviourTakeRest(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					this.JobEngine.AddBehaviour(new BehaviourGetFun(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					if (this.Camp == g_emFightCamp.Enemy)
					{
						this.JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
					}
					else
					{
						if (!this.IsVistor)
						{
							this.JobEngine.AddBehaviour(new BehaviourWalkHelp(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
							this.JobEngine.AddBehaviour(new BehaviourSimpleAction(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
							this.JobEngine.AddBehaviour(new BehaviourSeach(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
						}
						if (this.Rank == g_emNpcRank.Worker)
						{
							if (this.IsVistor)
							{
								this.InitVistorWorkerBehaviour();
							}
							else
							{
								this.InitWorkerBehaviour();
							}
						}
						if (this.Rank == g_emNpcRank.Disciple)
						{
							if (this.IsVistor)
							{
								this.InitDiscipleVistorBehaviour();
							}
							else
							{
								this.InitDiscipleBehaviour();
							}
						}
					}
				}
			}
			else if (this.IsZombie)
			{
				this.InitZombieBehaviour();
			}
			else
			{
				if (this.Camp == g_emFightCamp.Enemy)
				{
					this.JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
				}
				if (nameDef.RaceType == g_emNpcRaceType.Animal)
				{
					this.InitAnimalBehaviour();
				}
				else if (this.IsPuppet)
				{
					this.InitPuppetBehaviour();
				}
				else if (nameDef.RaceType == g_emNpcRaceType.Special)
				{
					this.InitSpecialBehaviour();
				}
			}
			this.JobEngine.Inited = true;
		}

		private void InitZombieBehaviour()
		{
			this.JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
		}

		/// <summary>
		/// Only the Zhuyao and Jingguai flags add behaviours. Any other flag adds nothing.
		/// </summary>
		private void InitSpecialBehaviour()
		{
			string flag = this.Race.Flag;
			if (!(flag == "Zhuyao"))
			{
				if (flag == "Jingguai")
				{
					this.JobEngine.AddBehaviour(new BehaviourNY_Jingguai(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
					return;
				}
			}
			else
			{
				this.JobEngine.AddBehaviour(new BehaviourNY_Zhuyao(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
				this.JobEngine.AddBehaviour(new BehaviourLeaveMap(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
			}
		}

		/// <summary>
		/// The extra building-related behaviours are added only in Build mode.
		/// </summary>
		private void InitPuppetBehaviour()
		{
			this.JobEngine.AddBehaviour(new BehaviourMoveNpc(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
			if (this.world.GameMode == g_emGameMode.Build)
			{
				this.JobEngine.AddBehaviour(new BehaviourZhenAction(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
				this.JobEngine.AddBehaviour(new BehaviourSimpleAction(g_emBehaviourKind.Work, g_emBehaviourWorkKind.None, 3));
				this.JobEngine.AddBehaviour(new BehaviourHarvest(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Plant, 3));
				this.JobEngine.AddBehaviour(new BehaviourRemoveFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
				this.JobEngine.AddBehaviour(new BehaviourMoveBuilding(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Build, 3));
			}
			this.JobEngine.AddBehaviour(new BehaviourBagBeg(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3, ThingsBag.emBegType.None));
			this.JobEngine.AddBehaviour(new BehaviourCarry(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Carry, 3));
			this.JobEngine.AddBehaviour(new BehaviourCleanFloor(g_emBehaviourKind.Work, g_emBehaviourWorkKind.Clean, 3));
			this.JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
		}

		private void InitAnimalBehaviour()
		{
			this.JobEngine.AddBehaviour(new BehaviourEatItem(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourAnimalEatFood(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourAnimalTakeRest(g_emBehaviourKind.Need, g_emBehaviourWorkKind.None, 3));
			this.JobEngine.AddBehaviour(new BehaviourFree(g_emBehaviourKind.Free, g_emBehaviourWorkKind.None, 3));
		}

		/// <summary>
		/// Works only on a corpse that is neither puppet nor zombie. The original camp goes into
		/// PuppetFrom, needs are topped up, and camp, mood, relations and memories are reset. n =
		/// max(1, LogicStage) sets MaxHp to 2000 + 200n² and adds 2n move speed; example: stage 3
		/// gives 3800 and +6.
		/// </summary>
		public void Change2Puppet()
		{
			if (this.IsPuppet || this.IsZombie || !this.IsCorpse)
			{
				return;
			}
			this.BodyPuppet = true;
			this.IsCorpse = false;
			this.CorpseTime = 0f;
			this.SetSpecialFlag(g_emNpcSpecailFlag.PuppetFrom, (int)this.Camp);
			this.Needs.AddNeedValue(g_emNeedType.Food, 100f);
			this.Needs.AddNeedValue(g_emNeedType.Water, 100f);
			this.Needs.AddNeedValue(g_emNeedType.Rest, 100f);
			this.Camp = g_emFightCamp.None;
			this.FightBody.SetCamp(g_emFightCamp.None, true);
			this.SetCamp(g_emFightCamp.Player);
			this.PropertyMgr.MoodData.RemoveAllMood();
			this.PropertyMgr.RelationData.RemoveAllFavour();
			this.MemeriesList.Clear();
			this.AutoWear = false;
			int num = Mathf.Max(1, this.PropertyMgr.Practice.LogicStage);
			this.Rate = num;
			this.AddLing(-this.LingV);
			this.PropertyMgr.SetPropertyOverwrite("MaxHp", 2000 + 200 * num * num);
			this.PropertyMgr.ModifierProperty("MoveSpeed", num * 2, 0f, 0f, 0f);
			this.PropertyMgr.BodyData.Revive2PuppetBody();
			this.BodyColor = 4;
			// RestHp runs after the MaxHp override so Hp fills to the new maximum. InitBehaviour
			// runs after BodyPuppet is set, so IsPuppet routes it to the puppet set.
			this.RestHp();
			this.InitBehaviour();
			this.HealthState = g_emNpcHealthState.Normal;
			// Prepends a TFMgr-translated prefix to the current name.
			this.Nick = TFMgr.Get("傀·") + this.GetName();
			this.AddModifier("SysNpcPuppet", 1f, false, 1);
			if (this.view != null)
			{
				this.view.fogunit.enabled = true;
				this.view.needUpdateMod = true;
			}
			this.InvokeMessageRemoveEven();
		}

		public void InvokeMessageRemoveEven()
		{
			if (this.MessageRemoveEven != null)
			{
				this.MessageRemoveEven(this);
			}
		}

		/// <summary>
		/// Same conversion as Change2Puppet, but the enemy camp, no MaxHp override, warning range
		/// 8, the zombie normal attack, no weapon and an AttackWait of 10.
		/// </summary>
		public void Change2Zombie()
		{
			if (this.IsZombie || this.IsPuppet || !this.IsCorpse)
			{
				return;
			}
			this.BodyZombie = true;
			this.IsCorpse = false;
			this.CorpseTime = 0f;
			this.SetSpecialFlag(g_emNpcSpecailFlag.PuppetFrom, (int)this.Camp);
			this.Needs.AddNeedValue(g_emNeedType.Food, 100f);
			this.Needs.AddNeedValue(g_emNeedType.Water, 100f);
			this.Needs.AddNeedValue(g_emNeedType.Rest, 100f);
			this.Camp = g_emFightCamp.None;
			this.FightBody.SetCamp(g_emFightCamp.None, true);
			this.SetCamp(g_emFightCamp.Enemy);
			this.PropertyMgr.MoodData.RemoveAllMood();
			this.PropertyMgr.RelationData.RemoveAllFavour();
			this.MemeriesList.Clear();
			this.AutoWear = false;
			int num = Mathf.Max(1, this.PropertyMgr.Practice.LogicStage);
			this.Rate = num;
			this.AddLing(-this.LingV);
			this.PropertyMgr.BodyData.Revive2PuppetBody();
			this.BodyColor = 4;
			this.RestHp();
			this.InitBehaviour();
			this.HealthState = g_emNpcHealthState.Normal;
			this.Nick = TFMgr.Get("尸·") + this.GetName();
			this.AddModifier("Sys_Zombie", 1f, false, 1);
			this.FightBody.SetWarningRange(8f);
			ItemThing normalWeapon = ThingMgr.Instance.GetNormalWeapon("Zombie_NormalAttack");
			this.Equip.SetNormalAttackWeapon(normalWeapon);
			this.Equip.UnEquipItem(g_emEquipType.Weapon, true, 0);
			this.FightBody.AttackWait = 10f;
			if (this.view != null)
			{
				this.view.needUpdateMod = true;
			}
			this.InvokeMessageRemoveEven();
		}

		/// <summary>
		/// Clears bag, modifiers, Lua helper and job engine. A puppet bound to this NPC through
		/// NpcBindPuppet is killed and the binding cleared.
		/// </summary>
		protected override void OnDestroy()
		{
			ThingMgr.Instance.CleanNpcMask(this);
			if (this.Bag != null)
			{
				this.Bag.RemoveBeg(ThingsBag.emBegType.None, 0);
				this.Bag.DelAll();
			}
			this.PropertyMgr.RemoveAllModifier();
			if (this._LuaHelper != null)
			{
				this._LuaHelper.Destroy();
				this._LuaHelper = null;
			}
			this.JobEngine.Destroy();
			int num = this.CheckSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet);
			if (num > 0)
			{
				Npc npc = ThingMgr.Instance.FindThingByID(num) as Npc;
				if (npc != null)
				{
					npc.PropertyMgr.BodyData.Kill(TFMgr.Get("失去控制"), false);
				}
				this.SetSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet, 0);
			}
			this.InvokeMessageRemoveEven();
		}

		/// <summary>
		/// LockStep freezes the NPC. A destroy request set by DestroySelf is carried out on the
		/// next step.
		/// </summary>
		protected override void OnStep(float dt)
		{
			if (this.LockStep)
			{
				return;
			}
			if (this.SelfDestroyFlag)
			{
				this.JobEngine.InterruptJob("SelfDestroy", false);
				this.map.Things.RemoveNpc(this);
				ThingMgr.Instance.RemoveThing(this, true, false);
				return;
			}
			if (!this.AtG || this.IsHide)
			{
				return;
			}
			if (this.IsCorpse)
			{
				// Decay runs faster with heat: dt times (1 + 0.03T), with T treated as 0 below
				// freezing or at 500 ling or more. Example: 20 degrees gives 1.6 times, so 1800
				// seconds pass in 1125.
				if (this.CorpseTime > 0f)
				{
					float temperature = this.map.GetTemperature(this.Key);
					float ling = this.map.GetLing(this.Key);
					float num = temperature;
					if (temperature < 0f || ling >= 500f)
					{
						num = 0f;
					}
					this.CorpseTime -= dt * (1f + num * 0.03f);
					if (this.CorpseTime <= 0f)
					{
						// Player Wisdom corpses upset other player NPCs when they rot unburied.
						// Converted bodies count only when PuppetFrom is 1.
						if (this.IsPlayerThing && this.Race.RaceType == g_emNpcRaceType.Wisdom && (!this.IsPuppet && !this.IsZombie || this.CheckSpecialFlag(g_emNpcSpecailFlag.PuppetFrom) == 1))
						{
							this.world.AddMood2AllPlayerNpc("NotBury", this.GetName());
						}
						ThingMgr.Instance.AddDust(this.Key);
						if (this.Race.RaceType != g_emNpcRaceType.Puppet)
						{
							GridMgr.Inst.DoAroundKey(this.Key, 2, delegate(int i, int k)
							{
								this.map.AddFertilityAddtion(k, 0.2f);
								return true;
							});
						}
						this.PickUp();
						this.InvokeMessageRemoveEven();
						// Player corpses are only picked up. Other corpses are removed from the
						// game.
						if (!this.IsPlayerThing)
						{
							ThingMgr.Instance.RemoveThing(this, false, false);
						}
					}
				}
				return;
			}
			// Lingering dead NPCs count down to ChangeToCorpse, and their job engine still steps.
			if (this.IsDeath)
			{
				if (this.CorpseTime > 0f)
				{
					this.CorpseTime -= dt;
					if (this.CorpseTime <= 0f)
					{
						this.ChangeToCorpse(false);
						return;
					}
				}
				if (this.JobEngine != null)
				{
					this.JobEngine.Step(dt);
				}
				return;
			}
			// Wild, non-attacking animals in the dark with no job skip the rest of the step.
			if (!this.IsPlayerThing && this.Race.RaceType == g_emNpcRaceType.Animal && !this.FightBody.IsAttacker && this.InDark && this.JobEngine.CurJob == null)
			{
				return;
			}
			// In winter, with season value below 0.7 and outside light, a non-player winter-hiding
			// animal has a 10 percent chance per step to leave. A respawn request is queued at its
			// BornGrid.
			if (this.Race.WinterHide > 0 && !this.IsPlayerThing && this.world.Weather.GetSeason() == g_emSeason.Winter && this.world.Weather.GetSeasonV() < 0.7f && World.RandomRate(0.1f) && !this.map.IsInLight(this.Key))
			{
				this.map.AddAnimalCall(this.Race.Name, this.BornGrid);
				this.DestroySelf();
				return;
			}
			if (this.Fun != null)
			{
				this.Fun.Step(dt);
			}
			// After a second standing still on a new key, that grid gains 16 walk cost.
			// OnChangeKey removes it when the NPC moves in light.
			if (this.staykey == 0 && !this.IsMoving)
			{
				this.stayt += dt;
				if (this.stayt >= 1f)
				{
					this.staykey = this.Key;
					this.map.AddNodeWalkCost(this.Key, 16);
				}
			}
			// Dynamic ling builds up and is added only once the total passes 1.
			if (this.DynamicLing > 0f && !this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOLING))
			{
				this.addling += this.DynamicLing * dt;
				if (this.addling > 1f)
				{
					this.AddLing(this.addling);
					this.addling = 0f;
				}
			}
			if (this.Equip != null)
			{
				this.Equip.Step(dt);
			}
			this.m_cFeeling.Step(dt);
			this.PropertyMgr.Step(dt);
			if (this.Needs != null && !GameMain.Instance.NoNeed)
			{
				this.Needs.Step(dt);
			}
			if (this.JobEngine != null)
			{
				this.JobEngine.Step(dt);
			}
			// Stuck detection. m_fStopTime2 grows while idle outside a building. m_fStopTime grows
			// with no job, on a grid that cannot be walked, or after 60 seconds idle. After 3
			// seconds, a valid key starts JobGoToWalkable and an invalid one teleports to
			// LastWalkable. OnMoved resets both timers.
			if (this.Key == this.LastRenderKey && this.CanDoAction && (this.AtRoom == null || this.AtRoom.IsConnected))
			{
				if (this.InBuilding == null && (this.JobEngine.CurJob == null || (this.JobEngine.CurJob.jobdef != null && this.JobEngine.CurJob.jobdef.Name == "JobFree")))
				{
					this.m_fStopTime2 += dt;
				}
				if (this.JobEngine.CurJob == null || (this.InBuilding == null && (!this.map.CheckGridWalkAble(this.Key, false) || this.m_fStopTime2 > 60f)))
				{
					this.m_fStopTime += dt;
					if (this.m_fStopTime >= 3f)
					{
						if (GridMgr.Inst.KeyVaild(this.Key))
						{
							this.JobEngine.BeginJob(new JobGoToWalkable());
						}
						else
						{
							if (this.LastWalkable == 0)
							{
								this.LastWalkable = this.map.GetRandomWalkAbleKeyinLifeArea();
							}
							this.SetPostion(this.LastWalkable, false, true);
						}
					}
				}
			}
			if (this.NpcInHand != null)
			{
				this.NpcInHand.SetPostion(this.Pos, true);
			}
			// WaitDefection 1 becomes 2 at the moment of defecting, so NpcDefection runs once.
			if (this.CheckSpecialFlag(g_emNpcSpecailFlag.WaitDefection) == 1 && SchoolMgr.Instance.GetTimePlanning() == g_emTimePlanning.Sleep && World.RandomRate(0.005f))
			{
				this.SetSpecialFlag(g_emNpcSpecailFlag.WaitDefection, 2);
				this.NpcDefection();
			}
			// Puppets lose 1 Hp per second unless FLAG_ISFREE is set.
			if (this.IsPuppet && !this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_ISFREE))
			{
				this.AddPuppetHP(-1f * dt);
			}
		}

		/// <summary>
		/// Keys of zero or less fail. Otherwise the grid temperature must lie within the NPC's
		/// tolerance, with both ends allowed.
		/// </summary>
		public bool CheckKeyStayOK(int key)
		{
			if (key <= 0)
			{
				return false;
			}
			float temperature = this.map.GetTemperature(key);
			return temperature <= this.GetProperty("ToleranceTMax") && temperature >= this.GetProperty("ToleranceTMin");
		}

		/// <summary>
		/// Fires the event, then demotes to Joiner, which rebuilds behaviours to rest and leave. It
		/// then moves to the friend camp, gives up bed and practice place, starts leaving, and
		/// costs the school 50 base score.
		/// </summary>
		public void NpcDefection()
		{
			EventMgr.Instance.EventTrigger(g_emEvent.NpcDefection, this, new object[0]);
			this.ChangeRank(g_emNpcRank.Joiner, true, false, true);
			this.SetCamp(g_emFightCamp.Friend);
			this.SetBed(null);
			this.SetPracticePlace(null);
			this.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobLeaveMap", null, new object[0]));
			this.view.fogunit.enabled = false;
			SchoolMgr.Instance.BaseScore -= 50f;
			GameEventMgr.Instance.TriggerEvent(10010, this, null, null, false, 0);
			EventMgr.Instance.EventTrigger(g_emEvent.UpdateSchool, null, new object[0]);
		}

		public void AddMaxAge(float v)
		{
			this.PropertyMgr.ModifierProperty("MaxAge", v, 0f, 0f, 0f);
		}

		/// <summary>
		/// A disciple that is neither puppet nor zombie and has no countdown running gets 300
		/// seconds of lingering. Everyone else becomes a corpse at once.
		/// </summary>
		public void DoDeath(bool god = false)
		{
			this.LeaveFlying();
			if (this.JobEngine.CurJob != null)
			{
				this.JobEngine.InterruptJob("DoDeath", false);
			}
			if (this.IsDisciple && this.CorpseTime <= 0f && !this.IsPuppet && !this.IsZombie)
			{
				this.CorpseTime = 300f;
			}
			else
			{
				this.ChangeToCorpse(false);
			}
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
			if (this.IsPlayerThing)
			{
				this.RemoveCommand("TreatHim", false);
				// god suppresses the first death message.
				if (!god)
				{
					if (MessageMgr.UseOldMessage)
					{
						MsgMgr.Instance.AddMsg(28, this, null, 0, true, false);
					}
					else
					{
						MessageMgr.Instance.AddMessage(25, new List<Thing>
						{
							this
						}, null, -1, 0, 0);
					}
				}
				// DiscipleCount drops only for player Rank disciples that are not visitors,
				// puppets or zombies.
				if (this.Rank == g_emNpcRank.Disciple && !this.IsVistor && !this.IsPuppet && !this.IsZombie)
				{
					SchoolMgr.Instance.DiscipleCount--;
				}
			}
			if (this.Race.RaceType == g_emNpcRaceType.Animal && !this.IsPlayerThing && this.Race.Revive > 0)
			{
				this.map.AddAnimalCall(this.Race.Name, this.BornGrid);
			}
			this.DropAllAwardItem();
			this.PlayAnimation("Die", false);
			if (this.view != null)
			{
				this.view.CloseShield();
			}
			int num = this.CheckSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet);
			if (num > 0)
			{
				Npc npc = ThingMgr.Instance.FindThingByID(num) as Npc;
				if (npc != null)
				{
					npc.PropertyMgr.BodyData.Kill(TFMgr.Get("失去控制"), false);
				}
				this.SetSpecialFlag(g_emNpcSpecailFlag.NpcBindPuppet, 0);
			}
			if (this.IsPlayerThing)
			{
				SchoolMgr.Instance.CheckSchoolKill();
			}
			// Under the old message system the method ends after removing its messages, without
			// raising MessageRemoveEven.
			if (MessageMgr.UseOldMessage)
			{
				MsgMgr.Instance.RemoveMsg(16, this);
				MsgMgr.Instance.RemoveMsg(8, this);
				MsgMgr.Instance.RemoveMsg(4, this);
				MsgMgr.Instance.RemoveMsg(5, this);
				return;
			}
			this.InvokeMessageRemoveEven();
			if (this.IsPlayerThing && !this.IsVistor)
			{
				MessageMgr.Instance.AddMessage(25, new List<Thing>
				{
					this
				}, null, -1, 0, 0);
			}
		}

		/// <summary>
		/// Repeat calls are ignored once IsCorpse is set. The isgod path leaves IsCorpse and
		/// CorpseTime untouched, skips death counts and crystals, and raises NpcGod instead of
		/// NpcDeath.
		/// </summary>
		public void ChangeToCorpse(bool isgod = false)
		{
			if (this.IsCorpse)
			{
				return;
			}
			this.IsGod = isgod;
			if (this.FightBody != null)
			{
				this.FightBody.OnPickUp();
			}
			if (this.IsPlayerThing && !this.IsVistor && !this.IsPuppet && !this.IsZombie)
			{
				// Worker-rank NPCs without WorkBroken lower the worker count. Every other case
				// lowers the disciple count.
				if (this.Rank == g_emNpcRank.Worker && !this.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken))
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumWorker, -1);
				}
				else
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDisciple, -1);
				}
				if (!isgod)
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.NumDie, 1);
					GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Die_Count, 1f);
				}
				if (this.IsDisciple)
				{
					if (!isgod)
					{
						GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.DiscipleDie_Count, 1f);
					}
					GameWatch.Instance.BuryingPoint(BuryingPointType.Die, 2);
				}
				else
				{
					GameWatch.Instance.BuryingPoint(BuryingPointType.Die, 1);
				}
			}
			if (!this.IsPlayerThing && this.FightBody != null && this.FightBody.LastHit > 0)
			{
				GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.Kill_Count, 1f);
				if (this.IsDisciple)
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.KillDisciple, 1);
					GameWatch.Instance.Achievement.AddCount(g_emAchievementCountKind.KillDisciple_Count, 1f);
					GameWatch.Instance.BuryingPoint(BuryingPointType.Kill, 2);
				}
				else if (this.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					SchoolMgr.Instance.AddSchoolData(g_emSchoolData.KillNormal, 1);
					GameWatch.Instance.BuryingPoint(BuryingPointType.Kill, 1);
				}
				else if (this.Race.RaceType == g_emNpcRaceType.Animal)
				{
					GameWatch.Instance.BuryingPoint(BuryingPointType.Kill, 3);
				}
				// Killing an attacker raises base score by (stage + 1) times 2 for Rank disciples
				// and by 2 otherwise. Example: stage 4 gives 10.
				if (this.EnemyType == g_emEnemyType.Attacker)
				{
					SchoolMgr.Instance.BaseScore += (float)(((this.Rank == g_emNpcRank.Disciple) ? this.PropertyMgr.Practice.LogicStage : 0) + 1) * 2f;
				}
			}
			if (!isgod)
			{
				this.IsCorpse = true;
			}
			this.SetBed(null);
			this.SetPracticePlace(null);
			this.JobEngine.ClearJob();
			this.PlayAnimation("Die", false);
			if (!isgod)
			{
				// The decay countdown handled in OnStep.
				this.CorpseTime = 1800f;
			}
			// Bad feng shui may drop a crystal: 0.1 for Bad, 0.5 for VeryBad, 1 for Worst, and 0
			// for any other rank. The flag is set before the drop, so DropSoulCrystal below then
			// does nothing.
			if (this.Race.RaceType == g_emNpcRaceType.Wisdom && this.AtRoom != null && this.AtRoom.FengShui >= g_emFengshuiRank.Bad && !this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL) && !isgod)
			{
				float num = 0f;
				g_emFengshuiRank fengShui = this.AtRoom.FengShui;
				if (fengShui != g_emFengshuiRank.Bad)
				{
					if (fengShui != g_emFengshuiRank.VeryBad)
					{
						if (fengShui == g_emFengshuiRank.Worst)
						{
							num = 1f;
						}
					}
					else
					{
						num = 0.5f;
					}
				}
				else
				{
					num = 0.1f;
				}
				if (World.RandomRate(num))
				{
					this.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL, 1);
					ItemThing itemThing = ItemRandomMachine.RandomItem("Item_SoulCrystalYou", null, 0, 12, -1f, 1);
					if (itemThing != null)
					{
						itemThing.Author = this.GetName();
						this.map.DropItem(itemThing, this.Key, true, true, true, true, 0f);
					}
				}
			}
			if ((this.IsDisciple || this.IsZombie) && this.Race.RaceType == g_emNpcRaceType.Wisdom && !isgod)
			{
				// The chance is stage squared over 1000; example: stage 10 gives 0.1. Zombies
				// always attempt the drop.
				float num2 = (float)(this.PropertyMgr.Practice.LogicStage * this.PropertyMgr.Practice.LogicStage) / 1000f;
				if (this.IsZombie || World.RandomRate(num2))
				{
					this.DropSoulCrystal();
				}
			}
			if (this.view != null)
			{
				this.view.OnChangeToCorpse();
			}
			this.PropertyMgr.ClearNormalModifier();
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
			if (!isgod)
			{
				EventMgr.Instance.EventTrigger(g_emEvent.NpcDeath, this, new object[0]);
			}
			else
			{
				EventMgr.Instance.EventTrigger(g_emEvent.NpcGod, this, new object[0]);
			}
			if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
			{
				Wnd_GameMain.Instance.MiniMap.RemoveNpc(this.ID);
			}
		}

		/// <summary>
		/// The FLAG_DROPSOULCRYSTAL guard allows one drop attempt per NPC. Mood decides the
		/// crystal: mood 60 gives a 0.4 chance of You. Mood 150 makes the first chance 0 and gives
		/// a 0.5 chance of Ling. When neither roll succeeds, Ning drops.
		/// </summary>
		public void DropSoulCrystal()
		{
			if (this.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL))
			{
				return;
			}
			this.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_DROPSOULCRYSTAL, 1);
			float realMoodValue = this.PropertyMgr.MoodData.RealMoodValue;
			float v = Mathf.Max(0f, 100f - realMoodValue) * 0.01f;
			float v2 = Mathf.Max(0f, realMoodValue - 100f) * 0.01f;
			if (World.RandomRate(v))
			{
				ItemThing itemThing = ItemRandomMachine.RandomItem("Item_SoulCrystalYou", null, 0, 12, -1f, 1);
				if (itemThing != null)
				{
					itemThing.Author = this.GetName();
					this.map.DropItem(itemThing, this.Key, true, true, true, true, 0f);
					return;
				}
			}
			else if (World.RandomRate(v2))
			{
				ItemThing itemThing2 = ItemRandomMachine.RandomItem("Item_SoulCrystalLing", null, 0, 12, -1f, 1);
				if (itemThing2 != null)
				{
					itemThing2.Author = this.GetName();
					this.map.DropItem(itemThing2, this.Key, true, true, true, true, 0f);
					return;
				}
			}
			else
			{
				ItemThing itemThing3 = ItemRandomMachine.RandomItem("Item_SoulCrystalNing", null, 0, 12, -1f, 1);
				if (itemThing3 != null)
				{
					itemThing3.Author = this.GetName();
					this.map.DropItem(itemThing3, this.Key, true, true, true, true, 0f);
				}
			}
		}

		/// <summary>
		/// Destroys the view GameObject, removes the minimap marker, and leaves view null so OnDraw
		/// builds a new one.
		/// </summary>
		public override void OnClearDraw()
		{
			if (this.view != null)
			{
				this.view.PickUp();
				UnityEngine.Object.Destroy(this.view.gameObject);
			}
			if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
			{
				Wnd_GameMain.Instance.MiniMap.RemoveNpc(this.ID);
			}
			this.view = null;
		}

		/// <summary>
		/// Any move resets both stuck timers used in OnStep.
		/// </summary>
		protected override void OnMoved()
		{
			this.m_fStopTime = 0f;
			this.m_fStopTime2 = 0f;
		}

		public float GetMyRoomSatisfiedValue()
		{
			if (this.MyRoom == null)
			{
				return 0f;
			}
			return 1f;
		}

		/// <summary>
		/// Returns true when stepping is locked or a job search was started. Dead, off-map, dormant
		/// or already busy NPCs return false.
		/// </summary>
		public bool JobStep(float dt)
		{
			if (this.LockStep)
			{
				return true;
			}
			if (this.IsCorpse || !this.AtG || this.IsDeath)
			{
				return false;
			}
			if (!this.IsPlayerThing && this.Race.RaceType == g_emNpcRaceType.Animal && !this.FightBody.IsAttacker && this.InDark && this.JobEngine.CurJob == null)
			{
				return false;
			}
			if (this.JobEngine != null && this.JobEngine.CurJob == null)
			{
				this.JobEngine.FindAndStartJob();
				return true;
			}
			return false;
		}

		/// <summary>
		/// With checkact false the animation plays even when CanDoAni fails, as Down and Die need.
		/// CurAni is saved, so OnDraw replays it.
		/// </summary>
		public void PlayAnimation(string name, bool checkact = true)
		{
			if (this.view == null || !this.AtG || !this.IsValid)
			{
				return;
			}
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			if (!checkact || this.CanDoAni)
			{
				this.view.PlayAnimation(name, 0f);
				this.CurAni = name;
			}
		}

		/// <summary>
		/// The first draw instantiates the view from the Npc prefab. An NPC in a building with a
		/// slot index above 0 is moved to that slot, except in TeachMode.
		/// </summary>
		public override void OnDraw(bool frist)
		{
			if (frist)
			{
				if (this.view == null)
				{
					this.view = UnityEngine.Object.Instantiate<GameObject>(Resources.Load("Npc") as GameObject).GetComponent<NpcView>();
					this.view.Init(this);
					if (this.CurAni != null)
					{
						this.PlayAnimation(this.CurAni, true);
					}
				}
				if (this.InBuilding != null && this.m_nWorkSpaceIndex > 0 && !GameMain.Instance.TeachMode)
				{
					this.Pos = this.InBuilding.GetWorkSpacePos(this.m_nWorkSpaceIndex);
				}
			}
			this.view.SetPostion(this.Pos);
			if (this.SelectObj != null)
			{
				this.SelectObj.transform.position = this.Pos;
			}
		}

		public override void Render(float dt)
		{
			if (this.view != null && this.AtG && !this.IsHide)
			{
				this.view.Render(dt);
			}
		}

		/// <summary>
		/// A custom name set through Nick wins over the generated one.
		/// </summary>
		public override string GetName()
		{
			string result;
			if (!string.IsNullOrEmpty(this.m_szName))
			{
				result = this.m_szName;
			}
			else
			{
				result = this.PropertyMgr.Name;
			}
			return result;
		}

		/// <summary>
		/// Takes over from's properties, applies story 100000 for level 0 and 100001 otherwise,
		/// adopts from's camp, becomes a disciple, and drops visitor status. from then becomes a
		/// corpse.
		/// </summary>
		public void BeRobBody(Npc from, int level = 0)
		{
			if (this.IsCorpse)
			{
				this.IsCorpse = false;
			}
			this.PropertyMgr.BeRobBody(from.PropertyMgr);
			if (this.Race.RaceType == g_emNpcRaceType.Wisdom)
			{
				if (level == 0)
				{
					this.PropertyMgr.EffectStory(NpcMgr.Instance.GetStory(100000), false);
				}
				else
				{
					this.PropertyMgr.EffectStory(NpcMgr.Instance.GetStory(100001), false);
				}
				this.SetCamp(from.Camp);
				if (this.FightBody.IsAttacker)
				{
					this.FightBody.IsAttacker = false;
					EventMgr.Instance.EventTrigger(g_emEvent.NpcPutDown, this, new object[0]);
				}
			}
			this.SetCamp(from.Camp);
			this.ChangeRank(g_emNpcRank.Disciple, true, false, true);
			if (level == 0)
			{
				int num = 0;
				if (level == 0)
				{
					// Level 0 adds Gong_SnatchBody with one more stack than from had. Example: 2
					// stacks give 3.
					ModifierBase modifierBase = from.PropertyMgr.FindModifier("Gong_SnatchBody");
					if (modifierBase != null)
					{
						num = modifierBase.Stack;
					}
					this.AddModifier("Gong_SnatchBody", 1f, false, 1 + num);
				}
			}
			this.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_ISVISTOR, 1);
			// Join is set before removal so the modifier's removal can see that the visitor
			// joined.
			Modifier_Vistor modifier_Vistor = this.PropertyMgr.FindModifier("SysVistorModifier") as Modifier_Vistor;
			if (modifier_Vistor != null)
			{
				modifier_Vistor.Join = true;
			}
			this.RemoveModifier("SysVistorModifier");
			this.SetCamp(from.Camp);
			from.ChangeToCorpse(false);
			EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this, new object[0]);
		}

		/// <summary>
		/// Only marks the NPC. OnStep removes it from the map and ThingMgr on the next step.
		/// </summary>
		public void DestroySelf()
		{
			if (this.ItemInHand != null)
			{
				ThingMgr.Instance.RemoveThing(this.ItemInHand, false, false);
				this.ItemInHand = null;
			}
			this.SelfDestroyFlag = true;
			this.Equip.UnEquipAll(false);
			this.Bag.RemoveBeg(ThingsBag.emBegType.None, 0);
			this.Bag.DelAll();
		}

		/// <summary>
		/// Interrupts the job, removes the view and the minimap marker, and rechecks work
		/// availability for player NPCs.
		/// </summary>
		protected override void OnPickUp()
		{
			this.JobEngine.InterruptJob("PickUp", false);
			if (this.view != null)
			{
				this.view.PickUp();
			}
			if (this.IsPlayerThing)
			{
				NpcMgr.Instance.CheckWorkFree();
			}
			if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
			{
				Wnd_GameMain.Instance.MiniMap.RemoveNpc(this.ID);
			}
		}

		/// <summary>
		/// Hides the NPC from the map while it explores. It clears the drawing, stops work, leaves
		/// any space thing, and takes the fight body off the field. LeaveMapExplore reverses this.
		/// </summary>
		public void EnterMapExplore()
		{
			this.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE, 1);
			this.ClearDraw();
			this.DoStopWorking();
			if (this.SpaceThing != null)
			{
				if (this.Count > 0)
				{
					this.SpaceThing.PickOutThing(this.Count);
				}
				this.SpaceThing = null;
			}
			if (this.FightBody != null)
			{
				this.FightBody.OnPickUp();
			}
			this.Hide = true;
			this.m_bFrishRender = false;
			if (Wnd_GameMain.Instance != null && Wnd_GameMain.Instance.MiniMap != null)
			{
				Wnd_GameMain.Instance.MiniMap.RemoveNpc(this.ID);
			}
		}

		/// <summary>
		/// Takes SpecialFlag from from, clears elixir resistance, fabao and skills, and rebirths
		/// properties. With memery set, memories are wiped. Corpse and health state are reset.
		/// </summary>
		public void Reborn(Npc from, bool memery = false)
		{
			this.TargetMode = 0;
			this.SpecialFlag = from.SpecialFlag;
			this.ElixirFesistance.Clear();
			this.FightBody.RecallFaBao(true);
			this.FightBody.Skills.Clear();
			this.PropertyMgr.Reborn(from);
			if (memery)
			{
				this.MemeriesList.Clear();
			}
			this.DieCause = null;
			this.IsCorpse = false;
			this.CorpseTime = 0f;
			this.HealthState = g_emNpcHealthState.Normal;
		}

		/// <summary>
		/// Puts the NPC back at its grid and finishes the current toil. A first return with a gold
		/// level triggers the gold title story, guarded by FLAG_GLODTITLE. Otherwise there is a 0.1
		/// percent chance of the random title story.
		/// </summary>
		public void LeaveMapExplore()
		{
			this.Hide = false;
			this.RemoveSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE);
			this.SetPostion(this.Key, true, true);
			if (this.JobEngine.CurJob != null && this.JobEngine.CurJob.GetCurToil() != null)
			{
				this.JobEngine.CurJob.GetCurToil().FinishToil(true);
			}
			this.view.fogunit.enabled = false;
			if (this.PropertyMgr.Practice.GoldLevel > 0 && this.CheckSpecialFlag(g_emNpcSpecailFlag.FLAG_GLODTITLE) == 0)
			{
				this.SetSpecialFlag(g_emNpcSpecailFlag.FLAG_GLODTITLE, 1);
				MapStoryMgr.Instance.TriggerStorySelection("Story_TitleGold", this, null, null, null);
				return;
			}
			if (World.RandomRate(0.001f))
			{
				MapStoryMgr.Instance.TriggerStorySelection("Story_TitleRandom", this, null, null, null);
			}
		}

		/// <summary>
		/// Skipped while loading. The rest of the method runs only when the new grid is in light.
		/// </summary>
		protected override void OnChangeKey(int old)
		{
			if (WorldMgr.Instance.IsLoading)
			{
				return;
			}
			if (this.EventOnChangeKey != null)
			{
				this.EventOnChangeKey(this.Key);
			}
			if (!this.map.IsInLight(this.Key))
			{
				return;
			}
			this.stayt = 0f;
			// Removes the standing walk cost that OnStep added at the previous grid.
			if (this.staykey > 0)
			{
				this.map.AddNodeWalkCost(this.staykey, -16);
				this.staykey = 0;
			}
			// Effects appear only above the lowest quality level: one kind on water with snow
			// under 200, another on snow of 120 or more.
			if (!this.IsFlying && QualitySettings.GetQualityLevel() > 0)
			{
				byte snow = this.map.Snow.GetSnow(this.Key);
				if (snow < 200 && this.map.Terrain.GetTerrain(this.Key).IsWater)
				{
					EffectPool.Instance.GetEffect(100001, new Vector3?(this.Pos), 3f, false);
				}
				else if (snow >= 120)
				{
					EffectPool.Instance.GetEffect(100002, new Vector3?(this.Pos), 5f, false);
				}
			}
			if (!this.IsFlying)
			{
				TerrainDef terrain = this.map.Terrain.GetTerrain(this.Key);
				// Dusty terrain has a 10 percent chance to load the NPC with dust. On floors, each
				// loaded step has a 60 percent chance to deposit one unit and decrement the count.
				if (terrain.DustPower > 0)
				{
					if (World.RandomRate(0.1f))
					{
						this.Dust = terrain.DustPower;
					}
					if (World.RandomRate(0.0001f))
					{
						ThingMgr.Instance.AddDust(this.Key);
					}
				}
				else if (terrain.IsFloor > 0)
				{
					if (this.Dust > 0)
					{
						if (World.RandomRate(0.6f))
						{
							this.Dust--;
							ThingMgr.Instance.AddDust(this.Key);
						}
					}
					else if (World.RandomRate(0.001f))
					{
						ThingMgr.Instance.AddDust(this.Key);
					}
				}
				// The move lock effect moves from the old grid to the new one.
				if (old > 0)
				{
					this.map.Effect.AddEffect(old, g_emMapEffectKind.MoveLock, 1f, 0f, true, 0f);
				}
				this.map.Effect.AddEffect(this.Key, g_emMapEffectKind.MoveLock, 1f, 0f, false, 0f);
			}
			if (!this.IsFlying && this.IsPlayerThing && this.IsInAreaLife)
			{
				this.map.AddWalkAbleCache(this.Key);
			}
		}

		public override string GetDebugLog()
		{
			return base.GetDebugLog() + string.Format("\n Needs: Food.{0}\nRest.{1}\nFun.{2}", this.Needs.GetNeedValue(g_emNeedType.Food), this.Needs.GetNeedValue(g_emNeedType.Rest), this.Needs.GetNeedValue(g_emNeedType.Fun));
		}

		/// <summary>
		/// Used to look the race def up again in OnAfterLoad and InitBehaviour.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public string RaceDefName = null;

		[Newtonsoft.Json.JsonProperty]
		private bool m_bLockMove;

		[Newtonsoft.Json.JsonProperty]
		public List<string> MemeryList;

		/// <summary>
		/// Holds at most 100 entries, as enforced by AddMemery.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public List<Npc.NpcMemery> MemeriesList = new List<Npc.NpcMemery>();

		/// <summary>
		/// Per-def potency multiplier for elixirs, updated by EatItem.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public Dictionary<string, float> ElixirFesistance = new Dictionary<string, float>();

		/// <summary>
		/// Integer-keyed counters and markers. Missing keys read as 0.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		private Dictionary<int, int> SpecialFlag = new Dictionary<int, int>();

		[Newtonsoft.Json.JsonProperty]
		public JobNpcEngine JobEngine;

		[Newtonsoft.Json.JsonProperty]
		public bool SelfDestroyFlag;

		[Newtonsoft.Json.JsonProperty]
		public int WearCMD;

		[Newtonsoft.Json.JsonProperty]
		public bool AutoWear;

		[Newtonsoft.Json.JsonProperty]
		public bool BodyPuppet;

		[Newtonsoft.Json.JsonProperty]
		public bool BodyZombie;

		/// <summary>
		/// ID of the whole-body damage entry that tracks puppet Hp. Zero means it has not been
		/// created yet.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		private int PuppetCoreDamage;

		[Newtonsoft.Json.JsonProperty]
		public bool CloseEatP;

		[Newtonsoft.Json.JsonProperty]
		public bool HardZJ;

		[Newtonsoft.Json.JsonProperty]
		public float DOutFire;

		[Newtonsoft.Json.JsonProperty]
		public int AtkMode;

		[Newtonsoft.Json.JsonProperty]
		public int DefMode;

		[Newtonsoft.Json.JsonProperty]
		public int TargetMode;

		/// <summary>
		/// ID of an NPC that CheckEnemyVaild accepts regardless of camp or mode.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public int KillNpc;

		[Newtonsoft.Json.JsonProperty]
		public bool IsGod;

		[Newtonsoft.Json.JsonProperty]
		public int TangJoined;

		[Newtonsoft.Json.JsonProperty]
		public int SchoolID;

		/// <summary>
		/// Last title id issued. It only ever grows.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		private int TitleMID;

		/// <summary>
		/// Id of the displayed title. Zero means none.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public int CurTitlte;

		public int ExperiencePoint;

		public CommandCanSeeBase WantSee;

		private NpcLuaHelper _LuaHelper;

		[Newtonsoft.Json.JsonProperty]
		public int HairID = 1;

		[Newtonsoft.Json.JsonProperty]
		public int HuziID;

		[Newtonsoft.Json.JsonProperty]
		public int BodyColor;

		[Newtonsoft.Json.JsonProperty]
		public g_emNpcBodyType BodyType = g_emNpcBodyType.Normal;

		[Newtonsoft.Json.JsonProperty]
		public float ScaleAdd;

		[Newtonsoft.Json.JsonProperty]
		public float ScaleAddIM;

		/// <summary>
		/// IDs of held reward items, created lazily by AddAwardItem.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public List<int> AwardItems;

		/// <summary>
		/// Dust units carried; OnChangeKey sets and spends them.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public int Dust;

		/// <summary>
		/// World time of the last hit reaction, for BeHit's 5-second throttle.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		private float LastBeHit;

		[Newtonsoft.Json.JsonProperty]
		public string DieCause;

		[Newtonsoft.Json.JsonProperty]
		public bool ComeNpc;

		[Newtonsoft.Json.JsonProperty]
		public int Reaincarnate;

		[Newtonsoft.Json.JsonProperty]
		public bool LockStep;

		[Newtonsoft.Json.JsonProperty]
		public bool IsLead;

		[Newtonsoft.Json.JsonProperty]
		public int Seed;

		[Newtonsoft.Json.JsonProperty]
		public List<int> TangMaster = new List<int>();

		/// <summary>
		/// Slot 0 is the day the NPC became tang master; slot 1 is the highest recorded pressure.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public int[] TangMasterData = new int[2];

		[Newtonsoft.Json.JsonProperty]
		public int[] MasterData = new int[2];

		private ItemThing m_cItemInHand;

		/// <summary>
		/// Carried NPC. OnStep keeps it at the carrier's position.
		/// </summary>
		public Npc NpcInHand;

		/// <summary>
		/// Stuck timers for OnStep, reset by OnMoved.
		/// </summary>
		private float m_fStopTime;

		private float m_fStopTime2;

		/// <summary>
		/// Workspace slot in InBuilding. -1 means none.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		private int m_nWorkSpaceIndex = -1;

		private NpcFeeling m_cFeeling;

		/// <summary>
		/// Invoked with the new key on each key change outside loading.
		/// </summary>
		public Action<int> EventOnChangeKey;

		/// <summary>
		/// stayt times standing still, and staykey is the grid given extra walk cost. Zero means
		/// none.
		/// </summary>
		private float stayt;

		private int staykey;

		/// <summary>
		/// Dynamic ling accumulated below 1, not yet added.
		/// </summary>
		private float addling;

		public class NpcMemery
		{
			public string Txt;

			public int About;

			/// <summary>
			/// Serialized under the name Time.
			/// </summary>
			[Newtonsoft.Json.JsonProperty("Time")]
			public string TimeDesc;
		}

		public class NpcTitle
		{
			/// <summary>
			/// Tang and TangMaster titles show the tang's live name with a suffix, falling back to
			/// the stored title when the tang is gone.
			/// </summary>
			public string GetTitle()
			{
				if (this.type == g_emNpcTitleType.Tang)
				{
					SchoolMgr.Tang tang = SchoolMgr.Instance.GetTang(this.param);
					if (tang != null)
					{
						return tang.Name + TFMgr.Get("成员");
					}
					return this.title;
				}
				else
				{
					if (this.type != g_emNpcTitleType.TangMaster)
					{
						return this.title;
					}
					SchoolMgr.Tang tang2 = SchoolMgr.Instance.GetTang(this.param);
					if (tang2 != null)
					{
						return tang2.Name + TFMgr.Get("堂主");
					}
					return this.title;
				}
			}

			/// <summary>
			/// Tang titles report level 0 and TangMaster titles 3. All others report the stored
			/// level.
			/// </summary>
			public int GetLevel()
			{
				if (this.type == g_emNpcTitleType.Tang)
				{
					return 0;
				}
				if (this.type == g_emNpcTitleType.TangMaster)
				{
					return 3;
				}
				return this.level;
			}

			public int Id;

			public string title;

			public g_emNpcTitleType type;

			public int param;

			public int level;

			public string desc;
		}

		public delegate void NpcEven(object objects);
	}
}
