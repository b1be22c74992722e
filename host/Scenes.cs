// The scenes, built by code in place of Unity's scene files: the first scene holds GameWatch; "GameWorld" holds
// GameMain and the objects the game finds by Instance (MapRender with what the Unity editor sets on it, MapCamera,
// the pools and the resource loader). The host example and the tests start the game through Start.
using System.IO;
using CreativeSpore.SuperTilemapEditor;
using DigitalRuby.WeatherMaker;
using Es.InkPainter;
using Es.InkPainter.Sample;
using FoW;
using UnityEngine;
using XiaWorld;

public static class Scenes
{
	public const string First = "Main";

	// Points the stand-ins at Data/ and the writable folder, registers the scenes, and starts the first one
	// (the tests, which begin behind the main menu's key check, load "GameWorld" themselves).
	public static void Start(string dataPath, string persistentPath, bool firstScene = true)
	{
		FairyGUI.UITest.Reset();
		Host.Init(dataPath, persistentPath);
		Host.RegisterScene(First, () => new GameObject("GameWatch").AddComponent<GameWatch>());
		Host.RegisterScene("GameWorld", BuildGameWorld);
		Host.RegisterPrefab("Npc", go =>
		{
			go.AddComponent<NpcView>();
			GameObject body = new GameObject("Collider");
			body.layer = 10;
			body.transform.SetParent(go.transform);
			body.AddComponent<BoxCollider2D>();
		});
		Host.RegisterPrefab("Building/BuildingTemplate", go =>
		{
			BuildingView view = go.AddComponent<BuildingView>();
			GameObject spr = new GameObject("Spr");
			spr.transform.SetParent(go.transform);
			view.Spr = spr.AddComponent<SpriteRenderer>();
			GameObject door = new GameObject("Door");
			door.transform.SetParent(go.transform);
			view.Door = door.AddComponent<SpriteRenderer>();
		});
		Host.RegisterPrefab("BuildAni", go => go.AddComponent<Animator>());
		if (firstScene)
			Host.LoadFirstScene(First);
	}

	// The Data/ folder beside the program or in a folder above it.
	public static string FindData(string from)
	{
		for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent)
		{
			string p = Path.Combine(d.FullName, "Data");
			if (Directory.Exists(Path.Combine(p, "Settings")))
				return p;
		}
		throw new DirectoryNotFoundException("Data/ not found above " + from);
	}

	static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static void BuildGameWorld()
	{
		Camera camera = Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		Add<MapCamera>("MapCamera").MainCamera = camera;
		Add<ResourceLoader>("ResourceLoader");
		Add<EffectPool>("EffectPool");
		Add<RenderPool>("RenderPool");

		GameObject map = new GameObject("MapRender");
		MapRender render = map.AddComponent<MapRender>();
		render.WeatherMaker = Add<WeatherMakerScript>("WeatherMaker");
		render.LightningBoltScript = Add<WeatherMakerLightningBoltPrefabScript>("LightningBolt");
		render.Tilemaps = Add<TilemapGroup>("Tilemaps");
		for (int i = 0; i <= (int)g_emTileMapType.FloorInfo; i++)
		{
			Tilemap tilemap = Add<Tilemap>(((g_emTileMapType)i).ToString());
			tilemap.Material = new Material(Shader.Find("Sprites/Default"));
			render.Tilemaps.Tilemaps.Add(tilemap);
		}
		render.Terrain1 = Add<TerrainBurshHelper>("Terrain1");
		render.Terrain2 = Add<TerrainBurshHelper>("Terrain2");
		render.LingShow = Add<LingShowHelper>("LingShow");
		render.FloorSnowShow = Add<LingShowHelper>("FloorSnowShow");
		render.SkyCamera = Add<Camera>("SkyCamera");
		render.SunLight = Add<Light>("SunLight");
		render.ShadowLight = Add<Light>("ShadowLight");
		render.LineView = Add<LineView>("LineView");
		render.Fog = Add<FogOfWar>("Fog");
		render.PainRender = Add<SpriteRenderer>("PaintRender");
		render.PainRender.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		render.PaintPanel = Add<InkCanvas>("PaintPanel");
		render.MousePainter = Add<MousePainterDORROTIX>("MousePainter");
		render.MouseLight = new GameObject("MouseLight");

		Add<GameMain>("GameMain");
	}
}
