/*
 * Keeps a plant's display state: a scale derived from growth, a texture path chosen by state, and
 * flags for being cut and glowing plus the time it last caught fire. OnInit resets those flags,
 * UpdateSize and UpdateTex recompute from the PlantThing passed in, and ShowGlow refreshes the
 * texture from the bound Thing.
 */
using UnityEngine;
using XiaWorld;

/// <summary>
/// 植物的表现：按生长度缩放，按状态换图，被砍、着火、发光的状态
/// </summary>
public class PlantView : ThingViewBase
{
    public string TexPath { get; private set; }
    public float Size { get; private set; } = 1;
    public bool Cutting { get; private set; }
    public bool Glowing { get; private set; }
    public float FireTime { get; private set; }

    protected override void OnInit(Thing t)
    {
        Cutting = false;
        Glowing = false;
        FireTime = 0;
    }

    public void UpdateSize(PlantThing plant)
    {
        PlantData p = plant.def.Plant;
        // Unset sizes fall back: the minimum to 1, the maximum to the minimum.
        float min = p.VisualSizeMin > 0 ? p.VisualSizeMin : 1;
        float max = p.VisualSizeMax > 0 ? p.VisualSizeMax : min;
        // Scale runs from 30% of the minimum at growth 0 to the maximum at growth 100: min 1, max
        // 2 and growth 50 give Lerp(0.3, 2, 0.5) = 1.15. Lerp clamps, so growth above 100 stays at
        // the maximum.
        Size = Mathf.Lerp(min * 0.3f, max, plant.GrowProgress / 100f);
        transform.localScale = Vector3.one * Size;
    }

    public void UpdateTex(PlantThing plant)
    {
        PlantData p = plant.def.Plant;
        string tex = plant.def.TexPath;
        // Priority runs glow texture, then harvested, then ripe, else the def's default; an empty
        // path falls through to the next choice.
        if (plant.GlowPlant && !string.IsNullOrEmpty(p.GlowTexPath))
        {
            tex = p.GlowTexPath;
        }
        else if (plant.PlantState == g_emPlantState.HarvestedDie && !string.IsNullOrEmpty(p.HarvestedTexPath))
        {
            tex = p.HarvestedTexPath;
        }
        else if (plant.PlantState == g_emPlantState.Riped && !string.IsNullOrEmpty(p.RipedTexPath))
        {
            tex = p.RipedTexPath;
        }
        TexPath = tex;
    }

    public void BeginCut()
    {
        Cutting = true;
    }

    public void CutEnd()
    {
        Cutting = false;
    }

    public void ShowGlow()
    {
        Glowing = true;
        // The texture is refreshed only when the bound Thing is a PlantThing.
        PlantThing plant = BindThing as PlantThing;
        if (plant != null)
        {
            UpdateTex(plant);
        }
    }

    public void OnFire()
    {
        // Stores the Time.time of the latest call, so a later fire replaces the earlier time.
        FireTime = Time.time;
    }
}
