/*
 * Tracks a fixed set of tutorial tasks in three groups of six ids (1–6, 11–16, 21–26), each with a
 * localized title and description. FinishTask records an id only while the world's NewBee flag is
 * set, raises a task-update event, and triggers a game event once every task is done. GetLevel
 * turns the finished set into a tier from 0 to 3. The finished list is saved and loaded with the
 * game, Init publishes the singleton, and Destroy clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    public class TeachMgr : IManagerModule
    {
        /// <summary>
        /// Each value holds two localized strings: index 0 is the title and index 1 the
        /// description.
        /// </summary>
        public Dictionary<int, string[]> Tasks;
        /// <summary>
        /// Ids of completed tasks. FinishTask never adds an id that is already present.
        /// </summary>
        private List<int> Finished;

        public TeachMgr()
        {
            Tasks = new Dictionary<int, string[]>();
            Tasks.Add(1, new string[2] { TFMgr.Get("积累木料"), TFMgr.Get("建造材料加工点，并在材料加工点完成50份木料的制作") });
            Tasks.Add(2, new string[2] { TFMgr.Get("有家可归"), TFMgr.Get("建造一个房间，并为每个角色分配床铺") });
            Tasks.Add(3, new string[2] { TFMgr.Get("开垦农田"), TFMgr.Get("规划一片农田，并将作物设定为小麦。（灵土，沃土肥沃度较高，更适宜植物生长）") });
            Tasks.Add(4, new string[2] { TFMgr.Get("获得水源"), TFMgr.Get("建造水井，以获得干净的水源。") });
            Tasks.Add(5, new string[2] { TFMgr.Get("粮食储备"), TFMgr.Get("积累50份耐储存的食物（烤肉/面饼/果脯）") });
            Tasks.Add(6, new string[2] { TFMgr.Get("修仙之始"), TFMgr.Get("将一名弟子完成筑基，并晋升内门") });

            Tasks.Add(11, new string[2] { TFMgr.Get("建立门派"), TFMgr.Get("打开右下角的门派面板，建立自己的门派。") });
            Tasks.Add(12, new string[2] { TFMgr.Get("灵药仙草"), TFMgr.Get("规划一片药田，并将作物设定为灵仙草。") });
            Tasks.Add(13, new string[2] { TFMgr.Get("风水堪舆"), TFMgr.Get("建造观星台，并将一个房间的风水调整到吉或者大吉。") });
            Tasks.Add(14, new string[2] { TFMgr.Get("突破瓶颈"), TFMgr.Get("尝试突破瓶颈一次，不论成功与否。") });
            Tasks.Add(15, new string[2] { TFMgr.Get("符箓绘制"), TFMgr.Get("画一张轻身符，并给一个弟子装备") });
            Tasks.Add(16, new string[2] { TFMgr.Get("初涉红尘"), TFMgr.Get("完成秘闻太一石匣（秘闻触发后，通过历练，前往南屏村完成。）") });

            Tasks.Add(21, new string[2] { TFMgr.Get("心境圆润"), TFMgr.Get("将心境调整到圆润。（选择角色，通过屏幕下方的人物面板，切换至调心模式，角色会专心恢复心境。情绪会影响心境的最大值，想要良好的心境请先保证良好的情绪。）") });
            Tasks.Add(22, new string[2] { TFMgr.Get("参玄悟妙"), TFMgr.Get("积累2000点参悟点。（选择角色，通过屏幕下方的人物面板，切换至练功模式，角色会专心练功，加速参悟点的积累。）") });
            Tasks.Add(23, new string[2] { TFMgr.Get("领悟道法"), TFMgr.Get("参悟一次秘籍。（通过修炼面板-参悟进入参悟树来参悟秘籍。）") });
            Tasks.Add(24, new string[2] { TFMgr.Get("法宝炼制"), TFMgr.Get("建造炼宝台，并完成一次法宝炼制。") });
            Tasks.Add(25, new string[2] { TFMgr.Get("开炉炼丹"), TFMgr.Get("建造炼丹炉，并完成一次精元丹的炼制。") });
            Tasks.Add(26, new string[2] { TFMgr.Get("结丹修士"), TFMgr.Get("将一名修行者突破到结丹境界（选择角色，通过屏幕下方的人物面板，切换至练功模式，可以专攻修炼，以提高境界。）") });

            Finished = new List<int>();
        }

        public static TeachMgr Instance { get; private set; }

        public override void Init()
        {
            Instance = this;
        }

        public int GetLevel()
        {
            int level = 0;
            // Group i covers ids i*10+1 to i*10+6, and a group only counts if every earlier group
            // is complete. Example: with 1–6 finished and 14 not, the first group raises level to
            // 1, then the check of 14 fails and 1 is returned. The loop yields at most 3.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 1; j < 7; j++)
                {
                    if (!CheckTask(i * 10 + j))
                        return level;
                }
                level++;
            }
            return Mathf.Clamp(level, 0, 3);
        }

        public bool CheckTask(int id)
        {
            return Finished.Contains(id);
        }

        public void FinishTask(int id)
        {
            // While NewBee is unset, calls are ignored and no events fire.
            if (!World.Instance.NewBee)
                return;
            if (Finished.Contains(id))
                return;
            Finished.Add(id);

            EventMgr.Instance.EventTrigger(g_emEvent.TaskUpdate, null, new object[0]);
            // Reached when the finished count equals the 18 defined tasks. Because duplicates are
            // rejected above, this happens on the call that adds the last one.
            if (Finished.Count == Tasks.Count)
            {
                GameEventMgr.Instance.TriggerEvent(10026, null, null, null, false, 0);
            }
        }

        public override void Save(SL_GAME data)
        {
            data.Teach = new SL_TEACH();
            // Assigns the live list itself, so later FinishTask calls also change data.Teach until
            // it is replaced.
            data.Teach.Finished = Finished;
            base.Save(data);
        }

        public override IEnumerator Load(SL_GAME data)
        {
            // A save without teaching data keeps the current list, which is the empty one from the
            // constructor on a fresh manager.
            if (data.Teach != null && data.Teach.Finished != null)
            {
                Finished = data.Teach.Finished;
            }

            return base.Load(data);
        }
        public override void AfterLoad(SL_GAME data)
        {
        }

        public override void Destroy()
        {
            Instance = null;
        }
    }
}
