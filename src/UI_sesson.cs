/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Component with one controller and seven children, two of them GLoaders whose images are set
	/// by URL at run time.
	/// </summary>
	public class UI_sesson : GComponent
    {
		public Controller m_sesson;
		public GImage m_n24;
		/// <summary>
		/// m_sesson_2 and m_sessonbg are loaders at children 1 and 2. This class assigns them no
		/// URL, so they show whatever the package or callers load.
		/// </summary>
		public GLoader m_sesson_2;
		public GLoader m_sessonbg;
		public GTextField m_n25;
		public GImage m_n26;
		public GTextField m_n15;
		public GGroup m_n27;

		public const string URL = "ui://0xrxw6g7joca80";

		public static UI_sesson CreateInstance()
        {
			return (UI_sesson)UIPackage.CreateObject("InGame", "sesson");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_sesson = GetControllerAt(0);
			m_n24 = (GImage)GetChildAt(0);
			m_sesson_2 = (GLoader)GetChildAt(1);
			m_sessonbg = (GLoader)GetChildAt(2);
			m_n25 = (GTextField)GetChildAt(3);
			m_n26 = (GImage)GetChildAt(4);
			m_n15 = (GTextField)GetChildAt(5);
			// The group at index 6 is the last child slot, so a child added after it in the
			// package leaves these bindings unchanged.
			m_n27 = (GGroup)GetChildAt(6);
		}
	}
}
