/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
	public class UI_RichTextHelp : GLabel
    {
		public GRichTextField m_title;
		
		public const string URL = "ui://0xrxw6g79fbecb";

		public static UI_RichTextHelp CreateInstance()
        {
			return (UI_RichTextHelp)UIPackage.CreateObject("InGame", "RichTextHelp");
        }

		public override void ConstructFromXML(XML xml)
        {
			base.ConstructFromXML(xml);

			m_title = (GRichTextField)GetChildAt(0);
		}
	}
}
