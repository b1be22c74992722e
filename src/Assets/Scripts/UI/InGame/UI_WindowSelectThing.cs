/*
 * Typed binding for the InGame package's WindowSelectThing component: CreateInstance builds it
 * from the package, then ConstructFromXML stores the frame and list children by their position.
 */
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace XiaWorld.UI.InGame
{
	public class UI_WindowSelectThing : GComponent
	{
		public UI_WindowFrame m_frame;
		public GList m_things;
		public const string URL = "ui://0xrxw6g7s29t2v";

		public UI_WindowSelectThing()
		{
		}

		public static UI_WindowSelectThing CreateInstance()
		{
			return (UI_WindowSelectThing)UIPackage.CreateObject("InGame", "WindowSelectThing");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
			m_frame = (UI_WindowFrame)GetChildAt(0);
			m_things = (GList)GetChildAt(1);
		}
	}
}
