/*
 * Stores an overlay's size, smoothing and visibility flags and its texture, and scales the object
 * to cover size by size units.
 */
using UnityEngine;

/// <summary>
/// 用一张贴图铺满地图显示（灵气、地面积雪）
/// </summary>
public class LingShowHelper : MonoBehaviour
{
    public int Size { get; private set; }
    public bool Smooth { get; private set; }
    public bool Visible { get; private set; }
    public Texture2D Tex { get; private set; }

    public void Init(int size, bool smooth, bool visible)
    {
        Size = size;
        Smooth = smooth;
        Visible = visible;
        // Scales x and y to the map size and leaves z at 1.
        transform.localScale = new Vector3(size, size, 1);
    }

    public void SetTex(Texture2D tex)
    {
        Tex = tex;
    }
}
