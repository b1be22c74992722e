/*
 * Owns every flying treasure and tribulation cloud, keyed by integer id, and assigns ids from a
 * counter that starts at 1. Step advances each object once per call and drops any that become
 * invalid. Save writes only valid objects plus the next id. Load rebuilds the map and moves the
 * counter past the highest loaded id, then AfterLoad lets each object restore itself and prunes
 * any that turn invalid. GetFaBao returns null for id 0, unknown ids and invalid objects, so
 * callers can safely keep ids that have gone stale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 法宝管理：创建,保存与驱动所有飞出的法宝与劫云
    /// </summary>
    public class FabaoMgr
    {
        private Dictionary<int, FabaoBase> m_mapFabaos = new Dictionary<int, FabaoBase>();
        /// <summary>
        /// Reused snapshot buffer, so Step can remove entries from m_mapFabaos while looping over
        /// them.
        /// </summary>
        private List<FabaoBase> m_lisStep = new List<FabaoBase>();
        private int m_nID = 1;

        public void Init()
        {
            m_mapFabaos.Clear();
            m_nID = 1;
        }

        //法宝从主人(或beginkey格)飞出
        public FabaoBase CreateFaBao(ItemThing item, Npc owner, int beginkey, g_emFaBaoMode mode)
        {
            if (item == null || item.Fabao == null)
            {
                return null;
            }
            // A grid key above 0 wins. Otherwise the owner's view position is used, or the origin
            // when there is no owner.
            Vector3 pos = beginkey > 0 ? GridMgr.Inst.Grid2Postion(beginkey) : (owner != null ? owner.ViewPos : Vector3.zero);
            FabaoBase fabao = new FabaoBase(m_nID++, item, owner, mode, pos, false);
            m_mapFabaos[fabao.ID] = fabao;
            return fabao;
        }

        //渡劫者头顶的劫云
        public FabaoBase CreateJieCloud(ItemThing item, Npc owner)
        {
            // owner is dereferenced here, so it must not be null. The cloud starts JIECLOUD_HEIGHT
            // above the owner.
            FabaoBase cloud = new FabaoBase(m_nID++, item, owner, g_emFaBaoMode.Jie, owner.ViewPos + Vector3.up * FabaoBase.JIECLOUD_HEIGHT, true);
            m_mapFabaos[cloud.ID] = cloud;
            return cloud;
        }

        public FabaoBase GetFaBao(int id)
        {
            FabaoBase fabao;
            // Id 0 means "no treasure". Entries that are present but invalid are treated as
            // absent.
            if (id != 0 && m_mapFabaos.TryGetValue(id, out fabao) && fabao.IsVaild)
            {
                return fabao;
            }
            return null;
        }

        public void Step(float dt)
        {
            m_lisStep.AddRange(m_mapFabaos.Values);
            foreach (var fabao in m_lisStep)
            {
                fabao.Step(dt);
                if (!fabao.IsVaild)
                {
                    m_mapFabaos.Remove(fabao.ID);
                }
            }
            m_lisStep.Clear();
        }

        public void Save(SL_GAME data)
        {
            data.Fabaos = new List<FabaoBase>();
            foreach (var fabao in m_mapFabaos.Values)
            {
                if (fabao.IsVaild)
                {
                    data.Fabaos.Add(fabao);
                }
            }
            data.FabaoID = m_nID;
        }

        public IEnumerator Load(SL_GAME data)
        {
            m_mapFabaos.Clear();
            // Ids are never below 1, so 0 can keep meaning "none".
            m_nID = Mathf.Max(1, data.FabaoID);
            if (data.Fabaos != null)
            {
                foreach (var fabao in data.Fabaos)
                {
                    m_mapFabaos[fabao.ID] = fabao;
                    // Keeps new ids unique even if the saved counter lags, e.g. a saved FabaoID of
                    // 5 with a loaded id of 7 gives 8.
                    m_nID = Mathf.Max(m_nID, fabao.ID + 1);
                }
            }
            yield break;
        }

        public void AfterLoad(SL_GAME data)
        {
            // Copied because invalid treasures are removed from the map during the loop.
            List<FabaoBase> list = new List<FabaoBase>(m_mapFabaos.Values);
            foreach (var fabao in list)
            {
                fabao.AfterLoad();
                if (!fabao.IsVaild)
                {
                    m_mapFabaos.Remove(fabao.ID);
                }
            }
        }

        public void Destroy()
        {
            m_mapFabaos.Clear();
        }
    }
}
