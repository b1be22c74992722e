/*
 * Hands out effect GameObjects by numeric ID and keeps returned ones in per-ID stacks for reuse.
 * GetEffect and BindEffect take an object from the stack or load a prefab, then record it as
 * living with an optional expiry time and an optional Thing to follow. Update moves bound effects,
 * recycles expired ones and drops records whose object was destroyed. Recycle accepts only objects
 * currently recorded as living.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;

/// <summary>
/// 特效池：按编号取出特效物体（Resources 下 Effect/编号），到时回收以便再用
/// </summary>
public class EffectPool : MonoBehaviour
{
    private static EffectPool s_Instance;
    /// <summary>
    /// Creates a new GameObject carrying the component on first access if none exists; Awake also
    /// registers an instance placed in a scene.
    /// </summary>
    public static EffectPool Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new GameObject("EffectPool").AddComponent<EffectPool>();
            }
            return s_Instance;
        }
    }

    public static EffectPool Inst
    {
        get { return Instance; }
    }

    /// <summary>
    /// Record for an effect in use: its pool ID, its object, the absolute Time.time at which to
    /// recycle it (0 for never) and an optional Thing to follow.
    /// </summary>
    private class Living
    {
        public int ID;
        public GameObject Obj;
        public float KillTime;
        public Thing Bind;
    }

    private Dictionary<int, Stack<GameObject>> m_mapPool = new Dictionary<int, Stack<GameObject>>();
    private List<Living> m_lisLiving = new List<Living>();

    void Awake()
    {
        s_Instance = this;
    }

    public int LivingCount
    {
        get { return m_lisLiving.Count; }
    }

    /// <summary>
    /// Reactivates a pooled object if one exists. Otherwise it instantiates the Resources prefab
    /// Effect/&lt;id&gt;, and if that is missing it returns an empty GameObject named
    /// Effect_&lt;id&gt;, so the caller always gets an object.
    /// </summary>
    private GameObject Take(int id)
    {
        Stack<GameObject> s;
        if (m_mapPool.TryGetValue(id, out s) && s.Count > 0)
        {
            GameObject o = s.Pop();
            o.SetActive(true);
            return o;
        }
        Object prefab = Resources.Load("Effect/" + id);
        GameObject go = prefab != null ? Instantiate(prefab) as GameObject : null;
        if (go == null)
        {
            go = new GameObject("Effect_" + id);
        }
        return go;
    }

    /// <summary>
    /// 在某处放一个特效，kill 秒后回收（0 为不自动回收）
    /// </summary>
    public GameObject GetEffect(int id, Vector3? pos = null, float kill = 0, bool worldspace = false)
    {
        // IDs of zero or below return null, and nothing is recorded.
        if (id <= 0)
        {
            return null;
        }
        GameObject go = Take(id);
        if (pos != null)
        {
            go.transform.position = pos.Value;
        }
        // kill is stored as an absolute time: kill 2 at Time.time 10 recycles the effect on the
        // first Update at or after 12.
        m_lisLiving.Add(new Living() { ID = id, Obj = go, KillTime = kill > 0 ? Time.time + kill : 0 });
        return go;
    }

    /// <summary>
    /// 特效跟着某个物体
    /// </summary>
    public GameObject BindEffect(int id, Thing t, string bone, float kill = 0)
    {
        GameObject go = GetEffect(id, t != null ? (Vector3?)t.ViewPos : null, kill);
        if (go != null)
        {
            // GetEffect has just appended this effect's record, so the last entry is the one to
            // bind.
            m_lisLiving[m_lisLiving.Count - 1].Bind = t;
        }
        return go;
    }

    public void Recycle(GameObject go)
    {
        // Linear search by object. Objects not recorded as living are ignored, which also keeps a
        // second Recycle of the same object from pushing it onto the stack twice.
        Living l = m_lisLiving.Find(v => v.Obj == go);
        if (l == null)
        {
            return;
        }
        m_lisLiving.Remove(l);
        go.SetActive(false);
        Stack<GameObject> s;
        if (!m_mapPool.TryGetValue(l.ID, out s))
        {
            s = new Stack<GameObject>();
            m_mapPool[l.ID] = s;
        }
        s.Push(go);
    }

    /// <summary>
    /// 按形状、敌我、五行挑一个技能特效编号
    /// </summary>
    public int RandomEffect(g_emSkillShape shape, g_emFightSkillTargetTeam team, g_emElementKind element)
    {
        // Packs the choice into an ID: shape 0, element 2 and team 1 give 10000 + 200 + 10 =
        // 10210, before the random offset from World.RandomRange(1, 4) is added.
        int baseid = 10000 * ((int)shape + 1) + 100 * (int)element + 10 * (int)team;
        return baseid + World.RandomRange(1, 4);
    }

    void Update()
    {
        // Iterates backwards because entries are removed during the loop, both directly and
        // through Recycle.
        for (int i = m_lisLiving.Count - 1; i >= 0; i--)
        {
            Living l = m_lisLiving[i];
            // An object destroyed elsewhere compares equal to null in Unity, so its record is
            // dropped without pooling.
            if (l.Obj == null)
            {
                m_lisLiving.RemoveAt(i);
                continue;
            }
            // Follows the bound Thing while it is valid; once it turns invalid, the effect stays
            // where it last was.
            if (l.Bind != null && l.Bind.IsValid)
            {
                l.Obj.transform.position = l.Bind.ViewPos;
            }
            if (l.KillTime > 0 && Time.time >= l.KillTime)
            {
                Recycle(l.Obj);
            }
        }
    }
}
