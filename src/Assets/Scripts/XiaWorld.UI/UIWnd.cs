/*
 * Base class for windows opened by UIMgr. Every hook is an empty virtual method, so a subclass
 * overrides only the events it needs and uses the sender to tell which object raised each one.
 * OnOpen receives the arguments passed when the window is opened.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//挂在界面物体上的窗口：由UIMgr打开/关闭，接收它的BaseEventSender转交来的指针事件(按发送者名字区分来源)
public class UIWnd : MonoBehaviour
{
    public virtual void OnOpen(params object[] aObjs)
    {
    }

    public virtual void OnPointerClick(BaseEventSender cSender, PointerEventData eventData)
    {
    }

    public virtual void OnBeginDrag(BaseEventSender cSender, PointerEventData eventData)
    {
    }

    public virtual void OnDrag(BaseEventSender cSender, PointerEventData eventData)
    {
    }

    public virtual void OnEndDrag(BaseEventSender cSender, PointerEventData eventData)
    {
    }

    public virtual void OnMove(BaseEventSender cSender, AxisEventData eventData)
    {
    }

    public virtual void OnScroll(BaseEventSender cSender, PointerEventData eventData)
    {
    }
}
