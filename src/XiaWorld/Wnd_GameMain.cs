/*
 * Runs the main in-game HUD window: it builds the system popup menu, wires FairyGUI lists and
 * buttons to handlers, and keeps the NPC bar, clock, weather, resource shortages, hovered-tile
 * info and message strip current from OnUpdate. A main-menu click goes through __clickSelectMenu
 * into UpdateMainList(string), which fills category tabs from UILogicMgr.MainMenuListDatas. A tab
 * click loads that category's entries, and an entry click either shows a material list or switches
 * UILogicMgr into Build, Area or Command mode. listKind, listType and curmainname hold the current
 * menu path, and DisSelect clears them together. OnInit must run before the other members, since
 * it creates UIInfo and the panels they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XiaWorld;
using XiaWorld.UI.InGame;
using FairyGUI;
using UnityEngine;
using DG.Tweening;

public class Wnd_GameMain : Window
{
    private static Wnd_GameMain _Instance = null;

    /// <summary>
    /// Looks the window up through UILogicMgr on every access.
    /// </summary>
    public static Wnd_GameMain Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_GameMain>();
        }
    }

    public UI_WindowGameMain UIInfo;

    /// <summary>
    /// Category tab names for the current listKind. UpdateMainList(string) fills it, and
    /// RenderShowListType reads it by index.
    /// </summary>
    private List<string> ListTypes = new List<string>();

    /// <summary>
    /// listKind and listType are the two keys into UILogicMgr.MainMenuListDatas (kind first, then
    /// type) for the list on screen; DisSelect sets both to null.
    /// </summary>
    public string listType;
    public string listKind;

    /// <summary>
    /// Name of the main-menu button whose panel is open, or empty when none is; __clickSelectMenu
    /// compares against it to decide whether to open or close.
    /// </summary>
    private string curmainname = String.Empty;

    /// <summary>
    /// HUDs created by CreateThingHUD; UpdateHUD drives each one every frame until RemoveHUD
    /// disposes it and takes it out.
    /// </summary>
    List<ThingHUD> huds = new List<ThingHUD>();

    private Panel_ThingInfo PanelThingInfo;

    /// <summary>
    /// Starts true so the first frame builds the shortage row. The warehouse item-change event sets
    /// it, and OnUpdate clears it after rebuilding, so UpdateNeed runs at most once per frame and
    /// only after a change.
    /// </summary>
    private bool WillUpdateNeed = true;
    private Panel_ResTree ResTree;
    public Panel_MiniMap MiniMap;
    /// <summary>
    /// System popup menu; OnInit adds its items and Dispose releases it.
    /// </summary>
    private PopupMenu MainMenu = new PopupMenu();

    /// <summary>
    /// One build-mode toolbar entry: label, tooltip and the click action that UpdateBuildMode
    /// attaches.
    /// </summary>
    struct BuildModeBnt
    {
        public string name;
        public string desc;
        public EventCallback0 act;
    }

    /// <summary>
    /// Build-mode toolbar entries. The first three open story selections by key, the fourth opens
    /// the static item-spawn menu and the fifth opens the camera window.
    /// </summary>
    private List<BuildModeBnt> BMBnts = new List<BuildModeBnt> {
        new BuildModeBnt {
            name = TFMgr.Get("时间变化"),
            desc = TFMgr.Get("调整当前时间"),
            act = ()=>
            {
                MapStoryMgr.Instance.TriggerStorySelection("BuildMode_ChangeTime");
            }
        },
        new BuildModeBnt {
            name = TFMgr.Get("季节变化"),
            desc = TFMgr.Get("更换当前季节"),
            act = ()=>
            {
                MapStoryMgr.Instance.TriggerStorySelection("BuildMode_ChangeSeason");
            }
        },
        new BuildModeBnt {
            name = TFMgr.Get("天气变化"),
            desc = TFMgr.Get("更换天气"),
            act = ()=>
            {
                MapStoryMgr.Instance.TriggerStorySelection("BuildMode_ChangeWeather");
            }
        },
        new BuildModeBnt {
            name = TFMgr.Get("生成物品"),
            desc = TFMgr.Get("生成随机原材料的物品。"),
            act = UpdateItemMenu
        },
        new BuildModeBnt {
            name = TFMgr.Get("拍照模式"),
            desc = TFMgr.Get("拍照模式。"),
            act = ()=>
            {
                Wnd_Camera.Instance.Show();
            }
        },
    };
    /// <summary>
    /// Does nothing while a Wnd_StorySelect window is topmost; otherwise it anchors the popup at
    /// the fifth child of the main menu.
    /// </summary>
    public void ShowMainMenu()
    {
        var win = GRoot.inst.GetTopWindow();
        if (win != null && win.GetType().Name == "Wnd_StorySelect")
            return;

        MainMenu.Show(UIInfo.m_MainMenu.GetChildAt(4), null);
    }

    /// <summary>
    /// _BMRoots is static, so resetting it here makes the next UpdateItemMenu call rebuild the
    /// spawn menu.
    /// </summary>
    protected override void OnInit()
    {
        _BMRoots = null;

        MainMenu.AddItem(TFMgr.Get("拍照模式"), ()=>
        {
            Wnd_Camera.Instance.Show();
        });
        MainMenu.AddItem(TFMgr.Get("问题上报"), () =>
        {
            Wnd_Bug.Instance.Show();
        });

        // Saving is offered only in Play and Build modes.
        if (World.Instance.GameMode == g_emGameMode.Play || World.Instance.GameMode == g_emGameMode.Build)
        {
            MainMenu.AddItem(TFMgr.Get("存档"), () =>
            {
                Wnd_Save.Instance.ShowOrUpdate();
            });
        }

        MainMenu.AddItem(TFMgr.Get("系统设置"), () =>
        {
            Wnd_Setting.Instance.ShowOrUpdate();
        });

        // HardCore mode replaces return and quit with auto-save variants (DoAutoSave with 1 or 2)
        // plus an achievements entry; other modes get confirmation dialogs instead.
        if (World.Instance.GameMode != g_emGameMode.HardCore)
        {
            MainMenu.AddItem(TFMgr.Get("返回主菜单"), () =>
            {
                // Two-button dialog; the callback acts only when the returned choice is "1".
                Wnd_Message.Show(TFMgr.Get("返回主菜单将会丢失所有未保存的进度，确定要返回吗？"), 2, (r) =>
                {
                    if (r == "1")
                    {
                        GameWatch.Instance.Back2Menu();
                    }
                }, true);
            });
            MainMenu.AddItem(TFMgr.Get("退出游戏"), () =>
            {
                Wnd_Message.Show(TFMgr.Get("退出将会丢失所有未保存的进度，确定要退出吗？"), 2, (r) =>
                {
                    if (r == "1")
                    {
                        Application.Quit();
                    }
                }, true);
            });
        }
        else
        {
            MainMenu.AddItem(TFMgr.Get("存档并返回"), () =>
            {
                MainManager.Instance.DoAutoSave(1, false);
            });

            MainMenu.AddItem(TFMgr.Get("存档并退出"), () =>
            {
                MainManager.Instance.DoAutoSave(2, false);
            });

            MainMenu.AddItem(TFMgr.Get("数据与成就"), () =>
            {
                Wnd_Achievement.ShowWnd();
            });
        }

        // Keeps this full-screen window from being raised above other windows when it is clicked.
        bringToFontOnClick = false;

        UIInfo = UI_WindowGameMain.CreateInstance();

        contentPane = UIInfo;

        MakeFullScreen();

        // Keeps the window sized to GRoot when the screen size changes.
        AddRelation(GRoot.inst, RelationType.Size);

        UIInfo.m_MainMenu.onClickItem.Add(__clickSelectMenu);
        UIInfo.m_TopMenu.onClickItem.Add(__clickSelectTopMenu);

        // Setting numItems on this list later calls RenderShowListType once for each index.
        UIInfo.m_MainList.m_ListType.itemRenderer = RenderShowListType;
        UIInfo.m_MainList.m_ListType.onClickItem.Add(__clickSelectType);
        // With opaque false, clicks on empty parts of these lists fall through instead of being
        // caught by the list.
        UIInfo.m_MainList.m_ListType.opaque = false;

        UIInfo.m_MainList.m_List.onClickItem.Add(__clickSelectList);
        UIInfo.m_MainList.m_List.opaque = false;

        UIInfo.m_ResNeed.opaque = false;
        UIInfo.m_weathers.opaque = false;
        UIInfo.m_ResNeed.m_n77.opaque = false;
        UIInfo.m_resfull.opaque = false;
        UIInfo.m_resfull.m_n76.opaque = false;
        UIInfo.m_task.opaque = false;

        PanelThingInfo = new Panel_ThingInfo(UIInfo.m_thinginfo);

        UIInfo.m_lisNpcs.RemoveChildrenToPool();

        UIInfo.m_gameplay.onClickItem.Add(__clickGamePlayMenu);
        // Preselects the 1x speed button.
        UIInfo.m_gameplay.AddSelection(1, false);
        UIInfo.m_lisNpcs.opaque = false;

        UIInfo.m_guanxing.onClick.Add(__clickFengshui);
        // Toggles m_n102, the container that holds the minimap; OnUpdate only ticks MiniMap while
        // it is visible.
        UIInfo.m_n103.onClick.Add(() => {
            UIInfo.m_n102.visible = !UIInfo.m_n102.visible;
        });

        EventMgr.Instance.RegisterEvent(g_emEvent.GameSpeedChange, OnGameSpeedChange);
        EventMgr.Instance.RegisterEvent(g_emEvent.WeatherUpdate, OnWeatherChange);
        EventMgr.Instance.RegisterEvent(g_emEvent.TaskUpdate, UpdateTask);
        // Only marks the shortage row dirty; the rebuild waits for the next OnUpdate.
        EventMgr.Instance.RegisterEvent(g_emEvent.WarehouseItemChange, (Thing t, object[] obs)=>
        {
            WillUpdateNeed = true;
        });

        // Computed when the tooltip is shown, so the season name and remaining days are read at
        // that moment.
        UIInfo.m_sesson.SetTooltip((obj, b) =>
        {
            int days = World.Instance.Weather.GetSeasonDays();
            return string.Format(TFMgr.Get("{1}季\n剩余{0}天"),
                days, GameDefine.sessontxt[(int)World.Instance.Weather.GetSeason()]);
        });

        // Opens the "Builds" list directly rather than through __clickSelectMenu, so curmainname
        // is left unchanged.
        UIInfo.m_buildbnt.onClick.Add(() => {
            PanelThingInfo.Hide();
            UpdateMainList("Builds");
            UILogicMgr.Instance.ShowMiniHelp(8, true);
        });

        ResTree = new Panel_ResTree(UIInfo.m_resfull);

        UIInfo.m_ShowElement.onClick.Add(() => {
            UIInfo.m_n79.visible = !UIInfo.m_n79.visible;
        });

        // Speed button tooltips by position. Index 3 is computed on hover because its speed is
        // MaxSpeed + 3; for example, a MaxSpeed setting of 2 shows 5x.
        for (int i=0;i<UIInfo.m_gameplay.numItems;i++)
        {
            GObject gobj = UIInfo.m_gameplay.GetChildAt(i);
            switch(i)
            {
                case 0:
                    gobj.tooltips = TFMgr.Get("暂停游戏\n快捷键(Space)");
                    break;

                case 1:
                    gobj.tooltips = TFMgr.Get("1倍速\n快捷键(Q减少E增加)");
                    break;

                case 2:
                    gobj.tooltips = TFMgr.Get("2倍速\n快捷键(Q减少E增加)");
                    break;

                case 3:
                    gobj.SetTooltip((o, obj)=>
                    {
                        return string.Format(TFMgr.Get("{0}倍速\n快捷键(Q减少E增加)"), GlobleDataMgr.Instance.GetInt("MaxSpeed") + 3);
                    });
                    break;
            }
        }

        MiniMap = new Panel_MiniMap(UIInfo.m_n102);

        // Shows the message box window, then has the old or new message manager replay its stored
        // messages, depending on MessageMgr.UseOldMessage.
        Wnd_MessageBox.Instance.Show();
        if (MessageMgr.UseOldMessage)
        {
            XiaWorld.MsgMgr.Instance.ShowAll();
        }
        else
        {
            XiaWorld.MessageMgr.Instance.ShowAll();
        }

        // In Build mode the first three main-menu buttons are disabled, and the build-mode toolbar
        // is shown and filled.
        if (GameWatch.Instance.Mode == g_emGameMode.Build)
        {
            for (int i=0;i<3;i++)
            {
                var item = UIInfo.m_MainMenu.GetChildAt(i);
                item.enabled = false;
            }
        }
        UIInfo.m_buildmenu.visible = GameWatch.Instance.Mode == g_emGameMode.Build;
        if (GameWatch.Instance.Mode == g_emGameMode.Build)
        {
            UpdateBuildMode();
        }
    }

    /// <summary>
    /// Adds one pooled button per BMBnts entry without clearing the list first, so each call
    /// appends another full set.
    /// </summary>
    void UpdateBuildMode()
    {
        foreach (var item in BMBnts)
        {
            var gobj = UIInfo.m_buildmenulist.AddItemFromPool().asButton;
            gobj.title = item.name;
            gobj.tooltips = item.desc;
            gobj.onClick.Add(item.act);
        }
    }

    /// <summary>
    /// Spawn-menu tree shared by every instance of the window. UpdateItemMenu builds it on first
    /// use, and OnInit resets it.
    /// </summary>
    static List<GM_MenuData> _BMRoots;
    static void UpdateItemMenu()
    {
        if (_BMRoots == null)
        {
            _BMRoots = new List<GM_MenuData>();

            GM_MenuData normalitems = new GM_MenuData(TFMgr.Get("普通物品"));
            // Leaves out item definitions flagged NotRandom == 1, those without a texture path,
            // and those whose name ends in "Base".
            var items = XiaWorld.ThingMgr.Instance.m_mapThingDefs[(int)g_emThingType.Item];
            foreach (var temp in items)
            {
                ThingDef itemdef = temp.Value;
                if (itemdef.Item.NotRandom == 1)
                    continue;
                if (string.IsNullOrEmpty(itemdef.TexPath))
                    continue;
                if (!itemdef.Name.EndsWith("Base"))
                {
                    // Each entry picks a random spawn grid, rolls an item of this definition
                    // through ItemRandomMachine, drops it there, selects it and moves the camera
                    // to it. The special entries below follow the same steps.
                    normalitems.AddChild(itemdef.ThingName , (md) =>
                    {
                        int pos = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                        var tempitem = ItemRandomMachine.RandomItem(itemdef.Name, null, 0, 12);
                        WorldMgr.Instance.curWorld.map.DropItem(tempitem, pos);
                        UILogicMode_Select.Instance.SelectThing(tempitem);
                        MapCamera.Instance.LookKey(pos);
                    }
                    , null, itemdef.Desc, itemdef.GetTexPath(0));
                }
            }
            _BMRoots.Add(normalitems);

            // The special entries create a random manual through AddEsotericaItem, a random item
            // labelled FightFabao, or a random charm from RandomFu, each with a fixed preview
            // sprite.
            GM_MenuData specialitems = new GM_MenuData(TFMgr.Get("特殊物品"));

            specialitems.AddChild(TFMgr.Get("随机秘籍"), (md) =>
            {
                int pos = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                var tempitem = ThingMgr.Instance.AddEsotericaItem(0, World.RandomRange(4,12), World.Instance.map);
                WorldMgr.Instance.curWorld.map.DropItem(tempitem, pos);
                UILogicMode_Select.Instance.SelectThing(tempitem);
                MapCamera.Instance.LookKey(pos);
            }
                , null, TFMgr.Get("随机生成一本秘籍"), "res/Sprs/object/object_miji01");

            specialitems.AddChild(TFMgr.Get("随机法宝"), (md) =>
            {
                int pos = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                var tempitem = ItemRandomMachine.RandomItem(g_emItemLable.FightFabao, 1, 13, 0);
                WorldMgr.Instance.curWorld.map.DropItem(tempitem, pos);
                UILogicMode_Select.Instance.SelectThing(tempitem);
                MapCamera.Instance.LookKey(pos);
            }
                , null, TFMgr.Get("随机生成一个法宝"), "res/Sprs/object/building_JJ01");

            specialitems.AddChild(TFMgr.Get("随机符咒"), (md) =>
            {
                int pos = WorldMgr.Instance.curWorld.map.RandomBronGrid();
                var tempitem = ItemRandomMachine.RandomFu();
                WorldMgr.Instance.curWorld.map.DropItem(tempitem, pos);
                UILogicMode_Select.Instance.SelectThing(tempitem);
                MapCamera.Instance.LookKey(pos);
            }
                , null, TFMgr.Get("随机生成一个符咒"), "res/Sprs/object/object_fuzhou03b");

            _BMRoots.Add(specialitems);
        }
        // Shows the cached tree in the GM window and retitles its frame.
        Wnd_GM.Instance.ShowGM(_BMRoots);
        Wnd_GM.Instance.UIInfo.m_frame.title = TFMgr.Get("生成物品");
    }

    /// <summary>
    /// True while the Fengshui overlay is on; UpdateGridInfo also reads it to fill the element
    /// bars.
    /// </summary>
    public bool openFengshui = false;
    /// <summary>
    /// Sky camera colour saved when the overlay opens and restored when it closes.
    /// </summary>
    Color skyoldcolor;
    void __clickFengshui(EventContext context)
    {
        List<Thing> lists = ThingMgr.Instance.GetThingList(g_emThingType.Building);
        if (lists != null)
        {
            // Uses the state before the flag flips. When the overlay is off, each valid on-ground
            // building with a view shows its Fengshui display; otherwise each one closes it.
            foreach (BuildingThing item in lists)
            {
                if (item.IsValid && item.AtG && item.View != null)
                {
                    if (!openFengshui)
                    {
                        item.View.ShowFengshui();
                    }
                    else
                    {
                        item.View.CloseShowFengshui();
                    }
                }
            }
        }
        openFengshui = !openFengshui;
        // Opening hides the roof tilemap, pauses the game, turns off the sun and shadow lights and
        // sets the sky background to white. Closing restores each of these and resumes play. The
        // saved sky colour is written only on the opening branch, so closing puts back whatever
        // the last opening stored.
        if (openFengshui)
        {
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).IsVisible = false;
            MainManager.Instance.Pause(true);
            UIInfo.m_guanxing.selected = true;
            MapRender.Instance.SunLight.enabled = false;
            MapRender.Instance.ShadowLight.enabled = false;
            skyoldcolor = MapRender.Instance.SkyCamera.backgroundColor;
            MapRender.Instance.SkyCamera.backgroundColor = Color.white;
            UIInfo.m_ElementShow.visible = true;
        }
        else
        {
            MapRender.Instance.GetTilemap(g_emTileMapType.PlantBuildingRoof).IsVisible = true;
            MainManager.Instance.Play(0f, true);
            UIInfo.m_guanxing.selected = false;
            MapRender.Instance.SunLight.enabled = true;
            MapRender.Instance.ShadowLight.enabled = true;
            MapRender.Instance.SkyCamera.backgroundColor = skyoldcolor;
            UIInfo.m_ElementShow.visible = false;
        }
    }

    /// <summary>
    /// Weather events rebuild the whole icon row.
    /// </summary>
    private void OnWeatherChange(Thing t, object[] objs)
    {
        UpdateWeathers();
    }

    /// <summary>
    /// Simulates a press on the build button: FireClick shows the press, and onClick.Call runs its
    /// handler, which opens the Builds list.
    /// </summary>
    public void OpenBuild()
    {
        UIInfo.m_buildbnt.FireClick(true);
        UIInfo.m_buildbnt.onClick.Call();
    }

    private void OnGameSpeedChange(Thing t, object[] objs)
    {
        // Skips the update while GameMain.Destorying is set.
        if (GameMain.Instance.Destorying)
            return;

        // The speed arrives boxed as a float in objs[0]. -1 selects pause, 1 and 2 select their
        // own buttons, and any other value selects the last button; for example, 5 selects index
        // 3.
        int speed = (int)((float)objs[0]);
        switch(speed)
        {
            case -1:
                UIInfo.m_gameplay.selectedIndex = 0;
                break;

            case 1:
                UIInfo.m_gameplay.selectedIndex = 1;
                break;

            case 2:
                UIInfo.m_gameplay.selectedIndex = 2;
                break;

            default:
                UIInfo.m_gameplay.selectedIndex = 3;
                break;
        }
        // The pause icon shows only for speed -1.
        if (speed == -1)
        {
            UIInfo.m_pauseicon.visible = true;
        }
        else
        {
            UIInfo.m_pauseicon.visible = false;
        }
    }

    void __clickLeftMsg(EventContext context)
    {
        // context.data is the clicked strip item; the message box uses it to focus on that
        // message's things.
        GObject gobj = (GObject)context.data;
        
        Wnd_MessageBox.Instance.LookAtMsgThings(gobj);
    }

    void __clickRightMsg(EventContext context)
    {
        GObject gobj = (GObject)context.data;

        // Removes the message from MessageMgr only when its attribute's remove type is Lookover;
        // RemoveMsg removes the strip entry in every case.
        if (MessageMgr.Instance.m_mapMsgArtb[(gobj.data as MessageMgr.MessageData)._AttributID]._RemoveType == MessageMgr.Message_RemoveType.Lookover)
            MessageMgr.Instance.RemoveMessage(gobj.data as MessageMgr.MessageData);

        RemoveMsg(gobj.data as MessageMgr.MessageData);
    }

    void __clickGamePlayMenu(EventContext context)
    {
        GButton gobj = (GButton)context.data;
        // Maps button names to speeds: pause (only while running), play 1, fast1 2, fast2 MaxSpeed
        // + 3.
        if(gobj.name == "pause")
        {
            if (MainManager.Instance.Runing)
            {
                MainManager.Instance.Pause(false);
            }
        }
        else if (gobj.name == "play")
        {
            MainManager.Instance.Play(1, false);
        }
        else if (gobj.name == "fast1")
        {
            MainManager.Instance.Play(2, false);
        }
        else if(gobj.name == "fast2")
        {
            MainManager.Instance.Play(GlobleDataMgr.Instance.GetInt("MaxSpeed") + 3, false);
        }
    }

    public void SpeedP()
    {
        // Moves one speed button left, clamped to 0..3, and fires it as if clicked; at index 0 it
        // fires pause again.
        int index = UIInfo.m_gameplay.selectedIndex;
        index = Mathf.Clamp(index - 1, 0, 3);

        GButton button = UIInfo.m_gameplay.GetChildAt(index) as GButton;
        button.FireClick(true);
        button.onClick.Call();
    }

    public void SpeedN()
    {
        // Mirror of SpeedP one step right; at index 3 it fires the top speed again.
        int index = UIInfo.m_gameplay.selectedIndex;
        index = Mathf.Clamp(index + 1, 0, 3);

        GButton button = UIInfo.m_gameplay.GetChildAt(index) as GButton;
        button.FireClick(true);
        button.onClick.Call();
    }

    /// <summary>
    /// 取消选择
    /// </summary>
    public void CancelSelect()
    {
        // ShowThings(null) and ShowThingInfo(null, null) take their early-return paths, which only
        // clear the panel and the camera lock, so they do not call back into CancelSelect.
        if (UIInfo == null)
            return;

        ShowThings(null);
        ShowThingInfo(null, null);
        // curmainname is emptied before DisSelect(null), so DisSelect finds no name and takes its
        // last branch: it clears the tabs and item list without hiding the Works, School, World or
        // Help windows.
        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;
        curmainname = String.Empty;
        DisSelect(null);
    }



    public override void Dispose()
    {
        // Disposes the popup menu before the base window.
        MainMenu.Dispose();
        base.Dispose();
    }

    public ThingHUD CreateThingHUD(Thing t = null, AreaBase a = null)
    {
        // Creates and shows a HUD for a thing or an area and keeps it in huds so UpdateHUD drives
        // it.
        ThingHUD hud = new ThingHUD(t, a);
        hud.Show();
        huds.Add(hud);

        return hud;
    }

    public void RemoveHUD(ThingHUD hud)
    {
        // A HUD disposed anywhere but here would stay in huds and keep being updated.
        hud.Dispose();
        huds.Remove(hud);
    }

    private void UpdateHUD()
    {
        // CheckShow decides, per frame and per HUD, whether it is shown and updated or hidden.
        foreach (ThingHUD hud in huds)
        {
            if (hud.CheckShow())
            {
                hud.Show();
                hud.Update();
            }
            else
            {
                hud.Hide();
            }
        }
    }

    private void RenderShowListType(int index, GObject obj)
    {
        // Item renderer for the tab list; the index maps straight into ListTypes.
        var button = (GButton)obj;

        string name = ListTypes[index];
        button.title = name;
    }



    public void ShowThingInfo(Thing t = null, AreaBase a = null)
    {
        if(UIInfo == null)
        {
            return;
        }

        // With neither argument it only releases the camera lock and clears the panel. Otherwise
        // it cancels the current menu selection first, then shows the thing or area.
        if(t == null && a == null )
        {
            if (MapCamera.Instance != null)
                MapCamera.Instance.LockAtThing();

            if(PanelThingInfo != null)
                PanelThingInfo.ShowThing(null);
            return;
        }

        CancelSelect();

        PanelThingInfo.ShowThing(t, a);
    }

    public void ShowThings(List<Thing> things)
    {
        if (UIInfo == null)
        {
            return;
        }

        // Multi-selection counterpart of ShowThingInfo: null or empty clears, otherwise it calls
        // CancelSelect and then shows the list.
        if (things == null || things.Count == 0)
        {
            if (MapCamera.Instance != null)
                MapCamera.Instance.LockAtThing();

            if (PanelThingInfo != null)
                PanelThingInfo.ShowThing(null);
            return;
        }

        CancelSelect();

        PanelThingInfo.ShowThings(things);
    }

    void __clickSelectTopMenu(EventContext context)
    {
        GButton gobj = (GButton)context.data;

        int index = 0;
        System.Action act = null;
        // Toggles the top panel. Page 1 is the NPC panel and is refreshed before opening, and a
        // second click returns to page 0. "Test" opens the GM window with no menu and leaves the
        // page at 0.
        switch(gobj.name)
        {
            case "Npcs":
                index = 1;
                act = UpdateNpcs;
                break;

            case "Test":
                Wnd_GM.Instance.ShowGM(null);
                break;
        }

        if (UIInfo.m_TopShow.selectedIndex == index)
        {
            UIInfo.m_TopShow.selectedIndex = 0;
        }
        else
        {
            if (act != null)
            act();
            UIInfo.m_TopShow.selectedIndex = index;
        }
    }

    /// <summary>
    /// 设置主菜单上的提示
    /// </summary>
    public void SetMainBntMsg(int index, string msg = null)
    {
        // Returns without effect before init, or when the child at index is not a UI_WndBnt_Menu.
        if (UIInfo == null || UIInfo.m_MainMenu == null)
            return;

        var gobj = UIInfo.m_MainMenu.GetChildAt(index) as UI_WndBnt_Menu;
        if (gobj == null)
            return;

        gobj.tooltips = msg;
        // The message icon switches to page 1 whenever tip text is set, and back to 0 for null or
        // empty.
        gobj.m_MsgIcon.selectedIndex = string.IsNullOrEmpty(msg)?0:1;
    }

    /// <summary>
    /// Scores an NPC's alerts: +1 for any yellow and +2 for any red, so both give 3, and none or no
    /// data gives 0.
    /// </summary>
    int CheckNpcHasProblem(Npc npc)
    {
        int temp = 0;
        var infos = MsgMgr.Instance.CheckNpcMsgCount(npc);
        if (infos != null)
        {
            if (infos[(int)MsgMgr.Msg_Kind.YellowAlert] > 0)
                temp ++;
            if (infos[(int)MsgMgr.Msg_Kind.RedAlert] > 0)
                temp += 2;

        }
        return temp;
    }

    /// <summary>
    /// 刷新Npc列表
    /// </summary>
    public void UpdateNpcs()
    {
        // Skipped in teach mode and when there is no current map.
        if (GameMain.Instance.TeachMode)
        {
            return;
        }

        if (WorldMgr.Instance == null ||
            WorldMgr.Instance.curWorld == null ||
            WorldMgr.Instance.curWorld.map == null)
        {
            return;
        }

        var lists = WorldMgr.Instance.curWorld.map.Things.GetPlayerActiveNpcs();

        // The sort key is (disciple ? 900000000 : 0) - ID, compared n2 against n1, so the order is
        // descending: disciples first, and lower IDs first within each group. For example,
        // disciple 5 (899999995) comes before disciple 7 (899999993), which comes before
        // non-disciple 3 (-3).
        lists.Sort(delegate (Npc n1, Npc n2) {
            var p1 = (n2.IsDisciple ? 900000000 : 0)- n2.ID;
            var p2 = (n1.IsDisciple ? 900000000 : 0) - n1.ID;
            return p1.CompareTo(p2);
        });

        // Reuses existing heads by position and only takes one from the pool when the list is too
        // short.
        for (int i = 0; i < lists.Count; i ++)
        {
            Npc t = lists[i];
            UI_Bnt_NpcHead item = null;
            if (UIInfo.m_lisNpcs.numItems > i)
            {
                item = UIInfo.m_lisNpcs.GetChildAt(i) as UI_Bnt_NpcHead;
            }

            if(item == null)
            {
                item = UIInfo.m_lisNpcs.AddItemFromPool() as UI_Bnt_NpcHead;
            }

            UpdateNpcHead(item, t);

            // Tip page 2 marks an idle job (JobFree), 1 any other job and 0 no job. The bar shows
            // remaining work as 1 - progress, so progress 0.25 gives scale 0.75; with no progress
            // the bar is full.
            if (t.JobEngine.CurJob != null && t.JobEngine.CurJob.jobdef != null)
            {
                item.m_Tip.selectedIndex = t.JobEngine.CurJob.jobdef.Name == "JobFree" ? 2 : 1;
                item.m_n11.text = t.JobEngine.CurJob.GetDesc();
                var toil = t.JobEngine.CurJob.GetCurToil();
                if(toil != null && toil.Progress > 0)
                {
                    item.m_TipP.scaleX = 1 - toil.Progress;
                }else
                {
                    item.m_TipP.scaleX = 1;
                }
            }
            else
            {
                item.m_Tip.selectedIndex = 0;
            }

            // Heads are reused on every refresh, so old handlers are cleared first; otherwise each
            // refresh would stack another handler, each capturing whichever NPC was in that slot.
            item.onClick.Clear();
            item.onRightClick.Clear();
            item.SetTooltip(GetNpcHeadTip, t);

            item.onClick.Add(() =>
            {
                // Holding left Ctrl tries SelectNpc first. If Ctrl is up or that call returns
                // false, clicking the already selected NPC recentres the camera on it; clicking
                // any other NPC selects it.
                if (!Input.GetKey(KeyCode.LeftControl) || !UILogicMode_Select.Instance.SelectNpc(t))
                {
                    if (UILogicMode_Select.Instance.CurSelectThing == t)
                    {
                        MapCamera.Instance.LockAtThing();
                        MapCamera.Instance.LookKey(t.Key);
                    }
                    else
                        UILogicMode_Select.Instance.SelectThing(t);
                }
            });

            // Right click selects the NPC and locks the camera onto it.
            item.onRightClick.Add(() =>
            {
                UILogicMode_Select.Instance.SelectThing(t);
                MapCamera.Instance.LockAtThing(t);
            });

            int tip = MessageMgr.Instance.GetNpcTipsShow(t);
            item.m_MsgInfo.selectedIndex = tip;
        }

        // Heads beyond the NPC count go back to the pool, removed from the end so the remaining
        // indices stay valid.
        if (UIInfo.m_lisNpcs.numItems > lists.Count)
        {
            for (int i = UIInfo.m_lisNpcs.numChildren - 1; i >= lists.Count; i--)
            {
                UIInfo.m_lisNpcs.RemoveChildToPoolAt(i);
            }
        }
    }

    /// <summary>
    /// Fills the parts of a head button that come from the NPC alone; static, so it needs no window
    /// instance.
    /// </summary>
    public static void UpdateNpcHead(UI_Bnt_NpcHead item, Npc npc)
    {
        item.title = npc.Name;
        item.m_Sex.selectedIndex = npc.Sex == g_emNpcSex.Male ? 0 : 1;

        // The health bar value is HealthValue times 100.
        item.m_n9.value = npc.HealthValue * 100;
        
        // m_Nei page 1 is used for disciples and for NPCs with the WorkBroken flag; only then are
        // the plus icon and ling bar updated.
        item.m_Nei.selectedIndex = npc.Rank == g_emNpcRank.Disciple || npc.HasSpecialFlag(g_emNpcSpecailFlag.WorkBroken) ? 1:0;
        item.m_TipP.scaleX = 0;
        if (item.m_Nei.selectedIndex == 1)
        {
            item.m_plus.visible = npc.PropertyMgr.Practice.TreeActived;

            if(npc.MaxLing > 0)
            {
                // The ling bar is LingV / MaxLing clamped to 0..1, so 30 of 120 gives 0.25; a
                // MaxLing of 0 or less shows an empty bar instead of dividing.
                item.m_ling.scaleX = Mathf.Clamp(npc.LingV / (float)npc.MaxLing, 0, 1);
            }else
            {
                item.m_ling.scaleX = 0;
            }            
        }

        item.m_Mood.value = npc.PropertyMgr.MoodData.RealMoodValue;
        item.m_Vistor.selectedIndex = npc.IsVistor ? 1 : 0;
    }

    /// <summary>
    /// Builds a head's tooltip on hover. Reading it also adds a hot point for player NPCs and marks
    /// all of the NPC's MsgMgr messages as looked at.
    /// </summary>
    private string GetNpcHeadTip(GObject gobj, object obj)
    {
        string tipstr = null;
        Npc npc = obj as Npc;

        if (npc.IsPlayerThing)
        {
            NpcMgr.Instance.AddNpcHotPoint(npc.ID, 1);
        }

        // Non-disciples get the shorter format. Food and water are capped at 100 for display.
        if (npc.Rank != g_emNpcRank.Disciple)
        {
            tipstr = string.Format(TFMgr.Get("{0}{6}\n健康:{1:P0}\n饥饿:{2:N0}\n口渴:{3:N0}\n精力:{4:N0}\n情绪:{5:N0}"),
                        npc.GetName(),
                        npc.PropertyMgr.BodyData.HealthValue,
                        Mathf.Min(100, npc.Needs.GetNeedValue(g_emNeedType.Food)),
                        Mathf.Min(100, npc.Needs.GetNeedValue(g_emNeedType.Water)),
                        npc.Needs.GetNeedValue(g_emNeedType.Rest),
                        npc.PropertyMgr.MoodData.RealMoodValue,

                        npc.IsVistor ? TFMgr.Get("(访客)") : string.Empty
                        );
        }
        else
        {
            // Disciples with MapExploring show only a fixed status line and skip the mood and
            // message sections.
            if(npc.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring))
            {
                return TFMgr.Get("历练中");
            }

            tipstr = string.Format(TFMgr.Get("{0}[{7}]\n灵气:{8:N0}\n健康:{1:P0}\n心境:{6:N0}\n饥饿:{2:N0}\n口渴:{3:N0}\n精力:{4:N0}\n情绪:{5:N0}"),
                         npc.GetName(),
                         npc.PropertyMgr.BodyData.HealthValue,
                        Mathf.Min(100, npc.Needs.GetNeedValue(g_emNeedType.Food)),
                        Mathf.Min(100, npc.Needs.GetNeedValue(g_emNeedType.Water)),
                        npc.Needs.GetNeedValue(g_emNeedType.Rest),
                        npc.PropertyMgr.MoodData.RealMoodValue,
                        npc.Needs.GetNeedValue(g_emNeedType.MindState),
                        GameDefine.GongStageLevelTxt[npc.PropertyMgr.Practice.GongStateLevel],
                        npc.LingV,
                        npc.IsVistor ? TFMgr.Get("(访客)") : string.Empty
                        );
        }

        // Each mood entry at -10 or lower is appended in red, with the heading added once before
        // the first one.
        bool hasbad = false;
        foreach (var item in npc.PropertyMgr.MoodData.MoodValueTol)
        {
            if(item.Value <= -10)
            {
                if(!hasbad)
                {
                    hasbad = true;
                    tipstr += TFMgr.Get("\n重要情绪:");
                }
                var md = NpcMgr.Instance.GetMoodDef(item.Key);
                tipstr += string.Format("\n[color=#651919][{0}]</color>", md.DisplayName);
            }
        }

        // Pending MessageMgr tips for the NPC are appended after a blank line.
        int tip = MessageMgr.Instance.GetNpcTipsShow(npc);
        if(tip != 0)
        {
            tipstr = tipstr + "\n\n" + MessageMgr.Instance.GetNpcMsgs(npc);
        }
        MsgMgr.Instance.LookAllMsg(npc);
        return tipstr;
    }

    void __clickSelectMenu(EventContext context)
    {
        // Resets the stuff page first. System opens the popup. A different button closes the
        // previous panel and opens its own. The same button again closes its panel and returns
        // UILogicMgr to Select mode.
        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;

        GButton gobj = (GButton)context.data;
        if (gobj.name == "System")
        {
            ShowMainMenu();
        }
        else if (curmainname != gobj.name)
        {
            if (!string.IsNullOrEmpty(curmainname))
            {
                DisSelect(curmainname);
            }

            UpdateMainList(gobj.name);

            curmainname = gobj.name;
        }
        else
        {
            DisSelect(gobj.name);

            curmainname = String.Empty;
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
        }
    }

    /// <summary>
    /// Base text that ChangeHeadMsg falls back to when given an empty string; BeginHeadMsg sets it,
    /// so it must come first.
    /// </summary>
    string HeadMsgBase;
    public void BeginHeadMsg(string basetxt)
    {
        UIInfo.m_HeadMsg.visible = true;
        HeadMsgBase = basetxt;
        UIInfo.m_HeadMsg.title = HeadMsgBase;
    }

    public void ChangeHeadMsg(string txt)
    {
        if(string.IsNullOrEmpty(txt))
        {
            UIInfo.m_HeadMsg.title = HeadMsgBase;
        }
        else
        {
            UIInfo.m_HeadMsg.title = txt;
        }
    }

    public void EndHeadMsg()
    {
        // Returns quietly when UIInfo or the head message is missing.
        if (UIInfo == null || UIInfo.m_HeadMsg == null)
            return;
        UIInfo.m_HeadMsg.visible = false;
    }

    public void ShowTeachPanel(string title, string desc = null)
    {
        // Shows the teach panel and replays its Update transition on every call.
        UIInfo.m_TeachPanel.visible = true;
        UIInfo.m_TeachPanel.title = title;
        UIInfo.m_TeachPanel.m_desc.text = desc;
        UIInfo.m_TeachPanel.GetTransition("Update").Play();
    }

    public void HideTeachPanel()
    {
        UIInfo.m_TeachPanel.visible = false;
    }

    void __clickSelectType(EventContext context)
    {
        // Tab click: loads that category's entries and returns to the first page.
        GButton gobj = (GButton)context.data;
        UpdateList(gobj.title);
        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;
    }

    void __clickSelectList(EventContext context)
    {
        GButton gobj = (GButton)context.data;

        // A grayed entry, which has no materials, switches to Select mode and clears the stuff
        // list instead of acting.
        if(gobj.grayed)
        {
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
            UIInfo.m_MainList.m_StuffList.RemoveChildrenToPool();
            return;
        }

        // gobj.data is the entry's index in the unfiltered data list, set in UpdateMainList, so
        // skipped entries do not shift the lookup.
        List<UIMainMenuListDef_Data> def = UILogicMgr.Instance.MainMenuListDatas[listKind][listType];
        int index = (int)gobj.data;
        var data = def[index];

        UIInfo.m_MainList.m_Stuff.selectedIndex = 0;

        // Build entries first show material choices. Area and Command parse ObjName into
        // g_emUICommandType and switch mode; Enum.Parse throws if ObjName is not a member name.
        switch (data.CMDType)
        {
            case "Build":
                UpdateStuffList(data);
                break;

            case "Area":
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Area, data, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), data.ObjName));
                break;

            case "Command":
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, data, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), data.ObjName));
                break;

        }
    }

    /// <summary>
    /// Name of the last material picked; UpdateStuffList preselects it when it appears again.
    /// </summary>
    private string LastStuff;
    private void UpdateStuffList(UIMainMenuListDef_Data data)
    {
        UIInfo.m_MainList.m_Stuff.selectedIndex = 1;

        UIInfo.m_MainList.m_StuffList.opaque = false;
        UIInfo.m_MainList.m_StuffList.RemoveChildrenToPool();

        ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);

        // Materials in the warehouse that this building can use; with QuickBuild, every material
        // of the building is listed instead.
        List<ThingDef> temp = WorldMgr.Instance.curWorld.Warehouse.FindMadeItemDefByThingDef(def, false);

        if(GameMain.Instance.QuickBuild)
            temp = ThingMgr.Instance.GetBuildingAllStuff(def.Name);

        if (temp != null && temp.Count > 0)
        {
            // Sorted by ElementKind * 10 + Rate. For example, kind 2 with rate 3 gives 23 and
            // sorts after kind 1 with rate 5 (15).
            temp.Sort((def1, def2)=> { return ((int)def1.ElementKind * 10 + def1.Rate).CompareTo((int)def2.ElementKind * 10 + def2.Rate); });

            int selectindex = 0;
            int index = 0;
            ThingDef first = null;
            foreach (var item in temp)
            {
                UI_Bnt_Stuff button = UIInfo.m_MainList.m_StuffList.AddItemFromPool() as UI_Bnt_Stuff;

                string stuffpath = item.Item.BeMaterial.NamePrefix;
                if (string.IsNullOrEmpty(stuffpath))
                {
                    stuffpath = item.ThingName;
                }

                // first is the first material, unless LastStuff matches one; that match then
                // becomes both the selected index and the default material for Build mode.
                if (index == 0)
                    first = item;

                if (LastStuff == item.Name)
                {
                    selectindex = index;
                    first = item;
                }

                button.title = item.ThingName;

                string path = string.Format("thing://{0},{1},{2}", (int)item.Type, item.Name, null);
                button.icon = path;
                var stuffcolor = item.Item.BeMaterial.ColorWhenBeMain;

                button.m_icon.color = stuffcolor;
                button.onClick.Add(__clickSelectStuffList);
                button.data = item;
                int owncount = World.Instance.Warehouse.GetItemCount(item.Name);
                // The count needed comes from this material applied to the building's
                // CostStuffCount; the count turns red when the warehouse holds fewer.
                int cost = item.Item.BeMaterial.GetCostCount(def.Building.BeMade.CostStuffCount);
                button.m_count.text = "x" + cost;
                button.m_icon.tooltips = string.Format("{1} {0} ({2})\n", item.ThingName, button.m_count.text, owncount);
                if (cost <= owncount)
                {
                    button.m_count.color = Color.white;
                }
                else
                {
                    button.m_count.color = Color.red;
                }

                button.title = item.ThingName;
                button.m_n16.RemoveChildrenToPool();
                button.m_Fouls.m_Fouls.selectedIndex = (int)item.ElementKind;
                button.m_Fouls.visible = item.ElementKind != g_emElementKind.None || item.NoElementKind > 0;

                button.m_Mode.selectedIndex = 0;
                // Extra cost items are listed under the material. Named items show name and count,
                // with mode 1 when short; tag-based items show the tag and level range. Button
                // mode 1 marks buttons that have extras.
                if (def.Building.BeMade.CostItems != null && def.Building.BeMade.CostItems.Count > 0)
                {
                    for (int i = 0; i < def.Building.BeMade.CostItems.Count; i++)
                    {
                        var need = def.Building.BeMade.CostItems[i];
                        UI_Lable_icon_text lable = button.m_n16.AddItemFromPool() as UI_Lable_icon_text;

                        if (!string.IsNullOrEmpty(need.name))
                        {
                            var needdef = ThingMgr.Instance.GetDef(g_emThingType.Item, need.name);
                            lable.title = string.Format("{0}x{1}", needdef.ThingName, need.count);

                            owncount = World.Instance.Warehouse.GetItemCount(need.name);

                            lable.m_Mode.selectedIndex = need.count <= owncount ? 0 : 1;

                            lable.icon = needdef.GetTexPath();
                            lable.m_icon.color = needdef.Color;

                            owncount = World.Instance.Warehouse.GetItemCount(need.name);
                            lable.tooltips = string.Format("{1} {0} ({2})\n", needdef.ThingName, need.count, owncount);
                        }
                        else
                        {
                            lable.icon = null;
                            lable.title = "x" + need.count;

                            lable.tooltips = string.Format("Tag:{0}({1}-{2})", need.tag, need.minlevel, need.maxlevel);
                        }
                        

                    }
                    button.m_Mode.selectedIndex = 1;
                }

                index++;
            }

            // The remembered or first material is selected, the building button's icon is redrawn
            // with it, and Build mode starts with it. With no materials, Build mode starts with
            // null.
            UIInfo.m_MainList.m_StuffList.AddSelection(selectindex, true);
            UI_bnt_building btn = UIInfo.m_MainList.m_List.GetChildAt(UIInfo.m_MainList.m_List.selectedIndex) as UI_bnt_building;
            ThingDef rst = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
            btn.icon = string.Format("thing://{0},{1},{2}", (int)rst.Type, rst.Name, first.Name);

            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, first);
        }
        else
        {
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, null);
        }
    }

    private void __clickSelectStuffList(EventContext context)
    {
        // Stores the pick in LastStuff, finds the entry through the selected list button's data
        // index, restarts Build mode with this material and updates the icon.
        UI_Bnt_Stuff button = (UI_Bnt_Stuff)context.sender;
        ThingDef stuff = (ThingDef)button.data;
        LastStuff = stuff.Name;

        List<UIMainMenuListDef_Data> def = UILogicMgr.Instance.MainMenuListDatas[listKind][listType];

        var index = UIInfo.m_MainList.m_List.selectedIndex;
        GObject ls = UIInfo.m_MainList.m_List.GetChildAt(index);
        UIMainMenuListDef_Data data = def[(int)ls.data];

        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, stuff);
        UI_bnt_building btn = UIInfo.m_MainList.m_List.GetChildAt(index) as UI_bnt_building;
        ThingDef rst = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
        btn.icon = string.Format("thing://{0},{1},{2}", (int)rst.Type, rst.Name, stuff.Name);
    }

    public string GetBaseSprPath(ThingDef stuff, string name)
    {
        // For wood materials returns name + "_Wood" when RenderPool has that texture; otherwise
        // returns name unchanged.
        if (stuff.Item.Lable == g_emItemLable.Wood)
        {
            string path = name + "_Wood";
            Texture2D tx = RenderPool.Instance.GetTexture2D(path);
            if (tx != null)
            {
                return path;
            }
        }

        return name;
    }

    /// <summary>
    /// Rebuilds the shortage row from m_mapItemsAtGround. An item is listed when slot 1 exceeds
    /// slot 0 and is shown as minus the difference, so 5 and 8 give "-3". Water items are skipped.
    /// </summary>
    private void UpdateNeed()
    {
        // index counts shown icons starting from -1, so after the loop index + 1 is the number
        // shown; children past that go back to the pool, and when none are shown, all are removed.
        int index = -1;
        var list = UIInfo.m_ResNeed.m_n77;
        foreach (var res in World.Instance.Warehouse.m_mapItemsAtGround)
        {
            if (res.Value[1] > res.Value[0])
            {
                ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, res.Key);
                //水不做提示
                if(def.Item.IsWater > 0)
                {
                    continue;
                }
                index++;

                UI_bnt_resneed icon;
                // Existing icons are reused by position; new ones come from the pool only past the
                // current child count.
                if (list.numChildren <= index && def.Name != "Item_Water")
                {
                    icon = list.AddItemFromPool() as UI_bnt_resneed;
                }
                else
                {
                    icon = list.GetChildAt(index) as UI_bnt_resneed;
                }

                icon.title = "-" + (res.Value[1] - res.Value[0]);


                icon.icon = string.Format("thing://{0},{1},{2}", (int)def.Type, def.Name, null);
                icon.m_icon.color = def.Color;
                icon.tooltips = string.Format("{0}:{1}[color=#ff0000](-{2})[/color]", def.ThingName, res.Value[(int)g_emItemStoreType.InWareHouse], res.Value[1]);

            }
        }

        if (list.numChildren > index + 1)
        {
            for (int i = list.numChildren - 1; i > index; i--)
            {
                list.RemoveChildToPoolAt(i);
            }
        }
    }

    private void SelectStuff(EventContext context)
    {
        // Opens the material picker for the building. A chosen def becomes data.Def and starts
        // Build mode; a null choice clears data.Def and shows the generic icon.
        UI_bnt_building button = context.sender as UI_bnt_building;
        int index = UIInfo.m_MainList.m_List.GetChildIndex(button);
        List<UIMainMenuListDef_Data> defs = UILogicMgr.Instance.MainMenuListDatas[listKind][listType];
        UIMainMenuListDef_Data data = defs[index];

        Wnd_SelectStuff.Instance.Select(ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName), (def) =>
        {
            if (def != null)
            {
                button.icon = def.GetTexPath();
                data.Def = def;
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Build, data, false, data.ObjName, data.Def);
            }
            else
            {
                data.Def = null;
                button.icon = "res/Sprs/ui/icon_anything";
            }
        });
    }

    private void UpdateList(string type)
    {
        // Sets listType, then fills the item list; a missing kind or type leaves the list as it
        // was.
        listType = type;
        Dictionary<string, List<UIMainMenuListDef_Data>> lists = null;
        UILogicMgr.Instance.MainMenuListDatas.TryGetValue(listKind, out lists);
        if (lists == null)
        {
            return;
        }
        List<UIMainMenuListDef_Data> go = null;
        lists.TryGetValue(listType, out go);

        if (go == null)
        {
            return;
        }
        UpdateMainList(go);
    }

    private void UpdateMainList(List<UIMainMenuListDef_Data> datas)
    {
        // Rebuilds the item list for one category. It skips entries above the school's Unlock
        // level, entries for the wrong game mode (BuildMode -1 is hidden in Build, 1 appears only
        // in Build) and buildings that are neither auto-unlocked nor in the school's unlock list.
        // QuickBuild bypasses the unlock checks.
        var lists = UIInfo.m_MainList.m_List;
        lists.RemoveChildrenToPool();

        for (int i = 0; i < datas.Count; i++)
        {
            UIMainMenuListDef_Data data = datas[i];

            if(data.Unlock > SchoolMgr.Instance.UnLockLevel && !GameMain.Instance.QuickBuild)
            {
                continue;
            }

            if (data.BuildMode == -1 && World.Instance.GameMode == g_emGameMode.Build)
            {
                continue;
            }

            if (data.BuildMode == 1 && World.Instance.GameMode != g_emGameMode.Build)
            {
                continue;
            }

            //解锁建筑过滤
            if(data.CMDType == "Build")
            {
                var bdef = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
                if (bdef.Building.AutoUnLock <= 0 && !SchoolMgr.Instance.IsBuildingInUnLockList(data.ObjName) && !GameMain.Instance.QuickBuild)
                {
                    continue;
                }
            }


            // Pooled buttons keep their old state, so each field is reset before the CMDType
            // branch fills it.
            UI_bnt_building button = lists.AddItemFromPool() as UI_bnt_building;
            button.data = i;
            button.icon = string.Empty;

            button.title = "Error";

            button.m_Need.selectedIndex = 0;
            button.grayed = false;
            button.icon = data.Def == null ? string.Empty : data.Def.GetTexPath();
            button.onRightClick.Remove(SelectStuff);
            button.tooltips = string.Empty;
            button.m_Element.m_Fouls.selectedIndex = (int)g_emElementKind.None;
            button.m_Element.visible = false;
            button.m_wegame.visible = false;

            switch (data.CMDType)
            {
                case "Build":
                    ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Building, data.ObjName);
                    button.title = def.ThingName;
                    button.m_wegame.visible = GameWatch.Instance.WG_P && !string.IsNullOrEmpty(data.ExName);
                    string tipdesc = def.Desc;
                    if (def.Building.NoFengshui <= 0 && World.Instance.Fengshui)
                    {
                        tipdesc += TFMgr.Get("\n[color=#009600]风水建筑[/color]");
                    }
                    tipdesc = tipdesc + "\n" + GameDefine.GetBeMadeTip(def.Building.BeMade);
                    // Lists the names of produced items; the first leftover-material product adds
                    // one generic line and ends the list.
                    if(def.Building.Produces != null && def.Building.Produces.Count > 0)
                    {
                        tipdesc += TFMgr.Get("\n[color=#B65704]产出:[/color]");
                        foreach (var item in def.Building.Produces)
                        {
                            ThingDef idef = ThingMgr.Instance.GetDef(g_emThingType.Item, item.ThingDef);
                            if (idef.Item.Lable != g_emItemLable.LeftoverMaterial)
                                tipdesc = tipdesc + "\n" + idef.ThingName;
                            else
                            {
                                tipdesc = tipdesc + "\n" + TFMgr.Get("角料");
                                break;
                            }
                        }
                    }

                    
                    button.tooltips = tipdesc;
                    var stuffs = WorldMgr.Instance.curWorld.Warehouse.FindMadeItemDefByThingDef(def, false);
                    // Grayed when the warehouse returns null for materials and QuickBuild is off;
                    // __clickSelectList treats grayed entries as unavailable.
                    if (stuffs == null && !GameMain.Instance.QuickBuild)
                    {
                        button.m_Need.selectedIndex = 1;
                        button.grayed = true;
                    }
                    else
                    {
                        button.m_Need.selectedIndex = 0;
                        button.grayed = false;
                    }

                    // Preview material: Item_Wood for floors and roofs, otherwise the first
                    // warehouse material, otherwise empty.
                    button.icon = string.Format("thing://{0},{1},{2}", (int)def.Type, def.Name, def.Building.IsFloor > 0 || def.Building.IsRoof > 0 ? "Item_Wood" : (stuffs != null && stuffs.Count > 0) ? stuffs[0].Name : string.Empty);
                    if (def.ElementKind != g_emElementKind.None)
                    {
                        button.m_Element.m_Fouls.selectedIndex = (int)def.ElementKind;
                    }
                    button.m_Element.visible = def.ElementKind != g_emElementKind.None || def.NoElementKind > 0;
                    break;

                case "Area":
                    button.title = data.ObjName;
                    break;

                case "Command":
                    button.title = data.ObjName;
                    break;
            }

            // Fallbacks in order: ObjName when there is no title, then Display, Icon and Desc
            // override when set.
            if (string.IsNullOrEmpty(button.title))
                button.title = data.ObjName;

            if (!string.IsNullOrEmpty(data.Display))
            {
                button.title = data.Display;
            }

            if (!string.IsNullOrEmpty(data.Icon))
            {
                button.icon = data.Icon;
            }

            if (!string.IsNullOrEmpty(data.Desc))
            {
                button.tooltips = data.Desc;
            }
        }
    }

    public void DisSelect(string name = null)
    {
        // With no name it uses curmainname. The four named panels only hide their windows, and
        // Works stays open in teach mode. Any other name empties the tabs and list and resets
        // listType, listKind and the page. Every path clears the main-menu selection and
        // curmainname.
        if (string.IsNullOrEmpty(name))
        {
            name = curmainname;
        }

        if (name == "Works")
        {
            if (Wnd_NpcWork.Instance.isShowing && !GameMain.Instance.TeachMode)
                Wnd_NpcWork.Instance.Hide();
        }
        else if (name == "School")
        {
            if (Wnd_School.Instance.isShowing)
                Wnd_School.Instance.Hide();
        }
        else if (name == "World")
        {
            if (Wnd_World.Instance.isShowing)
                Wnd_World.Instance.Hide();
        }
        else if (name == "Help")
        {
            if (Wnd_Help.Instance.isShowing)
                Wnd_Help.Instance.Hide();
        }
        else
        {
            UIInfo.m_MainList.m_ListType.numItems = 0;
            UIInfo.m_MainList.m_List.numItems = 0;
            ListTypes.Clear();
            listType = null;
            listKind = null;
            UIInfo.m_MainList.m_Mode.SetSelectedPage("None");
        }

        UIInfo.m_MainMenu.selectedIndex = -1;

        curmainname = String.Empty;
    }

    private void UpdateMainList(string name)
    {
        // Named panels open their windows. Any other name is treated as a listKind: tabs are
        // filtered by unlock (or QuickBuild), the page switches to ObjSelectWithType, and the
        // first tab's entries are loaded.
        if (String.IsNullOrEmpty(name))
        {
            return;
        }

        if (name == "Works")
        {
            Wnd_NpcWork.Instance.ShowOrUpdate();
        }
        else if (name == "School")
        {
            Wnd_School.Instance.ShowOrUpdate();
        }
        else if (name == "World")
        {
            Wnd_World.Instance.ShowOrUpdate();
        }
        else if (name == "Help")
        {
            Wnd_Help.Instance.ShowOrUpdate();
        }
        else
        {
            listKind = name;

            UIInfo.m_MainList.m_ListType.numItems = 0;
            UIInfo.m_MainList.m_List.numItems = 0;

            Dictionary<string, List<UIMainMenuListDef_Data>> lists = null;
            UILogicMgr.Instance.MainMenuListDatas.TryGetValue(listKind, out lists);
            if (lists == null)
            {
                return;
            }

            ListTypes.Clear();
            foreach (string key in lists.Keys)
            {
                //检查是否解锁
                if (GameMain.Instance.QuickBuild || UILogicMgr.Instance.CheckBuildKindUnlock(listKind, key))
                    ListTypes.Add(key);

            }

            UIInfo.m_MainList.m_Mode.SetSelectedPage("ObjSelectWithType");


            UIInfo.m_MainList.m_ListType.numItems = ListTypes.Count;
            // Precondition: at least one tab passes the unlock check, since ListTypes[0] is read.
            UpdateList(ListTypes[0]);
            UIInfo.m_MainList.m_ListType.ResizeToFit(ListTypes.Count, 4);
        }
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // On show, the command bar, weather icons, resource tree and tutorial tasks are refreshed
        // in that order.
        UpdateCMDS();
        UpdateWeathers();
        ResTree.Init();
        ResTree.OnShow();

        UpdateTask(null, null);
    }

    void UpdateTask(Thing t, object[] objs)
    {
        // Tutorial tasks appear only for NewBee worlds below teach level 3. Level lv lists task
        // keys strictly between lv*10 and lv*10+10, so lv 1 shows keys 11 to 19, under the title
        // TaskTitle[lv].
        if (!World.Instance.NewBee)
        {
            UIInfo.m_n94.visible = false;
            return;
        }

        UIInfo.m_task.RemoveChildrenToPool();

        int lv = TeachMgr.Instance.GetLevel();
        if(lv >= 3)
        {
            UIInfo.m_n94.visible = false;
            return;
        }
        UIInfo.m_n94.visible = true;

        UIInfo.m_n98.text = TaskTitle[lv];

        foreach (var item in TeachMgr.Instance.Tasks)
        {
            if (item.Key >= lv * 10 + 10 || item.Key <= lv * 10)
                continue;

            var index = UIInfo.m_task.AddItemFromPool() as UI_TaskItem;
            index.text = item.Value[0];
            index.tooltips = item.Value[1];
            // Mode 1 marks a completed task.
            index.m_Mode.selectedIndex = TeachMgr.Instance.CheckTask(item.Key) ? 1 : 0;
        }
    }

    /// <summary>
    /// One title per teach level 0..2, matching the lv &lt; 3 check.
    /// </summary>
    string[] TaskTitle = new string[] {
        TFMgr.Get("生存目标"), TFMgr.Get("门派建设"), TFMgr.Get("修行进阶")
    };

    /// <summary>
    /// Refreshes the clock widgets; called from the throttled block in OnUpdate.
    /// </summary>
    void UpdateClock()
    {
        // Real-world time is shown only when the ShowTime setting is above 0.
        if(GlobleDataMgr.Instance.GetInt("ShowTime") > 0)
        {
            UIInfo.m_n100.text = DateTime.Now.ToString("HH:mm");
        }
        else
        {
            UIInfo.m_n100.text = null;
        }

        // The season page is GetSeason() - 1. During the first 30% of a season the new icon fades
        // in: progress 0.15 gives alpha 0.5 for it and 0.5 for the background.
        UIInfo.m_sesson.m_sesson.selectedIndex = (int)World.Instance.Weather.GetSeason() - 1;
        float progress = World.Instance.Weather.GetSeasonV();
        if (progress < 0.3f)
        {
            float alpha = progress / 0.3f;
            UIInfo.m_sesson.m_sesson_2.alpha =alpha;
            UIInfo.m_sesson.m_sessonbg.alpha = 1 - alpha;
        }
        else
        {
            UIInfo.m_sesson.m_sesson_2.alpha = 1;
            UIInfo.m_sesson.m_sessonbg.alpha = 0;
        }

        UIInfo.m_n90.text = string.Format("{0:N0}℃", World.Instance.map.GetGlobleTemperature());

        // The day shown is DayCount + 1, and minutes come from the fractional hour, so DayHour
        // 13.75 shows 13:45.
        int hour = Mathf.FloorToInt(World.Instance.DayHour);
        UIInfo.m_n43.text = string.Format(TFMgr.Get("第{0}天 {1:D2}:{2:D2} {3}"), World.Instance.DayCount + 1, hour, (int)((World.Instance.DayHour - hour) * 60), 
            GameDefine.TimePlanTxt[SchoolMgr.Instance.GetTimePlanning()]);
        UIInfo.m_n99.text = String.Format(TFMgr.Get("天苍{0}年"), World.Instance.YearCount + 246);

        // Clock strip: from hour 3 to 24, x runs from -16 to -600 (hour 13.5 gives -308); from
        // hour 0 to 3 it runs from -600 to -685 (hour 1.5 gives -642.5).
        var time = World.Instance.DayHour;
        if (time > 3 && time <= 24)
            UIInfo.m_Clock.m_n47.m_n47.x = Mathf.Lerp(-16.0f, -600, (time - 3) / 21.0f);
        else
            UIInfo.m_Clock.m_n47.m_n47.x = Mathf.Lerp(-600, -685.0f, time / 3.0f);

        // Light below 30 picks clock mode 0, otherwise mode 1.
        if (World.Instance.Weather.GetLight() < 30)
        {
            UIInfo.m_Clock.m_ms.m_Mode.selectedIndex = 0;
        }
        else
        {
            UIInfo.m_Clock.m_ms.m_Mode.selectedIndex = 1;
        }
    }

    private void UpdateWeathers()
    {
        // Rebuilds the weather icons from scratch, skipping weathers whose definition has no icon.
        UIInfo.m_weathers.RemoveChildrenToPool();

        foreach (var w in World.Instance.Weather.Weathers)
        {
            WeatherDef weatherdef = GameEventMgr.Instance.GeWeatherDef(w.Name);
            if(string.IsNullOrEmpty(weatherdef.Icon))
            {
                continue;
            }

            UI_Com_Weather item = UIInfo.m_weathers.AddItemFromPool() as UI_Com_Weather;
            item.SetTooltip(GetWeatherTip, w);
            item.tooltips = weatherdef.DisplayName;
            item.icon = weatherdef.Icon;
        }
    }

    private string GetWeatherTip(GObject gobj, object obj)
    {
        // Remaining time is EndTime minus the world's total seconds, formatted by
        // GameDefine.Time2String.
        var w = obj as WeatherMapData.WeatherData;
        WeatherDef weatherdef = GameEventMgr.Instance.GeWeatherDef(w.Name);

        return string.Format(TFMgr.Get("{0}\n剩余：{1}"), weatherdef.DisplayName, GameDefine.Time2String(w.EndTime - World.Instance.TolSecond));
    }

    public void InitResTree()
    {
        // Re-initialises the resource tree without the OnShow step.
        ResTree.Init();
    }

    /// <summary>
    /// Throttle state for OnUpdate: the real time and the world frame of the last refresh.
    /// </summary>
    float lastSecond = 0;
    int lastFrame = 0;

    protected override void OnUpdate()
    {
        // The Fengshui button appears only outside teach mode and when at least one FengShui
        // building exists; its page and tooltip follow the school's Fengshui level.
        UIInfo.m_guanxing.visible = !GameMain.Instance.TeachMode && World.Instance.Warehouse.GetBuildingCount("FengShui") > 0;
        if (UIInfo.m_guanxing.visible)
        {
            UIInfo.m_guanxing.m_Fs.selectedIndex = (int)SchoolMgr.Instance.FengShui;
            UIInfo.m_guanxing.tooltips = string.Format(TFMgr.Get("门派风水：{0}"), GameDefine.SchoolFengshuiTxts[SchoolMgr.Instance.FengShui]);
        }

        // NPC heads and the clock refresh at most once per 0.05 s of real time (about 20 times a
        // second), and only when the world frame count has advanced since the last refresh.
        if (Time.realtimeSinceStartup - lastSecond > 0.05f)
        {
            lastSecond = Time.realtimeSinceStartup;

            if (lastFrame < World.Instance.FrameCount)
            {
                lastFrame = World.Instance.FrameCount;

                UpdateNpcs();
                UpdateClock();
            }
        }

        
        // Per-frame work follows: HUDs, hovered tile, pending shortage rebuild, resource tree, the
        // minimap when visible, and the thing panel.
        UpdateHUD();
        UpdateGridInfo();

        if (WillUpdateNeed)
        {
            UpdateNeed();
            WillUpdateNeed = false;
        }

        if (ResTree != null)
        {
            ResTree.OnUpdate(Time.deltaTime);
        }

        if(MiniMap != null && UIInfo.m_n102.visible)
        {
            MiniMap.OnUpdate(Time.deltaTime);
        }

        // Speed buttons take input only while syspause is 0 or less.
        UIInfo.m_gameplay.touchable = MainManager.Instance.syspause <= 0;

        PanelThingInfo.OnUpdate(Time.deltaTime);

        UIInfo.m_saving.visible = GameWatch.Instance.Saving;

        base.OnUpdate();
    }

    /// <summary>
    /// Grid key last described; UpdateGridInfo returns at once while the mouse stays on it.
    /// </summary>
    private int lastkey = 0;
    private void UpdateGridInfo()
    {
        if (UI_WorldLayer.Instance == null)
            return;
        var key = UI_WorldLayer.Instance.MouseGridKey;

        if (lastkey == key)
            return;

        lastkey = key;

        var map = WorldMgr.Instance.curWorld.map;
        // Invalid keys and tiles in darkness both show the unexplored text.
        if(GridMgr.Inst.KeyVaild(key))
        {
            if (!map.IsInDark(key))
            {
                float temprature = map.GetTemperature(key);
                string terrainname = map.Terrain.GetTerrainName(key);
                var td = map.Terrain.GetTerrain(key);
                // Lines: terrain name with ice and detail tags, fertility, beauty, light, then
                // temperature band with the room tag and degrees. The ice tag is added for water
                // tiles with snow of 200 or more.
                UIInfo.m_n32.text = string.Format("{0}{8}{6}\n{1}\n{2}\n{4}\n{3}{5}({7:f1}℃)",
                                map.Terrain.GetTerrainName(key,false),
                                GameDefine.GetValueByMap(GameDefine.FertilityDesc, map.GetFertility(key)),
                                GameDefine.GetValueByMap(GameDefine.BeautyDesc, map.GetBeauty(key)),
                                GameDefine.GetValueByMap(GameDefine.TemperatureDesc, temprature),
                                GameDefine.GetValueByMap(GameDefine.LightDesc, map.GetLight(key)),
                                AreaMgr.Instance.CheckArea(key, "Room") != null ? TFMgr.Get("(室)") : string.Empty,
                                string.IsNullOrEmpty(terrainname) ? string.Empty : "(" + terrainname + ")",
                                temprature,
                                
                                (td.IsWater && map.Snow.GetSnow(key) >= 200) ? TFMgr.Get("(冰)"):string.Empty
                                );
            }
            else
            {
                UIInfo.m_n32.text = TFMgr.Get("未探索");
            }
        }
        else
        {
            UIInfo.m_n32.text = TFMgr.Get("未探索");
        }

        // Element bars take proportions 1..Length-2 into E0 onward, so a length of 7 fills E0 to
        // E4; Build mode also shows the tile's ling value. These update only when the hovered tile
        // changes.
        if (openFengshui && GridMgr.Inst.KeyVaild(key)) //显示灵气
        {
            var porops = map.GetElementProportion(key);
            for (int i = 1; i < porops.Length - 1; i ++)
            {
                UIInfo.m_ElementShow.GetChild("E"+ (i-1)).asProgress.value = porops[i] * 100;
            }
            if (GameWatch.Instance.Mode == g_emGameMode.Build)
            {
                UIInfo.m_ElementShow.m_n101.visible = true;
                UIInfo.m_ElementShow.m_n101.text = String.Format(TFMgr.Get("灵气:{0}"), GameUlt.GetPlusFlagString(map.GetLing(key), 0, 100));
            }
            

        }
    }

    private void UpdateMsg()
    {

    }


    /// <summary>
    /// Strip items by key, so a new message with the same key replaces the old item rather than
    /// adding a second one.
    /// </summary>
    Dictionary<string, GObject> MsgPool = new Dictionary<string, GObject>();

    public void AddMsg(MsgMgr.MsgData data)
    {
        if (UIInfo == null)
            return;

        MsgMgr.MsgDef def = MsgMgr.Instance.GetMsgDef(data.id);
        // The key is tid followed by the def's Type, so tid 12 with type 3 gives "123".
        string key = data.tid + "" + def.Type;
        if (MsgPool.ContainsKey(key))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[key]);
            MsgPool.Remove(key);
        }

        UI_Button_GlobleMsg item = UIInfo.m_msg.AddItemFromPool() as UI_Button_GlobleMsg;
        string desc = data.GetDesc();
        item.tooltips = data.GetDesc(true);
        item.data = data;
        item.title = desc;


        // data2 starts at 30; UpdateMsg later stores the level time there.
        item.data2 = 30f;
        // Kind 1 splits by AutoRemove: auto-removed messages stay 1 and others become 2.
        int kind = def.Kind;
        if (kind == 1)
        {
            kind = def.AutoRemove ? 1 : 2;
        }
        item.m_n6.m_Kind.selectedIndex = kind;
        // Messages tied to a thing (tid > 0) play the enter transition; others play enter2.
        if(data.tid > 0)
        {
            item.GetTransition("enter").Play();
           
        }else
        {
            item.GetTransition("enter2").Play();
        }

        MsgPool[key] = item;
        // Scrolls to the newest item at the end of the strip.
        if(UIInfo.m_msg.numItems  > 0)
            UIInfo.m_msg.ScrollToView(UIInfo.m_msg.numItems - 1);

    }

    public void AddMsg(MessageMgr.MessageData data)
    {
        if (UIInfo == null)
            return;

        MessageMgr.MessageAttribute def = MessageMgr.Instance.GetMessageAttribute(data._AttributID);
        string thingsid = string.Empty;
        foreach (int id in data._ThingID)
        {
            thingsid += id;
        }

        // The key is the attribute ID followed by every thing ID, so attribute 7 with things 12
        // and 3 gives "7123"; RemoveMsg builds the same key to find the item.
        string key = data._AttributID + thingsid;
        if (MsgPool.ContainsKey(key))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[key]);
            MsgPool.Remove(key);
        }

        UI_MessageItem item = UIInfo.m_msg.AddItemFromPool() as UI_MessageItem;
        string desc = data.GetDesc(string.Empty, true);
        item.tooltips = data.GetDesc(string.Empty, true);
        item.data = data;

        item.m_n6.text = desc;
        item.data2 = 30f;
        item.data3 = 0;

        MsgPool[key] = item;
        if (UIInfo.m_msg.numItems > 0)
            UIInfo.m_msg.ScrollToView(UIInfo.m_msg.numItems - 1);
    }

    public void RemoveMsg(MessageMgr.MessageData data)
    {
        MessageMgr.MessageAttribute def = MessageMgr.Instance.GetMessageAttribute(data._AttributID);
        string thingsid = string.Empty;
        foreach (int item in data._ThingID)
        {
            thingsid += item;
        }

        // Rebuilds AddMsg's key so the matching strip item goes back to the pool; an unknown key
        // does nothing.
        string key = data._AttributID + thingsid;
        if (MsgPool.ContainsKey(key))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[key]);
            MsgPool.Remove(key);
        }
    }

    public void RemoveMsg(MsgMgr.MsgData data)
    {
        MsgMgr.MsgDef def = MsgMgr.Instance.GetMsgDef(data.id);
        // Same key as the MsgMgr AddMsg overload; an unknown key does nothing.
        string key = data.tid + "" + def.Type;
        if (MsgPool.ContainsKey(key))
        {
            UIInfo.m_msg.RemoveChildToPool(MsgPool[key]);
            MsgPool.Remove(key);
        }
    }

    public void UpdateMsg(MsgMgr.MsgData data)
    {

        MsgMgr.MsgDef def = MsgMgr.Instance.GetMsgDef(data.id);
        string key = data.tid + "" + def.Type;
        // For an existing item, both enter transitions are stopped at their end, enter replays,
        // data2 is set to Time.timeSinceLevelLoad and the strip scrolls. Otherwise the message is
        // added as new.
        if (MsgPool.ContainsKey(key))
        {
            (MsgPool[key] as UI_Button_GlobleMsg).GetTransition("enter2").Stop(true, true);
            (MsgPool[key] as UI_Button_GlobleMsg).GetTransition("enter").Stop(true, true);

            (MsgPool[key] as UI_Button_GlobleMsg).GetTransition("enter").Play();

            MsgPool[key].data2 = Time.timeSinceLevelLoad;

            if (UIInfo.m_msg.numItems > 0)
                UIInfo.m_msg.ScrollToView(UIInfo.m_msg.numItems - 1);
        }
        else
        {
            AddMsg(data);
        }


    }

    public void UpdateCMDS()
    {
        // Command bar from Commands/Main. Mode filtering hides entries the same way UpdateMainList
        // does, but locked entries stay visible and disabled.
        var cmds = UILogicMgr.Instance.MainMenuListDatas["Commands"]["Main"];

        UIInfo.m_cmds.RemoveChildrenToPool();
        foreach (var data in cmds)
        {
            if (data.BuildMode == -1 && World.Instance.GameMode == g_emGameMode.Build)
            {
                continue;
            }

            if (data.BuildMode == 1 && World.Instance.GameMode != g_emGameMode.Build)
            {
                continue;
            }

            UI_cmd_icon icon = UIInfo.m_cmds.AddItemFromPool() as UI_cmd_icon;
            if (data.Unlock > SchoolMgr.Instance.UnLockLevel && !GameMain.Instance.QuickBuild)
            {
                icon.enabled = false;
            }
            else
            {
                icon.enabled = true;
            }
            
            icon.title = data.Display;
            icon.tooltips = data.Desc;
            icon.icon = data.Icon;
            // Each click parses ObjName into g_emUICommandType and enters Command mode.
            icon.onClick.Add(() =>
            {
                UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, data, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), data.ObjName));
            });
        }


    }

    public void SelectCMD(string name)
    {
        // Enters Command mode for the Commands/Main entry whose ObjName equals name; when nothing
        // matches, nothing happens.
        var cmds = UILogicMgr.Instance.MainMenuListDatas["Commands"]["Main"];
        UIMainMenuListDef_Data tem = cmds.Find((d) => {
            return d.ObjName == name;
        });

        if (tem != null)
        {
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Command, tem, false, (g_emUICommandType)Enum.Parse(typeof(g_emUICommandType), tem.ObjName));
        }
    }
}
