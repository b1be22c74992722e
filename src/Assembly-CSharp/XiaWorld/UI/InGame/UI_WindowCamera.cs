/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowCamera : GComponent
    {
        public UI_WindowFrame m_frame;

        public const string URL = "ui://0xrxw6g77kkhkj";

        public static UI_WindowCamera CreateInstance()
        {
            return (UI_WindowCamera)UIPackage.CreateObject("InGame", "WindowCamera");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
        }
    }
}
