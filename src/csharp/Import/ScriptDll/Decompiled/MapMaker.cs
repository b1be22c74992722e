/*
 * Builds a new map as a coroutine. Two value-noise fields, height and moisture, pick each cell's
 * terrain; then a born point is set, plants and ores are scattered, and animal groups are placed.
 * Noise, plant and animal-position rolls come from a System.Random seeded with the map seed, and
 * the world random seed is set from the same value. The born point must be set before plants and
 * animals, since both keep clear of it. Destroy drops the noise arrays and the random source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;

namespace XiaWorld;

/// <summary>
/// 新地图的生成：按生态用噪声铺地形（地面、沙地、水、灵土），按生态撒植物与矿、放动物，定出生点
/// 地形名取生态第一层笔刷的参数 BaseTerrain/LowTerrain/WaterTerrain/LingTerrain，没有时用 Soil/Sand/Water/LingSoil
/// </summary>
public class MapMaker
{
	private System.Random m_cRandom;
	private float[] m_Height;
	private float[] m_Moist;
	private int m_nSize;

	public IEnumerator Make(string biome, int w, int h, World world, Map map)
	{
		m_nSize = w;
		map.World = world;
		m_cRandom = new System.Random(map.GetSeedValue());
		//新世界的随机数也由地图种子决定
		World.SetRandomSeed(map.GetSeedValue());
		map.SetBiome(biome);
		BiomeDef bdef = map.Biomedef;
		GridMgr.Inst.Init(w);
		map.InitRender();
		if (GameWatch.Instance != null)
		{
			GameWatch.Instance.CoroutineTip = TFMgr.Get("开辟山川");
		}
		// Height uses 16-cell noise and moisture uses 24-cell noise. Each is a weighted sum, 0.7
		// and 0.3, of values in [0,1), so every cell lies in [0,1).
		m_Height = MakeNoise(w, 16);
		m_Moist = MakeNoise(w, 24);
		BiomeRenderLayer layer = bdef != null ? bdef.BurshLayer1 : null;
		TerrainDef baseT = GetTerrain(layer, "BaseTerrain", "Soil");
		TerrainDef lowT = GetTerrain(layer, "LowTerrain", "Sand");
		TerrainDef waterT = GetTerrain(layer, "WaterTerrain", "Water");
		TerrainDef lingT = GetTerrain(layer, "LingTerrain", "LingSoil");
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				int key = x + y * w;
				float ht = m_Height[key];
				TerrainDef td = baseT;
				// Height below 0.22 is water and 0.22 to 0.3 is low ground. Higher cells with
				// moisture above 0.82 become ling soil, and the rest become base ground.
				if (ht < 0.22f)
				{
					td = waterT;
				}
				else if (ht < 0.3f)
				{
					td = lowT;
				}
				else if (m_Moist[key] > 0.82f)
				{
					td = lingT;
				}
				if (td != null)
				{
					map.Terrain.SetTerrain(key, td, false);
				}
			}
			// Yields every 32 rows so the work spreads over frames.
			if (y % 32 == 0)
			{
				yield return null;
			}
		}
		MakeBorn(map);
		if (GameWatch.Instance != null)
		{
			GameWatch.Instance.CoroutineTip = TFMgr.Get("草木生长");
		}
		if (bdef != null && bdef.Plants != null)
		{
			foreach (BiomePlantData p in bdef.Plants)
			{
				PlacePlants(map, p);
				yield return null;
			}
		}
		if (bdef != null && bdef.Animals != null)
		{
			foreach (BiomeAnimalData a in bdef.Animals)
			{
				PlaceAnimals(map, a);
			}
			//动物的年龄名字用去的随机数不影响之后的世界
			World.SetRandomSeed(map.GetSeedValue());
		}
		yield return null;
	}

	private TerrainDef GetTerrain(BiomeRenderLayer layer, string param, string def)
	{
		string name = layer != null ? layer.GetParam<string>(param, def) : def;
		try
		{
			// An unknown terrain name throws here; the fallback is sand, with a warning.
			return TerrainMgr.Instance.GetTerraniDef(name);
		}
		catch (Exception)
		{
			KLog.Warn("MapMaker: no terrain " + name);
			return TerrainMgr.Sand;
		}
	}

	private float Rand()
	{
		return (float)m_cRandom.NextDouble();
	}

	/// <summary>
	/// 值噪声：cell 格一个随机值，中间双线性插值，再叠一层细的
	/// </summary>
	private float[] MakeNoise(int size, int cell)
	{
		float[] rs = new float[size * size];
		AddOctave(rs, size, cell, 0.7f);
		AddOctave(rs, size, Mathf.Max(2, cell / 4), 0.3f);
		return rs;
	}

	private void AddOctave(float[] rs, int size, int cell, float weight)
	{
		// Two extra grid points per row keep gx + 1 and gy + 1 inside the grid. For example, size
		// 256 with cell 16 gives an 18 by 18 grid.
		int n = size / cell + 2;
		float[] grid = new float[n * n];
		for (int i = 0; i < grid.Length; i++)
		{
			grid[i] = Rand();
		}
		for (int y = 0; y < size; y++)
		{
			int gy = y / cell;
			float fy = (y % cell) / (float)cell;
			for (int x = 0; x < size; x++)
			{
				int gx = x / cell;
				float fx = (x % cell) / (float)cell;
				float a = Mathf.Lerp(grid[gx + gy * n], grid[gx + 1 + gy * n], fx);
				float b = Mathf.Lerp(grid[gx + (gy + 1) * n], grid[gx + 1 + (gy + 1) * n], fx);
				rs[x + y * size] += Mathf.Lerp(a, b, fy) * weight;
			}
		}
	}

	/// <summary>
	/// 出生点：离地图中心最近的一片可走的地面
	/// </summary>
	private void MakeBorn(Map map)
	{
		int center = GridMgr.Inst.P2Key(m_nSize / 2, m_nSize / 2);
		int born = 0;
		// The search stops at the first walkable, non-water node within 50 of the center. A result
		// of 0 falls back to the center itself.
		GridMgr.Inst.DoAroundKey(center, 50, (i, node) =>
		{
			TerrainDef td = map.Terrain.GetTerrain(node);
			if (td == null || td.IsWater || !map.CheckGridWalkAble(node))
			{
				return true;
			}
			born = node;
			return false;
		});
		map.BornCenter = born > 0 ? born : center;
		map.BornSpace = new List<int>();
		// Collects every walkable, non-water cell within 3 of the born center as the start space.
		GridMgr.Inst.DoAroundKey(map.BornCenter, 3, (i, node) =>
		{
			TerrainDef td = map.Terrain.GetTerrain(node);
			if (td != null && !td.IsWater && map.CheckGridWalkAble(node))
			{
				map.BornSpace.Add(node);
			}
			return true;
		});
	}

	private bool NearBorn(Map map, int key)
	{
		// A squared distance of 25 keeps plants out of a radius of 5 around the born center.
		return GridMgr.Inst.sqrDistance(key, map.BornCenter) <= 25;
	}

	/// <summary>
	/// 撒一种植物：Param 为每格出现的概率；矿石成团出现在高处
	/// </summary>
	private void PlacePlants(Map map, BiomePlantData p)
	{
		ThingDef def;
		try
		{
			def = ThingMgr.Instance.GetDef(g_emThingType.Plant, p.PlantName);
		}
		catch (Exception)
		{
			def = null;
		}
		if (def == null || def.Plant == null)
		{
			KLog.Warn("MapMaker: no plant " + p.PlantName);
			return;
		}
		// Param is the chance per cell; a zero or negative Param means 1%.
		float rate = p.Param > 0 ? p.Param : 0.01f;
		bool mine = def.Plant.Kind == g_emPlantKind.Mine;
		int count = GridMgr.Inst.GridCount;
		for (int key = 1; key < count; key++)
		{
			if (NearBorn(map, key))
			{
				continue;
			}
			// Ores scale the chance with height: 0.6 or lower gives none, 0.7 gives half the rate,
			// and 0.8 and above gives the full rate.
			float chance = mine ? rate * Mathf.Clamp01((m_Height[key] - 0.6f) * 5f) : rate;
			if (chance <= 0 || Rand() > chance)
			{
				continue;
			}
			TerrainDef td = map.Terrain.GetTerrain(key);
			if (td == null || (def.Plant.SowPlaceKind != g_emTerrainType.None && !td.CheckVaild(def.Plant.SowPlaceKind)) || (def.Plant.SowPlaceKind == g_emTerrainType.None && td.IsWater))
			{
				continue;
			}
			if (map.Things.GetThingAtGrid(key, g_emThingType.Plant) != null || !map.CheckGridWalkAble(key))
			{
				continue;
			}
			PlantThing plant = ThingMgr.Instance.AddPlantThing(key, def.Name, map);
			if (!plant.GrowDisable)
			{
				// Plants start part-grown, between 20 and 100.
				plant.GrowProgress = 20 + Rand() * 80;
				if (plant.GrowProgress >= 100)
				{
					plant.HarvestProgress = Rand() * 100;
				}
			}
		}
	}

	/// <summary>
	/// 放一种动物：ClusterCount 群，每群 Count 只，散在群中心 ClusterRadius 内
	/// </summary>
	private void PlaceAnimals(Map map, BiomeAnimalData a)
	{
		for (int c = 0; c < a.ClusterCount; c++)
		{
			int center = 0;
			for (int t = 0; t < 20 && center == 0; t++)
			{
				int k = GridMgr.Inst.P2Key((int)(Rand() * m_nSize), (int)(Rand() * m_nSize));
				TerrainDef td = map.Terrain.GetTerrain(k);
				// A group center needs a walkable cell at a squared distance of 400 or more, about
				// 20 cells, from the born center. After 20 failed tries the group is skipped.
				if (k == 0 || td == null || !map.CheckGridWalkAble(k) || NearBorn(map, k) || GridMgr.Inst.sqrDistance(k, map.BornCenter) < 400)
				{
					continue;
				}
				// When Terrains is given, the center must stand on one of those terrain names.
				if (a.Terrains != null && a.Terrains.Count > 0 && !a.Terrains.Contains(td.Name))
				{
					continue;
				}
				center = k;
			}
			if (center == 0)
			{
				continue;
			}
			for (int i = 0; i < a.Count; i++)
			{
				// Each animal gets its own walkable cell near the center, within a radius of at
				// least 1. A non-positive key skips that animal.
				int key = map.GetWalkableAround(center, Mathf.Max(1, a.ClusterRadius));
				if (key <= 0)
				{
					continue;
				}
				try
				{
					ThingMgr.Instance.AddNpc(a.AnimalName, key, map, g_emFightCamp.None);
				}
				catch (Exception ex)
				{
					KLog.Warn("MapMaker: animal " + a.AnimalName + " " + ex.Message);
				}
			}
		}
	}

	public void Destroy()
	{
		m_Height = null;
		m_Moist = null;
		m_cRandom = null;
	}
}
