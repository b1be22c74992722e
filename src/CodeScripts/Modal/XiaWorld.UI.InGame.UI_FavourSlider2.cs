/*
 * Typed bindings for a second slider in the InGame package. ConstructFromXML maps one controller
 * and three image children by position after the base class has built them.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_FavourSlider2: FairyGUI.GSlider
	{
		public FairyGUI.Controller m_Small;
		public FairyGUI.GImage m_bar;
		public FairyGUI.GImage m_sss;
		public FairyGUI.GImage m_grip;
		public const string URL = "ui://0xrxw6g7izfe2k";

		public static UI_FavourSlider2 CreateInstance()
		{
			return (UI_FavourSlider2)FairyGUI.UIPackage.CreateObject("InGame", "FavourSlider2");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Controller indices are counted separately from child indices, so both lists start at
			// 0.
			m_Small = this.GetControllerAt(0);
			m_bar = (FairyGUI.GImage)this.GetChildAt(0);
			m_sss = (FairyGUI.GImage)this.GetChildAt(1);
			m_grip = (FairyGUI.GImage)this.GetChildAt(2);
		}
	}
}
