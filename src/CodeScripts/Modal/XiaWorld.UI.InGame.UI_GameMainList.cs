/*
 * Binds a list panel of the InGame package: two controllers, three lists, a background, a
 * thing-info panel and labels. Each is fetched by index after the base class builds them from XML.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_GameMainList: FairyGUI.GComponent
	{
		public FairyGUI.Controller m_Mode;
		public FairyGUI.Controller m_Stuff;
		public UI_mainlist_bg m_n7;
		public FairyGUI.GList m_ListType;
		public FairyGUI.GList m_List;
		public FairyGUI.GImage m_n8;
		public FairyGUI.GGroup m_n13;
		public FairyGUI.GImage m_n9;
		public FairyGUI.GTextField m_n10;
		public FairyGUI.GList m_StuffList;
		public FairyGUI.GGroup m_n12;
		public UI_Panel_ThingInfo m_thinginfo;
		public const string URL = "ui://0xrxw6g7el231z";

		public static UI_GameMainList CreateInstance()
		{
			return (UI_GameMainList)FairyGUI.UIPackage.CreateObject("InGame", "GameMainList");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			// Controllers and children are numbered independently, so m_Mode and m_n7 both use
			// index 0.
			m_Mode = this.GetControllerAt(0);
			m_Stuff = this.GetControllerAt(1);
			m_n7 = (UI_mainlist_bg)this.GetChildAt(0);
			m_ListType = (FairyGUI.GList)this.GetChildAt(1);
			m_List = (FairyGUI.GList)this.GetChildAt(2);
			m_n8 = (FairyGUI.GImage)this.GetChildAt(3);
			m_n13 = (FairyGUI.GGroup)this.GetChildAt(4);
			m_n9 = (FairyGUI.GImage)this.GetChildAt(5);
			m_n10 = (FairyGUI.GTextField)this.GetChildAt(6);
			m_StuffList = (FairyGUI.GList)this.GetChildAt(7);
			m_n12 = (FairyGUI.GGroup)this.GetChildAt(8);
			// The thing-info panel is the last child, and its cast needs the package item at that
			// index to be created as UI_Panel_ThingInfo.
			m_thinginfo = (UI_Panel_ThingInfo)this.GetChildAt(9);
		}
	}
}
