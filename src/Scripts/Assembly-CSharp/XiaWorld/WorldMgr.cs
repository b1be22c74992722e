/*
 * Owns the current World and drives its lifecycle. Create builds a new map as a coroutine, while
 * Save, Load, AfterLoad and AfterLoad2 move the world, things, areas, commands, fog and render
 * pool to and from an SL_GAME record. Loading runs in stages: Load rebuilds the data, AfterLoad
 * starts the world and lets each manager finish, and AfterLoad2 completes commands and clears
 * IsLoading. Step and Render forward to curWorld on every tick.
 */
using UnityEngine;
using FMODUnity;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using XiaWorld.SaveLoad;
using FoW;
using XLua;
namespace XiaWorld


{
    [LuaCallCSharp(GenFlag.No)]
    public class WorldMgr : IManagerModule
    {
        /// <summary>
        /// Null until Create or Load assigns it; Destroy tolerates null.
        /// </summary>
        public World curWorld;
        /// <summary>
        /// Set to false in AfterLoad2 once the last load stage ends.
        /// </summary>
        public bool IsLoading;

        public static WorldMgr Instance { get; private set; }

        public override void Init()
        {
            Instance = this;
        }
        void SaveFog()
        {
        }

        public override void Save(SL_GAME gamedata)
        {
            // The SL_World is attached to gamedata before it is filled, and each manager adds its
            // own save snapshot; the render pool writes straight into the same record.
            var data = new SL_World();
            gamedata.World = data;
            data.world = World.Instance;
            data.thing = ThingMgr.Instance.GetSaveData();
            data.areas = AreaMgr.Instance.GetSaveData();
            data.cmds = CommandMgr.Instance.GetSaveData();
            data.fog = FogOfWar.current.Drawer.GetSaveData();
            RenderPool.Instance.Save(data);
        }
        public override IEnumerator  Load(SL_GAME gamedata)
        {
            try
			{
                var data = gamedata.World;
                // Areas, things and commands are restored before the World is built from
                // data.world, and the map's reference back to its World is set right after
                // construction.
                AreaMgr.Instance.LoadSaveData( data.areas );
                ThingMgr.Instance.LoadSaveData(data.thing);
                CommandMgr.Instance.LoadSaveData(data.cmds);
                curWorld = new World(data.world);
                curWorld.map.World = curWorld;
                // Both the top and roof tilemaps sort by Y across the loaded map's size, matching
                // what Create sets from GameMain's map size.
                MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingTop).SortMapY = curWorld.map.Size;
                MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).SortMapY = curWorld.map.Size;

                curWorld.map.Draw();
                FogOfWar.current.Drawer.Load(gamedata.World.fog);
                RenderPool.Instance.Load(data);
            }
            catch (Exception e)
			{
                KLog.Err(e.ToString());

                GameWatch.Instance.Error = g_emGameError.LoadFail;
                if (GameWatch.Instance.TempMods != null)

                {
                    GameWatch.Instance.FaildMsg += GameWatch.Instance.TempMods + "\n";
                }

                yield break;
            }
            yield break;
        }

        public override void AfterLoad(SL_GAME data)
        {
            // Fog save data is applied here after Load has restored the drawer. The world then
            // starts, and each manager runs its AfterLoad in this order.
            FogOfWar.current.Drawer.LoadSaveData(data.World.fog);
            curWorld.LoadStart();
            ThingMgr.Instance.AfterLoad();

            AreaMgr.Instance.AfterLoad();
            CommandMgr.Instance.AfterLoad();
            RenderPool.Instance.AfterLoad(data.World);
        }

        public override void AfterLoad2(SL_GAME data)
        {
            CommandMgr.Instance.AfterLoad2();
            IsLoading = false;
        }
        public IEnumerator Create()
        {
            // Both status strings pass through TFMgr.Get, which returns them unchanged while the
            // language is "cn".
            GameWatch.Instance.TipTitle = TFMgr.Get("生成世界");
            curWorld = new World();
            curWorld.GameMode = GameWatch.Instance.Mode;
            curWorld.NewBee = GameWatch.Instance.NewbeeMode;
            curWorld.SaveID = GlobleDataMgr.Instance.GetSaveID();
            curWorld.UserID = GlobleDataMgr.Instance.GetUserKey();
            curWorld.RealMode = GameWatch.Instance.RealMode;
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingTop).SortMapY = GameMain.Instance.MapSize;
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).SortMapY = GameMain.Instance.MapSize;
            PlacesMgr.Instance.MakeRandomPlaces(); //生成随机地缘


            yield return curWorld.MakeMap(GameMain.Instance.MapSize);
            GameWatch.Instance.CoroutineTip = TFMgr.Get("开天辟地");
            
            // The predicate draws the map and returns true, so the wait ends on its first check
            // with the map drawn once.
            yield return new WaitUntil(delegate()
            {
                curWorld.map.Draw();
                return true;
            });
            // The second argument is 11 when QuickBuild is on and 7 otherwise; the first is always
            // 8.
            curWorld.Start(8, GameMain.Instance.QuickBuild ? 11 : 7);
            GameWatch.Instance.CoroutineTip = string.Empty;
        }

        public override void Step(float dt)
        {
            curWorld.Step(dt);
        }

        public override void Destroy()
        {
            // Instance is cleared even when no world exists.
            if (curWorld != null)
            {
                curWorld.Destroy();

            }

            Instance = null;
        }



        public void Render(float dt)
        {
            curWorld.Render(dt);

        }

    }

public class ModifierPropertyData

{
    [XmlAttribute]
    public string Name;
    [XmlAttribute]
    public float AddV;
    [XmlAttribute]
    public float AddP;
    [XmlAttribute]
    public float BAddV;
    [XmlAttribute]
    public float BAddP;

}
public class ModifierSkillData

{
    [XmlAttribute]
    public g_emNpcSkillType Name;
    [XmlAttribute]
    public int Level;
    [XmlAttribute]
    public float Exp;
}
public class ModifierDamageData

{

    [XmlAttribute]
    public string Part;
    [XmlAttribute]
    public string Damage;
    [XmlAttribute]
    public float Value = 1;

}
/// <summary>
/// Describes a modifier read from XML; Parent names another def to inherit from, and _Init marks
/// the def as resolved.
/// </summary>
public class ModifierDef

    {
    [XmlIgnore]
    public bool _Init; // 标记是否继承自父类的parent
    [XmlAttribute]
        public string Parent;       // 父类
        [XmlAttribute]
        public string Name;         // 标签的唯一id
        [XmlAttribute]
        public g_emModifierType Type;
        /// <summary>
        /// Hair, MaxStack, Duration and ModScale start at MinValue rather than zero, whereas _Base
        /// gives Hair 0, MaxStack 1 and ModScale 0.
        /// </summary>
        public int Hair = int.MinValue;
        public string ClassName;

        public int Display;
    public string DisplayName;

    [XmlIgnore]
    public string FromFeature;
    [XmlIgnore]
    public string FromExperience;

    public int MaxStack = int.MinValue;             // 最大叠加数量
    public float Duration = float.MinValue;         // 持续时间
    public float ModScale = float.MinValue;         // 模型缩放值
    
    public string Desc;
    public string DurationProperty;
    public string EndModifier;

    public string BaseFive;
    //直接修改属性
    [XmlArrayItem("li")]
    public List<ModifierPropertyData> Properties;
    [XmlArrayItem("li")]
    public List<ModifierSkillData> Skills;
    //不可工作
    [XmlArrayItem("li")]
    public List<g_emBehaviourWorkKind> BanJobs;
    [XmlArrayItem("li")]
    public List<string> BanBodyParts;
    //附带Modifier
    [XmlArrayItem("li")]
    public List<string> Modifiers;
    //修改部位伤害参数
    [XmlArrayItem("li")]
    public List<ModifierDamageData> Damages;
    //修改情绪数值
    [XmlArrayItem("li")]
    public List<string> Moods;
    //好感参数
    [XmlArrayItem("li")]
    public List<string> GiveFavours;
    [XmlArrayItem("li")]
    public List<string> GetFavours;
    //特殊标识
    [XmlArrayItem("li")]
    public List<g_emNpcSpecailFlag> SpecialFlags;
    //全局设置
    [XmlArrayItem("li")]
    public List<string> GlobleModifiers;
    
    [XmlArrayItem("li")]
    public List<g_emWorldFlag> MapFlags;
    /// <summary>
    /// Root def with _Init already true; its DisplayName is fetched through TFMgr.Get when this
    /// static field is initialised.
    /// </summary>
    public static ModifierDef _Base = new ModifierDef()
    {
        Hair = 0,
        DisplayName = TFMgr.Get("一个Modifier"),
		ClassName = "Modifier_Normal",
        MaxStack = 1,
        ModScale = 0,
        Display = 0,
        _Init = true
    };
}
[XmlRoot("ModifierDefs")]
    public class ModifierDefs
    {
        // 列表将被存储在<List>...</List>节点里
        [XmlArray("List")]
        // 每个元素都在<Modifier>节点里
        [XmlArrayItem("Modifier", typeof(ModifierDef))]
        public List<ModifierDef> Defs;
    }

}
