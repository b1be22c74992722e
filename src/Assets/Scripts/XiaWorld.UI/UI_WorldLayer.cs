/*
 * Turns pointer events on the world layer's "Panel" into map clicks, drags and scrolls for
 * UILogicMgr. Each frame it also finds the world point and grid key under the mouse. Update
 * raycasts the camera ray onto the plane of the first tilemap and stores MousePostion and
 * MouseGridKey, then ticks UILogicMgr. The event handlers pass on these stored values, so they
 * reflect the most recent Update. OnOpen publishes the window through the static Instance.
 */
using UnityEngine.EventSystems;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine.UI;

public class UI_WorldLayer : UIWnd
{
    public UI_WorldLayer() { }

    public static UI_WorldLayer Instance { get; private set; }
    public Vector3 MousePostion { get; private set; }
    public int MouseGridKey { get; private set; }
    Camera mcamera = null;
    public override void OnOpen(params object[] aObjs)
    {
        Instance = this;
        base.OnOpen(aObjs);
    }

    public override void OnPointerClick(BaseEventSender cSender, PointerEventData eventData)
    {
        // A click counts only when no IMGUI control is active and no FairyGUI element, popup or
        // modal window is under or blocking the pointer.
        if (GUIUtility.hotControl == 0 && cSender.name == "Panel"
            && !Stage.isTouchOnUI
            && !GRoot.inst.hasAnyPopup
            && !GRoot.inst.hasModalWindow)
        {
            UILogicMgr.Instance.OnMapClick(MousePostion, MouseGridKey, (int)eventData.button);
        }
    }

    public override void OnBeginDrag(BaseEventSender cSender, PointerEventData eventData)
    {
        if (cSender.name == "Panel" && !Stage.isTouchOnUI && !GRoot.inst.hasAnyPopup && !GRoot.inst.hasModalWindow)
        {
            UILogicMgr.Instance.OnMapDragBegin(MousePostion, MouseGridKey, (int)eventData.button);
        }
    }

    public override void OnEndDrag(BaseEventSender cSender, PointerEventData eventData)
    {
        // Unlike drag begin, this and OnDrag skip the isTouchOnUI check, so a map drag still
        // continues and ends when the pointer passes over UI.
        if (cSender.name == "Panel" &&  !GRoot.inst.hasAnyPopup && !GRoot.inst.hasModalWindow)
        {
            UILogicMgr.Instance.OnMapDragEnd(MousePostion, MouseGridKey, (int)eventData.button);
        }
    }

    public override void OnDrag(BaseEventSender cSender, PointerEventData eventData)
    {
        if (cSender.name == "Panel" &&  !GRoot.inst.hasAnyPopup && !GRoot.inst.hasModalWindow)
        {
            UILogicMgr.Instance.OnMapDraging(MousePostion, MouseGridKey, (int)eventData.button);
        }
    }

    public override void OnMove(BaseEventSender cSender, AxisEventData eventData)
    {
        base.OnMove(cSender, eventData);
    }

    public override void OnScroll(BaseEventSender cSender, PointerEventData eventData)
    {
        if (!Stage.isTouchOnUI)
        {
            UILogicMgr.Instance.OnScroll(eventData.scrollDelta);
        }
    }

    void Update()
    {
        // In paint mode both mouse tracking and the UILogicMgr tick are skipped.
        if (GameMain.Instance.Paint)
            return;

        if (mcamera == null)
        {
            mcamera = Camera.main;
        }

        var tilemap = MapRender.Instance.Tilemaps.Tilemaps[0];

        // The plane passes through the tilemap origin with the tilemap's forward axis as its
        // normal.
        Plane hPlane = new Plane(tilemap.transform.forward, tilemap.transform.position);
        Ray ray = mcamera.ScreenPointToRay(Input.mousePosition);
        // When the ray misses the plane, for example when it runs parallel to it, the previous
        // mouse values are kept.
        if (hPlane.Raycast(ray, out float distance))
        {
            MousePostion = ray.GetPoint(distance);
            // Grid cells are computed in tilemap-local space, so the tilemap's own offset and
            // rotation are removed first.
            var local = tilemap.transform.InverseTransformPoint(MousePostion);
            int gridX = BrushUtil.GetGridX(local, tilemap.CellSize);
            int gridY = BrushUtil.GetGridY(local, tilemap.CellSize);
            MouseGridKey =GridMgr.Inst.P2Key(gridX, gridY);

        }

        UILogicMgr.Instance.OnUpdate(Time.deltaTime);
    }
}
