/*
 * Binds the bar image of a progress bar at child index 0. The base class must build the children
 * before this lookup runs.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_HeadProgressBar: FairyGUI.GProgressBar
	{
		public FairyGUI.GImage m_bar;
		public const string URL = "ui://0xrxw6g7m4p47r";

		public static UI_HeadProgressBar CreateInstance()
		{
			return (UI_HeadProgressBar)FairyGUI.UIPackage.CreateObject("InGame", "HeadProgressBar");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_bar = (FairyGUI.GImage)this.GetChildAt(0);
		}
	}
}
