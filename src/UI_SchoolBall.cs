/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	/// <summary>
	/// Plain component whose four image children are bound by display-list position.
	/// </summary>
	public class UI_SchoolBall : GComponent
    {
		public GImage m_n81;
		public GImage m_n84;
		public GImage m_good;
		public GImage m_bad;
		
		public const string URL = "ui://0xrxw6g7iue6bh";

		public static UI_SchoolBall CreateInstance()
        {
			// Asks the InGame package for the SchoolBall component and casts the result, and the
			// cast succeeds only if the returned object is a UI_SchoolBall.
			return (UI_SchoolBall)UIPackage.CreateObject("InGame", "SchoolBall");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			// base.ConstructFromXML must run first so the children exist before these lookups.
			m_n81 = (GImage)GetChildAt(0);
			m_n84 = (GImage)GetChildAt(1);
			m_good = (GImage)GetChildAt(2);
			m_bad = (GImage)GetChildAt(3);
		}
	}
}
