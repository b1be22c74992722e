/*
 * Moves the map camera. It jumps to a grid cell or position, eases there or zooms through
 * coroutines, and follows a locked Thing each LateUpdate until that Thing turns invalid or AtG is
 * false. Every move keeps the camera's z and changes only x and y; zoom is the orthographic size.
 * The grid mask, camera effect and opened flags are simply stored.
 */
using System.Collections;
using UnityEngine;
using XiaWorld;

/// <summary>
/// 地图相机：看向格子或位置，跟随物体，平移缩放，格子提示框
/// </summary>
public class MapCamera : MonoBehaviour
{
    public static MapCamera Instance { get; private set; }

    public Camera MainCamera;
    public Vector3? DrawRectBegin;
    public bool CamerasOpened { get; private set; }
    public bool GridMaskShowing { get; private set; }
    public Vector3 GridMaskPos { get; private set; }
    public int CameraEffect { get; private set; }
    public Thing LockThing { get; private set; }

    /// <summary>
    /// Registers itself as Instance and finds a Camera, adding one when neither the field nor this
    /// object provides it.
    /// </summary>
    void Awake()
    {
        Instance = this;
        if (MainCamera == null)
        {
            MainCamera = GetComponent<Camera>();
        }
        if (MainCamera == null)
        {
            MainCamera = gameObject.AddComponent<Camera>();
        }
    }

    /// <summary>
    /// Clears Instance only if it still points here, so a newer camera that has already registered
    /// is not unset.
    /// </summary>
    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OpenCameras()
    {
        CamerasOpened = true;
    }

    public void LookPos(Vector3 pos)
    {
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    public void LookKey(int key)
    {
        // Invalid keys are ignored, and the camera stays put.
        if (!GridMgr.Inst.KeyVaild(key))
        {
            return;
        }
        LookPos(GridMgr.Inst.Grid2Postion(key));
    }

    public void LockAtThing(Thing t = null)
    {
        LockThing = t;
        if (t != null)
        {
            LookPos(t.ViewPos);
        }
    }

    /// <summary>
    /// A coroutine: nothing moves until the caller runs it, for example with StartCoroutine.
    /// </summary>
    public IEnumerator MoveCamera(int key, float size = 0, float moved = 0, float sized = 0)
    {
        return MoveCamera(GridMgr.Inst.Grid2Postion(key), size, moved, sized);
    }

    /// <summary>
    /// 在 moved 秒内移到 pos，在 sized 秒内缩放到 size（0 为不变）
    /// </summary>
    public IEnumerator MoveCamera(Vector3 pos, float size = 0, float moved = 0, float sized = 0)
    {
        Vector3 from = transform.position;
        Vector3 to = new Vector3(pos.x, pos.y, from.z);
        float fromsize = MainCamera.orthographicSize;
        float t = 0;
        // Runs until the longer of the two durations: with moved 1 and sized 2, the move ends
        // after 1 s and zooming continues until 2 s. With both at 0, the loop is skipped.
        float total = Mathf.Max(moved, sized);
        while (t < total)
        {
            t += Time.deltaTime;
            // A zero move duration jumps straight to the target on the first frame; the same holds
            // for sized.
            transform.position = Vector3.Lerp(from, to, moved > 0 ? Mathf.Clamp01(t / moved) : 1);
            if (size > 0)
            {
                MainCamera.orthographicSize = Mathf.Lerp(fromsize, size, sized > 0 ? Mathf.Clamp01(t / sized) : 1);
            }
            yield return null;
        }
        // Sets the exact end values; when both durations are 0, this is all that happens.
        transform.position = to;
        if (size > 0)
        {
            MainCamera.orthographicSize = size;
        }
    }

    /// <summary>
    /// Zooms to v over time seconds; with a time of 0 or less, v is set at once.
    /// </summary>
    public IEnumerator MoveCameraSize(float v, float time = 1)
    {
        float from = MainCamera.orthographicSize;
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            MainCamera.orthographicSize = Mathf.Lerp(from, v, Mathf.Clamp01(t / time));
            yield return null;
        }
        MainCamera.orthographicSize = v;
    }

    public void ShowGridMask(bool show)
    {
        GridMaskShowing = show;
    }

    public void SetGridMaskPos(Vector3 pos)
    {
        GridMaskPos = pos;
    }

    public void ChangeCameraEffect(int effect)
    {
        CameraEffect = effect;
    }

    void LateUpdate()
    {
        if (LockThing != null)
        {
            // The lock releases itself when the Thing turns invalid or AtG is false, leaving the
            // camera where it last looked.
            if (!LockThing.IsValid || !LockThing.AtG)
            {
                LockThing = null;
                return;
            }
            LookPos(LockThing.ViewPos);
        }
    }
}
