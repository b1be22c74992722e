/*
 * Binds a button whose child 0 is a GLoader stored as m_icon, followed by an image and a title
 * text field at indices 1 and 2.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_ItemMiji: FairyGUI.GButton
	{
		public FairyGUI.GLoader m_icon;
		public FairyGUI.GImage m_n195;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g7tvk1ap";

		public static UI_ItemMiji CreateInstance()
		{
			return (UI_ItemMiji)FairyGUI.UIPackage.CreateObject("InGame", "ItemMiji");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_icon = (FairyGUI.GLoader)this.GetChildAt(0);
			m_n195 = (FairyGUI.GImage)this.GetChildAt(1);
			m_title = (FairyGUI.GTextField)this.GetChildAt(2);
		}
	}
}
