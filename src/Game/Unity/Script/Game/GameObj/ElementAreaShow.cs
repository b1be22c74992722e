/*
 * Draws a Thing's element area as a scaled circle. Show(Thing) takes the element colour at 0.3
 * alpha and the source's realR as radius (0 when the Thing has no source), then moves the object
 * to the Thing's position.
 */
using UnityEngine;
using XiaWorld;

/// <summary>
/// 显示五行影响范围的圆
/// </summary>
public class ElementAreaShow : MonoBehaviour
{
    public float Radius { get; private set; }
    public Color AreaColor { get; private set; }

    public void Show(Thing t)
    {
        MapEffectSourceData s = t.ElementSource;
        Color c = GameDefine.GetElementColor(t.ElementKind);
        c.a = 0.3f;
        Show(s != null ? s.realR : 0, c);
        transform.position = t.Pos;
    }

    public void Show(float r, Color c)
    {
        Radius = r;
        AreaColor = c;
        // The scale is the diameter, floored at 0.01 so that a zero radius stays non-zero: radius
        // 3 gives scale 6.
        transform.localScale = Vector3.one * Mathf.Max(0.01f, r * 2);
        gameObject.SetActive(true);
    }
}
