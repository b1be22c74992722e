/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowBuildingProduce : GComponent
    {
        public UI_WindowFrame m_frame;
        public GList m_SelectList;

        public const string URL = "ui://0xrxw6g7hdhl1o";

        public static UI_WindowBuildingProduce CreateInstance()
        {
            return (UI_WindowBuildingProduce)UIPackage.CreateObject("InGame", "WindowBuildingProduce");
        }

        /// <summary>
        /// Only two children are bound: the frame at index 0 and the list at index 1; any further
        /// children in the layout stay reachable only through GetChildAt.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_SelectList = (GList)GetChildAt(1);
        }
    }
}
