/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Popup content made of a window frame, an image and a list, each bound by child position
	/// after the base build.
	/// </summary>
	public class UI_SelectStuffPopupMenu : GComponent
    {
		public UI_WindowFrame m_frame;
		public GImage m_n4;
		public GList m_list;
		
		public const string URL = "ui://0xrxw6g7q3f723";

		public static UI_SelectStuffPopupMenu CreateInstance()
        {
			return (UI_SelectStuffPopupMenu)UIPackage.CreateObject("InGame", "SelectStuffPopupMenu");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// m_frame is cast to UI_WindowFrame, so child 0 must be an instance of that generated
			// class.
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n4 = (GImage)GetChildAt(1);
			m_list = (GList)GetChildAt(2);
		}
	}
}
