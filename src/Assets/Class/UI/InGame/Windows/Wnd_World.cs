/*
 * A world map window. It places a button for each unlocked place, a clickable list of secrets, and
 * moving markers for NPCs who are out exploring, and it shows detail popups for a place or for an
 * exploring NPC. OnInit builds the fixed parts once. Each OnShowUpdate rebuilds places and
 * secrets, subscribes to update events and pauses the game. OnUpdate redraws the NPC markers at
 * most once per world frame, reusing hidden markers from a queue. OnHide unsubscribes and resumes
 * play. The place popup and the NPC popup hide each other, so at most one of them is visible.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using XiaWorld;
using XiaWorld.UI;
using XiaWorld.UI.InGame;

public class Wnd_World : Window
{
    /// <summary>
    /// Generated content pane created in OnInit; every other method reads it, so OnInit must have
    /// run first.
    /// </summary>
    private UI_WindowPlaces UIInfo;
    /// <summary>
    /// Marker for the player's own location, created once in OnInit; afterwards only its title is
    /// changed, by OnShowUpdate.
    /// </summary>
    private UI_BntPlace ourbnt;
    /// <summary>
    /// Records whether this window paused the game, so repeated OnShowUpdate calls pause only once
    /// and OnHide resumes only a pause it started.
    /// </summary>
    private bool pause;
    public static Wnd_World Instance
    {
        get { return UILogicMgr.GetWindow<Wnd_World>(); }
    }
    /// <summary>
    /// Place buttons from the last UpdatePlace; each button's data is its place key, which
    /// LocalPlace searches for.
    /// </summary>
    List<UI_BntPlace> bnts = new List<UI_BntPlace>();
    /// <summary>
    /// Hidden NPC markers kept for reuse; markers are never removed from the map, only hidden and
    /// queued here.
    /// </summary>
    Queue<UI_BntPlace_Npc> npccache=new Queue<UI_BntPlace_Npc>();
    /// <summary>
    /// NPC markers in use for the current frame; OnUpdate returns all of them to the cache before
    /// rebuilding.
    /// </summary>
    List<UI_BntPlace_Npc> npcicons = new List<UI_BntPlace_Npc>();
    public Wnd_World()
    {
    }

    protected override void OnInit()
    {
        this.UIInfo = UI_WindowPlaces.CreateInstance();

        // Clicking this element closes both detail popups.
        this.UIInfo.m_map.m_n46.onClick.Add(() =>
        {
            this.ShowPlaceInfo(null);
            this.ShowNpcInfo(null);
        });

        this.contentPane = this.UIInfo;
        this.closeButton = this.UIInfo.m_close;

        // The button's data is the exploration entry last assigned by ShowNpcInfo; after the
        // recall the panel is refreshed with updatepos false, so it stays where it is.
        this.UIInfo.m_callbacknpc.onClick.Add((EventContext context) =>
        {
            GObject btn = context.sender as GObject;
            PlacesMgr.MapExploreData data = btn.data as PlacesMgr.MapExploreData;
            PlacesMgr.Instance.CallBackNpc(data);
            this.ShowNpcInfo(data,false);
        });

        this.ourbnt = UIPackage.CreateObjectFromURL("ui://0xrxw6g7nd594g") as UI_BntPlace;
        this.UIInfo.m_map.AddChildAt(this.ourbnt, 1);
        this.ourbnt.scale= Vector2.one * 0.8f;
        // Centred on OurPlace, the same point NPC markers start from and return to in OnUpdate.
        this.ourbnt.SetXY(World.Instance.OurPlace.x- this.ourbnt.width/2, World.Instance.OurPlace.y - this.ourbnt.height / 2);

        this.ourbnt.title = TFMgr.Get("我们的位置");
        this.ourbnt.titleColor = Color.white;
        this.ourbnt.icon = "res/Sprs/map/map_tongyong01";
        this.ourbnt.m_PlaceKind.selectedIndex = 1;
        this.UIInfo.m_map.scrollPane.ScrollToView(this.ourbnt);

        // Each item's data is a place key set by UpdateSecrets; a locked place shows a message
        // instead of moving the map.
        this.UIInfo.m_miwenlist.onClickItem.Add((EventContext context)=>
        {
            GObject btn = context.data as GObject;
            string place = btn.data as string;
            PlacesMgr.PlaceData pd= PlacesMgr.Instance.GetPlaceData(place);
            if (pd.UnLock)
                LocalPlace(place);
            else
                Wnd_Message.Show(TFMgr.Get("我们不知道这个地方在哪，或许应该多转转？"), Wnd_Message.MsgBoxButtons.OK);
        });

        this.UIInfo.m_n91.onClick.Add(() =>
        {
            Wnd_Bang.Instance.ShowOrUpdate();
        });

        this.UIInfo.m_dxdf.onClick.Add(() =>
        {

        });
        this.MakeFullScreen();
    }

    /// <summary>
    /// Finds the place button by key with a linear search; if the place has no button (for example
    /// it is not unlocked) nothing happens.
    /// </summary>
    void LocalPlace(string place)
    {
        UI_BntPlace found= bnts.Find(bnt => {
            return (string)bnt.data== place;
        });
        if (found!=null)
        {
            this.UIInfo.m_map.scrollPane.ScrollToView(found,false);
            // The simulated click runs the button's own handler, which opens the popup without a
            // target; the next call reopens it anchored to the found button.
            found.FireClick(true);
            this.ShowPlaceInfo(place, found);
        }
    }

    /// <summary>
    /// Full rebuild: every old button is removed and disposed, then one new button is made per
    /// unlocked place, so buttons for places that became locked disappear.
    /// </summary>
    void UpdatePlace()
    {
        foreach (UI_BntPlace item in this.bnts)
        {
            this.UIInfo.m_map.RemoveChild(item, true);
        }
        this.bnts.Clear();

        //创建地点
        foreach (var item in PlacesMgr.Instance.Places)
        {
            if(!item.Value.UnLock)
                continue;

            var def = PlacesMgr.Instance.GetPlaceDef(item.Key);
            UI_BntPlace bnt = UIPackage.CreateObjectFromURL("ui://0xrxw6g7nd594g") as UI_BntPlace;
            // Index 1 keeps place buttons low in the child order, beneath NPC markers, which
            // GetNpcIcon appends at the end.
            this.UIInfo.m_map.AddChildAt(bnt, 1);

            string icon = def.Icon;
            if (string.IsNullOrEmpty(icon))
                icon = "res/Sprs/map/map_tongyong01";
            // The width follows the sprite when it is found; otherwise the button keeps its
            // default width.
            var sp= RenderPool.Instance.GetSprite(icon);
            if(sp!=null)
                bnt.width = sp.rect.width;
            bnt.scale = Vector2.one * def.Scale;
            // Centres the scaled button on the place location, e.g. width 100, scale 0.5, X 400
            // gives x = 400 - 25 = 375.
            bnt.SetXY(def.Location.X - bnt.width* bnt.scale.x / 2, def.Location.Y - bnt.height* bnt.scale.y / 2);
            bnt.title = def.DisplayName;
            // Dividing by the place scale keeps the title at a steady size; level 2 titles shrink
            // further, e.g. Scale 2 at level 2 gives 0.5 × 0.6 = 0.3.
            bnt.m_title.scale = Vector3.one / def.Scale * (def.Level == 2 ? 0.6f : 1);
            bnt.m_school.scale = bnt.m_school.scale / def.Scale;
            bnt.icon = icon;

            if (def.Level == 3)
                this.name = "[" + this.name + "]";
            // Maps level to a controller index from 0 to 3: level 1 gives 0, level 5 gives 3, and
            // level 0 or below gives 0.
            bnt.m_PlaceKind.selectedIndex = Mathf.Clamp(def.Level-1,0,3);
            if(def.Flipping>0)
            {
                // Mirrors the icon and shifts it right by the sprite width, so the mirrored image
                // covers the same area.
                bnt.m_icon.scaleX = -1;
                bnt.m_icon.x = sp.rect.width;
            }

            // def is declared inside the loop, so each handler opens its own place.
            bnt.onClick.Add(() =>
            {
                this.ShowPlaceInfo(def.Name);
            });
            if (item.Value.School>0)
            {
                var sd = SchoolGlobleMgr.Instance.GetSchoolData(item.Value.School);
                bnt.m_school.text = sd.Name;
            }
            else
                bnt.m_school.text= null;

            bnt.data = item.Key;
            this.bnts.Add(bnt);
        }
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        // Once a school exists, its name replaces the default title of the own-location marker.
        if (SchoolMgr.Instance.Created)
            this.ourbnt.title = SchoolMgr.Instance.Name;

        this.UpdatePlace();
        this.UpdateSecrets();
        // These registrations are paired with the RemoveEvent calls in OnHide, keeping places and
        // secrets current while the window is open.
        EventMgr.Instance.RegisterEvent(g_emEvent.SecretUpdate, this.OnSecretUpdate);
        EventMgr.Instance.RegisterEvent(g_emEvent.PlaceUpdate, this.OnPlaceUpdate);

        if (!this.pause)
        {
            MainManager.Instance.Pause(true);
            this.pause = true;
        }

        UILogicMgr.Instance.ShowMiniHelp(7, true);
    }

    /// <summary>
    /// Event arguments are ignored; any place update triggers a full rebuild.
    /// </summary>
    private void OnPlaceUpdate(Thing t, object[] objs)
    {
        this.UpdatePlace();
    }

    private void OnSecretUpdate(Thing t, object[] objs)
    {
        this.UpdateSecrets();
    }

    /// <summary>
    /// Reuses a hidden marker when one is cached, otherwise creates one and appends it to the map.
    /// The click handler is attached only at creation and reads data at click time, so a reused
    /// marker opens whichever entry it was last given.
    /// </summary>
    UI_BntPlace_Npc GetNpcIcon()
    {
        if(this.npccache.Count>0)
        {
            UI_BntPlace_Npc bnt_ = this.npccache.Dequeue();
            bnt_.visible = true;
            return bnt_;
        }

        UI_BntPlace_Npc bnt = UIPackage.CreateObjectFromURL("ui://0xrxw6g7eb9i4n") as UI_BntPlace_Npc;
        this.UIInfo.m_map.AddChildAt(bnt, this.UIInfo.m_map.numChildren);
        bnt.onClick.Add((EventContext context) =>
        {
            GObject btn = context.sender as GObject;
            PlacesMgr.MapExploreData data = btn.data as PlacesMgr.MapExploreData;
            this.ShowNpcInfo(data);
        });
        return bnt;
    }

    /// <summary>
    /// Hiding instead of removing lets GetNpcIcon reuse the marker without creating it again.
    /// </summary>
    void RemoveNpcIcon(UI_BntPlace_Npc bnt)
    {
        bnt.visible = false;
        this.npccache.Enqueue(bnt);
    }

    /// <summary>
    /// Returns all list items to the pool, then adds one per secret whose definition is not hidden;
    /// each item's data is the place key used by the list click handler in OnInit.
    /// </summary>
    void UpdateSecrets()
    {
        UIInfo.m_miwenlist.RemoveChildrenToPool();
        foreach (var sd in MapStoryMgr.Instance.lisSecrets)
        {
            var sdef = MapStoryMgr.Instance.GetSecretDef(sd.ID);
            if (sdef.Hide)
                continue;
            var obj = UIInfo.m_miwenlist.AddItemFromPool();
            UI_BntPlaceMiWen bnt = obj as UI_BntPlaceMiWen;
            var def2 = PlacesMgr.Instance.GetPlaceDef(sd.Place);
            bnt.title = sdef.Name;
            // The tooltip combines the secret's description with the display name of its place.
            bnt.tooltips = GameDefine.GetFixedStory(null, sdef.Desc, null, def2.DisplayName);
            string icon = def2.Icon;
            if (string.IsNullOrEmpty(icon))
                icon = "res/Sprs/map/map_tongyong01";
            bnt.icon = icon; bnt.data = sd.Place;
        }
    }

    /// <summary>
    /// World frame count at the last marker rebuild; while it is unchanged, OnUpdate redraws
    /// nothing.
    /// </summary>
    int lastf = 0;
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (this.lastf == World.Instance.FrameCount)
            return;
        this.lastf = World.Instance.FrameCount;

        //刷新NPC
        foreach(var bnt in npcicons)
            this.RemoveNpcIcon(bnt);
        this.npcicons.Clear();

        Vector2 src = World.Instance.OurPlace;
        Vector2 dst = Vector2.zero;
        foreach(PlacesMgr.MapExploreData data in PlacesMgr.Instance.MapExplors)
        {
            UI_BntPlace_Npc bnt=GetNpcIcon();
            this.npcicons.Add(bnt);

            var npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
            bnt.title = npc.GetName();
            PlaceDef def = PlacesMgr.Instance.GetPlaceDef(data.Place);
            dst.x = def.Location.X;
            dst.y = def.Location.Y;
            Vector2 pos = Vector2.zero;


            // Stage 0 moves from home towards the place, e.g. StageP 30 of NeedTime 120 puts the
            // marker a quarter of the way; stage 2 moves back. Stage 1 sits at the place with a
            // new random offset of up to 15 on each axis every rebuild. Any other stage leaves pos
            // at zero.
            switch (data.Stage)
            {
                case 0:
                    pos = Vector2.Lerp(src, dst, data.StageP / data.NeedTime);
                    break;
                case 1:
                    pos = dst;
                    pos += new Vector2(UnityEngine.Random.Range(-15f, 15f), UnityEngine.Random.Range(-15f, 15f));
                    break;
                case 2:
                    pos = Vector2.Lerp(dst, src, data.StageP / data.NeedTime);
                    break;
            }

            bnt.SetXY(pos.x - bnt.width / 2, pos.y - bnt.height / 2);

            // Lets this marker's click handler open this entry.
            bnt.data = data;
        }

    }

    protected override void OnHide()
    {
        EventMgr.Instance.RemoveEvent(g_emEvent.SecretUpdate, this.OnSecretUpdate);
        EventMgr.Instance.RemoveEvent(g_emEvent.PlaceUpdate, this.OnPlaceUpdate);

        // Clears the selection when the window is hidden.
        UILogicMode_Select.Instance.ClearSelect();

        if (this.pause)
        {
            this.pause = false;
            MainManager.Instance.Play(0, true);
        }
    }

    /// <summary>
    /// A null name only hides the place popup. Otherwise the NPC popup is hidden first, the place's
    /// dynamic data and definition are read, and the popup is filled and anchored to target.
    /// </summary>
    void ShowPlaceInfo(string name, GObject target=null)
    {
        if(name==null)
        {
            this.UIInfo.m_lilian.visible = false;
            return;
        }

        //处理一些冲突性的UI
        this.ShowNpcInfo(null);

        this.UIInfo.m_lilian.visible = true;

        var pd=PlacesMgr.Instance.Places[name];//动态信息
        var def = PlacesMgr.Instance.GetPlaceDef(name);//静态信息
        var lc = PlacesMgr.Instance.GetLingCost(name);
        this.UIInfo.m_name.text=def.DisplayName;
        this.UIInfo.m_desc.text=def.Desc;
        this.UIInfo.m_ling.text=lc.ToString();  

        // Handlers are cleared before ShowGoSelect is re-added, so repeated calls do not stack
        // handlers. The names "exp" and "stay" are what ShowGoSelect checks to tell the two modes
        // apart.
        this.UIInfo.m_goexp.onClick.Clear();
        this.UIInfo.m_goexp.name = "exp";
        this.UIInfo.m_goexp.grayed = !SchoolMgr.Instance.Created;
        this.UIInfo.m_goexp.tooltips = TFMgr.Get("建立门派后，派遣内门弟子前往历练");

        this.UIInfo.m_gostay.name = "stay";
        this.UIInfo.m_gostay.onClick.Clear();
        this.UIInfo.m_gostay.grayed = !SchoolMgr.Instance.Created;
        this.UIInfo.m_gostay.tooltips = TFMgr.Get("建立门派后，派遣内门弟子前往驻扎，弟子会持续历练直到28天后或者发生受伤。\n驻扎后角色需要静修，静修时间与驻扎时间有关。\n（驻扎中每隔2到4天触发一次事件且随时可以召回）");

        this.UIInfo.m_gostay.data = name;
        this.UIInfo.m_goexp.data = name;

        this.UIInfo.m_bang.visible = def.Bang > 0;

        // Exploration progress is ArrivedCount / ExploreNum capped at 1, e.g. 3 of 4 shows 75%; an
        // ExploreNum of zero or less shows 100% and avoids dividing by zero.
        if (def.ExploreNum <= 0)
            this.UIInfo.m_allunlock.text = "100%";
        else
        this.UIInfo.m_allunlock.text= String.Format("{0:P0}",Mathf.Min(1, (float)pd.ArrivedCount/ def.ExploreNum));


        // Handlers are bound only when the buttons are not grayed, that is, after a school has
        // been created.
        if (!this.UIInfo.m_goexp.grayed)
            this.UIInfo.m_goexp.onClick.Add(ShowGoSelect);
        if(!this.UIInfo.m_gostay.grayed)
            this.UIInfo.m_gostay.onClick.Add(ShowGoSelect);
        if(pd.School>0)
        {
            var sd= SchoolGlobleMgr.Instance.GetSchoolData(pd.School);
            this.UIInfo.m_school.text = string.Format("{0}({1})",sd.Name,GameDefine.PrestigeTxts[sd.Rank]);
        }
        else
            this.UIInfo.m_school.text =TFMgr.Get("无");

        // The produce section is shown when either list has entries; both lists fill the same
        // pooled list m_n79.
        if ((def.Produce !=null&&def.Produce.Count>0)|| (def.HighProduce != null && def.HighProduce.Count > 0))
        {
            this.UIInfo.m_chanchu.visible = true;
            this.UIInfo.m_n79.RemoveChildrenToPool();
            if(def.Produce !=null)
            {
                // Removes duplicate item defs within one list; because it is cleared between the
                // two lists, an item that appears in both is shown twice.
                this.AddName.Clear();
                foreach (var item in def.Produce)
                {
                    if (this.AddName.Contains(item.ThingDef))
                        continue;

                    UI_Button_iconOnly bnt = UIInfo.m_n79.AddItemFromPool() as UI_Button_iconOnly;
                    ThingDef tdd = ThingMgr.Instance.GetDef(g_emThingType.Item, item.ThingDef);
                    bnt.icon = tdd.GetTexPath(0);
                    bnt.m_icon.color = tdd.Color;
                    bnt.tooltips = tdd.ThingName+"\n" + tdd.Desc;
                    this.AddName.Add(item.ThingDef);
                }
            }
            if (def.HighProduce != null)
            {
                this.AddName.Clear();
                foreach (var item in def.HighProduce)
                {
                    if (this.AddName.Contains(item.ThingDef))
                        continue;

                    UI_Button_iconOnly bnt = UIInfo.m_n79.AddItemFromPool() as UI_Button_iconOnly;
                    ThingDef tdd = ThingMgr.Instance.GetDef(g_emThingType.Item, item.ThingDef);
                    bnt.icon = tdd.GetTexPath(0);
                    bnt.m_icon.color = tdd.Color;
                    bnt.tooltips = tdd.ThingName + "\n" + tdd.Desc;
                    this.AddName.Add(item.ThingDef);
                }
            }

      
        }
        else
            this.UIInfo.m_chanchu.visible = false;


        var pos= GRoot.inst.GetPoupPosition(this.UIInfo.m_lilian, target);
        this.UIInfo.m_lilian.xy= pos;
    }

    /// <summary>
    /// Scratch list of item def names already shown, reused by ShowPlaceInfo.
    /// </summary>
    List<string> AddName = new List<string>();

    /// <summary>
    /// Reads the place key and the mode from the clicked button, then opens NPC selection. Each
    /// chosen NPC is skipped, with a message, when a bottleneck countdown is running or the
    /// FLAG_CANTEXPLORESTAY flag is set.
    /// </summary>
    private void ShowGoSelect(EventContext context)
    {
        string name =(string)(context.sender as GObject).data;
        PlaceDef def = PlacesMgr.Instance.GetPlaceDef(name);
        bool isstay = (context.sender as GObject).name == "stay";
        Wnd_SelectNpc.Instance.Select((List<int> ids) =>
        {
           if(ids!=null && ids.Count>0)
            {
                foreach (var item in ids)
                {
                    var npc= ThingMgr.Instance.FindThingByID(item) as Npc;
                    if (npc.PropertyMgr.Practice.TouchNeck
                        && npc.PropertyMgr.Practice.CurNeck != null
                        && npc.PropertyMgr.Practice.CurNeck.NeckCountdown>0
                        &&!npc.HasSpecialFlag( g_emNpcSpecailFlag.FLAG_PRACTICEDIE))
                    {
                        Wnd_Message.Show(string.Format(TFMgr.Get("{0}的的瓶颈即将松动，暂时不宜外出历练。"), npc.GetName()),Wnd_Message.MsgBoxButtons.OK,null,true, isstay? TFMgr.Get("驻扎"): TFMgr.Get("历练"));
                        continue;
                    }

                    //静修中禁止历练
                    if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_CANTEXPLORESTAY))
                    {
                        Wnd_Message.Show(string.Format(TFMgr.Get("{0}正在静修中，不能外出历练。"), npc.GetName()), Wnd_Message.MsgBoxButtons.OK, null, true, isstay ? TFMgr.Get("驻扎") : TFMgr.Get("历练"));
                        continue;
                    }
                    // E.g. a GetCoat of 300 gives (600 + 120) / 600 = 1.2 and the command is
                    // issued at once; 840 gives exactly 3.0, still direct. Above 3 the user must
                    // confirm, and only a reply of "1" issues the command.
                    float times =( PlacesMgr.Instance.GetCoat(npc, name) * 2 + 120) / 600;//2天往返+120分钟历练
                    if (times <= 3f)
                        npc.AddCommand("GoMapExplore", new object[] { name ,isstay});
                    else
                        Wnd_Message.Show(string.Format(TFMgr.Get("此去路途遥远({2:F2}天)，确定要派遣{0}前往{1}吗？"), npc.GetName(), def.DisplayName, times),Wnd_Message.MsgBoxButtons.OkCancel,s =>
                        {
                            //Yes
                            if(s=="1")
                                npc.AddCommand("GoMapExplore", new object[] { name, isstay });
                        });
                }
            }
        }, g_emNpcRank.Disciple, 1,10, null, (npc) =>
        {
            // Leaves out NPCs that already hold a GoMapExplore command.
            return npc.CheckCommandSingle("GoMapExplore") == null;
        },
        string.Format(TFMgr.Get("前往{0}"), def.DisplayName), (npc)=> {
            // The time estimate is shown only for the experience mode; the stay mode returns null
            // and adds no extra text.
            if(!isstay)
            {
                float times = (PlacesMgr.Instance.GetCoat(npc, name) * 2 + 120) / 600;//2天往返+120分钟历练
                string extar = string.Format(TFMgr.Get("耗时：{0:N2}天\n"), times);
                if (times > 3f)
                    extar+= TFMgr.Get("[color=#B65704]耗时较长[/color]\n");
                return extar;
            }
            return null;
        });
    }

    /// <summary>
    /// A null entry only hides the NPC popup; otherwise the place popup is hidden and the remaining
    /// time is derived from the stage.
    /// </summary>
    private void ShowNpcInfo(PlacesMgr.MapExploreData data, bool updatepos=true)
    {
        if(data==null)
        {
            this.UIInfo.m_npc.visible = false;
            return;
        }

        //处理一些冲突性的UI
        this.ShowPlaceInfo(null);
        this.UIInfo.m_npc.visible = true;

        var npc = ThingMgr.Instance.FindThingByID(data.NpcID) as Npc;
        UIInfo.m_npcname.text = npc.GetName();
        float number=0;
        switch (data.Stage)
        {
            case 0:
                var def = PlacesMgr.Instance.GetPlaceDef(data.Place);
                UIInfo.m_doing.text = TFMgr.Get("前往") + def.DisplayName;
                UIInfo.m_callbacknpc.enabled = true;
                // Remaining outbound, plus the return, plus 120 on site, e.g. NeedTime 100 and
                // StageP 40 give 200 - 40 + 120 = 280.
                number = data.NeedTime *2- data.StageP+120;

                break;
            case 1:
                UIInfo.m_doing.text = data.IsStay?TFMgr.Get("驻扎中"):TFMgr.Get("历练中");
                UIInfo.m_callbacknpc.enabled = true;
                // Stay mode passes StageP as it is, and Time2String gets IsStay; experience mode
                // gives 120 - StageP plus the return trip.
                number = data.IsStay ? data.StageP: 120-data.StageP + data.NeedTime;
                break;
            case 2:
                UIInfo.m_doing.text = TFMgr.Get("返回中");
                // Recall is disabled while the NPC is already returning.
                UIInfo.m_callbacknpc.enabled = false;
                number = data.NeedTime - data.StageP;
                break;

        }
        UIInfo.m_dotime.text = GameDefine.Time2String(number, data.IsStay);

        UIInfo.m_callbacknpc.data = data;

        // The recall handler passes false so the panel does not jump after a refresh.
        if(updatepos)
        {
            var xy = GRoot.inst.GetPoupPosition(UIInfo.m_n48);
            UIInfo.m_npc.xy = xy;
        }
    }

    protected override void OnShown(params object[] objs)
    {

    }
}
