/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowEquip : GComponent
    {
        /// <summary>
        /// m_Mode is controller 0; controller indices are separate from the child indices used
        /// below.
        /// </summary>
        public Controller m_Mode;
        public UI_WindowFrame m_frame;
        public GLoader m_mod;
        /// <summary>
        /// The nine equipment slots are children 2 to 10 in a fixed order, running from m_hat
        /// through m_fu3, so each field always maps to the same layout position.
        /// </summary>
        public UI_Bnt_EquipItem m_hat;
        public UI_Bnt_EquipItem m_clothes;
        public UI_Bnt_EquipItem m_trousers;
        public UI_Bnt_EquipItem m_Weapon;
        public UI_Bnt_EquipItem m_AtkFabao;
        public UI_Bnt_EquipItem m_miji;
        public UI_Bnt_EquipItem m_fu1;
        public UI_Bnt_EquipItem m_fu2;
        public UI_Bnt_EquipItem m_fu3;
        public GList m_n87;
        public GButton m_n97;

        public const string URL = "ui://0xrxw6g7k0zi4b";

        public static UI_WindowEquip CreateInstance()
        {
            return (UI_WindowEquip)UIPackage.CreateObject("InGame", "WindowEquip");
        }

        /// <summary>
        /// Thirteen children are bound, indices 0 to 12: frame, loader, nine UI_Bnt_EquipItem
        /// slots, a list and a button; moving any slot in the layout swaps which field refers to
        /// it.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_mod = (GLoader)GetChildAt(1);
            m_hat = (UI_Bnt_EquipItem)GetChildAt(2);
            m_clothes = (UI_Bnt_EquipItem)GetChildAt(3);
            m_trousers = (UI_Bnt_EquipItem)GetChildAt(4);
            m_Weapon = (UI_Bnt_EquipItem)GetChildAt(5);
            m_AtkFabao = (UI_Bnt_EquipItem)GetChildAt(6);
            m_miji = (UI_Bnt_EquipItem)GetChildAt(7);
            m_fu1 = (UI_Bnt_EquipItem)GetChildAt(8);
            m_fu2 = (UI_Bnt_EquipItem)GetChildAt(9);
            m_fu3 = (UI_Bnt_EquipItem)GetChildAt(10);
            m_n87 = (GList)GetChildAt(11);
            m_n97 = (GButton)GetChildAt(12);
        }
    }
}
