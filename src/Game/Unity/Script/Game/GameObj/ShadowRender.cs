/*
 * Records, per grid key, which casters (by id) put a shadow there and at what x/y scale. A key
 * counts as shadowed while at least one caster remains on it.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

/// <summary>
/// 地上的阴影：每格记着是谁投下的、多大
/// </summary>
public class ShadowRender
{
    private Map map;
    /// <summary>
    /// The outer key is the grid key and the inner key is the caster id; the Vector2 holds the
    /// scale (sx, sy).
    /// </summary>
    private Dictionary<int, Dictionary<int, Vector2>> m_mapShadows = new Dictionary<int, Dictionary<int, Vector2>>();

    public ShadowRender(Map m)
    {
        map = m;
    }

    public void AddGridShadow(int key, int id, float sx = 1, float sy = 1)
    {
        Dictionary<int, Vector2> d;
        if (!m_mapShadows.TryGetValue(key, out d))
        {
            d = new Dictionary<int, Vector2>();
            m_mapShadows[key] = d;
        }
        // Adding the same id again on a key overwrites its scale instead of adding a second entry.
        d[id] = new Vector2(sx, sy);
    }

    public void RemoveGridShadow(int key, int id)
    {
        Dictionary<int, Vector2> d;
        if (m_mapShadows.TryGetValue(key, out d))
        {
            d.Remove(id);
            // Empty inner maps are dropped, so HasShadow reports only keys that still have a
            // caster.
            if (d.Count == 0)
            {
                m_mapShadows.Remove(key);
            }
        }
    }

    public bool HasShadow(int key)
    {
        return m_mapShadows.ContainsKey(key);
    }
}
