/*
 * Binds a small component with one controller and one loader child, each fetched at index 0 of its
 * own list once the base class has constructed them.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_FiveForceFlag: FairyGUI.GComponent
	{
		public FairyGUI.Controller m_Fouls;
		public FairyGUI.GLoader m_n19;
		public const string URL = "ui://0xrxw6g79dyc3i";

		public static UI_FiveForceFlag CreateInstance()
		{
			return (UI_FiveForceFlag)FairyGUI.UIPackage.CreateObject("InGame", "FiveForceFlag");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_Fouls = this.GetControllerAt(0);
			m_n19 = (FairyGUI.GLoader)this.GetChildAt(0);
		}
	}
}
