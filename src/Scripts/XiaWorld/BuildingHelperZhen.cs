/*
 * Runs a formation building through three states: Close, then WaitOpen once a command asking an
 * NPC to activate it is posted, then Open while its fight body watches a warning range. OpenCMD
 * posts the command, Open arms the range, and Close and Shut disarm it. OnStep falls back to Close
 * when the command is gone, and closes an open formation after a quiet spell. The warning range
 * survives closing and saving in m_fRange, and the state and range go into the save record's nP1
 * and fP1.
 */
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	//阵法：要一个角色前来激活；激活后战斗结束一段时间自动关闭
	public class BuildingHelperZhen : BuildingHelperBase
	{
		public enum ZhenState
		{
			Close,
			WaitOpen,
			Open,
		}

		//命令的状态：WaitOpen 起即算在运行（已下令激活）
		public static class CMDState
		{
			public const ZhenState None = ZhenState.Close;
			public const ZhenState Runing = ZhenState.WaitOpen;
		}

		private const float AutoCloseTime = 60f;
		private const float DefaultRange = 20f;

		public ZhenState State { get; private set; }

		/// <summary>
		/// ID of the activation command while waiting, or 0 when there is none. It is not saved, so
		/// OnAfterLoad searches for the command again.
		/// </summary>
		private int m_nCmdID;
		private float m_fRange = DefaultRange;
		private float m_fQuietTime;

		public override void OnInit()
		{
			Shut();
		}

		//下令激活：等一个角色前来操作
		public void OpenCMD()
		{
			if (State != ZhenState.Close)
			{
				return;
			}
			// A 3-second simple action flagged "ZhenOpen"; OnAfterLoad finds it again by that
			// flag.
			Command cmd = Building.AddSimpleActionCommand(3f, "gain", TFMgr.Get("激活阵法"), "ZhenOpen", 0f, null, 1);
			m_nCmdID = cmd != null ? cmd.ID : 0;
			State = ZhenState.WaitOpen;
		}

		public void CloseCMD()
		{
			Command cmd = CommandMgr.Instance.FindCommandByID(m_nCmdID);
			if (cmd != null && !cmd.m_bFinished)
			{
				cmd.FinishCommand(true);
			}
			m_nCmdID = 0;
			Close();
		}

		public void Open()
		{
			m_nCmdID = 0;
			State = ZhenState.Open;
			m_fQuietTime = 0f;
			if (Building.FightBody != null)
			{
				Building.FightBody.SetWarningRange(m_fRange);
			}
		}

		public void Close()
		{
			State = ZhenState.Close;
			Shut();
		}

		private void Shut()
		{
			if (Building.FightBody != null)
			{
				if (Building.FightBody.WarningRange > 0f)
				{
					// Keeps the current range so a later Open restores it instead of the default
					// 20.
					m_fRange = Building.FightBody.WarningRange;
				}
				Building.FightBody.SetWarningRange(0f);
				Building.FightBody.InterruptFight();
			}
		}

		public override void OnStep(float dt)
		{
			if (State == ZhenState.WaitOpen)
			{
				Command cmd = CommandMgr.Instance.FindCommandByID(m_nCmdID);
				if (cmd == null || cmd.m_bFinished)
				{
					//命令没人做完就被取消了
					if (State == ZhenState.WaitOpen)
					{
						State = ZhenState.Close;
					}
				}
				return;
			}
			if (State != ZhenState.Open)
			{
				return;
			}
			bool fighting = Building.FightBody != null && Building.FightBody.Target != null;
			// Quiet time only builds while nothing is targeted and any target resets it, so the
			// formation closes after 60 seconds with no fight.
			m_fQuietTime = fighting ? 0f : m_fQuietTime + dt;
			if (m_fQuietTime >= AutoCloseTime)
			{
				Close();
			}
		}

		public override void OnAfterLoad(SL_Building data)
		{
			if (State == ZhenState.WaitOpen)
			{
				//找回等待角色来激活的命令
				var cmds = Building.CheckCommand("SimpleAction", true);
				Command cmd = cmds != null ? cmds.Find((Command c) => c is CommandSimpleAction && (c as CommandSimpleAction).Flag == "ZhenOpen") : null;
				m_nCmdID = cmd != null ? cmd.ID : 0;
			}
			if (State == ZhenState.Open)
			{
				Open();
			}
			else
			{
				Shut();
			}
		}

		public override void OnGetSaveData(SL_Building data)
		{
			data.nP1 = (int)State;
			data.fP1 = m_fRange;
			base.OnGetSaveData(data);
		}

		public override void OnLoadSaveData(SL_Building data)
		{
			State = (ZhenState)data.nP1;
			m_fRange = data.fP1 > 0f ? data.fP1 : DefaultRange;
			base.OnLoadSaveData(data);
		}
	}
}
