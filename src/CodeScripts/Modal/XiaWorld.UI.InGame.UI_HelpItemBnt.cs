/*
 * Binds a button's controller at index 0, an image at child 0 and a title text field at child 1,
 * all read after the base button is built.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_HelpItemBnt: FairyGUI.GButton
	{
		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n19;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g79fbec9";

		public static UI_HelpItemBnt CreateInstance()
		{
			return (UI_HelpItemBnt)FairyGUI.UIPackage.CreateObject("InGame", "HelpItemBnt");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = this.GetControllerAt(0);
			m_n19 = (FairyGUI.GImage)this.GetChildAt(0);
			m_title = (FairyGUI.GTextField)this.GetChildAt(1);
		}
	}
}
