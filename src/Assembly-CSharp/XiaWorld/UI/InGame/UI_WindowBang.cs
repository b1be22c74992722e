/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowBang : GComponent
    {
        /// <summary>
        /// The frame sits at child 0 and the three lists follow at children 1 to 3.
        /// </summary>
        public UI_WindowFrame m_frame;
        public GList m_n53;
        public GList m_n57;
        public GList m_n60;

        public const string URL = "ui://0xrxw6g7puw9jv";

        public static UI_WindowBang CreateInstance()
        {
            return (UI_WindowBang)UIPackage.CreateObject("InGame", "WindowBang");
        }

        /// <summary>
        /// Binding is by index, so inserting a child before a list in the layout shifts every later
        /// field onto the wrong object.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n53 = (GList)GetChildAt(1);
            m_n57 = (GList)GetChildAt(2);
            m_n60 = (GList)GetChildAt(3);
        }
    }
}
