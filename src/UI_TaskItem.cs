/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Button with two controllers, an image, a title field and one transition.
	/// </summary>
	public class UI_TaskItem : GButton
    {
		public Controller m_button;
		public Controller m_Mode;
		public GImage m_n88;
		public GTextField m_title;
		public Transition m_Update;
		
		public const string URL = "ui://0xrxw6g7mykkjy";

		public static UI_TaskItem CreateInstance()
        {
			return (UI_TaskItem)UIPackage.CreateObject("InGame", "TaskItem");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_Mode = GetControllerAt(1);
			m_n88 = (GImage)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
			// Transitions have their own index list, so m_Update is transition 0 regardless of
			// controller or child counts, and this class never plays it.
			m_Update = GetTransitionAt(0);
		}
	}
}
