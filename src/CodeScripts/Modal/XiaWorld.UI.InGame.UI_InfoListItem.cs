/*
 * Binds a label with a controller, an image at child 0 and a title text field at child 1, each
 * fetched by index once the base label exists.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_InfoListItem: FairyGUI.GLabel
	{
		public FairyGUI.Controller m_Mode;
		public FairyGUI.GImage m_n19;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g7lfk7ab";

		public static UI_InfoListItem CreateInstance()
		{
			return (UI_InfoListItem)FairyGUI.UIPackage.CreateObject("InGame", "InfoListItem");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_Mode = this.GetControllerAt(0);
			m_n19 = (FairyGUI.GImage)this.GetChildAt(0);
			m_title = (FairyGUI.GTextField)this.GetChildAt(1);
		}
	}
}
