/*
 * Binds a FairyGUI slider component from the InGame package to typed fields. CreateInstance builds
 * the slider from the package, and ConstructFromXML, which runs during that construction, fills
 * each field from the controller and child lists by index.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_FavourSlider: FairyGUI.GSlider
	{
		public FairyGUI.Controller m_Small;
		public FairyGUI.Controller m_Dir;
		public FairyGUI.GImage m_n1;
		public FairyGUI.GImage m_bar;
		public FairyGUI.GImage m_grip;
		public FairyGUI.GImage m_n10;
		public UI_FavourSlider2 m_Flag;
		public FairyGUI.GImage m_n16;
		public FairyGUI.GGroup m_n18;
		public FairyGUI.GImage m_n24;
		public FairyGUI.GGroup m_n25;
		public FairyGUI.GTextField m_value;
		public FairyGUI.GImage m_n27;
		public const string URL = "ui://0xrxw6g7jq2v2e";

		public static UI_FavourSlider CreateInstance()
		{
			return (UI_FavourSlider)FairyGUI.UIPackage.CreateObject("InGame", "FavourSlider");
		}

		/// <summary>
		/// base.ConstructFromXML must run first because it creates the children and controllers.
		/// Each later cast throws InvalidCastException if the child at that index has a different
		/// type.
		/// </summary>
		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_Small = this.GetControllerAt(0);
			m_Dir = this.GetControllerAt(1);
			m_n1 = (FairyGUI.GImage)this.GetChildAt(0);
			m_bar = (FairyGUI.GImage)this.GetChildAt(1);
			m_grip = (FairyGUI.GImage)this.GetChildAt(2);
			m_n10 = (FairyGUI.GImage)this.GetChildAt(3);
			m_Flag = (UI_FavourSlider2)this.GetChildAt(4);
			m_n16 = (FairyGUI.GImage)this.GetChildAt(5);
			m_n18 = (FairyGUI.GGroup)this.GetChildAt(6);
			m_n24 = (FairyGUI.GImage)this.GetChildAt(7);
			m_n25 = (FairyGUI.GGroup)this.GetChildAt(8);
			m_value = (FairyGUI.GTextField)this.GetChildAt(9);
			m_n27 = (FairyGUI.GImage)this.GetChildAt(10);
		}
	}
}
