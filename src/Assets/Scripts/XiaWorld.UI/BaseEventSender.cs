/*
 * Forwards pointer click, drag and scroll events, plus OnMove calls, from this object to a UIWnd,
 * passing itself as the sender. The window is either assigned directly or found once among the
 * parents and cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//界面物体上的指针事件转交给它所在的UIWnd，UIWnd据发送者(名字)区分来源
public class BaseEventSender : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
    private UIWnd m_cWnd;

    public UIWnd Wnd
    {
        get
        {
            // Unity's null check also treats a destroyed window as null, so the parent lookup runs
            // again in that case.
            if (m_cWnd == null)
            {
                m_cWnd = GetComponentInParent<UIWnd>();
            }
            return m_cWnd;
        }
        set { m_cWnd = value; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Without a window, the event is dropped.
        if (Wnd != null)
        {
            Wnd.OnPointerClick(this, eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Wnd != null)
        {
            Wnd.OnBeginDrag(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Wnd != null)
        {
            Wnd.OnDrag(this, eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Wnd != null)
        {
            Wnd.OnEndDrag(this, eventData);
        }
    }

    public void OnMove(AxisEventData eventData)
    {
        if (Wnd != null)
        {
            Wnd.OnMove(this, eventData);
        }
    }

    public void OnScroll(PointerEventData eventData)
    {
        if (Wnd != null)
        {
            Wnd.OnScroll(this, eventData);
        }
    }
}
