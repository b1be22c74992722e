/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bnt_resneed : GButton
    {
        public GLoader m_icon;

        public const string URL = "ui://0xrxw6g7j9ml99";

        public static UI_bnt_resneed CreateInstance()
        {
            return (UI_bnt_resneed)UIPackage.CreateObject("InGame", "bnt_resneed");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_icon = (GLoader)GetChildAt(0);
        }
    }
}
