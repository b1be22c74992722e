/*
 * Wraps a Lua class as a FairyGUI window: CreateWindow builds the C# window, Init asks the Lua
 * Windows mod for a new instance of the named class, and the window's lifecycle calls and object
 * events are forwarded to that Lua table by function name. The Lua side receives the window as its
 * window field and adds content through AddObj.
 */
using XiaWorld;
using FairyGUI;
using XiaWorld.UI.InGame;
using UnityEngine;
using XLua;

[LuaCallCSharp]
public class Wnd_LuaWindowBase : Window
{
    #region MVC
    UI_WindowEmpty UIInfo;
    GLuaTable LuaBase;

    public static LuaTable CreateWindow(string name)
    {
        var win = new Wnd_LuaWindowBase();
        win.Init(name);
        return win.LuaBase.GetTable();
    }

    protected override void OnInit()
    {
        UIInfo = UI_WindowEmpty.CreateInstance();
        contentPane = UIInfo;
        // Relies on Init(name) having already set LuaBase.
        LuaBase.CallFunctionNoRs("Init");
    }

    static string[] Listeners = new string[]{
    "onClick"
    , "onKeyDown"
    , "onClickLink"
    , "onRightClick"
};
    void AddEventListener(GObject obj)
    {
        // Each of the four event types is routed to the Lua OnEventListener with the raw
        // EventContext.
        foreach (var s in Listeners)
            obj.AddEventListener(s, OnEventListener);
    }

    public void AddObj(GObject obj, float x, float y)
    {
        contentPane.AddChild(obj);
        obj.SetXY(x, y);
        AddEventListener(obj);
    }
    void OnEventListener(EventContext context)
    {
        LuaBase.CallFunctionNoRs("OnEventListener", context);
    }
    public void Init(string name)
    {
        // Escapes the name for a single-quoted Lua string literal, backslashes first so the ones
        // added for quotes and newlines are not doubled; e.g. it's becomes it\'s.
        var safeName = name == null ? null : name.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
        var file = XiaWorld.LuaMgr.Instance.Env.DoString($"return GameMain:GetMod('Windows'):NewClass('{safeName}')");
        if (file == null || file.Length == 0)
        {
            KLog.Err(name + " Error");
            return;
        }

        LuaBase = new GLuaTable((LuaTable)file[0]);
        LuaBase.Set("window", this);
    }
    protected override void DoShowAnimation()
    {
        base.DoShowAnimation();
    }

    protected override void DoHideAnimation()
    {
        base.DoHideAnimation();
    }
    protected override void OnShown(params object[] objs)
    {
        LuaBase.CallFunctionNoRs("OnShown");
    }
    protected override void OnShowUpdate(params object[] objs)
    {
        LuaBase.CallFunctionNoRs("OnShowUpdate");
    }

    protected override void OnUpdate()
    {
        LuaBase.CallFunctionNoRs("OnUpdate", Time.deltaTime);
        base.OnUpdate();
    }

    protected override void OnHide()
    {
        if (LuaBase != null)
            LuaBase.CallFunctionNoRs("OnHide");
    }

    public override void Dispose()
    {
        LuaBase.Destory();
        LuaBase = null;
        base.Dispose();
    }
    #endregion
}
