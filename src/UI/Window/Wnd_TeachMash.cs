/*
 * A full-screen tutorial mask with one hole, which shows the player where to click. LockObject
 * puts the hole over a UI object. LockRect puts it over a point on the map, using the main map
 * camera. LockObjectWait is a coroutine that keeps the mask up until the player clicks the object,
 * then hides the window.
 */
using System.Collections;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

//新手教学的遮罩：只在一个界面物体或地图上的一块留出洞，提示玩家点那里
public class Wnd_TeachMash : Window
{
    UI_WindowTeachMask UIInfo;
    public static Wnd_TeachMash Instance { get { return UILogicMgr.GetWindow<Wnd_TeachMash>(); } }

    protected override void OnInit()
    {
        UIInfo = UI_WindowTeachMask.CreateInstance();
        contentPane = UIInfo;
        // The window and its pane ignore touches themselves, so clicks go on to whatever lies
        // under the mask.
        UIInfo.opaque = false;
        UIInfo.touchable = false;
        touchable = false;
        // The size is taken once, when the window is created, from the root's size at that moment.
        SetSize(GRoot.inst.width, GRoot.inst.height);
        UIInfo.SetSize(GRoot.inst.width, GRoot.inst.height);
    }

    protected override void OnShown(params object[] objs)
    {
        UIInfo.m_enter.Play();
    }

    //遮住其余，等玩家点了obj再撤掉遮罩
    public static IEnumerator LockObjectWait(GObject obj)
    {
        bool clicked = false;
        // The lambda captures this local flag, and the WaitUntil below polls it every frame.
        EventCallback0 onclick = () => { clicked = true; };
        obj.onClick.Add(onclick);
        Instance.LockObject(obj);
        yield return new WaitUntil(() => clicked);
        // The handler is removed before hiding, so the object's onClick does not keep a dead
        // listener.
        obj.onClick.Remove(onclick);
        Instance.Hide();
    }

    public void LockObject(GObject obj)
    {
        ShowOrUpdate();
        // The object's top-left corner goes from its own space to global and then into the mask's
        // local space. The hole then has the object's size.
        Vector2 p = UIInfo.GlobalToLocal(obj.LocalToGlobal(Vector2.zero));
        SetHole(p.x, p.y, obj.width, obj.height);
    }

    //在地图位置pos处留出w×h的洞
    public void LockRect(Vector3 pos, float w, float h)
    {
        ShowOrUpdate();
        Vector3 sp = MapCamera.Instance.MainCamera.WorldToScreenPoint(pos);
        // The camera gives y measured up from the bottom of the screen, while the UI measures down
        // from the top. So y is flipped: with a height of 1080, a screen y of 200 becomes 880.
        Vector2 p = UIInfo.GlobalToLocal(new Vector2(sp.x, GRoot.inst.height - sp.y));
        // Centers the hole on the point: for w = 100, the hole starts 50 to the left of it.
        SetHole(p.x - w / 2, p.y - h / 2, w, h);
    }

    void SetHole(float x, float y, float w, float h)
    {
        UIInfo.m_Hole.SetXY(x, y);
        UIInfo.m_Hole.SetSize(w, h);
    }
}
