/*
 * Binds a label with two images, a list, and a UI_Checkbox in the title position at child 3, each
 * read by index after the base label is built.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_Item_Storage: FairyGUI.GLabel
	{
		public FairyGUI.GImage m_n25;
		public FairyGUI.GImage m_n24;
		public FairyGUI.GList m_n17;
		public UI_Checkbox m_title;
		public const string URL = "ui://0xrxw6g7s29t2y";

		public static UI_Item_Storage CreateInstance()
		{
			return (UI_Item_Storage)FairyGUI.UIPackage.CreateObject("InGame", "Item_Storage");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n25 = (FairyGUI.GImage)this.GetChildAt(0);
			m_n24 = (FairyGUI.GImage)this.GetChildAt(1);
			m_n17 = (FairyGUI.GList)this.GetChildAt(2);
			m_title = (UI_Checkbox)this.GetChildAt(3);
		}
	}
}
