/*
 * Stores building view state for other components to read: the building state, whether work is
 * running, the last work result, a fengshui display flag, the time of the last fire event, a
 * sprite refresh counter and the name of the last view message. Each method only records a value,
 * and subclasses can override them to add effects.
 */
using UnityEngine;
using XiaWorld;

/// <summary>
/// 建筑表现上的助手组件：记下建筑的状态、工作、着火、风水显示，供特效与动画使用
/// </summary>
public class ViewHelper : MonoBehaviour
{
    public g_emBuildingState State { get; private set; }
    public bool Working { get; private set; }
    public bool LastWorkFinished { get; private set; }
    public bool ShowingFengshui { get; private set; }
    public float FireTime { get; private set; }
    public int SprVersion { get; private set; }
    public string LastMessage { get; private set; }

    public virtual void ChangeState(g_emBuildingState state)
    {
        State = state;
    }

    public virtual void OnWorkBegin()
    {
        Working = true;
    }

    public virtual void OnWorkEnd()
    {
        Working = false;
    }

    public virtual void OnWorkFinished(bool b)
    {
        LastWorkFinished = b;
    }

    public virtual void OnFire()
    {
        // Time.time of the last OnFire call; it stays 0 until the first call.
        FireTime = Time.time;
    }

    public virtual void RefushSpr()
    {
        // Each call bumps the counter, so readers can detect a sprite refresh by comparing
        // versions.
        SprVersion++;
    }

    public virtual void ShowFengshui()
    {
        ShowingFengshui = true;
    }

    public virtual void CloseShowFengshui()
    {
        ShowingFengshui = false;
    }

    public virtual void OnViewMessage(string msg, object[] objs)
    {
        LastMessage = msg;
    }
}
