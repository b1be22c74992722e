/*
 * On the first step after loading ends, sends the building's ExDesc to its view as a title. An
 * empty ExDesc sends nothing, but the step still counts as done.
 */
namespace XiaWorld
{
	public class BuildingHelperBei : BuildingHelperBase
	{
		public BuildingHelperBei()
		{
		}

		public override void OnStep(float dt)
		{
			if (this.title || WorldMgr.Instance.IsLoading)
			{
				return;
			}
			this.title = true;
			if (!string.IsNullOrEmpty(this.Building.ExDesc))
			{
				this.Building.View.SendViewMessage("SetTitle", this.Building.ExDesc);
			}
		}

		private bool title;
    }
}
