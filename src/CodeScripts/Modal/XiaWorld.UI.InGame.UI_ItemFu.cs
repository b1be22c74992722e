/*
 * Binds a button with a controller and three children: two images, then a title text field, at
 * indices 0 to 2, read after the base button is built from XML.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_ItemFu: FairyGUI.GButton
	{
		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n193;
		public FairyGUI.GImage m_n195;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g7fevgbb";

		public static UI_ItemFu CreateInstance()
		{
			return (UI_ItemFu)FairyGUI.UIPackage.CreateObject("InGame", "ItemFu");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = this.GetControllerAt(0);
			m_n193 = (FairyGUI.GImage)this.GetChildAt(0);
			m_n195 = (FairyGUI.GImage)this.GetChildAt(1);
			m_title = (FairyGUI.GTextField)this.GetChildAt(2);
		}
	}
}
