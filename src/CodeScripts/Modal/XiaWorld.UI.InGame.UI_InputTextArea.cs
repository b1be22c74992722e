/*
 * Binds a label whose title child is a GTextInput, so the title accepts typed text, with an image
 * at child 0.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_InputTextArea: FairyGUI.GLabel
	{
		public FairyGUI.GImage m_n0;
		public FairyGUI.GTextInput m_title;
		public const string URL = "ui://0xrxw6g7hdhl1d";

		public static UI_InputTextArea CreateInstance()
		{
			return (UI_InputTextArea)FairyGUI.UIPackage.CreateObject("InGame", "InputTextArea");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n0 = (FairyGUI.GImage)this.GetChildAt(0);
			m_title = (FairyGUI.GTextInput)this.GetChildAt(1);
		}
	}
}
