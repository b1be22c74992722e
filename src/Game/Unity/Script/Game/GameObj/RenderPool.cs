/*
 * Caches sprites and textures loaded through Resources by path, and keeps one shared Material for
 * each texture, def, stuff and light combination. It also holds global render state: snow amounts
 * for buildings, plants and roofs, the leaf amount, wind, per-key UI icon strings, icon visibility
 * and a mouse icon. The singleton is either created on first access of Instance as a new
 * GameObject, or assigned in Awake. Snow and leaf values stay within 0..1. Load resets them,
 * AfterLoad clears the mouse icon, and Save writes nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.SaveLoad;

/// <summary>
/// 表现资源池：精灵、贴图、建筑材质的缓存，以及全局的积雪、树叶、风与格子上的图标
/// </summary>
public class RenderPool : MonoBehaviour
{
    private static RenderPool s_Instance;
    public static RenderPool Instance
    {
        get
        {
            // Lazy creation: when no instance exists, a new GameObject gets the component. Awake
            // runs during AddComponent and also assigns s_Instance, so both paths end with the
            // same reference.
            if (s_Instance == null)
            {
                s_Instance = new GameObject("RenderPool").AddComponent<RenderPool>();
            }
            return s_Instance;
        }
    }

    private Dictionary<string, Sprite> m_mapSprites = new Dictionary<string, Sprite>();
    private Dictionary<string, Texture2D> m_mapTextures = new Dictionary<string, Texture2D>();
    private Dictionary<string, Material> m_mapMats = new Dictionary<string, Material>();

    public Dictionary<int, string> UIIcons = new Dictionary<int, string>();
    public bool IconShow { get; private set; } = true;
    public string MouseIcon { get; private set; }
    public float BuildingSnow { get; private set; }
    public float PlantSnow { get; private set; }
    public float RoofSnow { get; private set; }
    public float PlantLeaf { get; private set; } = 1;
    public float PlantWind { get; private set; }
    public Texture2D NpcViewTex { get; private set; }

    void Awake()
    {
        s_Instance = this;
        // The 256x256 texture is created once per component and only exposed here; nothing in this
        // class writes to it.
        NpcViewTex = new Texture2D(256, 256);
    }

    public Sprite GetSprite(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        Sprite s;
        // A failed Resources.Load is cached too, because null is stored under the path. A missing
        // asset is therefore looked up only once, and later calls return null from the cache.
        if (!m_mapSprites.TryGetValue(path, out s))
        {
            s = Resources.Load<Sprite>(path);
            m_mapSprites[path] = s;
        }
        return s;
    }

    public Texture2D GetTexture2D(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        Texture2D t;
        if (!m_mapTextures.TryGetValue(path, out t))
        {
            // Same caching as GetSprite, including a cached null for a missing texture.
            t = Resources.Load<Texture2D>(path);
            m_mapTextures[path] = t;
        }
        return t;
    }

    /// <summary>
    /// 建筑用的材质：同一贴图、材料、受光方式共用一个
    /// </summary>
    public Material GetBuildingMat(string tex, string defname, string stuff, bool light)
    {
        // Key example: tex "a", defname "Wall", stuff "Stone" and light true give
        // "a|Wall|Stone|True". Any difference in one of the four parts makes a separate material.
        string key = string.Format("{0}|{1}|{2}|{3}", tex, defname, stuff, light);
        Material m;
        if (!m_mapMats.TryGetValue(key, out m))
        {
            // The light flag picks the shader: "Sprites/Light" when true, otherwise
            // "Sprites/Default". The material is built once per key and then returned to every
            // caller, so changing it affects all users of that key.
            m = new Material(Shader.Find(light ? "Sprites/Light" : "Sprites/Default"));
            Sprite s = GetSprite(tex);
            if (s != null)
            {
                m.mainTexture = s.texture;
            }
            if (!string.IsNullOrEmpty(stuff))
            {
                // The tint comes from the stuff item's BeMaterial.ColorWhenBeMain. If the def or
                // its material data is missing, the material keeps its default colour.
                ThingDef sd = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
                if (sd != null && sd.Item != null && sd.Item.BeMaterial != null)
                {
                    m.color = sd.Item.BeMaterial.ColorWhenBeMain;
                }
            }
            m_mapMats[key] = m;
        }
        return m;
    }

    public void AddBuildingSnow(float v)
    {
        // Adds a signed delta and clamps the result to 0..1, e.g. 0.9 + 0.3 gives 1 and 0.1 - 0.5
        // gives 0; the plant and roof versions below work the same way.
        BuildingSnow = Mathf.Clamp01(BuildingSnow + v);
    }

    public void AddPlantSnow(float v)
    {
        PlantSnow = Mathf.Clamp01(PlantSnow + v);
    }

    public void AddRoofSnow(float v)
    {
        RoofSnow = Mathf.Clamp01(RoofSnow + v);
    }

    public void SetPlantLeaf(float v, bool immediately = true)
    {
        // The leaf amount is clamped to 0..1 like the snow values.
        PlantLeaf = Mathf.Clamp01(v);
    }

    public void SetPlantWind(float v)
    {
        // Wind is stored unclamped, unlike snow and leaf.
        PlantWind = v;
    }

    public void AddUIIcon(int key, string icon)
    {
        // Assigning by key replaces any icon already set for that key.
        UIIcons[key] = icon;
    }

    public void RemoveALLUIIcon()
    {
        UIIcons.Clear();
    }

    public void SetIconShow(bool v)
    {
        IconShow = v;
    }

    public void SetMouseIcon(string icon)
    {
        MouseIcon = icon;
    }

    /// <summary>
    /// 表现状态不进存档（SL_World 没有它的位置）：积雪、树叶由天气在读档后重新推出，图标随界面操作重建
    /// </summary>
    public void Save(SL_World data)
    {
    }

    public void Load(SL_World data)
    {
        // Returns to defaults: no icons, no snow and full leaf (1). Wind and icon visibility keep
        // their values, and the mouse icon is cleared later in AfterLoad.
        UIIcons.Clear();
        BuildingSnow = 0;
        PlantSnow = 0;
        RoofSnow = 0;
        PlantLeaf = 1;
    }

    public void AfterLoad(SL_World data)
    {
        MouseIcon = null;
    }
}
