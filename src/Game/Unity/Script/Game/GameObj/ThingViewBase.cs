/*
 * A view component bound to a Thing. Init binds it, picks up a ViewHelper on the same GameObject
 * and, for buildings, asks Wnd_GameMain for a HUD. Render forwards each frame to OnUpdate, which
 * moves the view to the thing's position while it is on the ground. PickUp lets subclasses clean
 * up and hands the HUD back through RemoveHUD. Subclasses extend OnInit, OnUpdate and OnPickUp.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

/// <summary>
/// 物体的表现：跟着物体走，每帧刷新；带一个可选的表现助手（ViewHelper）和头顶信息（ThingHUD）
/// </summary>
public class ThingViewBase : MonoBehaviour
{
    public Thing BindThing { get; private set; }

    public ViewHelper ViewHelper { get; protected set; }

    protected ThingHUD hud;

    public float Alpha { get; private set; } = 1;

    public bool Selected { get; private set; }

    //SendViewMessage 收到的最后一条各类消息
    public Dictionary<string, object[]> Messages = new Dictionary<string, object[]>();

    public void Init(Thing t)
    {
        BindThing = t;
        ViewHelper = GetComponent<ViewHelper>();
        // Messages from a previous binding are cleared before OnInit runs.
        Messages.Clear();
        OnInit(t);
        // A HUD is created only once per view (while hud is null), and only for building things
        // when the main window exists.
        if (hud == null && t != null && t.ThingType == g_emThingType.Building && Wnd_GameMain.Instance != null)
        {
            hud = Wnd_GameMain.Instance.CreateThingHUD(t);
        }
    }

    public void Render(float dt)
    {
        OnUpdate(dt);
    }

    public void PickUp()
    {
        OnPickUp();
        // The HUD reference is dropped even without a main window, so a later Init can create a
        // new one.
        if (hud != null && Wnd_GameMain.Instance != null)
        {
            Wnd_GameMain.Instance.RemoveHUD(hud);
        }
        hud = null;
    }

    public void SendViewMessage(string msg, params object[] objs)
    {
        // Only the latest arguments for each message name are kept, while the helper, if present,
        // receives every message.
        Messages[msg] = objs;
        if (ViewHelper != null)
        {
            ViewHelper.OnViewMessage(msg, objs);
        }
    }

    public bool LightOn { get; private set; }

    /// <summary>
    /// 点亮：物体在地图上发光（按它定义的光源）
    /// </summary>
    public void TrunOnLight()
    {
        LightOn = true;
        if (BindThing != null && BindThing.AtG)
        {
            BindThing.SetLight(false);
        }
    }

    public void TrunOffLight()
    {
        LightOn = false;
        if (BindThing != null)
        {
            BindThing.SetLight(true);
        }
    }

    public virtual void SetAphla(float v)
    {
        Alpha = v;
    }

    public virtual void OnSelected(bool select)
    {
        Selected = select;
    }

    protected virtual void OnInit(Thing t)
    {
    }

    protected virtual void OnUpdate(float dt)
    {
        if (BindThing != null && BindThing.AtG)
        {
            // The view follows the thing only while AtG is true; otherwise it stays where it was
            // last placed.
            transform.position = BindThing.Pos;
        }
    }

    protected virtual void OnPickUp()
    {
    }
}
