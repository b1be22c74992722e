/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Wraps Panel_TimePlan: one list and two progress bars, with no controllers.
    /// </summary>
    public class UI_Panel_TimePlan : GComponent
    {
        public GList m_n25;
        public GProgressBar m_n26;
        public GProgressBar m_n27;

        public const string URL = "ui://0xrxw6g7hc2547";

        public static UI_Panel_TimePlan CreateInstance()
        {
            return (UI_Panel_TimePlan)UIPackage.CreateObject("InGame", "Panel_TimePlan");
        }

        /// <summary>
        /// m_n26 and m_n27 share the GProgressBar type at indices 1 and 2, so the casts do not
        /// detect them being reordered in the package.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n25 = (GList)GetChildAt(0);
            m_n26 = (GProgressBar)GetChildAt(1);
            m_n27 = (GProgressBar)GetChildAt(2);
        }
    }
}
