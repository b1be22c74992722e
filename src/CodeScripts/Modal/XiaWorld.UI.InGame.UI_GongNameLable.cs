/*
 * Binds a label made of an image at child index 0 and a title text field at index 1, read once the
 * base label is built.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_GongNameLable: FairyGUI.GLabel
	{
		public FairyGUI.GImage m_n179;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g77xrwal";

		public static UI_GongNameLable CreateInstance()
		{
			return (UI_GongNameLable)FairyGUI.UIPackage.CreateObject("InGame", "GongNameLable");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n179 = (FairyGUI.GImage)this.GetChildAt(0);
			m_title = (FairyGUI.GTextField)this.GetChildAt(1);
		}
	}
}
