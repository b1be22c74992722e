/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_ScoreBG : GComponent
    {
		public GImage m_n98;
		public GImage m_n96;
		
		public const string URL = "ui://0xrxw6g7h1t8bw";

		public static UI_ScoreBG CreateInstance()
        {
			return (UI_ScoreBG)UIPackage.CreateObject("InGame", "ScoreBG");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_n98 = (GImage)GetChildAt(0);
			m_n96 = (GImage)GetChildAt(1);
		}
	}
}
