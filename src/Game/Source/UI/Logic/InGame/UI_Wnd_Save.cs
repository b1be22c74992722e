/*
 * Typed wrapper for the InGame component Wnd_Save. CreateInstance builds it from the package, and
 * ConstructFromXML stores a UI_WindowFrame, an image, a list, a UI_Button and a UI_InputTextField
 * by child index.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_Wnd_Save : GComponent
	{
		public UI_WindowFrame m_frame;
		public GImage m_n1;
		public GList m_n2;
		public UI_Button m_n3;
		public UI_InputTextField m_input;

		public const string URL = "ui://0xrxw6g7q8j7hx";

		public static UI_Wnd_Save CreateInstance()
		{
			return (UI_Wnd_Save)UIPackage.CreateObject("InGame", "Wnd_Save");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_n1 = (GImage)GetChildAt(1);
			m_n2 = (GList)GetChildAt(2);
			m_n3 = (UI_Button)GetChildAt(3);
			m_input = (UI_InputTextField)GetChildAt(4);
		}
	}
}
