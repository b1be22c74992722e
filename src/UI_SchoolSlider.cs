/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Slider whose base GSlider handles value and dragging; this subclass only caches two
	/// controllers and fourteen children by index.
	/// </summary>
	public class UI_SchoolSlider : GSlider
    {
		/// <summary>
		/// Controller fields are indexed separately from the children below, so adding a controller
		/// does not shift any child binding.
		/// </summary>
		public Controller m_Small;
		public Controller m_Dir;
		public GImage m_n1;
		public GImage m_bar;
		public GImage m_grip;
		public GGraph m_n10;
		/// <summary>
		/// m_value and m_schoolname are text fields at children 4 and 13, and this class never sets
		/// their text.
		/// </summary>
		public GTextField m_value;
		public GImage m_n16;
		public GImage m_n17;
		public GGroup m_n18;
		public GImage m_n24;
		public GImage m_n22;
		public GGroup m_n25;
		public GGroup m_n26;
		public GImage m_n28;
		public GTextField m_schoolname;
		
		public const string URL = "ui://0xrxw6g7q2bi4q";

		public static UI_SchoolSlider CreateInstance()
        {
			return (UI_SchoolSlider)UIPackage.CreateObject("InGame", "SchoolSlider");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Groups at children 7, 10 and 11 are cast to GGroup, so those slots must stay groups
			// in the package or the casts throw.
			m_Small = GetControllerAt(0);
			m_Dir = GetControllerAt(1);
			m_n1 = (GImage)GetChildAt(0);
			m_bar = (GImage)GetChildAt(1);
			m_grip = (GImage)GetChildAt(2);
			m_n10 = (GGraph)GetChildAt(3);
			m_value = (GTextField)GetChildAt(4);
			m_n16 = (GImage)GetChildAt(5);
			m_n17 = (GImage)GetChildAt(6);
			m_n18 = (GGroup)GetChildAt(7);
			m_n24 = (GImage)GetChildAt(8);
			m_n22 = (GImage)GetChildAt(9);
			m_n25 = (GGroup)GetChildAt(10);
			m_n26 = (GGroup)GetChildAt(11);
			m_n28 = (GImage)GetChildAt(12);
			m_schoolname = (GTextField)GetChildAt(13);
		}
	}
}
