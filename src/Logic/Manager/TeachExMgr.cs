/*
 * Runs a scripted map tutorial as a single coroutine. Test starts DoTest through GameWatch, and
 * DoTest moves the camera, shows dialogue and teaching panels, and freezes or releases NPCs looked
 * up by fixed IDs. At each teaching step it waits until the player clicks a highlighted UI object
 * or map thing, or until the world reaches a given state. Two counters shared by all helper
 * methods control what the player sees and can do. HideUICount nests HideUI/ShowUI pairs so that
 * only the outermost pair toggles the interface, and LockCount nests LockInput/UnLockInput so that
 * IsLockInput stays true while any lock is held. HideUI takes an input lock when it hides the
 * interface and ShowUI releases it, so every MoveCamera call also blocks input while it runs.
 */
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;

namespace XiaWorld
{

    /// <summary>
    /// The only instance is reachable through Instance between Init and Destroy, and all tutorial
    /// state lives in the fields of that one object.
    /// </summary>
    public class TeachExMgr : IManagerModule
    {
        /// <summary>
        /// Set by Init and cleared to null by Destroy, so readers see null before the module
        /// initialises and after it is torn down.
        /// </summary>
        public static TeachExMgr Instance { get; private set; }
        /// <summary>
        /// True while LockCount is above zero; only LockInput and UnLockInput change it, and the
        /// getter is public so other code can read it.
        /// </summary>
        public bool IsLockInput { get; private set; }
        /// <summary>
        /// Number of HideUI calls not yet matched by ShowUI; ShowUI clamps it at zero, so an extra
        /// ShowUI cannot drive it negative.
        /// </summary>
        private int HideUICount;
        /// <summary>
        /// IDs resolved through ThingMgr.FindThingByID and cast to Npc. The last entry equals
        /// Zhujue, which is why the loops that act on the other members skip that ID.
        /// </summary>
        int[] PNpcs = new int[] { 118721, 118713, 118710, 118704, 118698, 118695, 165290, 165269, 241767 };
        /// <summary>
        /// The same ID also appears in DNpcs, so this NPC is released once early on and again
        /// whenever the loops over DNpcs run.
        /// </summary>
        int D1Npc = 160946;
        /// <summary>
        /// Paired round-robin with DNpcs when the first fight starts; ENpcs[0] is also the single
        /// target that FightWith and CastSkill use later.
        /// </summary>
        int[] ENpcs = new int[] { 169603, 169609, 169615, 169620, 169627 };
        int[] DNpcs = new int[] { 217597, 156621, 217594, 160946, 217591 };
        /// <summary>
        /// Single thing IDs used by DoTest: Master, Zhujue and smid are cast to Npc, MineMaker and
        /// ZhenId to BuildingThing, and Mine is used as a plain Thing in the mining step.
        /// </summary>
        int Zhujue = 241767;
        int Master = 112696;
        int Mine = 988;
        int MineMaker = 266708;
        int ZhenId = 82091;
        int smid = 118757;
        public override void Init()
        {
            // Publishes this object as the shared instance; code that reaches the module through
            // Instance sees null until this runs.
            Instance = this;
        }

        public override void Destroy()
        {
            Instance = null;
        }

        public void Test()
        {
            // DoTest runs as a Unity coroutine hosted by GameWatch, so each yield resumes on a
            // later frame and the script lives as long as that host keeps running it.
            GameWatch.Instance.StartCoroutine(DoTest());
        }
        /// <summary>
        /// The whole tutorial as one linear script. Every yield return blocks until a timed wait, a
        /// dialogue line, a camera move, a player action or a world-state poll completes, so the
        /// steps run strictly in order and the script cannot advance past a step until its
        /// condition is met. The script ends by returning to the menu.
        /// </summary>
        public System.Collections.IEnumerator DoTest()
        {
            MapCamera.Instance.ChangeCameraEffect(7);
            if (Wnd_GM.Instance != null)
            {
                Wnd_GM.Instance.Hide();
            }

            // These things are looked up once and the references are reused throughout. An `as`
            // cast gives null when the lookup fails or the type differs, so the things must exist
            // on the current map with these types when the coroutine starts.
            Npc sf = ThingMgr.Instance.FindThingByID(Master) as Npc;
            Npc zj = ThingMgr.Instance.FindThingByID(Zhujue) as Npc;
            BuildingThing Lu = ThingMgr.Instance.FindThingByID(MineMaker) as BuildingThing;
            BuildingThing Zhen = ThingMgr.Instance.FindThingByID(ZhenId) as BuildingThing;
            Npc sm = ThingMgr.Instance.FindThingByID(smid) as Npc;
            World.Instance.Weather.BeginWeather("Rainstorm_Teach2");
            // The HUD parts are hidden one by one here. Later steps set a single part visible
            // again just before the player must click inside it, then hide it afterwards.
            Wnd_GameMain.Instance.UIInfo.m_gameplay.visible = false;
            Wnd_GameMain.Instance.UIInfo.m_resfull.visible = false;
            Wnd_GameMain.Instance.UIInfo.m_msg.visible = false;
            Wnd_GameMain.Instance.UIInfo.m_MainMenu.visible = false;
            Wnd_GameMain.Instance.UIInfo.m_n70.visible = false;
            Wnd_GameMain.Instance.UIInfo.m_buildbnt.visible = false;
            Wnd_GameMain.Instance.UIInfo.m_guanxing.visible = false;
            GameWatch.Instance.PlayBGM("teach", false, false);
            GameWatch.Instance.ChangeMusicVolume(0.8f, false);
            // This lock covers only the intro text: it is released as soon as ShowWait returns,
            // which puts LockCount back where it was.
            LockInput();
            yield return Wnd_GameStartDesc.ShowWait(TFMgr.Get("月轮山麓，太一门。\n 年关将至，虽然掌教为突破金丹境界，已闭关数日未曾露面。但举派上下已投身在新年将至的喜悦中，无不振奋…… "), 4.5f);
            UnLockInput();

            //背景
            MapRender.Instance.AddXianHe();
            MainManager.Instance.Play();
            UILogicMode_Select.Instance.JustThing = -1;
            World.Instance.SetDay(50, 6, -1);
            // Starts the outer hidden-UI section, with HideUICount going from 0 to 1; the
            // interface hides and an input lock is taken. Each MoveCamera below raises the count
            // to 2 and back to 1, so the UI stays hidden through all the camera moves. Only the
            // ShowUI after the two-second wait brings the count to 0, shows the UI and releases
            // the lock.
            HideUI();
            MapCamera.Instance.transform.position = new Vector3(54.5f, 100.6f, MapCamera.Instance.transform.position.z);
            MapCamera.Instance.MainCamera.orthographicSize = 6f;
            // Releases every PNpcs NPC (LockStep false) and adds 100 to its Rest need value.
            foreach (var item in PNpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc; n.LockStep = false;
                n.Needs.AddNeedValue(g_emNeedType.Rest, 100f);
            }


            yield return MoveCamera(new Vector3(54.5f, 91.8f, 0), 7.5f, 6.5f, 5f);
            (ThingMgr.Instance.FindThingByID(D1Npc) as Npc).LockStep = false;
            yield return MoveCamera(new Vector3(54.5f, 80f, 0), 10f, 5f, 6f);
            yield return MoveCamera(new Vector3(54.5f, 80f, 0), 16f, 3f, 3f);

            // Jumps the camera at once by writing its transform and orthographic size directly,
            // without MoveCamera. It keeps the current z so the camera stays on its depth plane.
            MapCamera.Instance.transform.position = new Vector3(93.567f, 79.391f, MapCamera.Instance.transform.position.z);
            MapCamera.Instance.MainCamera.orthographicSize = 10f;

            yield return MoveCamera(new Vector3(63.3f, 55.55f, 0), 7.5f, 10f, 10f);
            yield return MoveCamera(new Vector3(70.84f, 50.26f, 0), 12f, 5.5f, 5.5f);
            yield return MoveCamera(new Vector3(57.3f, 54.19f, 0), 7f, .5f, .5f);
            yield return new WaitForSeconds(2);
            // Matches the HideUI taken before the camera moves: HideUICount returns to 0, the
            // interface reappears and the input lock is released.
            ShowUI();
            
            // Locks input for the dialogue. Each MoveCamera that follows adds a lock and removes
            // it again, so LockCount is still 1 when the UnLockInput after the camera-control
            // panels brings it to 0.
            LockInput();
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子男"), TFMgr.Get("听说二师兄昨日已经回山，此番历练又有奇遇……竟然寻得一块星髓，真让人眼红。"),"Sound/Talk/1");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子女"), TFMgr.Get("是啊，就是不知道二师兄喜欢什么样的女孩子。哎呀！不过说起来，掌教真人此番闭关能进阶[color=#ff0000]上品金丹[/color]的话，我们太一门也称得上的名门大派了！"), "Sound/Talk/2_2");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子男"), TFMgr.Get("掌教真人修为精深，一定没问题的……哎，你快看，师妹是怎么了，吃饭的时候还一脸不高兴，难道是我惹她不高兴了？"), "Sound/Talk/3");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子女"), TFMgr.Get("不知道，但是我敢肯定，一定不是因为师兄你……"), "Sound/Talk/4_2");

            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("角色的大部分信息(属性、情绪、健康等)都可以在角色面板查看到。\n情绪是角色最重要的模块，它反应了角色的喜怒哀乐，表达了角色的需求。\n[color=#9e6404]关心角色的情绪，并试图满足角色的需求，是维持门派良好运转的核心手段。[/color]"), "ui/Teach/teach10", "Sound/Help/1");
            MainManager.Instance.Pause();
            // ShowTeachPanel shows an instruction line; a later call replaces the text and
            // HideTeachPanel removes it.
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("查看情绪面板"), null);
            // The arrow marks the thing the player should pick. SelectThing then points JustThing
            // at that thing and waits until it is the current selection.
            Wnd_Arrow.Instance.ArrowThing(sm.ID, 2, 0f, -20f);
            yield return SelectThing(sm);
            Wnd_Arrow.Instance.Hide();
            // Short pause between the selection and the first GetChildAt on the info panel's
            // buttons.
            yield return new WaitForSeconds(.3f);
            // Each LockObjectWait yields until its own coroutine finishes for that object, so
            // these four objects are handled strictly in this order: first on the main info panel,
            // then inside Wnd_NpcInfo.
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_NpcInfoBnts.GetChildAt(0));
            yield return Wnd_TeachMash.LockObjectWait(Wnd_NpcInfo.Instance.UIInfo.m_NpcInfoBnts.GetChildAt(1));
            yield return Wnd_TeachMash.LockObjectWait(Wnd_NpcInfo.Instance.UIInfo.m_n116);
            yield return Wnd_TeachMash.LockObjectWait(Wnd_NpcInfo.Instance.closeButton);
            
            // Resets the selection and the UI mode after the info window, so the next step starts
            // in plain Select mode.
            ClearSelect();
            Wnd_GameMain.Instance.HideTeachPanel();
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子女"), TFMgr.Get("嘿，别瞎琢磨啦！女人的心思呀，只有我们女人知道，你要是想……"), "Sound/Talk/5_2");
            // ENpcs are released only now, after the calm scene; the camera shake, music switch
            // and weather change follow.
            foreach (var item in ENpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = false;
            }
            // DOTween shake of 0.5 s with strength 1, vibrato 10, randomness 90 and snapping on.
            // WaitForCompletion holds the script until the tween ends.
            yield return MapCamera.Instance.MainCamera.DOShakePosition(.5f, 1f, 10, 90f, true).WaitForCompletion();
            GameWatch.Instance.PlayBGM("BgmF", true, false);
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子男"), TFMgr.Get("什么？"), "Sound/Talk/6");
            MainManager.Instance.Play();
            World.Instance.Weather.BeginWeather("Rainstorm_Teach");
            GameWatch.Instance.ChangeMusicVolume(0.5f, false);
            yield return MoveCamera(new Vector3(119f, 57f, 0), 15f, 0.1f, 2f);
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("女弟子"), TFMgr.Get("竟有外道入侵！快迎敌！"), "Sound/Talk/7_2");
            // Enables the OutFire behaviour for every PNpcs NPC except the one whose ID equals
            // Zhujue.
            foreach (var item in PNpcs)
            {
                if (item == Zhujue) continue;
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.JobEngine.ChangeBehaviourEnable(g_emBehaviourWorkKind.OutFire, true);
            }
            // Pairs DNpcs with ENpcs round-robin: eindex picks the target, advances, and wraps to
            // 0 once it reaches ENpcs.Length. With five entries in each array, DNpcs[i] fights
            // ENpcs[i]; after the fifth pairing eindex becomes 5 and resets to 0. AutoNext is set
            // on each attacker's FightBody.
            int eindex = 0;
            foreach (var item in DNpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = false;
                n.FightWith(ThingMgr.Instance.FindThingByID(ENpcs[eindex++]) as Npc);
                if (eindex >= ENpcs.Length) eindex = 0;
                n.FightBody.AutoNext = true;
            }
            yield return MoveCamera(new Vector3(86f, 66f, 0), 20f, 10f, 5f);
            ClearSelect();

            yield return Wnd_Teach.ShowTeach(1, null, null, "Sound/Help/2");
            yield return Wnd_Teach.ShowTeach(2, null, null, "Sound/Help/3");
            // The player gets free camera control here. UnLockInput drops the lock taken before
            // the dialogue, and the 7-second wait is the only limit on this step.
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("利用WASD或者鼠标中键移动摄像头。"), null);
            UnLockInput();
            UILogicMode_Select.Instance.JustThing = -1;
            yield return new WaitForSeconds(7f);
            ClearSelect();

            // Staging done while input is free. The NPC in sf is placed, given an extra walk cost
            // on the same grid node and started on a long JobIdle. The NPC in zj gets FLAG_NONEED,
            // is placed nearby, starts its own JobIdle, turns to face sf and loops the "ketou"
            // animation.
            sf.SetPostion(12877, false, true);
            sf.map.AddNodeWalkCost(12877, 16);
            sf.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, new object[] { 9999f, "dazuo", TFMgr.Get("打坐") }));
            zj.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_NONEED, 1);
            zj.SetPostion(12748, false, true);
            zj.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, new object[] { 9999f, "ketou", TFMgr.Get("等待") }));
            zj.view.Face2Pos(sf.Pos, false);
            zj.PlayAnimation("ketou", true);
            zj.LockStep = false;
            LockInput();
            yield return MoveCamera(new Vector3(77f, 100.2f, 0), 6f, 1f, 1f);
            Wnd_GameMain.Instance.HideTeachPanel();
            // Freezes every NPC except the one with Zhujue's ID so that the dialogue plays over a
            // still scene. DNpcs and ENpcs stay frozen until they are released after the
            // breakthrough.
            foreach (var item in PNpcs)
            {
                if (item == Zhujue) continue;
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = true;
            }
            foreach (var item in DNpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = true;
            }
            foreach (var item in ENpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = true;
            }
            // LockCount now holds both this lock and the one taken before the camera move, and
            // each needs its own UnLockInput before IsLockInput clears.
            LockInput();
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("我滞留结丹境界已久，奈何今日强敌入侵，我需要冒险突破以力挽狂澜。\n本门修行的《长生轮回经》需要在[color=#ff0000]水属性[/color]环境中才能突破成功,现在需要你帮忙建造寒晶鼎一座，以改变此处的五行风水。"), "Sound/Talk/8");
            yield return Wnd_TalkPanel.ShowTalk(zj.GetName(), TFMgr.Get("尊掌门法旨！可是弟子尚为外门弟子，修为不足以忍受寒晶矿附近的酷寒。"), "Sound/Talk/9");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("赐你[color=#ff0000]太阳符[/color],此物可让你无视寒冷。速去速回。"), "Sound/Talk/10");
            // The charm item is created, marked NeedClick, dropped on the map and passed to
            // FoundMe. Its Pos and ID drive the highlight rectangle and the arrow in the equip
            // step below.
            ItemThing charm = PracticeMgr.Instance.RandomSpellItem("Item_SpellLv3", "Spell_TempLow2", 1f, 1f, -1, false, 0);
            charm.NeedClick = true;
            zj.map.DropItem(charm, 13007, false, true, false, false, 0f);
            charm.FoundMe();
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子"), TFMgr.Get("弟子领命！"), "Sound/Talk/11");
            MainManager.Instance.Pause(true);
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("在游戏中，玩家不能直接控制角色，大部分交互指令都是通过命令指定的方式下达。\n点击对应功能按钮后选择交互对象，即可完成交互指令的下达。"), "ui/Teach/teach1", "Sound/Help/4");
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("选中需要装备符咒的角色。"), null);
            Wnd_Arrow.Instance.ArrowThing(zj.ID, 2, 0f, -20f);
            yield return SelectThing(zj);
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("点击[装备道具]按钮。"), null);
            Wnd_Arrow.Instance.Hide();
            yield return new WaitForSeconds(.3f);
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_cmdbnts.GetChildAt(0));
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("点击[太阳符]完成装备命令。"), null);
            // Highlights a 60×60 area around the charm's map position. CommandLeave then detects
            // that the player has finished the command only by the UI mode leaving
            // IndividualCommand.
            Wnd_TeachMash.Instance.LockRect(charm.Pos, 60f, 60f);
            Wnd_Arrow.Instance.ArrowThing(charm.ID, 2, 0f, 0f);
            yield return CommandLeave();
            Wnd_TeachMash.Instance.Hide();
            // Once the command is given, time runs and the NPC is unfrozen; InterruptJob clears
            // its idle job.
            MainManager.Instance.Play(1f, true);
            zj.LockStep = false;
            zj.JobEngine.InterruptJob(string.Empty, false);
            ClearSelect();
            Wnd_GameMain.Instance.HideTeachPanel();
            // Waits for charm.AtG to turn false, then 0.1 s more, before pausing again and
            // freezing the NPC.
            yield return new WaitUntil(() => !charm.AtG);
            yield return new WaitForSeconds(.1f);
            MainManager.Instance.Pause(true);
            zj.LockStep = true;

            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("很好，接下来你需要将后山的寒晶矿开采出来并熔炼成寒晶锭。熔炉就在矿山的旁边。"), "Sound/Talk/12");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子"), TFMgr.Get("弟子领命！"), "Sound/Talk/13");
            yield return MoveCamera(new Vector3(71.6f, 108.35f, 0), 6f, 1f, 1f);
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("游戏中的资源采集，也通过命令下达的方式来完成。\n游戏中针对不同的资源拥有不同的命令。\n例如[开采]对应[矿石]，[砍伐]对应[树木]。"), "ui/Teach/teach2", "Sound/Help/5");
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("发布开采命令"), null);
            // m_n70 is made visible only for this step. WaitForFixedUpdate puts one physics tick
            // between showing it and fetching the command button to lock.
            Wnd_GameMain.Instance.UIInfo.m_n70.visible = true;
            yield return new WaitForFixedUpdate();
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_cmds.GetChildAt(2));
            Thing mthing = ThingMgr.Instance.FindThingByID(Mine);
            // Adds 99999 health to the mine thing before the mining command; this step ends when
            // mthing.AtG turns false.
            mthing.AddHealth(99999f, g_emDamageSource.None);
            Wnd_Arrow.Instance.ArrowThing(Mine, 1, 0f, 0f);
            Wnd_TeachMash.Instance.LockRect(mthing.Pos, 60f, 60f);
            // Polls every frame until CheckCommandSingle("Mine", false) returns non-null, so the
            // step passes as soon as a Mine command exists on the thing, however it was issued.
            yield return new WaitUntil(() => mthing.CheckCommandSingle("Mine", false) != null);
            Wnd_GameMain.Instance.UIInfo.m_n70.visible = false;
            UILogicMode_Select.Instance.JustThing = -1;
            ClearSelect();
            Wnd_Arrow.Instance.Hide();
            Wnd_TeachMash.Instance.Hide();
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("命令被发布后,角色会根据[color=#ff0000]工作面板[/color]中的配置，自动承接对应的任务，并完成工作。"), "ui/Teach/teach3", "Sound/Help/6");
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("等待角色完成开采"), null);
            MainManager.Instance.Play(1f, true);
            HideUI();
            MapCamera.Instance.LockAtThing(zj);
            UILogicMode_Select.Instance.JustThing = -1;
            // Enables mining for the NPC and makes it the VIP work. InterruptJob then clears the
            // current job, and the camera follows the NPC while the UI is hidden for 7 s.
            zj.JobEngine.ChangeBehaviourEnable(g_emBehaviourWorkKind.Mine, true);
            zj.JobEngine.SetVipWork(g_emBehaviourWorkKind.Mine);
            zj.LockStep = false;
            zj.JobEngine.InterruptJob(string.Empty, false);
            yield return new WaitForSeconds(7f);
            ShowUI();

            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("[color=#ff0000]游戏速度[/color]是一项重要功能，你可以通过屏幕左上方的按钮，或者快捷键来调整游戏速度。\n[color=#9e6404]可以通过SPACE暂停，暂停状态下也可以正常发布命令[/color]"), "ui/Teach/teach4", "Sound/Help/7");
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("加快游戏速度。"), null);
            Wnd_GameMain.Instance.UIInfo.m_gameplay.visible = true;
            yield return new WaitForFixedUpdate();
            // The arrow and the lock both target child 3 of m_gameplay, which is the control the
            // panel text asks the player to use.
            Wnd_Arrow.Instance.ArrowUI(Wnd_GameMain.Instance.UIInfo.m_gameplay.GetChildAt(3), 5);
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_gameplay.GetChildAt(3));
            Wnd_GameMain.Instance.UIInfo.m_gameplay.visible = false;
            HideUI();
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("等待角色完成开采。"), null);
            yield return new WaitUntil(() => !mthing.AtG);
            Wnd_GameMain.Instance.HideTeachPanel();
            // After the mine is gone, the NPC's job is interrupted with "System", the NPC is
            // frozen and the camera stops following it.
            zj.JobEngine.InterruptJob("System", true);
            zj.LockStep = true;
            MapCamera.Instance.LockAtThing(null);
            Wnd_GameMain.Instance.HideTeachPanel();
            ShowUI();
            LockInput();
            MainManager.Instance.Play(1f, false);

            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("寒晶矿你已经拿到了，速去熔炉将其制成寒晶锭，身为外门弟子你应该知道该怎么做。"), "Sound/Talk/14");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子"), TFMgr.Get("弟子领命！"), "Sound/Talk/15");
            yield return MoveCamera(Lu.Pos, 6f, 1f, 1f);
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("生产命令需要在相应的建筑上发布，命令发布后角色会自动搬运原材料，并完成生产任务。"), "ui/Teach/teach5", "Sound/Help/8");
            MainManager.Instance.Pause(true);
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("选择熔炉。"), null);
            Wnd_Arrow.Instance.ArrowThing(Lu.ID, 2, 0f, -20f);
            yield return SelectThing(Lu);
            Wnd_Arrow.Instance.Hide();
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("点击生产按钮。"), null);
            yield return new WaitForSeconds(.3f);
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_cmdbnts.GetChildAt(0));
            yield return new WaitForSeconds(.3f);
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("添加寒晶锭到队列中。"), null);
            // Temporarily edits the shared Item_SilverBlock definition. The cost entry at index 1
            // is saved and removed for the production step, then added back once production
            // finishes. Add appends, so the restored entry ends up last in CostItems rather than
            // at index 1. Anything that reads this definition between the two steps sees the
            // shorter cost list.
            ThingDef silverBlock = ThingMgr.Instance.GetDef(g_emThingType.Item, "Item_SilverBlock");
            ItemCostData costitem1 = silverBlock.Item.BeMade.CostItems[1];
            silverBlock.Item.BeMade.CostItems.RemoveAt(1);
            yield return Wnd_TeachMash.LockObjectWait(Wnd_BuildingProduce.Instance.UIInfo.m_SelectList.GetChildAt(2));
            yield return Wnd_TeachMash.LockObjectWait(Wnd_BuildingProduce.Instance.UIInfo.m_frame.m_n5);
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("等待生产完成。"), null);
            ClearSelect();
            // Runs one Step(0f) on each machine right after the order is queued, before time
            // resumes.
            Lu.DriveMachine.Step(0f);
            Lu.ProduceMachine.Step(0f);
            zj.LockStep = false;
            MainManager.Instance.Play(1f, false);
            // One end-of-frame wait between resuming time and changing the NPC's work settings.
            yield return new WaitForEndOfFrame();
            zj.JobEngine.ChangeBehaviourEnable(g_emBehaviourWorkKind.Clean, false);
            zj.JobEngine.SetVipWork(g_emBehaviourWorkKind.Smithing);
            MapCamera.Instance.LockAtThing(zj);
            UILogicMode_Select.Instance.JustThing = -1;
            zj.JobEngine.InterruptJob(string.Empty, false);
            HideUI();
            GameMain.Instance.QuickWork = true;
            // Waits until the produce machine reports no tasks. Four Item_SilverBlock items are
            // then dropped on the map, and the removed cost entry is restored.
            yield return new WaitUntil(() => Lu.ProduceMachine.GetTaskCount() == 0);
            World.Instance.map.DropItems("Item_SilverBlock", (string)null, 4, 13773, true, false, 0f, -1f, false);
            silverBlock.Item.BeMade.CostItems.Add(costitem1);
            Wnd_GameMain.Instance.HideTeachPanel();
            ShowUI();

            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("很好，现在建造一个寒晶鼎来改变我闭关处的五行属性。"), "Sound/Talk/16");
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("建筑是发展门派的核心内容。使用主材料的不同，建筑也会拥有不同的属性，并以此来影响周围的环境。\n例如：寒晶锭建造的建筑，会使周围的水属性增多。"), "ui/Teach/teach8", "Sound/Help/9");
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("五行是游戏世界的重要元素，五行生克影响游戏的方方面面。如[color=#ff0000]境界突破[/color]，[color=#ff0000]建筑风水[/color]，[color=#ff0000]法宝炼制[/color]等等。"), "ui/Teach/teach9", "Sound/Help/10");
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("以建筑风水为例：\n[color=#ff0000]火属性[/color]的建筑在[color=#ff0000]水属性[/color]的环境中，就会因[color=#ff0000]水克火[/color]的原因而风水不好。\n[color=#ff0000]火属性[/color]的建筑在[color=#ff0000]木属性[/color]的环境中，因[color=#ff0000]木生火[/color]之故，风水就会很棒。"), "ui/Teach/teach9", "Sound/Help/11");
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("再以境界突破为例：\n[color=#ff0000]木属性[/color]的功法在[color=#ff0000]金属性[/color]的环境中突破时，因[color=#ff0000]金克木[/color]的原因而倍加艰难。\n如果在[color=#ff0000]水属性[/color]的环境中突破，则会因[color=#ff0000]水生木[/color]之故，而提高突破成功率。"), "ui/Teach/teach9", "Sound/Help/12");
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("在掌门附近，发布一个寒晶鼎的建造命令。"), null);
            MainManager.Instance.Pause(true);
            yield return MoveCamera(new Vector3(77f, 100.2f, 0), 6f, 1f, 1f);
            Wnd_GameMain.Instance.UIInfo.m_buildbnt.visible = true;
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_buildbnt);
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_MainList.m_ListType.GetChildAt(4));
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_MainList.m_List.GetChildAt(10));
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_MainList.m_StuffList.GetChildAt(1));
            // Converts grid 13005 to a world position with GridMgr.Grid2Postion to place the
            // highlight. The wait below polls that exact grid for any Building, so the player must
            // place the building on that cell.
            Wnd_Arrow.Instance.ArrowThing(sf.ID, 2, 0f, -100f);
            Wnd_TeachMash.Instance.LockRect(GridMgr.Inst.Grid2Postion(13005), 60f, 60f);
            yield return new WaitUntil(() => World.Instance.map.Things.GetThingAtGrid(13005, g_emThingType.Building) != null);
            BuildingThing building = World.Instance.map.Things.GetThingAtGrid(13005, g_emThingType.Building) as BuildingThing;
            // Sets priority 2 on the building the player just placed.
            building.SetPriority(2);
            ClearSelect();
            Wnd_Arrow.Instance.Hide();
            Wnd_TeachMash.Instance.Hide();
            Wnd_GameMain.Instance.HideTeachPanel();

            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子"), TFMgr.Get("是！弟子马上开始进行寒晶鼎的建造。"), "Sound/Talk/17");
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("工作计划是外门的核心策略模块，规定了外门弟子的工作优先级和重心。\n工作优先级越往右越低，可以进行高优先级工作时不会进行低优先级工作。\n[color=#9e6404][特别优先]可以将一个工作优先级提高到所有工作之上[/color]。"), "ui/Teach/teach6", "Sound/Help/13");
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("在工作计划面板中，为角色勾选[筑工]。"), null);
            // Every PNpcs NPC other than the one with Zhujue's ID is unlocked and then killed
            // through BodyData.Kill.
            foreach (var item in PNpcs)
            {
                if (item == Zhujue) continue;
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = false;
                n.PropertyMgr.BodyData.Kill(null, false);
            }
            Wnd_GameMain.Instance.UIInfo.m_MainMenu.visible = true;
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_MainMenu.GetChildAt(0));
            // Opens the work window with an empty argument array before locking inside it. The
            // locked cell is child 4 of the check list in row 9 of m_n15.
            Wnd_NpcWork.Instance.ShowOrUpdate(new object[0]);
            yield return Wnd_TeachMash.LockObjectWait((Wnd_NpcWork.Instance.UIInfo.m_n15.GetChildAt(9) as UI_NpcWorkCheckList).m_n13.GetChildAt(4));
            yield return Wnd_TeachMash.LockObjectWait(Wnd_NpcWork.Instance.UIInfo.m_frame.m_n5);
            HideUI();
            Wnd_GameMain.Instance.ShowTeachPanel(TFMgr.Get("等待建造完成。"), null);
            zj.JobEngine.SetVipWork(g_emBehaviourWorkKind.Build);
            zj.JobEngine.InterruptJob(string.Empty, false);
            MainManager.Instance.Play(1f, true);
            MapCamera.Instance.LockAtThing(zj);
            UILogicMode_Select.Instance.JustThing = -1;
            // The build step ends when the placed building reaches Working, followed by a 0.3 s
            // delay.
            yield return new WaitUntil(() => building.BuildingState == g_emBuildingState.Working);
            yield return new WaitForSeconds(.3f);
            Wnd_GameMain.Instance.HideTeachPanel();
            zj.LockStep = true;
            MapCamera.Instance.LockAtThing(sf);
            UILogicMode_Select.Instance.JustThing = -1;
            ShowUI();

            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("做的很好，天时地利皆备，我要开始突破了。你速去激活护山大阵以拖延时间。"), "Sound/Talk/18");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("弟子"), TFMgr.Get("弟子遵命！"), "Sound/Talk/19");
            HideUI();
            // Calls AddLing with -LingV and then with 500; if AddLing adds its argument to LingV,
            // the net result is 500 whatever the value was before.
            sf.AddLing(-sf.LingV);
            sf.AddLing(500f);
            // Creates a BrokenNeck command keyed by sf.Key and starts a JobBrokenNeck job bound to
            // it at once. The NPC is unfrozen for 0.5 s and then frozen again until the formation
            // has opened.
            Command cmd = sf.AddCommand("BrokenNeck", new object[] { sf.Key, null });
            JobBase job = JobMgr.Instance.CreateJob("JobBrokenNeck", cmd, new object[0]);
            sf.JobEngine.BeginJobImmediately(job);
            sf.LockStep = false;
            yield return new WaitForSeconds(.5f);
            sf.LockStep = true;
            yield return MoveCamera(new Vector3(54.6f, 80.7f, 0), 7f, 2f, 2f);
            // The formation building's Helper is cast to BuildingHelperZhen and OpenCMD is issued.
            // The other NPC is moved and released with no VIP work, and the script waits for
            // help.State to become Open.
            BuildingHelperZhen help = Zhen.Helper as BuildingHelperZhen;
            help.OpenCMD();
            zj.SetPostion(11830, false, true);
            zj.JobEngine.SetVipWork(g_emBehaviourWorkKind.None);
            zj.LockStep = false;
            zj.JobEngine.InterruptJob(string.Empty, false);
            yield return new WaitUntil(() => help.State == BuildingHelperZhen.ZhenState.Open);
            yield return MoveCamera(new Vector3(79.67f, 64.52f, 0), 20f, 4f, 4f);
            yield return new WaitForSeconds(2f);
            yield return MoveCamera(new Vector3(77f, 100.2f, 0), 6f, 1f, 1f);
            sf.LockStep = false;
            MapCamera.Instance.LockAtThing(sf);
            // Unlike the earlier shake, this one is not awaited, so it runs during the wait on
            // GoldLevel.
            MapCamera.Instance.MainCamera.DOShakePosition(4.5f, 0.05f, 20, 90f, false);
            // The breakthrough step ends when GoldLevel rises above 0; after 2 s, AddLing(MaxLing)
            // is applied.
            yield return new WaitUntil(() => sf.PropertyMgr.Practice.GoldLevel > 0);
            yield return new WaitForSeconds(2f);
            ShowUI();
            sf.AddLing(sf.MaxLing);

            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("你等贼人，竟然趁老夫闭关犯我太一门，如今我金丹已成，尔等受死吧！"), "Sound/Talk/20");
            HideUI();
            // Releases both fighting groups. The NPC in sf then fights ENpcs[0], gets
            // DamageSkill_Teach added, and after 1 s casts it at the same target.
            foreach (var item in DNpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = false;
            }
            foreach (var item in ENpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.LockStep = false;
            }
            MapCamera.Instance.LockAtThing(sf);
            sf.FightWith(ThingMgr.Instance.FindThingByID(ENpcs[0]) as Npc, false);
            sf.FightBody.AddSkill("DamageSkill_Teach", false);
            yield return new WaitForSeconds(1f);
            sf.FightBody.CastSkill("DamageSkill_Teach", ThingMgr.Instance.FindThingByID(ENpcs[0]), 0);
            yield return new WaitForSeconds(2f);
            ShowUI();
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("接招，看我太虚神剑！！"), "Sound/Talk/21");
            HideUI();
            yield return new WaitForSeconds(.7f);
            yield return MoveCamera(new Vector3(118.7f, 60.15f, 0), 11f, 3.3f, 3.3f);
            // Every ENpcs NPC is killed through BodyData.Kill after the camera move.
            foreach (var item in ENpcs)
            {
                Npc n = ThingMgr.Instance.FindThingByID(item) as Npc;
                n.PropertyMgr.BodyData.Kill(null, false);
            }
            yield return new WaitForSeconds(2f);
            // Final staging: the NPC is repositioned, enters flying and loops "Run", then time
            // pauses for the closing lines.
            sf.SetPostion(10964, false, true);
            sf.EnterFlying();
            sf.PlayAnimation("Run", true);
            MainManager.Instance.Pause(true);
            yield return MoveCamera(new Vector3(84.99f, 84.589f, 0), 6f, 1f, 1f);
            ShowUI();
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("掌门"), TFMgr.Get("本座已成上品金丹，我太一门今日便以妖人之血，立威天下！诸弟子听令，速速跟随本座追杀敌人，除恶务尽！"), "Sound/Talk/22");
            yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("众门人"), TFMgr.Get("弟子领命！"), "Sound/Talk/23");
            yield return new WaitForSeconds(2f);
            yield return Wnd_Teach.ShowTeach(0, TFMgr.Get("恭喜您完成《了不起的修仙模拟器》新手教学！\n时长问题无法为您展示游戏大部分内容，这个世界留待您自己去探索了。\n游戏中您可以随时通过快捷键[color=#ff0000]F1[/color]或右下角的帮助按钮打开帮助功能，祝您游戏愉快！"), "ui/Teach/teach7", "Sound/Help/14");
            GameWatch.Instance.ChangeMusicVolume(0.5f, false);
            // Back2Menu ends the tutorial after the last teaching panel.
            GameWatch.Instance.Back2Menu();
        }

        /// <summary>
        /// Resets selection in three places: the main window, the select mode and the UI logic
        /// mode, which is switched back to Select. DoTest calls it after guided steps so that a
        /// leftover selection or command mode does not carry into the next step.
        /// </summary>
        void ClearSelect()
        {
            Wnd_GameMain.Instance.CancelSelect();
            UILogicMode_Select.Instance.ClearSelect();
            UILogicMgr.Instance.ChangeMode(g_emUILogicMode.Select);
        }

        /// <summary>
        /// Only the first call in a nest (count 0 to 1) hides the UI and takes an input lock;
        /// deeper calls only count. An inner HideUI/ShowUI pair, such as the one in MoveCamera,
        /// therefore leaves an outer hidden state untouched.
        /// </summary>
        void HideUI()
        {
            HideUICount++;
            if (HideUICount == 1)
            {
                UILogicMgr.Instance.HideOrShowUI(false);
                LockInput();
            }
        }
        /// <summary>
        /// Reverses HideUI: the UI shows and the input lock is released only when the count reaches
        /// 0. The count clamps at 0, so a ShowUI with no HideUI outstanding still shows the UI and
        /// calls UnLockInput, which then releases one lock taken directly by LockInput if any is
        /// held.
        /// </summary>
        void ShowUI()
        {
            HideUICount--;
            if (HideUICount <= 0)
            {
                HideUICount = 0;
                UILogicMgr.Instance.HideOrShowUI(true);
                UnLockInput();
            }
        }

        /// <summary>
        /// One-step coroutine that runs a single LockObjectWait on the first command button of the
        /// info panel, the same object used by the equip and produce steps.
        /// </summary>
        public System.Collections.IEnumerator DoTest2()
        {
            yield return Wnd_TeachMash.LockObjectWait(Wnd_GameMain.Instance.UIInfo.m_thinginfo.m_cmdbnts.GetChildAt(0));
        }

        /// <summary>
        /// Number of LockInput calls not yet matched by UnLockInput.
        /// </summary>
        int LockCount;
        public void LockInput()
        {
            // Calls nest: two LockInput calls need two UnLockInput calls before IsLockInput goes
            // back to false.
            KLog.Dbg("LockInput");
            IsLockInput = true;
            LockCount++;
        }

        public void UnLockInput()
        {
            // An unlock with no lock held is ignored, so LockCount never goes below 0 and
            // IsLockInput is left unchanged.
            if (LockCount == 0)
            {
                return;
            }
            KLog.Dbg("UnLockInput");
            LockCount--;
            if (LockCount <= 0)
            {
                LockCount = 0;
                IsLockInput = false;
            }
        }

        /// <summary>
        /// Points JustThing at the target's ID, then polls each frame until CurSelectThing is the
        /// same object t. JustThing keeps t.ID afterwards; DoTest writes -1 to it at later steps.
        /// </summary>
        System.Collections.IEnumerator SelectThing(Thing t)
        {
            UILogicMode_Select.Instance.JustThing = t.ID;
            yield return new WaitUntil(() => UILogicMode_Select.Instance.CurSelectThing == t);
        }

        /// <summary>
        /// Polls each frame and finishes as soon as the current mode is anything other than
        /// IndividualCommand, so it also returns on the first check if that mode is not active.
        /// </summary>
        System.Collections.IEnumerator CommandLeave()
        {
            yield return new WaitUntil(() => UILogicMgr.Instance.GetCurMode().Mode != g_emUILogicMode.IndividualCommand);
        }

        /// <summary>
        /// Wraps MapCamera.MoveCamera for an int key. It releases camera follow, saves JustThing
        /// and sets it to -1 for the move, and hides the UI, which also locks input. Afterwards it
        /// shows the UI and restores the saved JustThing. Inside an outer HideUI the nested pair
        /// only changes the counter, so the UI stays hidden.
        /// </summary>
        System.Collections.IEnumerator MoveCamera(int key, float size = 0, float moved = 0, float sized = 0)
        {

            MapCamera.Instance.LockAtThing(null);
            int old = UILogicMode_Select.Instance.JustThing;
            UILogicMode_Select.Instance.JustThing = -1;
            HideUI();
            yield return MapCamera.Instance.MoveCamera(key, size, moved, sized);
            ShowUI();
            UILogicMode_Select.Instance.JustThing = old;
        }

        /// <summary>
        /// Same wrapping for a world position. The camera follow released here is not restored;
        /// DoTest calls LockAtThing again wherever it needs following.
        /// </summary>
        System.Collections.IEnumerator MoveCamera(Vector3 pos, float size = 0, float moved = 0, float sized = 0)
        {
            MapCamera.Instance.LockAtThing(null);
            int old = UILogicMode_Select.Instance.JustThing;
            UILogicMode_Select.Instance.JustThing = -1;
            HideUI();
            yield return MapCamera.Instance.MoveCamera(pos, size, moved, sized);
            ShowUI();
            UILogicMode_Select.Instance.JustThing = old;
        }

        /// <summary>
        /// Locks input directly instead of calling HideUI, so the interface stays visible while
        /// only the camera size changes; the lock is released when MoveCameraSize finishes.
        /// </summary>
        System.Collections.IEnumerator MoveCameraSize(float v)
        {
            LockInput();
            yield return MapCamera.Instance.MoveCameraSize(v);
            UnLockInput();
        }
    }
}
