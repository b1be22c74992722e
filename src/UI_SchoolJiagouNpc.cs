/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_SchoolJiagouNpc : GButton
    {
		public GList m_n132;
		public UI_JiagouNpc_Layer m_n134;
		
		public const string URL = "ui://0xrxw6g7golkkf";

		public static UI_SchoolJiagouNpc CreateInstance()
        {
			return (UI_SchoolJiagouNpc)UIPackage.CreateObject("InGame", "SchoolJiagouNpc");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_n132 = (GList)GetChildAt(0);
			m_n134 = (UI_JiagouNpc_Layer)GetChildAt(1);
		}
	}
}
