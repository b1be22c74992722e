/*
 * Binds a label with one controller, a UI_ItemTextOnly title at child 0 and an image at child 1,
 * each taken by index after base construction.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_GongStateUnit2: FairyGUI.GLabel
	{
		public FairyGUI.Controller m_NoLine;
		public UI_ItemTextOnly m_title;
		public FairyGUI.GImage m_n22;
		public const string URL = "ui://0xrxw6g77xkab2";

		public static UI_GongStateUnit2 CreateInstance()
		{
			return (UI_GongStateUnit2)FairyGUI.UIPackage.CreateObject("InGame", "GongStateUnit2");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_NoLine = this.GetControllerAt(0);
			m_title = (UI_ItemTextOnly)this.GetChildAt(0);
			m_n22 = (FairyGUI.GImage)this.GetChildAt(1);
		}
	}
}
