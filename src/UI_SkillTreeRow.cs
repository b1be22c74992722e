/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Label with one controller, a background image, a list and a title component, bound by
	/// position.
	/// </summary>
	public class UI_SkillTreeRow : GLabel
    {
		public Controller m_Mode;
		public GImage m_n148;
		public GList m_n144;
		/// <summary>
		/// m_title is typed UI_GongNameLableBak rather than a text field, so the child at index 2
		/// must be that generated component or the cast in ConstructFromXML throws.
		/// </summary>
		public UI_GongNameLableBak m_title;
		
		public const string URL = "ui://0xrxw6g7cfyni3";

		public static UI_SkillTreeRow CreateInstance()
        {
			return (UI_SkillTreeRow)UIPackage.CreateObject("InGame", "SkillTreeRow");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_Mode = GetControllerAt(0);
			m_n148 = (GImage)GetChildAt(0);
			m_n144 = (GList)GetChildAt(1);
			m_title = (UI_GongNameLableBak)GetChildAt(2);
		}
	}
}
