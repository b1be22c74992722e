/*
 * Window type with only its shared Instance lookup through UILogicMgr and no content of its own.
 */
using UnityEngine;
using FairyGUI;
using XiaWorld.UI.InGame;
using XiaWorld;

public class Wnd_GetDisciple : Window
{
    #region MVC
    public static Wnd_GetDisciple Instance { get { return XiaWorld.UILogicMgr.GetWindow<Wnd_GetDisciple>(); } }
}
#endregion
