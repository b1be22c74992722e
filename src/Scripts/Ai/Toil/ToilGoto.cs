/*
 * Moves an NPC along a grid path to a grid key, an exact position or a thing, which may be a
 * building's work spot or a walkable grid touching it. FindPath resolves the real end grid and the
 * path. Each step moves the NPC at its current speed toward the next grid, or toward the exact end
 * position on the last node. The path is dropped and searched again when a target NPC moves, a
 * grid becomes unwalkable, or FindPathFlag is called. Only the goal is saved; the path is rebuilt
 * after loading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
	//走到一个格子、一个位置或一个物体旁
	[JsonObject(MemberSerialization.OptIn)]
	public class ToilGoto : ToilBase
	{
		/// <summary>
		/// Search limit passed to map.FindPath on every search.
		/// </summary>
		private const int MaxSearch = 40000;

		[JsonProperty]
		private int m_nTargetKey;

		[JsonProperty]
		private int m_nThingID;

		/// <summary>
		/// Building work-spot grid. When set, it becomes the target with OnPos end mode.
		/// </summary>
		[JsonProperty]
		private int m_nWorkSpace;

		[JsonProperty]
		private bool m_bNoBase;

		[JsonProperty]
		private bool m_bUsePos;

		[JsonProperty]
		private float m_fPosX;

		[JsonProperty]
		private float m_fPosY;

		[JsonProperty]
		private g_emPathEndMode m_eMode;

		[JsonProperty]
		private string m_sDesc;

		[JsonProperty]
		private float m_fMinDis;

		[JsonProperty]
		private bool m_bMoveLock;

		[JsonProperty]
		public bool FogFind = true;

		/// <summary>
		/// Acts like flying: the path is just the target grid and walkability is not checked.
		/// </summary>
		[JsonProperty]
		public bool justfly;

		/// <summary>
		/// Runtime path state is not saved. A null path means a search is needed.
		/// </summary>
		private List<int> m_lisPath;
		private int m_nPathIndex;
		private int m_nEndKey;
		/// <summary>
		/// Grid the target thing stood on at the last search, used to notice a moving NPC.
		/// </summary>
		private int m_nThingKey;
		private int m_nRetry;

		public ToilGoto()
		{
		}

		public static ToilGoto GotoGrid(int key, g_emPathEndMode mode = g_emPathEndMode.Touch, string desc = null)
		{
			ToilGoto toil = new ToilGoto();
			toil.m_nTargetKey = key;
			toil.m_eMode = mode;
			toil.m_sDesc = desc;
			return toil;
		}

		public static ToilGoto GotoPosition(Vector3 pos, g_emPathEndMode mode = g_emPathEndMode.OnPos, string desc = null)
		{
			ToilGoto toil = GotoGrid(GridMgr.Inst.Postion2Key(pos, false), mode, desc);
			toil.m_bUsePos = true;
			toil.m_fPosX = pos.x;
			toil.m_fPosY = pos.y;
			return toil;
		}

		//workspace：建筑工作位所在格子；nobase：到建筑所在连通区域即可
		public static ToilGoto GotoThing(Thing thing, g_emPathEndMode mode = g_emPathEndMode.Touch, int workspace = 0, bool nobase = false, string desc = null)
		{
			// thing must not be null. Its key here is only a start value; FindPath replaces it
			// with the thing's key at search time.
			ToilGoto toil = GotoGrid(thing.Key, mode, desc);
			toil.m_nThingID = thing.ID;
			toil.m_nWorkSpace = workspace;
			toil.m_bNoBase = nobase;
			return toil;
		}

		public ToilGoto SetMinDis(float dis)
		{
			m_fMinDis = dis;
			return this;
		}

		public ToilGoto SetMoveLock(bool b = true)
		{
			m_bMoveLock = b;
			return this;
		}

		public ToilGoto SetFogFind(bool b)
		{
			FogFind = b;
			return this;
		}

		public override string ToilAnimation
		{
			get { return "Run"; }
		}

		public override string GetDesc()
		{
			return string.IsNullOrEmpty(m_sDesc) ? TFMgr.Get("移动中") : m_sDesc;
		}

		//飞行状态改变等情况下，重新寻路
		public void FindPathFlag()
		{
			m_lisPath = null;
		}

		protected override void OnEnterToil(KStateQUnit unit)
		{
			npc.IsMoving = true;
			m_nRetry = 0;
			if (!FindPath())
			{
				m_bDid = false;
				unit.IsFinished = true;
			}
		}

		protected override void OnStepToil(float dt, KStateQUnit unit)
		{
			Thing thing = m_nThingID > 0 ? ThingMgr.Instance.FindThingByID(m_nThingID) : null;
			if (m_nThingID > 0 && (thing == null || !thing.IsValid))
			{
				m_bDid = false;
				unit.IsFinished = true;
				return;
			}

			// Only NPC targets force a new search when they move. Other things keep the current
			// path.
			if (thing != null && thing.Key != m_nThingKey && thing.ThingType == g_emThingType.Npc)
			{
				m_lisPath = null;
			}

			if (m_lisPath == null && !FindPath())
			{
				m_bDid = false;
				unit.IsFinished = true;
				return;
			}

			if (IsArrived())
			{
				Arrive(unit);
				return;
			}

			// m_nRetry is reset only on enter, so the three retries are shared across the whole
			// toil.
			if (m_nPathIndex >= m_lisPath.Count)
			{
				//走完了却没到，目标变了，重新寻路
				if (++m_nRetry > 3 || !FindPath())
				{
					m_bDid = false;
					unit.IsFinished = true;
				}
				return;
			}

			float speed = npc.GetSpeed();
			// A stopped NPC just waits; the toil does not fail.
			if (speed <= 0)
			{
				return;
			}

			int next = m_lisPath[m_nPathIndex];
			// The last node uses EndPosition, so the NPC stops at the exact position or work spot
			// rather than a grid centre.
			Vector3 target = (m_nPathIndex == m_lisPath.Count - 1) ? EndPosition() : GridMgr.Inst.Grid2Postion(next);
			// Checked before every move, so a grid blocked after the search causes a new search on
			// the next tick.
			if (!npc.IsFlying && !justfly && !npc.map.CheckGridWalkAble(next, FogFind))
			{
				m_lisPath = null;
				return;
			}

			npc.SetPostion(Vector3.MoveTowards(npc.Pos, target, speed * dt), false);
			if (Vector3.Distance(npc.Pos, target) < 0.01f)
			{
				m_nPathIndex++;
			}

			if (IsArrived())
			{
				Arrive(unit);
			}
		}

		protected override void OnLeaveToil(KStateQUnit unit)
		{
			npc.IsMoving = false;
			m_lisPath = null;
		}

		private void Arrive(KStateQUnit unit)
		{
			if (m_bMoveLock)
			{
				//站到终点格子上（位置保持不变）
				npc.SetPostion(m_nEndKey, false, false);
			}
			m_bDid = true;
			unit.IsFinished = true;
		}

		private Vector3 EndPosition()
		{
			if (m_bUsePos)
				return new Vector3(m_fPosX, m_fPosY, npc.Pos.z);
			if (m_nWorkSpace > 0)
			{
				BuildingThing building = ThingMgr.Instance.FindThingByID(m_nThingID) as BuildingThing;
				if (building != null)
					return building.GetWorkSpacePos(m_nWorkSpace);
			}
			return GridMgr.Inst.Grid2Postion(m_nEndKey);
		}

		private bool IsArrived()
		{
			if (m_lisPath == null)
				return false;
			// With a minimum distance the NPC may stop early, even mid-path. For example,
			// m_fMinDis 1.5 ends the toil within 1.5 units of the end.
			if (m_fMinDis > 0 && Vector3.Distance(npc.Pos, EndPosition()) <= m_fMinDis)
				return true;
			// Otherwise the whole path must be used up and the NPC must be within 0.01 of the end.
			return m_nPathIndex >= m_lisPath.Count && Vector3.Distance(npc.Pos, EndPosition()) < 0.01f;
		}

		//找终点与路径
		private bool FindPath()
		{
			m_lisPath = null;
			m_nPathIndex = 0;
			g_emPathEndMode mode = m_eMode;
			int target = m_nTargetKey;

			Thing thing = m_nThingID > 0 ? ThingMgr.Instance.FindThingByID(m_nThingID) : null;
			if (m_nThingID > 0)
			{
				if (thing == null || !thing.IsValid)
					return false;
				m_nThingKey = thing.Key;
				target = thing.Key;
				BuildingThing building = thing as BuildingThing;
				if (m_nWorkSpace > 0)
				{
					target = m_nWorkSpace;
					mode = g_emPathEndMode.OnPos;
				}
				else if (building != null && mode != g_emPathEndMode.OnPos)
				{
					// Unless the goal is an exact position, a building's target becomes a walkable
					// grid touching it, chosen with the NPC's grid as input. If none is found, the
					// search fails.
					int touch = building.GetWalkAbleTouchGrid(npc.Key, m_bNoBase, false, FogFind);
					if (touch <= 0)
						return false;
					target = touch;
					mode = g_emPathEndMode.OnPos;
				}
			}

			if (!GridMgr.Inst.KeyVaild(target))
				return false;

			// Flying, justfly, or Immediately mode while already on the target skip the search and
			// use a one-node path.
			if (npc.IsFlying || justfly || mode == g_emPathEndMode.Immediately && npc.Key == target)
			{
				m_nEndKey = target;
				m_lisPath = new List<int>() { target };
				return true;
			}

			List<int> path = npc.map.FindPath(npc.Key, target, mode, FogFind, MaxSearch);
			if (path == null)
				return false;
			m_lisPath = path;
			// An empty path means the NPC is already there. Its own grid becomes the single node
			// and the end key, so IsArrived can still check the distance.
			m_nEndKey = path.Count > 0 ? path[path.Count - 1] : npc.Key;
			if (path.Count == 0)
				m_lisPath.Add(npc.Key);
			return true;
		}
	}
}
