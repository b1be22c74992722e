/*
 * Draws one building on the map, either as a sprite on this object or as tiles written into
 * MapRender layers; the def's TileID decides which. Enter picks the sprite and the tile layer,
 * ChangeState recolours and rewrites tiles as the building moves through its states, and Leave
 * clears the tiles and destroys the object. Every colour change starts from maincolor, which is
 * scaled by colorfix while the building is inside a room. The fengshui overlay and the fire tint
 * replace that colour until CloseShowFengshui or ResetColor puts it back. Construction animators
 * and ruin sprites are spawned once per occupied cell and kept in lists so they can be destroyed
 * later.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;

public class BuildingView : ThingViewBase
{
    public  SpriteRenderer Spr;
    public  SpriteRenderer Door;
    public BuildingThing Building;
    public int ID;

    /// <summary>
    /// Base tint for the sprite or tiles. It comes from the def or the stuff material in Enter and
    /// ChangeState, and colour restores go back to it. White means "no tint", so SetAphla skips the
    /// tile path when it is white.
    /// </summary>
    Color maincolor = Color.white;
    Color oldcolor;
    FoW.FogOfWarUnit fogUnit;
    /// <summary>
    /// Tile layer chosen in Enter and used by every later tile write, including Leave, so it must
    /// match the layer Enter wrote to.
    /// </summary>
    g_emTileMapType layer;
	/// <summary>
	/// Sprite name last set by the two-argument ChangeSpr. RefushSpr rebuilds the material from it
	/// and does nothing while it is null, as it is after OnInit.
	/// </summary>
	string lasttexname;
	public ElementAreaShow ElementArea;

	/// <summary>
	/// One animator per cell the building occupies, created by CreateBuildAni. These objects are
	/// not parented to this view, so DestoruAni must destroy them explicitly.
	/// </summary>
	List<Animator> BuildAnis = new List<Animator>();
	List<GameObject> Ruins = new List<GameObject>();

    /// <summary>
    /// Alpha fade state. ChangeAphla sets the target and OnUpdate lerps the current value toward
    /// it. For example, with AvCur 1, AvTarget 0 and dt 0.1, the lerp factor is 0.3, so the next
    /// values are 0.7, then 0.49.
    /// </summary>
    float AvTarget;
    float AvCur;

    /// <summary>
    /// Clears the sprites and the cached texture name so that Enter and ChangeState start from an
    /// empty sprite. ChangeState only loads the def texture while Spr.sprite is null.
    /// </summary>
    protected override void OnInit(Thing t)
    {
        Building = t as BuildingThing;
        ID = t.ID;
        maincolor = Color.white;
        Spr.sprite = null;
        if (Door != null)
        {
            Door.sprite = null;
        }
        lasttexname = null;
        colorfix = 1;
    }

    /// <summary>
    /// Brightness multiplier applied to maincolor: 1 normally and 0.8 after EnterRoom.
    /// </summary>
    float colorfix = 1;
    protected override void OnUpdate(float dt)
    {
        if (Building == null)
        {
            return;
        }
        if (Building.BuildingState == g_emBuildingState.Building)
        {
            // Drives the construction animators' normalized time from the building's progress
            // every frame.
            UpdateBuildAnis(Building.BuildPercentage);
        }

        if (AvTarget != AvCur)
        {
            // SetAphla runs on every frame while current and target differ exactly.
            AvCur = Mathf.Lerp(AvCur, AvTarget, dt * 3);
            SetAphla(AvCur);
        }
    }

    public void ChangeAphla(float v)
    {
        AvTarget = v;
    }

    /// <summary>
    /// Sprites get their alpha set directly. Tiles are only touched when there is no sprite, the
    /// def has a tile and the tint isn't white. Even then only the top and roof layers of
    /// room-making buildings change; the main layer tile keeps its alpha.
    /// </summary>
    public override void SetAphla(float v)
    {
        if (Door != null && Door.sprite != null)
        {
            Color dc = Door.color;
            dc.a = v;
            Door.color = dc;
        }
        if (Spr.sprite != null)
        {
            Color sc = Spr.color;
            sc.a = v;
            Spr.color = sc;
        }
        else if (Building.def.TileID != 0 && maincolor != Color.white)
        {
            Color m = (maincolor * colorfix);
            m.a = v;
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, m);

                // The roof layer takes its colour from the building's stuff material, not from
                // maincolor.
                Color c = Building.StuffDef.Item.BeMaterial.ColorWhenBeRoof;
                c.a = v;
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingRoof, Building.Key, 0, c);
            }
        }
    }

    /// <summary>
    /// For a building moved from another thing (MoveFrom holds that thing's ID), selecting it draws
    /// a line from the source to here. Deselecting clears that line, using the same line id 995
    /// that OnPickUp also clears.
    /// </summary>
    public override void OnSelected(bool select)
    {
        if (Building.MoveFrom > 0)
        {
            if (select)
            {
                var t = ThingMgr.Instance.FindThingByID(Building.MoveFrom);
                // No line is drawn if the source is gone or AtG is false.
                if (t != null && t.AtG)
                {
                    var p1 = t.ViewPos;
                    var p2 = Building.ViewPos;
                    MapRender.Instance.LineView.SetLine(new List<Vector3>() { p1, p2 }, 995);
                }
            }
            else
            {
                MapRender.Instance.LineView.SetLine(995);
            }
        }
    }

    /// <summary>
    /// Sets every animator to the "Building" state, layer 0, at normalized time f. Defs with
    /// FillTarrain are skipped; CreateBuildAni never makes animators for them.
    /// </summary>
    public void UpdateBuildAnis(float f)
    {
        if (!string.IsNullOrEmpty(Building.def.Building.FillTarrain))
        {
            return;
        }
        foreach (var item in BuildAnis) {
			item.Play ("Building",0,f);
		}
    }

    /// <summary>
    /// Two modes. If the building has an element source, the arguments are ignored: kind comes from
    /// the building, the area sits at the building's world position and is not parented, and
    /// nothing is shown when the kind is None. Otherwise the given radius and kind are used, with
    /// the kind's colour at 0.3 alpha, and the area is parented here.
    /// </summary>
    public void ShowElementArea(float r = 0, g_emElementKind kind = g_emElementKind.None)
    {
        if (Building != null && Building.ElementSource != null)
        {
            r = Building.ElementSource.realR;
            kind = Building.ElementKind;
            if (kind == g_emElementKind.None)
            {
                return;
            }
            ElementArea = ResourceLoader.Inst.NewGameObject("ElementArea", string.Empty).GetComponent<ElementAreaShow>();
            ElementArea.transform.position = Building.Pos;
            ElementArea.Show(Building);
            return;
        }
		Color c = GameDefine.GetElementColor(kind);
		c.a = 0.3f;
        ElementArea = ResourceLoader.Inst.NewGameObject("ElementArea", string.Empty).GetComponent<ElementAreaShow>();
        ElementArea.transform.SetParent(this.transform);
        ElementArea.transform.localPosition = Vector3.zero;
		ElementArea.Show (r,c);
    }

    /// <summary>
    /// Returns the area object to ResourceLoader and drops the reference, so calling this twice is
    /// harmless.
    /// </summary>
    public void CloseElementArea()
    {
        if (ElementArea != null)
        {
            ResourceLoader.Inst.Recycle(ElementArea.gameObject);
            ElementArea = null;
        }
    }

    bool bShowFengshui = false;

    /// <summary>
    /// Only the player's buildings at Working or a later state show fengshui, and defs with
    /// NoFengshui opt out. The colour is FengshuiColors indexed by the FengShui enum value. The
    /// flag stops OnFire from overwriting the overlay and tells CloseShowFengshui there is
    /// something to undo.
    /// </summary>
    public void ShowFengshui()
    {
        if (Building.IsPlayerThing == false || Building.BuildingState < g_emBuildingState.Working)
        {
            return;
        }
        if (Building.def.Building.NoFengshui > 0)
        {
            return;
        }
        bShowFengshui = true;
        Color color = GameDefine.FengshuiColors[(int)Building.FengShui];
        if (Spr != null)
        {
            Spr.color = color;
        }
        if (Building.def.TileID != 0)
        {
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, color);
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, color);
            }
        }
        if (ViewHelper != null)
        {
            ViewHelper.ShowFengshui();
        }
    }

    /// <summary>
    /// Does nothing unless ShowFengshui set the flag. Otherwise it writes maincolor back to the
    /// sprite, the main tile layer and, for room makers, the top layer.
    /// </summary>
    public void CloseShowFengshui()
    {
        if (!bShowFengshui)
        {
            return;
        }
        bShowFengshui = false;
        Color color = maincolor;
        if (Spr != null)
        {
            Spr.color = color;
        }
        if (Building.def.TileID != 0 )
        {
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, color);
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, color);
            }
        }
       
        if (ViewHelper != null)
        {
            ViewHelper.CloseShowFengshui();
        }
    }

    /// <summary>
    /// Wood or WoodBlock stuff switches to name + "_Wood", but only when RenderPool actually has
    /// that sprite; otherwise name is returned unchanged. For example, "res/a" with wood stuff
    /// gives "res/a_Wood" if that sprite exists. An explicit stuff argument wins. A non-wood stuff
    /// argument skips the building's own stuff check entirely because of the else-if.
    /// </summary>
    public string GetBaseSprPath(string name, ThingDef stuff = null)
    {

        if (stuff != null && (stuff.Item.Lable == g_emItemLable.Wood || stuff.Item.Lable == g_emItemLable.WoodBlock))
        {
            string print = name + "_Wood";
            Sprite sprite = RenderPool.Instance.GetSprite(print);
            if (sprite != null)
            {
                return print;
            }
        }
        else if (Building != null && Building.StuffDef != null && (Building.StuffDef.Item.Lable == g_emItemLable.Wood || Building.StuffDef.Item.Lable == g_emItemLable.WoodBlock))
        {
            string print = name + "_Wood";
            Sprite sprite = RenderPool.Instance.GetSprite(print);
            if (sprite != null)
            {
                return print;
            }
        }
        return name;
    }
    
	public void SetPostion(Vector3 pos)
    {
        // Depth comes from the row and is truncated toward zero. For example, y = 10 with map Size
        // 200 gives 10 - 200 - 0.1 = -190.1, stored as -190.
        pos.z = (int)(pos.y - Building.map.Size-.1);
        float rot = 0;
        switch (Building.Dir)
        {
            case g_emThingDir.Down:
                rot = 0;
                break;
            case g_emThingDir.Up:
                rot = 180;
                break;
            case g_emThingDir.Left:
                rot = 90;
                break;
            case g_emThingDir.Right:
                rot = -90;
                break;
        }
		// RenderOffset is defined for the Down facing and rotated about Z by the facing angle
		// before it is added.
		transform.position = pos + Quaternion.Euler(0,0,rot)* Building.ColliderData.RenderOffset;
    }
		
	public void RefushSpr()
    {
        // The lit material variant is used when the building is in a room or is being driven.
        bool useLight = Building.AtRoom != null;
        if (Building.DriveMachine != null && Building.DriveMachine.Driving)
        {
            useLight = true;
        }
        if (!string.IsNullOrEmpty(lasttexname))
        {
            Spr.sharedMaterial = RenderPool.Instance.GetBuildingMat(lasttexname, Building.def.Name,Building.StuffDef!= null?Building.StuffDef.Name:null, useLight);
        }
        if (ViewHelper != null)
        {
            ViewHelper.RefushSpr();
        }
    }

	/// <summary>
	/// With fix set, the name first goes through the wood-variant lookup. The resolved name is
	/// stored so RefushSpr can rebuild the material later. The lighting here only considers AtRoom;
	/// RefushSpr also accounts for driving.
	/// </summary>
	public void ChangeSpr(string name, bool fix = true)
    {
        if (fix)
        {   
			name = GetBaseSprPath(name);
        }
		Spr.sprite = RenderPool.Instance.GetSprite(name);
        bool useLight = Building.AtRoom != null;
        Spr.sharedMaterial = RenderPool.Instance.GetBuildingMat(name, Building.def.Name, Building.StuffDef != null ? Building.StuffDef.Name : string.Empty, useLight);
        lasttexname = name;
    }

	/// <summary>
	/// Builds sprite and material from explicit stuff, def name and room flag instead of this
	/// building. It does not update lasttexname, so a later RefushSpr restores the material of the
	/// previous name.
	/// </summary>
	public void ChangeSpr(string name, ThingDef stuff,string defname, bool fix = true,bool room=false)
    {
        if (fix)
        {
            name = GetBaseSprPath(name, stuff);
        }

        Spr.sprite = RenderPool.Instance.GetSprite(name);
        Spr.sharedMaterial = RenderPool.Instance.GetBuildingMat(name, defname,stuff!=null ? stuff.Name:null, room);
    }

    /// <summary>
    /// Hiding only turns off the door sprite; non-door buildings change nothing when v is false.
    /// For doors, the roof sprite and its local offset depend on whether the door faces Right. The
    /// colour comes from the roof def's SpringFlag or from the roof stuff's roof colour. Non-doors
    /// get the same SpringFlag-based edge tile that Enter and ChangeState write.
    /// </summary>
    public void OnShowRoof(bool v)
    {
        if (!v )
        {
            Door.gameObject.SetActive(false);
        }
        else
        {
            var def = ThingMgr.Instance.GetDef(g_emThingType.Building, Building.RoofDef);
            if (Building.def.Building.IsDoor > 0)
            {
                Door.gameObject.SetActive(true);
                if (!string.IsNullOrEmpty(Building.RoofStuff))
                {
                    this.Door.color = def != null && def.Building.SpringFlag > 0 ? GameUlt.HtmlString2Color("#FF7563FF") : ThingMgr.Instance.GetDef(g_emThingType.Item, Building.RoofStuff).Item.BeMaterial.ColorWhenBeRoof;
                }
                if (Building.Dir == g_emThingDir.Right)
                {
                    Door.sprite = RenderPool.Instance.GetSprite("res/Sprs/building/building_wa1a");
                    Door.transform.localPosition = new Vector3(-0.62f, 0.7f, -1.3f);
                }
                else
                {
                    Door.sprite = RenderPool.Instance.GetSprite("res/Sprs/building/building_wa1b");
                    Door.transform.localPosition = new Vector3(-0.0f, 0.05f, -1.3f);
                }
            }
            else
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0, def != null && def.Building.SpringFlag > 0 ? -44 : -37, g_emThingDir.Down, null);
            }
        }
    }

    /// <summary>
    /// Up and Down use the base texture; Left and Right append "_Right" to the already resolved
    /// path. Passing fix false stops a second lookup. For example, wood stuff gives "a_Wood_Right",
    /// not "a_Wood_Right_Wood". A door facing Right moves to the PlantHigh sorting layer.
    /// </summary>
    public void Rot(g_emThingDir dir)
    {
        switch (dir)
        {
            case g_emThingDir.Up:
            case g_emThingDir.Down:
                ChangeSpr(Building.def.TexPath);
                break;
            case g_emThingDir.Right:
            case g_emThingDir.Left:
                ChangeSpr(GetBaseSprPath(Building.def.TexPath) + "_Right", false);
                break;
        }
        if (Building.def.Building.IsDoor > 0)
        {
            if (dir == g_emThingDir.Right)
            {
                Spr.sortingLayerName = "PlantHigh";
            }
            else
            {
                Spr.sortingLayerName = "Building";
            }
        }
    }

    /// <summary>
    /// The sprite is set up first. If the def has a tile, the sprite is then cleared and the tile
    /// layers take over.
    /// </summary>
    public void Enter()
    {
        if (!string.IsNullOrEmpty(Building.def.TexPath))
        {
            ChangeSpr(Building.def.TexPath, true);
            Rot(Building.Dir);
            if (Building.def.Color != Color.white)
            {
                Spr.color = Building.def.Color * colorfix;
            }
            Spr.transform.localScale = Vector3.one * Building.def.TexScale;
        }

        // Floor is checked after roof, so a def flagged as both uses the Floor layer.
        layer = g_emTileMapType.PlantBuilding;

        if (Building.def.Building.IsRoof > 0)
        {
            layer = g_emTileMapType.PlantBuildingRoof;
        }
        if (Building.def.Building.IsFloor > 0)
        {
            layer = g_emTileMapType.Floor;
        }

        int tilesetID = Building.def.TileID;
        maincolor = Building.def.Color;
        // Stuff that has its own building tile replaces both the def's tile and its colour, but
        // only when the def allows inheriting.
        if (tilesetID != 0 && Building.def.Building.BeMade.InheritStuffTileID != 0 && Building.StuffDef != null && Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain != 0)
        {
            tilesetID = Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain;
            maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeMain;
        }

        // Destroyed buildings get no tiles; their ruins are drawn by CreateRuins.
        if (tilesetID != 0 && Building.BuildingState != g_emBuildingState.Destroied)
        {
            Spr.sprite = null;
            MapRender.Instance.SetTileData(layer, Building.Key, 0, tilesetID, g_emThingDir.Down, null);
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, 0, tilesetID, g_emThingDir.Down, null);
                var def = ThingMgr.Instance.GetDef(g_emThingType.Building, Building.RoofDef);
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0, def != null && def.Building.SpringFlag > 0 ? -44 : -37, g_emThingDir.Down, null);
            }
            if (maincolor != Color.white)
            {
                MapRender.Instance.SetTileColor(layer, Building.Key, 0, maincolor * colorfix);
                if (Building.def.Building.CanMakeRoom > 0)
                {
                    MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, maincolor * colorfix);
                }
            }
        }
        // Floors and roofs then keep their material's floor or roof colour as maincolor for later
        // recolours. The tile coloured above still used the def or stuff colour.
        if( Building.def.Building.IsFloor>0)
        {
            maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeFloor;
        }
        if (Building.def.Building.IsRoof > 0)
        {
            maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeRoof;
        }
    }

    /// <summary>
    /// Clears this building's tiles at its LastRenderKey and resets them to white. Roofs and floors
    /// keep their main-layer tile. Animators and ruins are not children of this object, so they are
    /// destroyed separately afterwards.
    /// </summary>
    public void Leave()
    {
        if (Building.def.TileID != 0)
        {
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, Building.LastRenderKey, 0, g_emThingDir.Down, null);

                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, Building.LastRenderKey, Color.white);

                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0, 0, g_emThingDir.Down, null);
            }

            if (Building.def.Building.IsRoof == 0 && Building.def.Building.IsFloor == 0)
            {
                MapRender.Instance.SetTileData(layer, Building.Key, Building.LastRenderKey, 0, g_emThingDir.Down, null);
                MapRender.Instance.SetTileColor(layer, Building.Key, Building.LastRenderKey, Color.white);
            }

        }
        Building = null;
        ResourceLoader.Destroy(gameObject);
        DestoruAni();
        RemoveRuins();

    }

    /// <summary>
    /// With wait above 0, each animator plays "Finish" and is destroyed after wait seconds; with 0
    /// they go at once. The list is emptied either way, so a later CreateBuildAni builds fresh
    /// ones.
    /// </summary>
    public void DestoruAni(float wait = 0)
    {
        foreach (var item in BuildAnis)
        {
            if (wait>0) {
				item.Play ("Finish");
			}
            ResourceLoader.Destroy(item.gameObject,wait);
        }
        BuildAnis.Clear();
    }

    /// <summary>
    /// The fog unit is created once as a child with the def's radius. Later calls only re-enable it
    /// and set Drawed to 1. If the def has no vision radius, any existing unit is destroyed.
    /// </summary>
    public void TrunOnFogVision()
    {
        if (Building.def.VisionRadius > 0)
        {
            if (fogUnit == null)
            {
                fogUnit = ((GameObject)Instantiate(Resources.Load("FogUnit"))).GetComponent<FoW.FogOfWarUnit>();
                fogUnit.Once = true;
                fogUnit.radius = Building.def.VisionRadius; ;
                fogUnit.transform.SetParent(this.transform);
                fogUnit.transform.localPosition = Vector3.zero;
            }
            else
            {
                fogUnit.enabled = true;
                fogUnit.Drawed = 1;
            }
        }
        else if (fogUnit != null)
        {
            GameObject.Destroy(fogUnit.gameObject);
            fogUnit = null;
        }
    }

    public void TrunOffFogVision()
    {
        // The lit area is cleared from the fog before the unit is disabled. The unit is kept so
        // TrunOnFogVision can reuse it.
        if (fogUnit!=null)
        {
            FoW.FogOfWar.current.CleanLightSharp(fogUnit);
            fogUnit.enabled = false;
        }
    }

    /// <summary>
    /// When picked up, the building stops revealing fog and removes its move line if it is
    /// selected.
    /// </summary>
    protected override void OnPickUp()
    {
        TrunOffFogVision();
        if (Building.MoveFrom > 0)
        {
            if (Building.IsSelected)
            {
                MapRender.Instance.LineView.SetLine(995);
            }
        }
    }

    /// <summary>
    /// RefushSpr runs after the texture swap so the material is rebuilt with the lighting that
    /// accounts for driving.
    /// </summary>
    public void OnDriveBegin()
    {
		if (Building.def.Building.Drive != null && !string.IsNullOrEmpty (Building.def.Building.Drive.DrivingTexPath)) {
			ChangeSpr (Building.def.Building.Drive.DrivingTexPath);
		}
        RefushSpr();
    }

    public void OnDriveEnd()
    {
		if (Building.def.Building.Drive != null && !string.IsNullOrEmpty (Building.def.Building.Drive.DrivingTexPath)) {
			ChangeSpr (Building.def.TexPath);
		}
        RefushSpr();
    }

    public void OnWorkFinished(bool b)
    {
        if (this.ViewHelper != null)
        {
            ViewHelper.OnWorkFinished(b);
        }
    }

    public void OnWorkBegin()
    {
        if (!string.IsNullOrEmpty(Building.def.Building.WorkTexPath))
        {
			ChangeSpr (Building.def.Building.WorkTexPath);
		}
        if (this.ViewHelper != null)
        {
            ViewHelper.OnWorkBegin();
        }
    }

    /// <summary>
    /// Restores the def texture only if a work texture replaced it in OnWorkBegin.
    /// </summary>
    public void OnWorkEnd()
    {
        if (!string.IsNullOrEmpty(Building.def.Building.WorkTexPath))
        {
            ChangeSpr(Building.def.GetTexPath(-1));
        }       if (this.ViewHelper != null)
        {
            ViewHelper.OnWorkEnd();
        }
    }

    /// <summary>
    /// Dims to 80% and forces full alpha. For example, white becomes (0.8, 0.8, 0.8, 1).
    /// </summary>
    public void EnterRoom()
    {
        colorfix = 0.8f;
        Color color = maincolor* colorfix;
        color.a = 1;
        Spr.color = color;
    }

    public void LeaveRoom()
    {
        colorfix = 1;
        Spr.color = maincolor * colorfix;
    }

    /// <summary>
    /// Ruins are separate scene objects, so they are destroyed here and the list is emptied.
    /// </summary>
    public void RemoveRuins()
    {
        if (Ruins.Count > 0)
        {
            foreach (var item in Ruins)
            {
                Destroy(item);
            }
            Ruins.Clear();
        }
    }

    public void CreateRuins()
    {
        // One ruin is made per occupied cell. A building with no obstacle cells still gets one
        // ruin at its own key.
        var keys = Building.ColliderData.GetObstacle(Building.Key );
        if (keys.Count == 0)
        {
            keys.Add(Building.Key);
        }
        // Seeding with the building ID makes the same building pick the same ruin sprites every
        // time.
        World.SetRandomSeed(Building.ID);
        foreach (var item in keys)
        {
            GameObject pailang = (GameObject)GameObject.Instantiate(Resources.Load("BuildingRuins"));
			SpriteRenderer sprite = pailang.GetComponent<SpriteRenderer> ();
            bool iswood = false;
            if(Building.StuffDef.Item.Lable == g_emItemLable.Wood ||Building.StuffDef.Item.Lable == g_emItemLable.WoodBlock)
            {
                iswood = true;
            }
            // Wood and non-wood stuff draw their sprite index from different ranges.
            sprite.sprite =RenderPool.Instance.GetSprite( string.Format("res/Sprs/building_broken/building_posunjianzhu0{0}", World.RandomRange(iswood?5:1,iswood?8:5)));
            // Buildings destroyed by fire show the fire colour; otherwise the material's main
            // colour is used.
            if (Building.DieSource== g_emDamageSource.Fire)
            {
                sprite.color = GameDefine.FireColor;
            }
            else
            {
                sprite.color = Building.StuffDef.Item.BeMaterial.ColorWhenBeMain;
            }
            Vector3 pos = World.Instance.Key2Position( item);
            // The ruin keeps this view's depth so it sorts like the building.
            pos.z = this.transform.position.z;
			pailang.transform.position=pos;
			Ruins.Add (pailang);
        }
    }

	/// <summary>
	/// The first call creates one animator per occupied cell, 0.4 above the cell centre, with depth
	/// computed as in SetPostion but with +0.1. Later calls, such as from BuildFailed, just replay
	/// "idle" on the existing ones.
	/// </summary>
	public void CreateBuildAni()
    {
		if (!string.IsNullOrEmpty (Building.def.Building.FillTarrain)) {
			return;
		}
		if (BuildAnis.Count == 0) {
            var keys = Building.ColliderData.GetObstacle(Building.Key);
            if (keys.Count == 0)
            {
                keys.Add(Building.Key);
            }
			foreach (var item in keys) {
				GameObject BuildAni = (GameObject)GameObject.Instantiate (Resources.Load ("BuildAni"));
				Vector3 pos =World.Instance. Key2Position (item)+new Vector3(0,0.4f,0);
                pos.z = (int)(pos.y - Building.map.Size + 0.1f);
                BuildAni.transform.position = pos;
				Animator ani = BuildAni.GetComponent<Animator> ();
				BuildAnis.Add (ani);
			}
		} else {
			foreach (var item in BuildAnis) {
				item.Play ("idle");
			}
		}
	}

    public void BuildFailed()
    {
        CreateBuildAni();
    }

	/// <summary>
	/// Reapplies maincolor scaled by colorfix, undoing fire or fengshui tints.
	/// </summary>
	public void ResetColor()
    {
        if (Spr != null)
        {
            Spr.color = maincolor * colorfix;
        }
        if (Building.def.TileID > 0)
        {
            Color color = maincolor * colorfix;
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, color);

            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, color);
            }
        }
    }

    /// <summary>
    /// Tint moves from the fire colour at zero HP to the normal colour at full HP. For example, Hp
    /// 30 of MaxHp 100 gives 30% of the way toward maincolor. It is skipped while the fengshui
    /// overlay is showing.
    /// </summary>
    public void OnFire()
    {
        if (bShowFengshui)
        {
            return;
        }
        if (Spr != null)
        {
            Spr.color = Color.Lerp(GameDefine.FireColor, maincolor * colorfix, Building.Hp / Building.MaxHp);
        }

        if (Building.def.TileID != 0)
        {
            Color color = Color.Lerp(GameDefine.FireColor, maincolor * colorfix, Building.Hp / Building.MaxHp);
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, color);

            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, color);
            }
        }
        if (this.ViewHelper != null)
        {
            ViewHelper.OnFire();
        }
    }

    public void ChangeState(g_emBuildingState state)
    {
        // The state comparison relies on enum order. The HUD is removed once the building works,
        // if it produces nothing.
        if (state >= g_emBuildingState.Working)
        {
            if (Building.def.Building.Produces == null || Building.def.Building.Produces.Count == 0)
            {
                if (Building.def.Building.ProduceKind == g_emProduceKind.None)
                {
                    if (hud != null)
                    {
                        Wnd_GameMain.Instance.RemoveHUD(hud);
                        hud = null;
                    }
                }
            }
        }
        // Alpha marks unfinished stages: 0.4 for WaitMats and 0.2 for other states. Working and
        // Moving then switch to the full maincolor, or to white for NoColour defs.
        Color color = maincolor;
        if (state == g_emBuildingState.WaitMats)
        {
            RemoveRuins();
            color.a = 0.4f;
        }
        else
        {
            color.a = 0.2f;
        }
		if(state == g_emBuildingState.WaitingMats)
		{
            RemoveRuins();
            CreateBuildAni();
		}
		if (state == g_emBuildingState.Working ||state ==g_emBuildingState.Moving)
        {
			DestoruAni(0.5f);
			color = maincolor;
            if (Building.def.Building.NoColour > 0)
            {
                color = Color.white;
            }
			TrunOnLight ();
			TrunOnFogVision ();
		}

        // Destroyed buildings swap to ruins and return before any tile or sprite colouring.
        if (state == g_emBuildingState.Destroied)
        {
            DestoruAni();
            CreateRuins();
            Spr.sprite = null;
            return;
        }

        if (Building.def.TileID != 0 || Building.def.Building.IsFloor > 0)
        {
            int tilesetID = Building.def.TileID;
            if (Building.def.Building.IsFloor > 0)
            {
                // Floors take their tile from the terrain def named by FloorDefName instead of the
                // building def.
                tilesetID = TerrainMgr.Instance.GetTerraniDef(Building.def.Building.FloorDefName).TiledID;
            }
            MapRender.Instance.SetTileColor(layer, Building.Key, 0, color);
            // A fully transparent colour removes the tiles instead of drawing them invisibly.
            if (color.a == 0)
            {
                MapRender.Instance.SetTileData(layer, Building.Key, 0, 0, g_emThingDir.Down, null);

                if (Building.def.Building.CanMakeRoom > 0)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, 0, 0, g_emThingDir.Down, null);
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0, 0, g_emThingDir.Down, null);
                }
            }
            else
            {
                // As in Enter, inheriting stuff replaces the tile and updates maincolor for later
                // recolours.
                if (tilesetID != 0 && Building.def.Building.BeMade.InheritStuffTileID > 0 && Building.StuffDef != null && Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain != 0)
                {
                    tilesetID = Building.StuffDef.Item.BeMaterial.BuildingTileIDWhenBeMain;
                    maincolor = Building.StuffDef.Item.BeMaterial.ColorWhenBeMain;
                }

                MapRender.Instance.SetTileData(layer, Building.Key, 0, tilesetID, Building.Dir, null);
                if (Building.def.Building.CanMakeRoom > 0)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Building.Key, 0, tilesetID, g_emThingDir.Down, null);
                    var def = ThingMgr.Instance.GetDef(g_emThingType.Building, Building.RoofDef);
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Building.Key, 0, def !=null && def.Building.SpringFlag > 0 ? -44 : -37, g_emThingDir.Down, null);
                }
            }
            if (Building.def.Building.CanMakeRoom > 0)
            {
                MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Building.Key, 0, color);
            }
        }
        else if(Spr.sprite==null && !string.IsNullOrEmpty(Building.def.TexPath))
        {
            ChangeSpr(Building.def.TexPath, true);
            Rot(Building.Dir);
            if (Building.def.Color != Color.white)
            {
                Spr.color = Building.def.Color * colorfix;
            }
            Spr.transform.localScale = Vector3.one * Building.def.TexScale;
        }

        // The sprite gets the state colour, dimmed by colorfix when in a room.
        if (Spr.sprite != null)
        {
            Spr.color = color * colorfix;
        }

        if (this.ViewHelper != null)
        {
            ViewHelper.ChangeState(state);
        }
    }


}
