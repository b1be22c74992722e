/*
 * Loads command definitions from every XML file under Settings/CommandDef into a table keyed by
 * name, builds Command objects from them by reflection, and indexes live commands twice: by type
 * name in m_mapCommands, and by owner thing ID then type name in m_mapThingCommands. The public
 * AddCommand applies the definition's Single and SingleInKind rules before it registers a command
 * in both indexes. Finder methods scan one type's list and rank candidates by squared distance and
 * priority. Step removes commands that are debug-flagged, or invalid and not OnlyWorkOn. When the
 * "Threading" global is positive, a background thread picks the candidates from a snapshot and
 * Step finishes and removes them, with the two sides taking turns through CheckStep. Save data
 * keeps the per-type lists and the ID counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace XiaWorld
{
	public class CommandMgr : IManagerModule
	{
		/// <summary>
		/// Next command ID, starting at 100000. MakeNewCommand increments it, and it is saved and
		/// restored so IDs keep rising after a load.
		/// </summary>
		private int sID = 100000;

		private Dictionary<string, CommandTypeDef> m_mapCMDTypes = new Dictionary<string, CommandTypeDef>();

		/// <summary>
		/// Owner thing ID, then type name, then commands. Only commands with an owner are entered
		/// here.
		/// </summary>
		private Dictionary<int, Dictionary<string, List<Command>>> m_mapThingCommands =
			new Dictionary<int, Dictionary<string, List<Command>>>();

		private Dictionary<string, List<Command>> m_mapCommands = new Dictionary<string, List<Command>>();

		private Thread UpdateThread;

		/// <summary>
		/// Snapshot of every command, rebuilt by Step for the background thread to scan.
		/// </summary>
		private List<Command> ThreadCmds = new List<Command>();

		private List<Command> lisRemoves = new List<Command>();

		private bool ThreadRuning;

		/// <summary>
		/// 0 means the thread may scan ThreadCmds; 1 means lisRemoves is filled and waits for Step.
		/// </summary>
		private int CheckStep;

		public static CommandMgr Instance { get; private set; }

		public override bool PauseUpdate => true;

		public override void Init()
		{
			Instance = this;
			// A file that fails to parse is logged and skipped. A duplicate Name makes Add throw,
			// which ends the rest of that file's entries but keeps the ones before it.
			var files = Directory.GetFiles(GFileUtil.LocateFile("Settings/CommandDef"), "*.xml",
				SearchOption.AllDirectories);
			for (var i = 0; i < files.Length; i++)
				try
				{
					var txt = GFileUtil.ReadTXT(files[i].Replace("\\", "/"), true);
					if (txt.Length == 0) continue;
					var xmlSerializer = new XmlSerializer(typeof(CommandTypeDefs));
					var rt = (CommandTypeDefs)xmlSerializer.Deserialize(new StringReader(txt));
					foreach (var type in rt.types) m_mapCMDTypes.Add(type.Name, type);
				}
				catch (Exception e)
				{
					KLog.Err(files[i] + "\n" + e);
				}

			InitThread();
			KLog.Log(KLogLevel.Load, "Load CMDTypes Count:" + m_mapCMDTypes.Count);
		}

		/// <summary>
		/// Only the per-type lists go into the save. LoadSaveData rebuilds the per-thing index from
		/// each command's m_nOwnerID.
		/// </summary>
		public XiaWorld.SaveLoad.SL_CMDs GetSaveData()
		{
			var cMDs = new XiaWorld.SaveLoad.SL_CMDs();
			cMDs.id = sID;
			foreach (var mapCommand in m_mapCommands)
			foreach (var item in mapCommand.Value)
				cMDs.CMDs.Add(item);
			return cMDs;
		}

		public void LoadSaveData(XiaWorld.SaveLoad.SL_CMDs tdata)
		{
			sID = tdata.id;
			// Uses the private overload, so loaded commands keep their saved IDs and skip the
			// Single rules.
			foreach (var cMD in tdata.CMDs) AddCommand(cMD);
		}

		/// <summary>
		/// If a command's hook throws, that command is finished with false and the loop goes on to
		/// the rest.
		/// </summary>
		public void AfterLoad()
		{
			foreach (var mapCommand in m_mapCommands)
			foreach (var item in mapCommand.Value)
				try
				{
					item.OnAfterLoad();
				}
				catch (Exception e)
				{
					KLog.Err(e.ToString());
					item.FinishCommand(false);
				}
		}

		public void AfterLoad2()
		{
			foreach (var mapCommand in m_mapCommands)
			foreach (var item in mapCommand.Value)
				try
				{
					item.OnAfterLoad2();
				}
				catch (Exception e)
				{
					KLog.Err(e.ToString());
					item.FinishCommand(false);
				}
		}

		/// <summary>
		/// Drops null commands and commands with no type. An owner ID of 0 puts the command only in
		/// the per-type index.
		/// </summary>
		private void AddCommand(Command cmd)
		{
			if (cmd == null || string.IsNullOrEmpty(cmd.CommandType)) return;
			if (!m_mapCommands.TryGetValue(cmd.CommandType, out var value))
			{
				value = new List<Command>();
				m_mapCommands[cmd.CommandType] = value;
			}

			value.Add(cmd);
			if (cmd.m_nOwnerID != 0)
			{
				var m_nOwnerID = cmd.m_nOwnerID;
				if (!m_mapThingCommands.TryGetValue(m_nOwnerID, out var value2))
				{
					value2 = new Dictionary<string, List<Command>>();
					m_mapThingCommands[m_nOwnerID] = value2;
				}

				if (!value2.TryGetValue(cmd.CommandType, out var value3))
				{
					value3 = new List<Command>();
					value2[cmd.CommandType] = value3;
				}

				value3.Add(cmd);
			}
		}

		public CommandTypeDef GetDef(string classname)
		{
			GException.G_Assert(m_mapCMDTypes.ContainsKey(classname));
			return m_mapCMDTypes[classname];
		}

		/// <summary>
		/// Resolves "XiaWorld." plus the def's Class, ignoring case. For example, Class
		/// "CommandMine" gives XiaWorld.CommandMine. Type.GetType throws if no such type exists.
		/// </summary>
		private Command MakeNewCommand(string classname)
		{
			GException.G_Assert(m_mapCMDTypes.ContainsKey(classname), classname);
			var classDefine = m_mapCMDTypes[classname];
			var type = Type.GetType("XiaWorld." + classDefine.Class, true, true);
			var cmd = (Command)Activator.CreateInstance(type);
			cmd.CommandType = classname;
			cmd.ID = sID++;
			cmd.InitParam(classDefine);
			return cmd;
		}

		/// <summary>
		/// Returns null for an invalid thing. Otherwise it creates and initializes the command,
		/// applies the uniqueness rules, then registers the command under the thing and under the
		/// type.
		/// </summary>
		public Command AddCommand(string type, Thing thing, params object[] objs)
		{
			if (!thing.IsValid) return null;
			var cMD = MakeNewCommand(type);
			cMD.Init(thing, objs);
			if (!m_mapThingCommands.TryGetValue(thing.ID, out var value))
			{
				value = new Dictionary<string, List<Command>>();
				m_mapThingCommands[thing.ID] = value;
			}

			if (!value.TryGetValue(type, out var value2))
			{
				value2 = new List<Command>();
				value[type] = value2;
			}

			// Single: only the first existing command of this type on the thing is checked. If it
			// is valid, it is finished, or, when it is OnlyWorkOn, the new command is dropped
			// without being registered and null is returned.
			if (cMD.def.Single > 0 && value2.Count > 0)
			{
				var command = value[type][0];
				if (command.IsValid())
				{
					if (!command.OnlyWorkOn) command.FinishCommand(true);
					else return null;
				}
			}

			// SingleInKind: finishes every command on this thing whose def Kind matches, across
			// all types.
			if (cMD.def.SingleInKind > 0)
				foreach (var item in value)
					for (var i = 0; i < item.Value.Count; i++)
					{
						var command2 = item.Value[i];
						if (command2.def.Kind == cMD.def.Kind) command2.FinishCommand(true);
					}

			value[type].Add(cMD);
			if (!m_mapCommands.TryGetValue(type, out var value3))
			{
				value3 = new List<Command>();
				m_mapCommands[type] = value3;
			}

			value3.Add(cMD);
			cMD.SetIcon();
			return cMD;
		}

		/// <summary>
		/// A null or empty type finishes every command on the thing. Otherwise only that type is
		/// finished. This method calls FinishCommand and does not edit the indexes itself.
		/// </summary>
		public void RemoveCommandByThing(Thing t, string type = null, bool debug = false)
		{
			if (!m_mapThingCommands.TryGetValue(t.ID, out var value) || value == null) return;
			if (string.IsNullOrEmpty(type))
			{
				foreach (var item in value)
					if (item.Value != null)
						foreach (var item2 in item.Value)
							item2.FinishCommand(true, debug);
				return;
			}

			if (!value.TryGetValue(type, out var value2) || value2 == null) return;
			foreach (var item3 in value2) item3.FinishCommand(true, debug);
		}

		/// <summary>
		/// Linear search through every type list. An id of 0 or less returns null at once.
		/// </summary>
		public Command FindCommandByID(int id, int thingid = 0)
		{
			if (id <= 0) return null;
			foreach (var mapCommand in m_mapCommands)
			{
				var command = mapCommand.Value.Find((Command c) => c.ID == id);
				if (command != null) return command;
			}

			return null;
		}

		/// <summary>
		/// Returns the internal list, not a copy. With checkcount true, the Actable check is
		/// skipped.
		/// </summary>
		public List<Command> CheckCommand(string type, Thing t, bool checkcount = false)
		{
			if (!checkcount && !t.Actable) return null;
			if (!m_mapThingCommands.TryGetValue(t.ID, out var value)) return null;
			if (!value.TryGetValue(type, out var value2)) return null;
			return value2;
		}

		public Dictionary<string, List<Command>> GetCommandsAtThing(Thing t)
		{
			m_mapThingCommands.TryGetValue(t.ID, out var value);
			return value;
		}

		public Command FindCommandAtThing(string type, Thing t, Npc npc)
		{
			var list = CheckCommand(type, t);
			if (list == null || !t.Actable) return null;
			for (var i = 0; i < list.Count; i++)
			{
				var command = list[i];
				if (command != null && command.CheckCouldBeFind(npc) && !command.ActDisable)
					return command;
			}

			return null;
		}

		/// <summary>
		/// Collects commands of one type within radius R. sqrDistance is compared to R*R, so R 10
		/// rejects anything farther than 100. Returns null for an unknown type and an empty list
		/// when nothing matches; a positive count stops the scan after that many matches.
		/// </summary>
		public List<Command> FindCommandList(string type, int key, int R, Npc npc, int count = 0,
			Func<Command, bool> con = null, bool checkstory = true)
		{
			if (!m_mapCommands.TryGetValue(type, out var value)) return null;
			var list = new List<Command>();
			for (var i = 0; i < value.Count; i++)
			{
				var command = value[i];
				if (command == null || !command.IsValid() || command.ActDisable || (command.OwnerThing != null &&
					    (!command.DisCheckAct && !command.OwnerThing.Actable ||
					     (checkstory && command.OwnerThing.StoryCMD != 0)))) continue;
				var num = GridMgr.Inst.sqrDistance(key, command.OwnerThing.Key);
				if (num > R * R) continue;
				if (command.OwnerThing != null) num -= (command.OwnerThing.Priority - 1) * 10000;
				if ((con == null || con(command)) && command.CheckCouldBeFind(npc))
				{
					list.Add(command);
					if (count > 0 && --count <= 0) return list;
				}
			}

			return list;
		}

		public bool HasCommand(string type)
		{
			var value = new List<Command>();
			if (!m_mapCommands.TryGetValue(type, out value)) return false;
			return value.Count > 0;
		}

		/// <summary>
		/// Picks the lowest score: squared distance, minus (owner Priority−1)×10,000,000, plus
		/// sqraddtion, minus command Priority×1,000,000. Example: at distance² 25 with owner
		/// priority 2 and command priority 1, the score is 25 − 10,000,000 − 1,000,000 =
		/// −10,999,975, which beats a priority-1 owner at distance 0.
		/// </summary>
		public Command FindCommand(string type, int key, int R, Npc npc, Func<Command, bool> con = null,
			Func<Command, int> sqraddtion = null, bool mustplayerthing = false, bool nocheckcould = false,
			bool checkstory = true, bool tryfind = false)
		{
			if (!m_mapCommands.TryGetValue(type, out var value)) return null;
			var num = float.MaxValue;
			Command result = null;
			var num2 = 0;
			for (var i = 0; i < value.Count; i++)
			{
				var command = value[i];
				if (command == null || !command.IsValid() || (command.OwnerThing != null && (!command.DisCheckAct &&
					                                                               !command.OwnerThing.Actable ||
					                                                               (checkstory &&
					                                                                command.OwnerThing.StoryCMD > 0))) ||
				    (mustplayerthing && !command.OwnerThing.IsPlayerThing)) continue;
				var num3 = GridMgr.Inst.sqrDistance(key, command.OwnerThing.Key);
				if (num3 > R * R) continue;
				if (command.OwnerThing != null) num3 -= (command.OwnerThing.Priority - 1) * 10000000;
				if (sqraddtion != null) num3 += sqraddtion(command);
				num3 -= command.Priority * 1000000;
				if (num3 < num && (con == null || con(command)) &&
				    (nocheckcould || command.CheckCouldBeFind(npc)))
				{
					num = num3;
					result = command;
					num2++;
				}

				// After more than 100 improvements, the scan stops and keeps the best found so
				// far.
				if (num2 > 100) break;
			}

			return result;
		}

		/// <summary>
		/// Starts at most one thread, and only when the global "Threading" is positive. As a
		/// background thread, it does not keep the process alive.
		/// </summary>
		private void InitThread()
		{
			if (GlobleDataMgr.Instance.GetInt("Threading") <= 0) return;
			if (UpdateThread != null) return;
			UpdateThread = new Thread(UpdateThreadMain);
			ThreadRuning = true;
			UpdateThread.IsBackground = true;
			UpdateThread.Start();
		}

		/// <summary>
		/// Every 33 ms while CheckStep is 0, moves removable commands from the snapshot into
		/// lisRemoves and hands over by setting CheckStep to 1. The loop ends once Destroy clears
		/// ThreadRuning.
		/// </summary>
		private void UpdateThreadMain()
		{
			while (ThreadRuning)
			{
				if (CheckStep == 0)
					lock (ThreadCmds)
					{
						foreach (var threadCmd in ThreadCmds)
							try
							{
								if (threadCmd.m_bDebugRemove || (!threadCmd.IsValid() && !threadCmd.OnlyWorkOn))
									lisRemoves.Add(threadCmd);
							}
							catch (Exception e)
							{
								KLog.Err(e.ToString());
							}

						ThreadCmds.Clear();
						CheckStep = 1;
					}

				Thread.Sleep(33);
			}

			UpdateThread = null;
			KLog.Dbg("CMD ThreadRuning finished");
		}

		/// <summary>
		/// Threaded mode: the thread reads ThreadCmds and fills lisRemoves only while CheckStep is
		/// 0, and this branch touches them only while it is 1. The branch finishes and removes the
		/// picked commands, refills the snapshot, then passes control back.
		/// </summary>
		public override void Step(float dt)
		{
			if (UpdateThread != null)
			{
				if (CheckStep != 1) return;
				for (var i = 0; i < lisRemoves.Count; i++)
				{
					var cMD = lisRemoves[i];
					if (!cMD.m_bFinished) cMD.FinishCommand(true);
					DoRemove(cMD);
				}

				lisRemoves.Clear();
				ThreadCmds.Clear();
				foreach (var mapCommand in m_mapCommands)
				foreach (var item in mapCommand.Value)
					ThreadCmds.Add(item);
				CheckStep = 0;
			}
			else
			{
				// Candidates are collected first and removed afterward, because removing inside
				// the foreach would change the lists being enumerated.
				foreach (var mapCommand in m_mapCommands)
				foreach (var item in mapCommand.Value)
					if (item.m_bDebugRemove || (!item.IsValid() && !item.OnlyWorkOn))
					{
						if (!item.m_bFinished) item.FinishCommand(true);
						lisRemoves.Add(item);
					}

				for (var i = 0; i < lisRemoves.Count; i++) DoRemove(lisRemoves[i]);
				lisRemoves.Clear();
			}
		}

		/// <summary>
		/// Keeps at most one command of a given name on a grid's CMD space thing. Returns null if
		/// one is already there, and creates the space thing when the grid has none.
		/// </summary>
		public Command AddSingleCMD(string name, int key, params object[] objs)
		{
			var spaceThing = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.CMD) as SpaceThing;
			if (spaceThing != null && spaceThing.CheckCommand(name) != null) return null;
			if (spaceThing == null)
				spaceThing = ThingMgr.Instance.AddCMDThing(key, WorldMgr.Instance.curWorld.map);
			return spaceThing.AddSpaceCommand(name, objs);
		}

		/// <summary>
		/// Prunes empty type entries and empty thing entries from the per-thing index, so
		/// ThingHaveCommand's ContainsKey holds only for owners that still have commands. Empty
		/// per-type lists keep their keys.
		/// </summary>
		private void DoRemove(Command cmd)
		{
			if (cmd.OwnerThing != null && m_mapThingCommands.ContainsKey(cmd.OwnerThing.ID) &&
			    m_mapThingCommands[cmd.OwnerThing.ID].ContainsKey(cmd.CommandType))
			{
				m_mapThingCommands[cmd.OwnerThing.ID][cmd.CommandType].Remove(cmd);
				if (m_mapThingCommands[cmd.OwnerThing.ID][cmd.CommandType].Count == 0)
				{
					m_mapThingCommands[cmd.OwnerThing.ID].Remove(cmd.CommandType);
					if (m_mapThingCommands[cmd.OwnerThing.ID].Count == 0) m_mapThingCommands.Remove(cmd.OwnerThing.ID);
				}
			}

			if (m_mapCommands.ContainsKey(cmd.CommandType)) m_mapCommands[cmd.CommandType].Remove(cmd);
		}

		/// <summary>
		/// A thing with no locks and a Count of 0 first has all its commands finished.
		/// </summary>
		public bool ThingHaveCommand(Thing t)
		{
			if (t.Lock.LockCount == 0 && t.Count == 0) RemoveCommandByThing(t);
			return m_mapThingCommands.ContainsKey(t.ID);
		}

		public string GetDebugLog()
		{
			var text = "CMDS:\n";
			foreach (var mapCommand in m_mapCommands)
			{
				var key = mapCommand.Key;
				text = text + key + ":\n";
				foreach (var item in mapCommand.Value) text = text + item.GetDebugLog() + "\n";
			}

			return text;
		}

		/// <summary>
		/// The thread stops at its next loop check, not immediately.
		/// </summary>
		public override void Destroy()
		{
			ThreadRuning = false;
			Instance = null;
		}
	}
}
