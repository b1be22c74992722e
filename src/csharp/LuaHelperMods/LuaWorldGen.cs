/*
 * Lua-callable helper that forwards world queries and actions to game singletons. The constructor
 * caches World.Instance and its map, so an instance must be made while a world exists and stays
 * tied to that world. Lookups return 0 or null when the data is not found. Achievement calls go
 * through GameWatch's AchievementMgr, so its HardCore rules apply.
 */
using XLua;
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;


[LuaCallCSharp]
public class WorldLuaHelper
{
	World world;
	Map map;
	public WorldLuaHelper(){
		world = World.Instance;
		map = world.map;
	}
	public int GetSchoolRank(int id = 0)
	{
		var data =  SchoolGlobleMgr.Instance.GetSchoolData(id);
		if(data != null)
		{
			return (int)data.Rank;
		}
		return 0;
	}

	public string GetSchoolName(int id)
	{
		var data =  SchoolGlobleMgr.Instance.GetSchoolData(id);
		if(data != null)
		{
			return data.Name;
		}
		return null;
	}

	public string GetPlaceName(string place)
	{
		var data = PlacesMgr.Instance.GetPlaceDef(place);
		if(data != null)
			return data.DisplayName;
		return null;
	}

	public int GetPlaceSchool(string place)
	{
		var data = PlacesMgr.Instance.GetPlaceData(place);
		if(data != null)
			return data.School;
		return 0;
	}

	public void UnLockAchievement(int id)
	{
		GameWatch.Instance.Achievement.UnLockAchievement(id);
	}

	public void CastMagic(Thing bind,string name, string icon = null)
	{
		XiaWorld.UILogicMgr.Instance.ChangeMode(g_emUILogicMode.MagicCommand,icon == null ? null : new UIMainMenuListDef_Data{ Icon = icon },objs:new object[]{ name, bind });
	}

	/// <summary>
	/// The label must name a g_emAchievementCountKind, and AddCount only counts in HardCore mode.
	/// </summary>
	public void AddAchievementCount(string lable, int count)
	{
		var kind = GameUlt.String2Enum<g_emAchievementCountKind>(lable);
		GameWatch.Instance.Achievement.AddCount(kind, count);
	}

	public int RandomSchool(int rankmin= -4,int rankmax = 4)
	{
		return PlacesMgr.Instance.RandomPlaceSchool(rankmin,rankmax);
	}
	public void BeginWeather(string name,bool over = false)
	{
		world.Weather.BeginWeather(name,over);
	}
	public int DayCount
	{
		get {
			return world.DayCount;
		}
	}

	public float DaySecond
	{
		get {
			return world.DaySecond;
		}
	}
	public int RandomInt(int min , int max)
	{
		return World.RandomRange(min,max);
	}

	public float RandomFloat(float min , float max)
	{
		return World.RandomRange(min,max);
	}


	public void ShowMsgBox(string txt,string title)
	{
		Wnd_Message.Show(txt,Wnd_Message.g_emMessageBoxKind.OK,null,true,title);
	}
	/// <summary>
	/// Requests a save only in HardCore mode.
	/// </summary>
	public void NeedSave()
	{
		if(world.GameMode == g_emGameMode.HardCore)
			MainManager.Instance.NeedSave();
	}

	public void RayEffect(Vector3 from,Vector3 to,float dt)
	{
	}

	public int GetBuildingCount(string name)
	{
		return world.Warehouse.GetBuildingCount(name);
	}

	public int GetBuildingCountByTag(string tag)
	{
		return world.Warehouse.GetBuildingCountByTag(tag);
	}

	public int GetItemCount(string name)
	{
		return world.Warehouse.GetItemCount(name);
	}

	public int GetItemCountByLable(string lable)
	{
		return world.Warehouse.GetItemLableCount(GameUlt.String2Enum<g_emItemLable>(lable));
	}
	public string RandomGong()
	{
		return PracticeMgr.Instance.RandomUnLockGong();
	}

	public bool IsGongUnLocked(string name)
	{
		if(SchoolMgr.Instance.GongList == null)
			return false;
		return SchoolMgr.Instance.GongList.Contains(name);
	}
	public bool CheckRate(float r)
	{
		return World.RandomRate(r);
	}
	/// <summary>
	/// key is a grid index turned into a world position; kill is passed to the pool, default 5.
	/// </summary>
	public void PlayEffect(int id,int key,float kill = 5)
	{
		EffectPool.Instance.GetEffect(id,GridMgr.Inst.Grid2Postion(key),kill);
	}
	public void PlayEffect(int id,Vector3 pos,float kill = 5)
	{
		EffectPool.Instance.GetEffect(id,pos,kill);
	}
	/// <summary>
	/// Keys are offset by 100000, so Lua key 5 reads world flag 100005; SetWorldFlag uses the same
	/// offset.
	/// </summary>
	public int GetWorldFlag(int key)
	{
		return World.Instance.GetFlag(key + 100000);
	}

	public void SetWorldFlag(int key,int v)
	{
		World.Instance.SetFlag(key + 100000 , v);
	}

	/// <summary>
	/// A seed of 0 is swapped for one drawn from Unity's random generator.
	/// </summary>
	public void SetRandomSeed(int seed = 0)
	{
		if(seed == 0)
			seed = UnityEngine.Random.Range(-999999999,999999999);

		World.SetRandomSeed(seed);
	}
	/// <summary>
	/// The option strings come from the Lua table's values, read with int keys. The Lua function
	/// receives the chosen int and returns a string to the window.
	/// </summary>
	public void ShowStoryBox(string txt , string title , LuaTable selects = null,LuaFunction func = null)
	{
		List< string > names = null;
		if(selects != null)
		{
			names = new List< string >();
			selects.ForEach<int,string>((k,v)=>{
				names.Add(v);
			});
		}
		if(func != null)
		{
			Wnd_StorySelect.Select(title,txt,(select)=>{ return func.Func< int , string >(select); },names);
		}
		else
			Wnd_StorySelect.Select(title,txt,null,names);
	}

	/// <summary>
	/// min and max are passed on, and the Lua function, if given, receives the selection result.
	/// </summary>
	public void ShowSelectBox(string title,LuaTable selects,int min,int max,LuaFunction func)
	{
		List< string > names = null;
		if(selects != null)
		{
			names = new List< string >();
			selects.ForEach<int,string>((k,v)=>{
				names.Add(v);
			});
		}
		Wnd_SelectCommon.Instance.Select(names,(rs)=>{
			if(func != null)
				func.Action(rs);
		},min,max,t:title);
	}

	public Thing GetSelectThing()
	{
		var m = XiaWorld.UILogicMode_Select.Instance;
		return m.CurSelectThing;
	}

	public void PlayBGM(string path,bool loop = false)
	{
		GameWatch.Instance.PlayBGM(path,loop);
	}
	public void PlayAudio(string path)
	{
		GameWatch.Instance.PlayUIAudio(path);
	}

	/// <summary>
	/// Creates a new FlyLine prefab on each call and passes the render callback's argument to the
	/// Lua function.
	/// </summary>
	public void FlyLineEffect(Vector3 begin , Vector3 end , float t , LuaFunction func = null)
	{
		var tran = (GameObject.Instantiate(Resources.Load("Effect/System/FlyLine")) as GameObject).transform;
		var render = tran.GetComponent<FlyLineRender>();
		render.Begin(begin,end,t,(p)=>{
			if(func != null)
				func.Action(p);
		});
	}

	/// <summary>
	/// Same as the Vector3 version, but grid indices are first turned into positions.
	/// </summary>
	public void FlyLineEffect(int begin , int end , float t , LuaFunction func = null)
	{
		var tran = (GameObject.Instantiate(Resources.Load("Effect/System/FlyLine")) as GameObject).transform;
		var render = tran.GetComponent<FlyLineRender>();
		render.Begin(GridMgr.Inst.Grid2Postion(begin),GridMgr.Inst.Grid2Postion(end),t,(p)=>{
			if(func != null)
				func.Action(p);
		});
	}
	public void OpenFuMaker()
	{
		Wnd_FuPatinter.Instance.ShowOrUpdate(true);
	}
}
