/*
 * Builds and caches one UI action button per magic name, with cost checks and behaviour taken from
 * that magic's definition. GetBntData reads the definition from PracticeMgr, creates an
 * NpcMagicBnt and stores it in a static dictionary. It then replaces DoAct, OnCheckEnable and, for
 * some magic, Act, IsActed and GetTargetPos with closures over that definition. When a command
 * name is given, the constructor routes Act through CMDAct, so a click either starts the magic or
 * cancels the running command. Enable checks test the costs first and only then the
 * definition-specific OnCheckEnable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{


    public class NpcMagicBnt : ThingUIActionBntBase
    {
        /// <summary>
        /// Keyed by magic name and shared by every NPC, so per-NPC state is always read from the
        /// Thing passed in; entries are only added, by GetBntData.
        /// </summary>
        static Dictionary<string, NpcMagicBnt> sMagicData = new Dictionary<string, NpcMagicBnt>();
        public float CostLing;
        public float CostAge;
        public float CostGong;
        public List<ItemCostData> ItemCost;

        public string CMD;
        /// <summary>
        /// No-op default; GetBntData replaces it with the real behaviour.
        /// </summary>
        public System.Action<Thing, AreaBase> DoAct = delegate (Thing t, AreaBase a) { };
        public System.Func<Thing, AreaBase, bool> OnCheckEnable = delegate (Thing t, AreaBase a) { return true; };
        public NpcMagicBnt(string cmd = null, float ling = 0, float age = 0, float gong = 0, List<ItemCostData> cost = null)
        {
            CMD = cmd;
            CostLing = ling;
            CostAge = age;
            ItemCost = cost;
            CostGong = gong;

            // Validity decides whether the button applies to this NPC at all; enablement decides
            // whether it can be pressed now.
            IsVaild = CheckVaild;
            IsEnable = CheckEnable;

            if (!string.IsNullOrEmpty(CMD))
            {
                Act = CMDAct;
                IsActed = CMDIsActed;
                GetTargetPos = CMDPos;
            }
            else
            {
                // This stores the delegate DoAct holds at this moment, the no-op, so a later
                // assignment to DoAct does not reach Act; GetBntData re-points Act for that
                // reason.
                Act = DoAct;
            }

        }

        /// <summary>
        /// Only living, non-corpse NPCs owned by the player get the button.
        /// </summary>
        bool CheckVaild(Thing t, AreaBase a)
        {
            Npc jinlingzi = t as Npc;
            if (jinlingzi.IsDeath || jinlingzi.IsCorpse || !jinlingzi.IsPlayerThing)
                return false;
            return true;
        }
        bool CheckEnable(Thing t, AreaBase a)
        {
            Npc npc = t as Npc;
            // While the command is already running, the button stays enabled whatever the costs,
            // so CMDAct can cancel it.
            if (!string.IsNullOrEmpty(CMD))
            {
                Command o = npc.CheckCommandSingle(CMD);
                if (o != null)
                    return true;
            }

            // Each cost is a lower bound; for example MaxAge 100, Age 95 and CostAge 10 leave 5
            // years remaining, which is less than 10, so the button is disabled.
            if (npc.LingV < CostLing || npc.MaxAge - npc.Age < CostAge || npc.PropertyMgr.Practice.StageValue < CostGong || !npc.CanDoMagic())
                return false;
            if (ItemCost != null && ItemCost.Count > 0)
            {
                foreach (var c in ItemCost)
                {
                    // Items are counted in the shared world warehouse, not on the NPC, and every
                    // listed item must be present in full.
                    if (World.Instance.Warehouse.GetItemCount(c.name) < c.count)
                        return false;
                }
            }
            return OnCheckEnable(t, a);
        }



        /// <summary>
        /// Toggle: with no running command this starts the magic, otherwise it removes the command.
        /// </summary>
        void CMDAct(Thing t, AreaBase a)
        {
            Npc npc = t as Npc;
            Command o = npc.CheckCommandSingle(CMD);
            if (o == null)
            {
                DoAct(t, a);
            }
            else
            {
                npc.RemoveCommand(CMD);
            }

        }

        bool CMDIsActed(Thing t, AreaBase a)
        {
            Npc npc = t as Npc;
            return npc.CheckCommandSingle(CMD) != null;
        }

        /// <summary>
        /// Yields one position for the running command, or null when none is running.
        /// </summary>
        List<Vector3> CMDPos(Thing t, AreaBase a)
        {
            Npc npc = t as Npc;
            Command o = npc.CheckCommandSingle(CMD);
            if (o == null)
                return null;
            return new List<Vector3>() { o.Pos };
        }


        #region static
        public static NpcMagicBnt GetBntData(string magic)
        {
            NpcMagicBnt p = null;
            // A cache hit returns the same instance to every caller.
            if (sMagicData.TryGetValue(magic, out p))
                return p;
            var def = PracticeMgr.Instance.GetMagicDef(magic);

            // An unknown magic returns null and is not cached, so each later call looks it up
            // again.
            if (def == null)
                return null;
            p = new NpcMagicBnt(def.CMD, def.CostLing, def.CostAge, def.CostGong, def.ItemCost);
            sMagicData[magic] = p;
            p.Name = def.DisplayName;
            p.Desc = def.Desc;
            p.Icon = def.Icon;

            p.DoAct = delegate (Thing t, AreaBase a)
            {
                if (def.Type == MagicDef.MagicType.Class)
                {
                    // Class magic shares the "MagicNormal" command type, so the running one is
                    // found by matching the magic name stored in WorkParam3; finishing it makes
                    // the click a cancel.
                    var cmds = t.CheckCommand("MagicNormal");
                    if (cmds != null)
                    {
                        foreach (CommandMagicNormal co in cmds)
                        {
                            if (co.IsValid() && (string)co.WorkParam3 == magic)
                            {
                                co.FinishCommand(false);
                                return;
                            }
                        }
                    }
                    // Magic that needs a target switches the UI into target-selection mode; the
                    // icon follows where SelectMode falls relative to Continue.
                    if (def.SelectMode != g_emSelectMode.NoSelect)
                    {
                        var mmld = new UIMainMenuListDef_Data()
                        {
                            Icon = def.SelectMode <= g_emSelectMode.Continue ? "res/Sprs/ui/icon_sousuo01" : "res/Sprs/ui/icon_storagearea"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.MagicCommand, mmld, false, magic, t);
                    }
                    else
                    {
                        // WorkParam3 holds the magic name so IsActed, GetTargetPos and the cancel
                        // path can find this command later.
                        t.AddCommand("MagicNormal", null, false, magic).WorkParam3 = magic;
                    }

                }
                else
                {
                    if (def.SelectType != g_emIndividualCommandType.None)
                    {

                        var mmld = new UIMainMenuListDef_Data()
                        {
                            Icon = "res/Sprs/ui/icon_sousuo01"
                        };
                        UILogicMgr.Instance.ChangeMode(g_emUILogicMode.IndividualCommand, mmld, false, t, def.SelectType, def.CMD, def.CheckFlag, magic);
                    }
                    else
                    {
                        Npc npc = t as Npc;
                        // Removing first keeps at most one command of this kind on the NPC.
                        npc.RemoveCommand(def.CMD);
                        npc.AddCommand(def.CMD, npc).WorkParam3 = magic;

                    }

                }
            };

            // These overrides filter "MagicNormal" commands by magic name, because the
            // constructor's CMD-based versions cannot tell class magic apart.
            if (def.Type == MagicDef.MagicType.Class)
            {

                p.IsActed = delegate (Thing t, AreaBase a)
                {
                    var cmds = t.CheckCommand("MagicNormal");
                    if (cmds == null)
                        return false;
                    foreach (CommandMagicNormal co in cmds)
                    {
                        if (co.IsValid() && (string)co.WorkParam3 == magic)
                            return true;
                    }
                    return false;
                };
                p.GetTargetPos = delegate (Thing t, AreaBase a)
                {
                    var cmds = t.CheckCommand("MagicNormal");
                    if (cmds == null)
                        return null;
                    List<Vector3> ps = new List<Vector3>();
                    foreach (CommandMagicNormal co in cmds)
                    {
                        // Keys are thing IDs when isthing is set and grid keys otherwise; IDs that
                        // no longer resolve to a thing are skipped.
                        if (co.IsValid() && (string)co.WorkParam3 == magic && co.keys != null && co.keys.Count > 0)
                        {
                            foreach (var cd in co.keys)
                            {
                                if (co.isthing)
                                {
                                    var th = ThingMgr.Instance.FindThingByID(cd);
                                    if (th != null)
                                        ps.Add(th.ViewPos);
                                }
                                else
                                    ps.Add(GridMgr.Inst.Grid2Postion(cd));
                            }
                        }
                    }
                    return ps;
                };
            }
            // Re-points Act to the closure just assigned, which the constructor could not capture.
            if (string.IsNullOrEmpty(def.CMD))
            {
                p.Act = p.DoAct;
            }
            p.OnCheckEnable = delegate (Thing t, AreaBase a)
            {
                // Having the definition's flag disables the magic rather than enabling it.
                if (def.EnableFlag != g_emNpcSpecailFlag.None)
                {
                    Npc npc = t as Npc;
                    if (npc != null && npc.HasSpecialFlag(def.EnableFlag))
                        return false;
                }
                if (def.Type == MagicDef.MagicType.Class)
                {
                    return PracticeMgr.Instance.GetMagicClass(magic).EnableCheck(t);
                }
                return true;
            };

            return p;
        }
        #endregion

    }
}
