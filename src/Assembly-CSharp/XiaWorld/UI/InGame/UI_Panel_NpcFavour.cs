/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Panel nested in UI_NpcInfo as m_n121, exposing three lists, a text field and a progress bar
    /// by child index.
    /// </summary>
    public class UI_Panel_NpcFavour : GComponent
    {
        public GList m_n130;
        public GList m_n106;
        public GTextField m_name;
        public GProgressBar m_value;
        public GList m_lables;

        public const string URL = "ui://0xrxw6g7do0z3e";

        public static UI_Panel_NpcFavour CreateInstance()
        {
            return (UI_Panel_NpcFavour)UIPackage.CreateObject("InGame", "Panel_NpcFavour");
        }

        /// <summary>
        /// m_n130 and m_n106 are both GList, at indices 0 and 1, so swapping them in the package
        /// binds each field to the other list with no cast error.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n130 = (GList)GetChildAt(0);
            m_n106 = (GList)GetChildAt(1);
            m_name = (GTextField)GetChildAt(2);
            m_value = (GProgressBar)GetChildAt(3);
            m_lables = (GList)GetChildAt(4);
        }
    }
}
