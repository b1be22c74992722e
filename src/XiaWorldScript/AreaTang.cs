/*
 * Implements an area bound to one tang by its Id, tracking by ID the player NPCs, not visitors,
 * who stand inside. Adding or removing grids reports the NPCs on them as entering or leaving.
 * Every 5 units of time, Step gives each tracked member of the bound, active tang a mastery
 * modifier, provided the tang's master power is above 0. SetTang changes the binding and name and
 * raises an area update event; removal unbinds the tang in SchoolMgr.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    //派系区域
    [JsonObject(MemberSerialization=MemberSerialization.Fields)]
    public class AreaTang : AreaBase
    {
        public AreaTang() : base(null)
        {
            NeedUpdate = true;
        }

        [JsonProperty]
        public int BindTang
        {
            get;
            private set;
        }

        public void SetTang(SchoolMgr.Tang tang)
        {
            // Binding the tang already bound does nothing; null unbinds and restores the default
            // name.
            if (tang != null && BindTang == tang.Id) return;
            if (tang != null)
            {
                BindTang = tang.Id;
                Name = tang.Name;
            }
            else
            {
                BindTang = 0;
                Name = TFMgr.Get("分堂区域");
            }
            EventMgr.Instance.EventTrigger(g_emEvent.AreaUpdate, null, this);
        }

        protected override void OnInit(AreaTypeDef def)
        {
            if (string.IsNullOrEmpty(Name))
            {
                Name = TFMgr.Get("分堂区域");
            }
            HasHUD = true;
        }

        protected override void OnAddGird(int key)
        {
            // NPCs standing on a grid enter the area before the base class handles the grid.
            var infoList = World.Instance.map.Things.GetNpcByKey(key);
            if (infoList != null)
            {
                foreach (var npc in infoList)
                {
                    OnNpcEnterArea(npc, key);
                }
            }
            base.OnAddGird(key);
        }

        protected override void OnRemoveGird(int key)
        {
            var infoList = World.Instance.map.Things.GetNpcByKey(key);
            if (infoList != null)
            {
                foreach (var npc in infoList)
                {
                    OnNpcLeaveArea(npc, key);
                }
            }
            base.OnRemoveGird(key);
        }
        
        /// <summary>
        /// Time since the last pass. It starts at 5, so the first Step applies modifiers at once.
        /// </summary>
        [JsonProperty]
        public float T = 5;
        public override void Step(float dt)
        {
            base.Step(dt);
            T += dt;
            if (T >= 5)
            {
                if (BindTang > 0)
                {
                    var d = SchoolMgr.Instance.GetTang(BindTang);
                    if (d != null && d.IsActive())
                    {
                        var v = SchoolGlobleMgr.Instance.GetTangMasteryDef(d.Mastery);
                        int p = d.GetTangMasterPower();
                        //派系真传效果实时更新
                        if (p > 0)
                        {
                            // Only tangs with master power above 0 grant the modifier, and the
                            // school's master power is added on top.
                            p += SchoolMgr.Instance.GetMasterPower();
                            foreach (var key in Npcs)
                            {
                                Npc npc = ThingMgr.Instance.FindThingByID(key) as Npc;
                                // Skips NPCs outside this tang and dead NPCs. Both modifier
                                // variants are removed before the disciple or non-disciple one is
                                // added again.
                                if (npc.TangJoined != BindTang || npc.IsDeath) continue;
                                npc.RemoveModifier(v.AreaModifierNei);
                                npc.RemoveModifier(v.AreaModifierWai);

                                var m = npc.AddModifier(npc.IsDisciple ? v.AreaModifierNei : v.AreaModifierWai, 1, false, p);
                                if(m != null)
                                {
                                    // A lifetime of 5.5 outlasts the 5 interval, so the modifier
                                    // lasts while it is renewed and lapses soon after the NPC
                                    // leaves or the binding ends.
                                    m.Duration = 5.5f;
                                }
                            }
                        }
                    }
                }
                T = 0;
            }
        }

        private List<int> Npcs = new List<int>();
        protected override void OnNpcEnterArea(Npc npc, int key)
        {
            // Visitors and non-player NPCs are not tracked.
            if (!npc.IsPlayerThing || npc.IsVistor) return;
            if (!Npcs.Contains(npc.ID))
            {
                Npcs.Add(npc.ID);
            }
        }

        protected override void OnNpcLeaveArea(Npc npc, int key)
        {
            if (Npcs.Contains(npc.ID))
            {
                Npcs.Remove(npc.ID);
            }
        }

        public override void OnRemove()
        {
            if (BindTang > 0)
            {
                // Clears the tang's link to this area before the base removal.
                SchoolMgr.Instance.BingTangArea(BindTang, null);
            }
            base.OnRemove();
        }

        public override void Show(bool show, bool clean = true)
        {
            base.Show(show, clean);
        }
        
    }
}
