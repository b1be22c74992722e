/*
 * Binds a label laid out like UI_GongNameLable, with the image at child 0 and the title at child
 * 1, but created from its own GongNameLableBak package item.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_GongNameLableBak: FairyGUI.GLabel
	{
		public FairyGUI.GImage m_n179;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g7gtsug9";

		public static UI_GongNameLableBak CreateInstance()
		{
			return (UI_GongNameLableBak)FairyGUI.UIPackage.CreateObject("InGame", "GongNameLableBak");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n179 = (FairyGUI.GImage)this.GetChildAt(0);
			m_title = (FairyGUI.GTextField)this.GetChildAt(1);
		}
	}
}
