/*
 * Runs a fengshui challenge chosen by Flag. Enter turns off autosave and starts a coroutine that
 * shows tutorial pages. Step is polled each frame to test the win condition, and Finished shows
 * the congratulation window once. Flag 1 checks beds and flag 2 counts rooms; with any other flag
 * no pages appear and Step never finishes.
 */
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.UI.InGame;

namespace XiaWorld
{
    public class ChallengeHelper
    {
        int Flag;//1床铺风水，2房间风水

        public ChallengeHelper(int flag)
        {
            this.Flag = flag;
        }

        public void Enter()
        {

            GameMain.Instance.CloseAutoSave = true;
            // The coroutine runs on GameWatch because this class is not a MonoBehaviour. Enter
            // returns at once and the pages appear later.
            GameWatch.Instance.StartCoroutine(this.ShowMsg());
        }

        IEnumerator ShowMsg()
        {
            // Waits one second of scaled game time before the first page.
            yield return new WaitForSeconds(1f);
            switch (this.Flag)
            {
                case 1:
                    // Each yield waits on the returned ShowTeach enumerator, so the pages appear
                    // one after another in order, not all at once.
                    yield return Wnd_Teach.ShowTeach(0,TFMgr.Get("此间房屋中，[color=#ff0000]床铺风水[/color]出了问题。房屋主人终日被噩梦缠身，请尝试调整床铺风水，使之化凶为吉。"), "ui/TX/JD1");
                    yield return Wnd_Teach.ShowTeach(0,TFMgr.Get("所谓风水，指的是目标建筑五行属性，与所在位置五行分布的融洽关系。\n例如：[color=#ff0000]火属性[/color]的建筑在[color=#ff0000]水属性[/color]的环境中，就会因[color=#ff0000]水克火[/color]的原因而风水不好。\n[color=#ff0000]火属性[/color]的建筑在[color=#ff0000]木属性[/color]的环境中，因[color=#ff0000]木生火[/color]之故，风水就会很棒。\n在屏幕左上角可以随时查看五行生克关系。"), "ui/TX/JD2");
                    yield return Wnd_Teach.ShowTeach(0,TFMgr.Get("你可以通过屏幕左上角的太极图来进入风水视图，在风水试图下，屏幕中央的五边形即为鼠标所在位置的五行分布。"), "ui/TX/JD3");
                    yield return Wnd_Teach.ShowTeach(0,TFMgr.Get("[color=#ff0000]装饰性建筑[/color]/[color=#ff0000]地板[/color]/[color=#ff0000]墙壁[/color]根据其主材料不同可以改变附近的五行分布，请尝试使用合适的材料去改换床铺附近的建筑，使之风水化凶为吉。"), "ui/TX/JD4");
                    break;
                case 2:
                    yield return Wnd_Teach.ShowTeach(0,TFMgr.Get("一座深山中的大宅因风水不好而频发怪事，请尝试改善大宅中的四个房间的风水，使之化凶为吉。\n可以点击房间中的空地来选中房间。"), "ui/TX/KN1");
                    yield return Wnd_Teach.ShowTeach(0,TFMgr.Get("房间风水与房内风水建筑的风水有关，此外还因使房间[color=#ff0000]布局[/color]处于恰当状态，无论拥挤或空旷都会影响房间风水。"), "ui/TX/KN2");
                    break;
            }
        }

        /// <summary>
        /// Set to true only in Finished. Once it is set, Step does nothing and the message cannot
        /// repeat.
        /// </summary>
        bool IsFinished = false;
        /// <summary>
        /// 每一帧调用检查过关条件
        /// </summary>
        public void Step(float dt)
        {
            if (IsFinished)
                return;
            switch (this.Flag)
            {
                case 1:
                    // Looks for a "Sleep" building, passing the other search arguments as given.
                    // The predicate accepts only a building inside a room whose FengShui compares
                    // less than or equal to g_emFengshuiRank.Bad, and any match ends the
                    // challenge.
                    var bed=World.Instance.map.Things.FindBuilding(null, 9999, "Sleep", 0, false, false,1,9999, bd =>
                    {
                        if (bd.AtRoom == null)
                            return false;
                        if (bd.FengShui<= g_emFengshuiRank.Bad)
                            return true;
                        return false;
                    });
                    if (bed != null)
                        this.Finished();
                    break;
                case 2:
                    // Counts areas whose def is named "Room" and whose FengShui, as an int, is 3
                    // or lower. For example, rooms at 3, 2, 5 and 1 give a count of 3, so the
                    // challenge continues.
                    int roomfs = AreaMgr.Instance.GetAreaCount(a=>
                    {
                        if (a.def.Name != "Room")
                            return false;
                        if((int)(a as AreaRoom).FengShui>3)
                            return false;
                        return true;
                        });
                    if (roomfs >= 4)
                        this.Finished();
                    break;
            }
        }


        /// <summary>
        /// 完成
        /// </summary>
        private void Finished()
        {
            if (this.IsFinished)
                return;
            // The window is shown before the flag is set, and the guard above stops a second
            // window.
            Wnd_Teach.Instance.Show(TFMgr.Get("恭喜你完成挑战！您可以回到主菜单选择其他内容或者继续游戏。"), "ui/Teach/teach7");
            this.IsFinished = true;
        }
    }
}
