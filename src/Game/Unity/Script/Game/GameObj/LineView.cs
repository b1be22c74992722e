/*
 * Keeps map lines by ID. Each line is either a fixed point list or a begin Thing linked to a
 * target Thing or a target position. Any setter creates the line on first use, and the ID-only
 * SetLine deletes it. Lines tied to a Thing are recomputed every frame so that they follow moving
 * objects.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

/// <summary>
/// 地图上的连线（如选择目标时从角色拉出的线），按编号管理
/// </summary>
public class LineView : MonoBehaviour
{
    public class LineData
    {
        public List<Vector3> Points = new List<Vector3>();
        public Thing Begin;
        public Thing Target;
        public Vector3? TargetPos;
        public Color Color = Color.white;
    }

    public Dictionary<int, LineData> Lines = new Dictionary<int, LineData>();

    /// <summary>
    /// Creates and stores an empty line the first time an ID is used.
    /// </summary>
    private LineData Get(int id)
    {
        LineData d;
        if (!Lines.TryGetValue(id, out d))
        {
            d = new LineData();
            Lines[id] = d;
        }
        return d;
    }

    /// <summary>
    /// 按点画一条线
    /// </summary>
    public void SetLine(List<Vector3> points, int id)
    {
        LineData d = Get(id);
        // Copies the list so later changes by the caller don't alter the line, and clears the
        // links so that Update won't overwrite these points.
        d.Points = new List<Vector3>(points);
        d.Begin = null;
        d.Target = null;
        d.TargetPos = null;
    }

    /// <summary>
    /// 去掉这条线
    /// </summary>
    public void SetLine(int id)
    {
        // Removing an unknown ID does nothing.
        Lines.Remove(id);
    }

    public void SetLineBegin(int id, Thing t)
    {
        LineData d = Get(id);
        d.Begin = t;
        UpdatePoints(d);
    }

    public void LinkTarget(Thing t, int id)
    {
        LineData d = Get(id);
        d.Target = t;
        d.TargetPos = null;
        // Linking replaces any points set by SetLine with points computed from the links.
        UpdatePoints(d);
    }

    public void LinkTarget(Vector3 pos, int id)
    {
        LineData d = Get(id);
        d.Target = null;
        d.TargetPos = pos;
        UpdatePoints(d);
    }

    public void SetColor(Color c, int id)
    {
        Get(id).Color = c;
    }

    /// <summary>
    /// Rebuilds the points from the links: the begin point first, then the target Thing, or the
    /// fixed position when there is no target Thing. Missing ends are skipped, so a line holds 0, 1
    /// or 2 points.
    /// </summary>
    private void UpdatePoints(LineData d)
    {
        d.Points.Clear();
        if (d.Begin != null)
        {
            d.Points.Add(d.Begin.ViewPos);
        }
        if (d.Target != null)
        {
            d.Points.Add(d.Target.ViewPos);
        }
        else if (d.TargetPos != null)
        {
            d.Points.Add(d.TargetPos.Value);
        }
    }

    void Update()
    {
        foreach (var d in Lines.Values)
        {
            // A line with only TargetPos is skipped, since its points cannot change.
            if (d.Begin != null || d.Target != null)
            {
                UpdatePoints(d);
            }
        }
    }
}
