/*
 * Binds a label's image and title text field at child indices 0 and 1, after the base label has
 * created them from the package XML.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_GodCount: FairyGUI.GLabel
	{
		public FairyGUI.GImage m_n226;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g7v12hi0";

		public static UI_GodCount CreateInstance()
		{
			return (UI_GodCount)FairyGUI.UIPackage.CreateObject("InGame", "GodCount");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n226 = (FairyGUI.GImage)this.GetChildAt(0);
			m_title = (FairyGUI.GTextField)this.GetChildAt(1);
		}
	}
}
