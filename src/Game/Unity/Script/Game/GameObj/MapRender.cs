/*
 * Renders the map for a tile-based world. MapRender is a scene singleton, set in Awake and set up
 * by Init with a biome and map size. Game code then calls it to write tilemap cells, paint terrain
 * onto two brush layers or the Floor tilemap, fill the Ling alpha texture, place dust and fire
 * effects, and trigger lightning. Batch terrain drawing defers the mask and mesh rebuilds to a
 * single pass at the end. MiniMapRender keeps a per-cell colour texture built from terrain and
 * point markers, and MapRender.Update ticks it so pending pixel writes are uploaded about once per
 * second.
 */
using UnityEngine;
using CreativeSpore;
using CreativeSpore.SuperTilemapEditor;
using XiaWorld;
using System.Collections.Generic;
using FoW;
using DigitalRuby.WeatherMaker;
using System;
using Es.InkPainter.Sample;
using Es.InkPainter;
public class MapRender : MonoBehaviour {


	/// <summary>
	/// 地图光标
	/// </summary>
	public GameObject MouseLight;
	/// <summary>
	/// 天气插件
	/// </summary>
	public WeatherMakerScript WeatherMaker;

	public TilemapGroup Tilemaps;

	/// <summary>
	/// 第一层笔刷
	/// </summary>
	public TerrainBurshHelper Terrain1;
	/// <summary>
	/// 第二层笔刷
	/// </summary>
	public TerrainBurshHelper Terrain2;

	/// <summary>
	/// 灵气显示
	/// </summary>
	public LingShowHelper LingShow;

	public LingShowHelper FloorSnowShow;

	/// <summary>
	/// 射物渲染
	/// </summary>
	public ShadowRender Shadow;

	/// <summary>
	/// 万物的根对象
	/// </summary>
	public GameObject ThingRoot;
	
	
	public Camera SkyCamera;
	public Light SunLight;
	public Light ShadowLight;
	/// <summary>
	/// 早上+下午的颜色
	/// </summary>
	public Color MorningColor;
	/// <summary>
	/// 中午的颜色
	/// </summary>
	public Color NoonColor;
	/// <summary>
	/// 夜晚的颜色
	/// </summary>
	public Color NightColor;
	public Color SkyColor
	{
		get { return SkyCamera.backgroundColor; }
		set { SkyCamera.backgroundColor = value; }
	}
	/// <summary>
	/// 线条观察者
	/// </summary>
	public LineView LineView;
	/// <summary>
	/// 迷雾
	/// </summary>
	public FogOfWar Fog;

	/// <summary>
	/// 雷管脚本
	/// </summary>
	public WeatherMakerLightningBoltPrefabScript LightningBoltScript;

	public Color NoonTargetColor;
	public Color NoonColorBak;

	/// <summary>
	/// 实时笔刷
	/// </summary>
	public Renderer PainRender;
	public InkCanvas PaintPanel;
	public MousePainterDORROTIX MousePainter;

	public MiniMapRender MiniMap;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy and Destroy, so it is null before the component wakes
	/// and after teardown. Inst is an alias for it.
	/// </summary>
	static public MapRender Instance
	{
		get;
		private set;
	}
	static public MapRender Inst { get { return Instance; } }
	void Awake()
	{
		Instance = this;

	}
	/// <summary>
	/// Reads the world's map on every access, so World.Instance must exist before Init, GetLingTex
	/// or UpdateLingTex run.
	/// </summary>
	Map map { get { return XiaWorld.World.Instance.map; } }
	/// <summary>
	/// Both noon colour copies start from the inspector's NoonColor. Each sub-renderer is sized
	/// before any brush textures are assigned. The SpreadChange handler registered here drives the
	/// fire effects in OnSpreadChange.
	/// </summary>
	public void Init(XiaWorld.BiomeDef biomedef, int size)
	{
		MiniMap = new MiniMapRender();
		NoonColorBak = NoonColor;
		NoonTargetColor = NoonColor;
		ThingRoot = new GameObject("_thingroot");
		WeatherMaker.Precipitation = WeatherMakerPrecipitationType.None;

		Terrain1.Init(size);
		Terrain2.Init(size);
		LingShow.Init(size, false, true);
		MiniMap.Init(size);
		FloorSnowShow.Init(size, true,false);
		Fog.mapResolution = size;
		
		// Each of the four brush slots is loaded only when its path is non-empty. A missing layer
		// or empty path leaves that slot as the helper already has it.
		if(biomedef.BurshLayer1 != null)
		{
			if(!string.IsNullOrEmpty( biomedef.BurshLayer1.Texture0))
				Terrain1.SetTexture(0, Resources.Load<Texture2D>( biomedef.BurshLayer1.Texture0));
			if (!string.IsNullOrEmpty(biomedef.BurshLayer1.Texture1))
				Terrain1.SetTexture(1, Resources.Load<Texture2D>(biomedef.BurshLayer1.Texture1));
			if (!string.IsNullOrEmpty(biomedef.BurshLayer1.Texture2))
				Terrain1.SetTexture(2, Resources.Load<Texture2D>(biomedef.BurshLayer1.Texture2));
			if (!string.IsNullOrEmpty(biomedef.BurshLayer1.Texture3))
				Terrain1.SetTexture(3, Resources.Load<Texture2D>(biomedef.BurshLayer1.Texture3));
		}
		if(biomedef.BurshLayer2 != null)
		{
			if (!string.IsNullOrEmpty(biomedef.BurshLayer2.Texture0))
				Terrain2.SetTexture(0, Resources.Load<Texture2D>(biomedef.BurshLayer2.Texture0));
			if (!string.IsNullOrEmpty(biomedef.BurshLayer2.Texture1))
				Terrain2.SetTexture(1, Resources.Load<Texture2D>(biomedef.BurshLayer2.Texture1));
			if (!string.IsNullOrEmpty(biomedef.BurshLayer2.Texture2))
				Terrain2.SetTexture(2, Resources.Load<Texture2D>(biomedef.BurshLayer2.Texture2));
			if (!string.IsNullOrEmpty(biomedef.BurshLayer2.Texture3))
				Terrain2.SetTexture(3, Resources.Load<Texture2D>(biomedef.BurshLayer2.Texture3));
		}
		Shadow = new ShadowRender(map);
		GetTilemap( g_emTileMapType.PlantBuildingRoof).Material.SetFloat("_SnowValue", 0);
		EventMgr.Instance.RegisterEvent(g_emEvent.SpreadChange, OnSpreadChange);
	}
	public void AddXianHe()
	{
		ResourceLoader.Inst.NewGameObjectAsync("Effect/System/Xianhe");
	}
	public void AddLong()
	{
		ResourceLoader.Inst.NewGameObjectAsync("Mod/Npc/Long/Long");
	}

	/// <summary>
	/// Effects are keyed by grid cell key, so each cell holds at most one fire and one dust object.
	/// </summary>
	Dictionary<int, GameObject> m_mapFire = new Dictionary<int, GameObject>();
	Dictionary<int, GameObject> m_mapDust = new Dictionary<int, GameObject>();

	/// <summary>
	/// A cell that already has dust is ignored. Random.Range(1,3) on ints excludes 3, so the prefab
	/// is Dust1 or Dust2, with a random Z rotation and a uniform scale between 0.7 and 1.3.
	/// </summary>
	public void AddDust(int key)
	{
		if (m_mapDust.ContainsKey(key)) return;
		GameObject go = ResourceLoader.Inst.NewGameObject("Item/Dust"+UnityEngine.Random.Range(1,3),GridMgr.Inst.Grid2Postion(key),Quaternion.Euler(0,0,UnityEngine.Random.Range(0f,360f)));
		go.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.7f, 1.3f);
		m_mapDust[key] = go;
	}
	public void RemoveDust(int key)
	{
		if (!m_mapDust.ContainsKey(key)) return;
		ResourceLoader.Inst.Recycle(m_mapDust[key]);
		m_mapDust.Remove(key);
	}
	/// <summary>
	/// objs is read positionally as spread kind, cell key and intensity. A positive intensity
	/// creates or rescales the cell's fire, and zero or less removes it.
	/// </summary>
	void OnSpreadChange(Thing t, object[] objs)
	{
		g_emSpreadKind emSpread = (g_emSpreadKind)objs[0];
		int key = (int)objs[1];
		int num = (int)objs[2];
		GameObject go = null;
		m_mapFire.TryGetValue(key, out go);
		if (num > 0)
		{
			if (go == null)
			{
				go = GameObject.Instantiate(Resources.Load("Effect/System/fire")) as GameObject;
				go.transform.position = GridMgr.Inst.Grid2Postion(key);
				m_mapFire[key] = go;
			}
			// Lerp clamps its factor to 0..1. Intensity 1 gives scale 0.5, 2 gives 1.0, and 3 or
			// more gives 1.5.
			go.transform.localScale = Vector3.one * Mathf.Lerp(0.5f, 1.5f, (num - 1f) / 2);
		}
		else
		{
			if (go != null)
			{
				ResourceLoader.Destroy(go);
				m_mapFire.Remove(key);
			}
		}
	}
	/// <summary>
	/// The enum value indexes the group's list directly, so the order of g_emTileMapType must match
	/// the order of the tilemaps in Tilemaps.
	/// </summary>
	public Tilemap GetTilemap(g_emTileMapType maptype)
	{
		return Tilemaps.Tilemaps[(int)maptype];
	}
	void OnDestroy()
	{
		if(MiniMap != null)
		MiniMap.Destroy();
		Instance = null;
	}

	/// <summary>
	/// A Floor write is mirrored into FloorInfo as 1 for any non-zero id and 0 for a cleared cell.
	/// A positive oldkey is erased first, which moves the tile from oldkey to key.
	/// </summary>
	public 	void SetTileData( g_emTileMapType maptype, int key, int oldkey, int id, g_emThingDir dir = g_emThingDir.Down, Color? color=null)
	{
		if (GameMain.Instance.NoTilemap) return;
		if(maptype == g_emTileMapType.Floor)
			SetTileData(g_emTileMapType.FloorInfo, key, oldkey, id == 0 ? 0 : 1);
		Tilemap tilemap = GetTilemap(maptype);
		
		if (oldkey > 0) SetTileData(tilemap, oldkey, 0);
		SetTileData(tilemap, key, id, dir);
		if(color != null)
		{
			SetTileColor(maptype,key, 0, color.Value);
		}
	}

	/// <summary>
	/// The old cell's tint goes back to white before the new cell is coloured. The new cell's
	/// current tile data is written back to itself before the mesh rebuild.
	/// </summary>
	public void SetTileColor( g_emTileMapType maptype, int key, int oldkey, Color color)
	{
		if (GameMain.Instance.NoTilemap) return;
		int[] p = GridMgr.Inst.Key2P(oldkey);
		Tilemap tilemap = GetTilemap(maptype);
		if (oldkey > 0)
		{
			
			tilemap.SetTileColor(p[0], p[1], Color.white);

		}
		p = GridMgr.Inst.Key2P(key);
		tilemap.SetTileColor(p[0], p[1], color);
		tilemap.SetTileData(p[0], p[1], tilemap.GetTileData(p[0], p[1]));

		tilemap.UpdateMesh();
	}

	public Texture2D lingrender;
	/// <summary>
	/// Creates the texture on first use, hands it to LingShow and clears every pixel. No Apply
	/// happens on this path, so the cleared pixels are uploaded by the next UpdateLingTex.
	/// </summary>
	public Texture2D GetLingTex()
	{
		if(lingrender == null)
		{
			lingrender = new Texture2D(map.Size, map.Size, TextureFormat.Alpha8, false);
			lingrender.wrapMode = TextureWrapMode.Clamp;

			LingShow.SetTex(lingrender);

			for (int i = 0; i < map.Size; i++)
			{
				for (int j = 0; j < map.Size; j++)
				{
					lingrender.SetPixel(i, j, Color.clear);
				}
			}
		}
		return lingrender;
	}
	/// <summary>
	/// Only the cells returned by GetAllLing are rewritten, and every other pixel keeps its earlier
	/// value.
	/// </summary>
	public void UpdateLingTex()
	{
		if (lingrender == null)
		{
			lingrender = new Texture2D(map.Size, map.Size, TextureFormat.Alpha8, false);
			lingrender.wrapMode = TextureWrapMode.Clamp;

			LingShow.SetTex(lingrender);

			for (int i = 0; i < map.Size; i++)
			{
				for (int j = 0; j < map.Size; j++)
				{
					lingrender.SetPixel(i, j, Color.clear);
				}
			}
		}

		List<int> listlingkey = World.Instance.map.Ling.GetAllLing();
		foreach (int key in listlingkey)
		{
			Color alpha = Color.clear;
			int i, j;
			GridMgr.Inst.Key2P(key, out i, out j);
		 if (map.IsInLight(key))
			{
				float ling = map.GetLing(key);
				// Ling 150 gives alpha 0.5, and values above 300 saturate at full alpha. Cells not
				// in light are written fully transparent.
				alpha.a = ling / 300f;
			}
			lingrender.SetPixel(i, j, alpha);
		}
		lingrender.Apply();
	}
	public void CleanTileData(g_emTileMapType type)
	{
		if (GameMain.Instance.NoTilemap) return;
		Tilemap tilemap = GetTilemap(type);
		tilemap.ClearMap();
		tilemap.UpdateMesh();
	}

	/// <summary>
	/// Invalid keys are ignored. An id of 0 erases the cell, a positive id places that tile with
	/// the direction turned into tile flags, and a negative id stores its magnitude in the upper 16
	/// bits of the raw tile data, so -5 becomes 5 &lt;&lt; 16 = 327680. The mesh is rebuilt on
	/// every call.
	/// </summary>
	public static void SetTileData(Tilemap tilemap, int key, int id, XiaWorld.g_emThingDir dir = g_emThingDir.Down)
	{
		if (GameMain.Instance.NoTilemap) return;
		if (!XiaWorld.GridMgr.Inst.KeyVaild(key)) return;
			int[] p = XiaWorld.GridMgr.Inst.Key2P(key);
		if (id == 0)
		{
			tilemap.Erase(p[0], p[1]);
		}
		else if (id > 0)
		{
			tilemap.SetTileData(p[0], p[1], id, 0, XiaWorld.GameDefine.Dir2TileFlag(dir));
		}
		else
		{
			tilemap.SetTileData(p[0], p[1], ((uint)-id) << 16);
		}
		
		tilemap.UpdateMesh();
	}

	/// <summary>
	/// 清除地形层数据
	/// </summary>
	public void ClearTerrain(int i, int j, int layer)
	{
		// Only layers 1 and 2 are handled, and any other value does nothing.
		if (layer == 1)
		{
			Terrain1.ClearBrush(i, j);
		}
		if (layer == 2)
		{
			Terrain2.ClearBrush(i, j);
		}

	}
	/// <summary>
	/// With update false nothing is rebuilt, so a batch caller must call UpdateMask or UpdateMesh
	/// itself afterwards, as the whole-map overload does.
	/// </summary>
	public void DrawTerrain(int i, int j, TerrainDef t, bool update = false, string stuff = null, g_emThingDir dir = g_emThingDir.Down, int brushindex = -1,
		bool justcolor = false)
	{
		if (GameMain.Instance == null || GameMain.Instance.NoTilemap) return;
		if (t == null) return;
		bool hasburshupdate = false;
		bool haschangetile = false;
		if (t.RenderLayer > 0)
		{
			// RenderLayer packs two digits: the tens digit picks the brush helper and the ones
			// digit the channel within it. For example, 13 paints channel 3 of Terrain1.
			int layer1 = t.RenderLayer / 10;
			int layer2 = t.RenderLayer % 10;
			if (layer1 == 1)
			{
				Terrain1.DrawBrush(i, j, layer2,  t.Color, noredraw: false, haschild: false, brushindex: brushindex, justcolor: justcolor);
				// When NextBase is set, a layer-1 terrain also paints channel 0 of Terrain2
				// without a redraw.
				if (t.NextBase > 0)
					Terrain2.DrawBrush(i, j, 0,  t.Color, noredraw: true, haschild: false, brushindex: brushindex, justcolor: justcolor);
			}
			if (layer1 == 2)
			{
				Terrain2.DrawBrush(i, j, layer2,  t.Color, noredraw: false, haschild: true, brushindex: brushindex, justcolor: justcolor);
			}
			hasburshupdate = true;
		}
		else if (t.TiledID != 0)
		{
			int key = GridMgr.Inst.P2Key(i, j);
			SetTileData(g_emTileMapType.Floor, key, 0, t.TiledID, dir);
			if (!string.IsNullOrEmpty(stuff))
			{

				SetTileColor(g_emTileMapType.Floor, key, 0,
					ThingMgr.Instance.GetDef(g_emThingType.Item, stuff).Item.BeMaterial.ColorWhenBeFloor);
			}
			else
			{
				SetTileColor(g_emTileMapType.Floor, key, 0, Color.white);
			}
			haschangetile = true;
		}
		// Only the structure that actually changed is rebuilt: the brush masks, the Floor mesh, or
		// neither.
		if (update)
		{


			if (hasburshupdate)
			{
				Terrain1.UpdateMask();
				Terrain2.UpdateMask();
			}
			if (haschangetile)
			{
				GetTilemap(g_emTileMapType.Floor).UpdateMesh();
			}
		}
	}
	/// <summary>
	/// Passing id 0 erases the floor tile and also sets FloorInfo to 0 through the Floor mirroring
	/// in SetTileData.
	/// </summary>
	public void RemoveFloor(int key)
	{
		if (GameMain.Instance.NoTilemap) return;
		SetTileData(g_emTileMapType.Floor, key, 0, 0, g_emThingDir.Down);
		GetTilemap(g_emTileMapType.Floor).UpdateMesh();
	}

	/// <summary>
	/// 画贴图
	/// </summary>
	public void DrawTerrain(int key, TerrainDef t, bool update = false,int brsuhindex=-1,bool justcolor=false)
	{
		// Neither stuff nor direction is passed on, so floor tiles drawn through this overload are
		// tinted white and face Down.
		if (GameMain.Instance.NoTilemap) return;
		if (t == null) return;
		int i, j;
		XiaWorld.GridMgr.Inst.Key2P(key, out i, out j);
		DrawTerrain(i, j, t, update,brushindex:brsuhindex,justcolor:justcolor);
	}
	/// <summary>
	/// 清除地形层数据
	/// </summary>
	public void ClearTerrain(int key, int layer)
	{
		if (GameMain.Instance.NoTilemap) return;
		int i, j;
		XiaWorld.GridMgr.Inst.Key2P(key, out i, out j);
		ClearTerrain(i, j, layer);
	}
	/// <summary>
	/// Redraws every cell without per-cell rebuilds, then rebuilds both brush masks, the Floor mesh
	/// and the minimap once. The elapsed time is logged in milliseconds from Environment.TickCount.
	/// </summary>
	public void DrawTerrain(Map map, TerrainData data)
	{
		if (GameMain.Instance.NoTilemap) return;
		int startTick = Environment.TickCount;
		for (int i = 0; i < map.Size; i++)
		{
			for (int j = 0; j < map.Size; j++)
			{

				string stuff = null;
				g_emThingDir dir = g_emThingDir.Down;
				TerrainDef t = data.GetTerrain(i, j, out stuff,out dir);
				DrawTerrain(i, j, t, false, stuff, dir);

				// The under-terrain is drawn only when it differs from the top terrain and exists.
				TerrainDef tt = (TerrainDef)data.GetTerrainUnder(i, j);
				if (tt != t && tt != null)
				{
					DrawTerrain(i, j, tt,false);
				}
			}
		}
		Terrain1.UpdateMask();
		Terrain2.UpdateMask();
		GetTilemap(g_emTileMapType.Floor).UpdateMesh();
		MiniMap.DrawTerrain();
		KLog.Dbg("DrawTerrainCost:{0}", Environment.TickCount - startTick);
	}

	public LightHepler CreateLight(int r, Color color,float Value)
	{
		GameObject go = ResourceLoader.Inst.NewGameObject("Light");
		// The light's scale is 1.5 times the radius, so r = 4 gives a scale of 6. The prefab must
		// carry a LightHepler component.
		go.transform.localScale = Vector3.one * (float)r * 1.5f;
		LightHepler helper = go.GetComponent<LightHepler>();

		
		helper.Color1 = color;
		helper.thing = null;
		return helper;
	}
	
	/// <summary>
	/// The bolt starts 10 to 20 units above the target cell, shifted sideways by up to 10 units
	/// either way.
	/// </summary>
	public void Strike( int key,float weight = 0.5f,float complex = 0.2f)
	{
		Vector3 v = GridMgr.Inst.Grid2Postion(key);
		Vector3 start = v + Vector3.up * UnityEngine.Random.Range(10f, 20f);
		start += Vector3.left * UnityEngine.Random.Range(-10f, 10f);
		Strike(start, v, weight, complex);
	}
	/// <summary>
	/// ChaosFactor must be set before Trigger so the bolt uses it. The strike sound plays whether
	/// or not hit is set.
	/// </summary>
	public void Strike(Vector3? _start, Vector3? _end, float weight = 0.5f, float complex = 0.2f, bool hit = true)
	{
		
		LightningBoltScript.ChaosFactor = complex;
		LightningBoltScript.Trigger(_start, _end);
		if(hit)
		{
			GameObject go = EffectPool.Instance.GetEffect(10002, _end, 2f);
		}
		WeatherMaker.LightningScript.PlayStrikeSound(true,0.5f);
	}
	// Use this for initialization
	void Start () {

		
	}
	
	// Update is called once per frame
	void Update () {
		// MiniMapRender is not a component, so its timer advances only through this call.
		if(MiniMap!=null)
			MiniMap.Update(Time.deltaTime);
	}
	/// <summary>
	/// Destroys only the Ling texture and clears the singleton. MiniMap textures are released in
	/// OnDestroy.
	/// </summary>
	public void Destroy()
	{
		GameObject.Destroy(lingrender);
		Instance = null;
	}
}

/// <summary>
/// Plain class that owns two textures, so Destroy must be called explicitly to release them.
/// </summary>
public class MiniMapRender
{
	/// <summary>
	/// Indexed by MiniMapType, with one entry per enum value.
	/// </summary>
	static Color[] Colors =    {
		 Color.clear,GameUlt.HtmlString2Color("#322A17FF"),Color.white,Color.cyan,
	};
	public enum MiniMapType
	{
		None,
		Mine,
		Wall,
		Building,
	}


	public Texture2D Undertex;
	public Texture2D tex;

	int size;
	bool terrain;
	/// <summary>
	/// Only tex is cleared and applied here, and Undertex is filled later by DrawTerrain. RGB24 has
	/// no alpha channel, so Color.clear is stored as black.
	/// </summary>
	public void Init(int size)
	{
		Undertex = new Texture2D(size, size, TextureFormat.RGB24, false);
		tex = new Texture2D(size, size, TextureFormat.RGB24, false);
		this.size = size;
		for (int i = 0; i < size; ++i)
		{
			for (int j = 0; j < size; j++)
			{
				tex.SetPixel(i, j, Color.clear);
			}
		}
		tex.Apply();

	}

	/// <summary>
	/// Keys marked by SetPoint before the first full terrain draw are listed here so that
	/// DrawTerrain does not overwrite their marker colour. After that draw no keys are added.
	/// </summary>
	List<int> Seted = new List<int>();

	public void DrawTerrain()
	{
		for (int i = 0; i < size; ++i)
		{
			for (int j = 0; j < size; j++)
			{
				// The count check avoids a linear Contains scan when no markers were set early.
				if(Seted.Count>0 && Seted.Contains(GridMgr.Inst.P2Key(i, j)))
				continue;
				TerrainDef t = World.Instance.map.Terrain.GetTerrainUnder2Top(i, j);
				if(t!= null)
				{
					Undertex.SetPixel(i, j,t.MiniColor);
				}
			}
		}
		terrain = true;
	}

	public void UpdateTerrain(int key)
	{
		TerrainDef t = World.Instance.map.Terrain.GetTerrainUnder2Top(key);
		if (t != null)
		{
			int i, j;
			GridMgr.Inst.Key2P(key, out i, out j);
			Undertex.SetPixel(i, j, t.MiniColor);
			needupdate = true;
		}
	}

	public void OpenFog(int key)
	{
	}
	/// <summary>
	/// None restores the terrain colour of the cell, and any other type paints its colour from
	/// Colors.
	/// </summary>
	public void SetPoint(int key, MiniMapType t)
	{
		
		int [] tt  = GridMgr.Inst.Key2P(key);
		if (t == MiniMapType.None)
		{
			TerrainDef td = World.Instance.map.Terrain.GetTerrainUnder2Top(tt[0], tt[1]);
			if (td != null) Undertex.SetPixel(tt[0], tt[1], td.MiniColor);
		}
		else
		{
			Undertex.SetPixel(tt[0], tt[1], Colors[(int)t]);
			if (!terrain)
			{
				Seted.Add(key);
			}
		}
		NeedUpdate();
	}
	bool needupdate = true;
	public void NeedUpdate()
	{
		needupdate = true;
	}
	float upadtedt = 0.1f;
	/// <summary>
	/// The first upload comes 0.1 s after start, then the timer resets to 1 s, so Undertex is
	/// applied at most about once per second and only when needupdate is set.
	/// </summary>
	public void Update(float dt)
	{
		if(upadtedt > 0)
		{
			upadtedt -= dt;
			if(upadtedt <=0)
			{
				upadtedt = 1f;
				if (needupdate)
				{
					Undertex.Apply();
				}
			}
		}
	}
	/// <summary>
	/// Both fields are nulled after destruction, so a second call does nothing.
	/// </summary>
	public void Destroy()
	{
		if (Undertex != null)
		{
			GameObject.Destroy(Undertex);
			Undertex = null;
		}
		if (tex != null)
		{
			GameObject.Destroy(tex);
			tex = null;
		}
	}
}
