/*
 * Binds a label component's image and title text field, taking each by child index once the base
 * label has been built from XML.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_FightInfoLable: FairyGUI.GLabel
	{
		public FairyGUI.GImage m_n82;
		public FairyGUI.GTextField m_title;
		public const string URL = "ui://0xrxw6g7tvk1ar";

		public static UI_FightInfoLable CreateInstance()
		{
			return (UI_FightInfoLable)FairyGUI.UIPackage.CreateObject("InGame", "FightInfoLable");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n82 = (FairyGUI.GImage)this.GetChildAt(0);
			m_title = (FairyGUI.GTextField)this.GetChildAt(1);
		}
	}
}
