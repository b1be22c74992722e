/*
 * Base class for a building's extra behaviour. The owner calls Init once with the building, then
 * calls the empty virtual hooks at each event: steps, rendering, being picked up or put down, NPCs
 * entering or leaving, and saving or loading. Subclasses override only the hooks they need.
 */
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	//建筑的特殊功能：建筑在各个时机通知它
	public abstract class BuildingHelperBase
	{
		public BuildingThing Building { get; private set; }

		public void Init(BuildingThing building)
		{
			// Building is set before OnInit runs, because overrides such as the formation's read
			// Building there.
			Building = building;
			OnInit();
		}

		public virtual void OnInit()
		{
		}

		public virtual void OnStep(float dt)
		{
		}

		public virtual void OnRender(float dt)
		{
		}

		public virtual void OnDraw(bool first)
		{
		}

		public virtual void OnPickUp()
		{
		}

		public virtual void OnPutDown()
		{
		}

		public virtual void OnNpcEnter(Npc npc)
		{
		}

		public virtual void OnNpcLeave(Npc npc)
		{
		}

		public virtual void OnNpcJumpIn(Npc npc)
		{
		}

		public virtual void OnNpcJumpOut(Npc npc)
		{
		}

		public virtual void OnDirveBegin()
		{
		}

		public virtual void OnDriveEnd()
		{
		}

		public virtual void OnGetSaveData(SL_Building data)
		{
		}

		public virtual void OnLoadSaveData(SL_Building data)
		{
		}

		public virtual void OnAfterLoad(SL_Building data)
		{
		}
	}
}
