/*
 * Binds a label whose title slot at child 0 is a UI_ItemTextOnly component rather than a plain
 * text field, with an image at child 1.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_GongStateUnit1: FairyGUI.GLabel
	{
		public UI_ItemTextOnly m_title;
		public FairyGUI.GImage m_n29;
		public const string URL = "ui://0xrxw6g77xkab1";

		public static UI_GongStateUnit1 CreateInstance()
		{
			return (UI_GongStateUnit1)FairyGUI.UIPackage.CreateObject("InGame", "GongStateUnit1");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_title = (UI_ItemTextOnly)this.GetChildAt(0);
			m_n29 = (FairyGUI.GImage)this.GetChildAt(1);
		}
	}
}
