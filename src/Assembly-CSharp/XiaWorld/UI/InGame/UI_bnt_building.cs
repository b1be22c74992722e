/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bnt_building : GButton
    {
        /// <summary>
        /// m_Need is controller 0 of this button and is separate from the children bound below.
        /// </summary>
        public Controller m_Need;
        public UI_TxtFive m_Element;
        public GImage m_wegame;

        public const string URL = "ui://0xrxw6g7qah58y";

        public static UI_bnt_building CreateInstance()
        {
            return (UI_bnt_building)UIPackage.CreateObject("InGame", "bnt_building");
        }

        /// <summary>
        /// The base runs first so the button setup is done before child 0, a UI_TxtFive that binds
        /// its own m_Fouls controller, and child 1, an image, are bound.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Need = GetControllerAt(0);
            m_Element = (UI_TxtFive)GetChildAt(0);
            m_wegame = (GImage)GetChildAt(1);
        }
    }
}
