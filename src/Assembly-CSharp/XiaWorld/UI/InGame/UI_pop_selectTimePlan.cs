/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_pop_selectTimePlan : GComponent
    {
        public GList m_n27;

        public const string URL = "ui://0xrxw6g7hc2546";

        public static UI_pop_selectTimePlan CreateInstance()
        {
            return (UI_pop_selectTimePlan)UIPackage.CreateObject("InGame", "pop_selectTimePlan");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n27 = (GList)GetChildAt(0);
        }
    }
}
