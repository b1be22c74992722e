/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BuildingProduceBnt : GButton
    {
        public GLoader m_icon;

        public const string URL = "ui://0xrxw6g7kj44ha";

        public static UI_BuildingProduceBnt CreateInstance()
        {
            return (UI_BuildingProduceBnt)UIPackage.CreateObject("InGame", "BuildingProduceBnt");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_icon = (GLoader)GetChildAt(0);
        }
    }
}
