/*
 * Shows a non-touchable arrow window that points at a UI object, a map thing or a world position.
 * Each Arrow method calls ShowOrUpdate with a direction and then places the window. Only a thing
 * target is tracked every frame: OnUpdate follows ThingID and hides the arrow once that thing is
 * gone.
 */
using UnityEngine;
using FairyGUI;
using XiaWorld;
using XiaWorld.UI.InGame;
using DG.Tweening;

public class Wnd_Arrow : Window
{
    public Wnd_Arrow()
    {
    }
    private static Wnd_Arrow _Instance;
    public static Wnd_Arrow Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_Arrow>();
        }
    }

    private UI_UIArrow UIInfo;
    private int ThingID = 0;
    private GObject gobj;
    private Vector2 Offset;
    protected override void OnInit()
    {
        UIInfo = UI_UIArrow.CreateInstance();
        this.contentPane = UIInfo;
        UIInfo.touchable = false;
    }

    /// <summary>
    /// 对象箭头
    /// </summary>
    public void ArrowUI(GObject obj, int dir = 0)
    {
        ShowOrUpdate(dir);
        gobj = obj;
        xy = Vector2.zero;
        // Aims at the top-centre of obj, converting from obj's local space through global space
        // into UIInfo's space.
        position = UIInfo.GlobalToLocal(obj.LocalToGlobal(Vector2.zero + new Vector2(obj.width / 2, 0)));
        ThingID = 0;
    }


    public void ArrowThing(int id, int dir = 0,float offsetx=0,float offsety=0)
    {
        ShowOrUpdate(dir);
        gobj = null;
        ThingID = id;
        Offset.x = offsetx; Offset.y = offsety;
        // Places the arrow at once instead of waiting for the next frame's update.
        OnUpdate();
        
    }
    
    public void ArrowPos(Vector3 pos,int dir=0)
    {
        ShowOrUpdate(dir);
        Vector3 screenPos = MapCamera.Instance.MainCamera.WorldToScreenPoint(pos);
        // Unity screen y grows upward but FairyGUI global y grows downward, so it is flipped.
        screenPos.y = Screen.height - screenPos.y;
        this.position = UIInfo.GlobalToLocal(screenPos);
        Offset.x = 0; Offset.y = 0;
        ThingID = 0;
    }

    protected override void OnShowUpdate(params object[] objs)
    {
        if(objs.Length>0)
            UIInfo.m_Dir.selectedIndex = (int)objs[0];
    }

    protected override void OnUpdate()
    {
        if (!isShowing)
            return;
        // ThingID 0 means no tracked thing, so UI and position arrows stay where they were placed.
        if (ThingID > 0)
        {
            Thing obj = ThingMgr.Instance.FindThingByID(ThingID);
            if (obj==null ||!obj.IsValid ||!obj.AtG)
            {
                // Cleared before Hide so later updates stop looking up the dead thing.
                ThingID = 0;
                Hide();
            }
            else
            {
                Vector3 pos = MapCamera.Instance.MainCamera.WorldToScreenPoint(obj.ViewPos);
                pos.y = Screen.height - pos.y;
                Vector2 point = GRoot.inst.GlobalToLocal(pos);
                this.position = point+Offset;
            }
        }
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        ThingID = 0;
        
    }
}
