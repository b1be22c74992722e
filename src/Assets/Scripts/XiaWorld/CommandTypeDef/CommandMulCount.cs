/*
 * Counts work in units: TotalCount is needed, DidCount is done, and m_cLock holds the reserved
 * units. TotalCount comes from the first Init argument, or from the owner's free lock count when
 * that argument is 0.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	public abstract class CommandMulCount : Command
	{
		public int NeedCount => TotalCount - m_cLock.LockCount;

		public int FreeCount => TotalCount - m_cLock.LockCount - DidCount;

		[JsonProperty] public int DidCount { get; protected set; }

		[JsonProperty] public int TotalCount { get; protected set; }

		protected override void OnInit(params object[] objs)
		{
			if (objs.Length > 0) TotalCount = (int)objs[0];
			if (TotalCount == 0) TotalCount = OwnerThing.Lock.FreeCount;
			m_cLock = new LockTool(TotalCount, this);
		}

		protected override bool CheckRemoveAble()
		{
			return DidCount >= TotalCount && !OnlyWorkOn;
		}

		/// <summary>
		/// Example: with TotalCount 5 and DidCount 4, FinishCount(2) sets DidCount to 6 and
		/// finishes the command with false, unless it is OnlyWorkOn.
		/// </summary>
		public bool FinishCount(int count)
		{
			DidCount += count;
			if (DidCount >= TotalCount && !OnlyWorkOn)
			{
				FinishCommand(false);
				return true;
			}

			return false;
		}
	}
}
