/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Label with two controllers and four children: a title field, an image, a list and another
	/// text field.
	/// </summary>
	public class UI_ThingHUD : GLabel
    {
		public Controller m_Mode;
		public Controller m_TitleMode;
		public GTextField m_title;
		/// <summary>
		/// m_Progress is a plain GImage, not a progress bar, and no progress logic lives in this
		/// class.
		/// </summary>
		public GImage m_Progress;
		public GList m_NeedList;
		public GTextField m_npctitle;
		
		public const string URL = "ui://0xrxw6g7swr650";

		public static UI_ThingHUD CreateInstance()
        {
			return (UI_ThingHUD)UIPackage.CreateObject("InGame", "ThingHUD");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Controllers 0 and 1 are bound apart from the child indices that follow.
			m_Mode = GetControllerAt(0);
			m_TitleMode = GetControllerAt(1);
			m_title = (GTextField)GetChildAt(0);
			m_Progress = (GImage)GetChildAt(1);
			m_NeedList = (GList)GetChildAt(2);
			m_npctitle = (GTextField)GetChildAt(3);
		}
	}
}
