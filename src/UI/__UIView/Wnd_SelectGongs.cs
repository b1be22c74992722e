/*
 * Offers only a static accessor that fetches this window type through UILogicMgr.
 */
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_SelectGongs : FairyGUI.Window
{
    public static Wnd_SelectGongs Instance => XiaWorld.UILogicMgr.GetWindow<Wnd_SelectGongs>();
}
