/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_RichText : GLabel
    {
		public GRichTextField m_title;
		
		public const string URL = "ui://0xrxw6g7nd594l";

		public static UI_RichText CreateInstance()
        {
			return (UI_RichText)UIPackage.CreateObject("InGame", "RichText");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_title = (GRichTextField)GetChildAt(0);
		}
	}
}
