/*
 * Binds a button with two controllers, two images, two text fields and a list, all fetched by
 * index after the base button builds them.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_Item_Damages: FairyGUI.GButton
	{
		public FairyGUI.Controller m_Mode;
		public FairyGUI.Controller m_button;
		public FairyGUI.GImage m_n108;
		public FairyGUI.GImage m_n113;
		public FairyGUI.GTextField m_n109;
		public FairyGUI.GList m_n111;
		public FairyGUI.GTextField m_partP;
		public const string URL = "ui://0xrxw6g7pkzn2j";

		public static UI_Item_Damages CreateInstance()
		{
			return (UI_Item_Damages)FairyGUI.UIPackage.CreateObject("InGame", "Item_Damages");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// m_Mode is controller 0 and m_button is controller 1. If the layout swapped them,
			// these fields would control the wrong states with no cast error, since both are
			// Controller.
			m_Mode = this.GetControllerAt(0);
			m_button = this.GetControllerAt(1);
			m_n108 = (FairyGUI.GImage)this.GetChildAt(0);
			m_n113 = (FairyGUI.GImage)this.GetChildAt(1);
			m_n109 = (FairyGUI.GTextField)this.GetChildAt(2);
			m_n111 = (FairyGUI.GList)this.GetChildAt(3);
			m_partP = (FairyGUI.GTextField)this.GetChildAt(4);
		}
	}
}
