/*
 * Binds a component that holds an image, a nested GList and a UI_HelpItemBnt button, read from
 * indices 0 to 2 after the base class builds them.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_HelpMenuItem: FairyGUI.GComponent
	{
		public FairyGUI.GImage m_n21;
		public FairyGUI.GList m_childitem;
		public UI_HelpItemBnt m_n19;
		public const string URL = "ui://0xrxw6g79fbec5";

		public static UI_HelpMenuItem CreateInstance()
		{
			return (UI_HelpMenuItem)FairyGUI.UIPackage.CreateObject("InGame", "HelpMenuItem");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n21 = (FairyGUI.GImage)this.GetChildAt(0);
			m_childitem = (FairyGUI.GList)this.GetChildAt(1);
			m_n19 = (UI_HelpItemBnt)this.GetChildAt(2);
		}
	}
}
