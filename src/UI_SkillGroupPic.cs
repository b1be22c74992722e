/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_SkillGroupPic : GComponent
    {
		public Controller m_Level;
		public GImage m_n123;
		public GImage m_n122;
		
		public const string URL = "ui://0xrxw6g7rvujjg";

		/// <summary>
		/// The cast assumes the package item is bound to this class.
		/// </summary>
		public static UI_SkillGroupPic CreateInstance()
        {
			return (UI_SkillGroupPic)UIPackage.CreateObject("InGame", "SkillGroupPic");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// Controllers and children are separate lists, each indexed from zero.
			m_Level = GetControllerAt(0);
			m_n123 = (GImage)GetChildAt(0);
			m_n122 = (GImage)GetChildAt(1);
		}
	}
}
