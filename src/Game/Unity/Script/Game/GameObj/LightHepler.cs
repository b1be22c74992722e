/*
 * Keeps the light at its bound Thing's view position each frame while that Thing is valid and AtG
 * holds; otherwise the light stays where it is.
 */
using UnityEngine;
using XiaWorld;

/// <summary>
/// 地图上的一盏灯：颜色，绑定的物体（灯跟着它走）
/// </summary>
public class LightHepler : MonoBehaviour
{
    public Color Color1 = Color.white;
    public Thing thing;

    void Update()
    {
        if (thing != null && thing.IsValid && thing.AtG)
        {
            transform.position = thing.ViewPos;
        }
    }
}
