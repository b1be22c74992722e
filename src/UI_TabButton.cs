/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Button made of three images and a title field, with a single controller bound at index 0.
	/// </summary>
	public class UI_TabButton : GButton
    {
		public Controller m_button;
		public GImage m_n1;
		public GImage m_n2;
		public GImage m_n3;
		public GTextField m_title;
		
		public const string URL = "ui://0xrxw6g7hdhl1l";

		public static UI_TabButton CreateInstance()
        {
			return (UI_TabButton)UIPackage.CreateObject("InGame", "TabButton");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Binding is positional: children 0 to 2 must remain images and child 3 a text field,
			// or the casts throw InvalidCastException.
			m_button = GetControllerAt(0);
			m_n1 = (GImage)GetChildAt(0);
			m_n2 = (GImage)GetChildAt(1);
			m_n3 = (GImage)GetChildAt(2);
			m_title = (GTextField)GetChildAt(3);
		}
	}
}
