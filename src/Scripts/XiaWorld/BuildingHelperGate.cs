/*
 * Once loading is over, the first step sets the view's title to SchoolMgr's name. The title flag
 * stops it from being sent again.
 */
namespace XiaWorld
{
	public class BuildingHelperGate : BuildingHelperBase
	{
		public BuildingHelperGate()
		{
		}

		public override void OnStep(float dt)
		{
			if (this.title || WorldMgr.Instance.IsLoading)
			{
				return;
			}
			this.title = true;
			this.Building.View.SendViewMessage("SetTitle", SchoolMgr.Instance.Name);
		}

		private bool title;
    }
}
