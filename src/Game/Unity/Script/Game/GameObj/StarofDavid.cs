/*
 * Holds the colour, line width and six values, each clamped to 0..1, for a six-pointed star view.
 * NewView creates a GameObject carrying the component, and UpdateData replaces the values.
 */
using UnityEngine;

/// <summary>
/// 六芒星图（五行与混元六个值）
/// </summary>
public class StarofDavid : MonoBehaviour
{
    public Color32 StarColor { get; private set; }
    public float LineWidth { get; private set; }
    public float[] Values { get; private set; } = new float[6];

    public static StarofDavid NewView(Color32 color, float width)
    {
        GameObject go = new GameObject("StarofDavid");
        StarofDavid s = go.AddComponent<StarofDavid>();
        s.StarColor = color;
        s.LineWidth = width;
        return s;
    }

    public void UpdateData(float[] values)
    {
        // A fresh array on each call means missing entries stay 0. A null input gives all zeros, a
        // 4-element input leaves indices 4 and 5 at 0, and elements past the sixth are ignored.
        Values = new float[6];
        if (values == null)
        {
            return;
        }
        for (int i = 0; i < values.Length && i < 6; i++)
        {
            Values[i] = Mathf.Clamp(values[i], 0, 1);
        }
    }
}
