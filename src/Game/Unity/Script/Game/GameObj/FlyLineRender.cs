/*
 * After Begin, moves the object in a straight line from From to To over Duration seconds. On
 * arrival it passes To to the end callback and destroys its own GameObject.
 */
using System;
using UnityEngine;

/// <summary>
/// 从一点飞到另一点的特效：按时间移动，到达时回调并销毁
/// </summary>
public class FlyLineRender : MonoBehaviour
{
    public Vector3 From { get; private set; }
    public Vector3 To { get; private set; }
    public float Duration { get; private set; }
    public float Progress { get; private set; }
    public bool Flying { get; private set; }

    private Action<Vector3> m_fOnEnd;

    public void Begin(Vector3 from, Vector3 to, float t = 0.5f, Action<Vector3> onend = null)
    {
        From = from;
        To = to;
        // Floored at 0.01 seconds, so the per-frame step never divides by zero.
        Duration = Mathf.Max(0.01f, t);
        Progress = 0;
        Flying = true;
        m_fOnEnd = onend;
        transform.position = from;
    }

    void Update()
    {
        if (!Flying)
        {
            return;
        }
        // Each frame adds that frame's share of the duration: a 0.5 s flight at 0.1 s per frame
        // arrives on the fifth frame, and Min stops Progress at 1.
        Progress = Mathf.Min(1, Progress + Time.deltaTime / Duration);
        transform.position = Vector3.Lerp(From, To, Progress);
        if (Progress >= 1)
        {
            Flying = false;
            if (m_fOnEnd != null)
            {
                m_fOnEnd(To);
            }
            // The callback runs before Destroy is requested.
            Destroy(gameObject);
        }
    }
}
