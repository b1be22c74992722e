/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Button with two controllers, an image, an icon loader and a title field, all bound by index.
	/// </summary>
	public class UI_SelectStuffPopupMenu_item : GButton
    {
		public Controller m_button;
		public Controller m_checked;
		public GImage m_n7;
		public GLoader m_icon;
		public GTextField m_title;
		
		public const string URL = "ui://0xrxw6g7q3f722";

		public static UI_SelectStuffPopupMenu_item CreateInstance()
        {
			return (UI_SelectStuffPopupMenu_item)UIPackage.CreateObject("InGame", "SelectStuffPopupMenu_item");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Controllers 0 and 1 are indexed apart from children, so m_n7 is still child 0.
			m_button = GetControllerAt(0);
			m_checked = GetControllerAt(1);
			m_n7 = (GImage)GetChildAt(0);
			// m_icon is a GLoader, so its picture comes from a URL set at run time rather than a
			// fixed image.
			m_icon = (GLoader)GetChildAt(1);
			m_title = (GTextField)GetChildAt(2);
		}
	}
}
