/*
 * Remembers which NPC left a building behind, storing that NPC's ID in the save record's nP1 slot,
 * or 0 for none.
 */
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	//遗蜕：记着留下它的仙人
	public class BuildingHelperYiTui : BuildingHelperBase
	{
		public int NpcID { get; private set; }

		public void SetNpc(Npc npc)
		{
			NpcID = npc != null ? npc.ID : 0;
		}

		public override void OnGetSaveData(SL_Building data)
		{
			data.nP1 = NpcID;
			base.OnGetSaveData(data);
		}

		public override void OnLoadSaveData(SL_Building data)
		{
			NpcID = data.nP1;
			base.OnLoadSaveData(data);
		}
	}
}
