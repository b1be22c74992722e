/*
 * Shows the equipment of one NPC in an equipment window and lets the player unequip items. The
 * constructor maps each fixed slot type to its button and tags the button with that type.
 * UpdateDate fills those buttons, plus a pooled list of tool slots, from npc.Equip, and binds
 * tooltips and an unequip click handler to occupied slots. OnShow refreshes the window and
 * subscribes to equip-update and NPC-select events, which run UpdateDate again. OnHide
 * unsubscribes and clears npc. When the NPC changes, the old NPC's view camera is turned off and
 * the new one's is turned on. npc must be set through UpdateData or OnSelectNpc before OnShow,
 * because UpdateDate dereferences it.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld.UI.InGame;

public class Panel_Equpt : Panel_Base
{
    private UI_WindowEquip UIInfo;
    private XiaWorld.Npc npc;

    /// <summary>
    /// Maps slot type to button for the fixed slots only. Tool slots are built in m_n87 on each
    /// refresh.
    /// </summary>
    private Dictionary<XiaWorld.g_emEquipType, UI_Bnt_EquipItem> bnts = new Dictionary<XiaWorld.g_emEquipType, UI_Bnt_EquipItem>();

    public Panel_Equpt(UI_WindowEquip ui)
    {
        UIInfo = ui;

        bnts.Add(XiaWorld.g_emEquipType.AtkFabao, UIInfo.m_AtkFabao);
        bnts.Add(XiaWorld.g_emEquipType.Clothes, UIInfo.m_clothes);
        bnts.Add(XiaWorld.g_emEquipType.Hat, UIInfo.m_hat);
        bnts.Add(XiaWorld.g_emEquipType.Trousers, UIInfo.m_trousers);
        bnts.Add(XiaWorld.g_emEquipType.Weapon, UIInfo.m_Weapon);
        bnts.Add(XiaWorld.g_emEquipType.Esoterica, UIInfo.m_miji);
        bnts.Add(XiaWorld.g_emEquipType.Fu1, UIInfo.m_fu1);
        bnts.Add(XiaWorld.g_emEquipType.Fu2, UIInfo.m_fu2);
        bnts.Add(XiaWorld.g_emEquipType.Fu3, UIInfo.m_fu3);

        // The toggle writes AutoWear on whichever NPC is current when it changes.
        UIInfo.m_n97.onChanged.Add(() =>
        {
            npc.AutoWear = UIInfo.m_n97.selected;
        });

        foreach (var item in bnts)
        {
            // Each button's data holds its slot type, which OnClick casts back to pick the slot to
            // unequip.
            item.Value.data = item.Key;
        }

        // m_mod displays the NPC view texture shared from RenderPool.
        UIInfo.m_mod.texture = new NTexture(RenderPool.Instance.NpcViewTex);
    }

    public void UpdateData(XiaWorld.Npc me)
    {
        if (npc != null && npc.view != null)
        {
            npc.view.ViewCamera.enabled = false;
        }
        npc = me;
        if (npc.view != null)
        {
            npc.view.ViewCamera.enabled = true;
        }
    }

    public override void OnShow(object[] objs = null)
    {
        UpdateDate();

        XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.EquipUpdate, OnEquipUpdate);
        XiaWorld.EventMgr.Instance.RegisterEvent(XiaWorld.g_emEvent.SelectNpc, OnSelectNpc);
    }

    public override void OnUpdate(float dt)
    {
        // Runs the same checks as OnSelectNpc on each update. Hide is called if the NPC becomes
        // invalid, loses Equip, is hidden, or belongs to a race with HasEquip <= 0.
        if (npc == null || !npc.IsValid || npc.Equip == null || npc.IsHide || npc.Race.HasEquip <= 0)
        {
            Hide();
        }
    }

    void Hide()
    {
    }

    void OnSelectNpc(XiaWorld.Thing t, object[] objs)
    {
        var me = t as XiaWorld.Npc;
        // If the selection is not an NPC or cannot wear equipment, the current npc and its camera
        // are left unchanged.
        if (me == null || !me.IsValid || me.Equip == null || me.IsHide || me.Race.HasEquip <= 0)
        {
            Hide();
            return;
        }

        if (npc != null && npc.view != null)
        {
            npc.view.ViewCamera.enabled = false;
        }
        npc = me;
        if (npc.view != null)
        {
            npc.view.ViewCamera.enabled = true;
        }
        
        UpdateDate();
    }

    void OnEquipUpdate(XiaWorld.Thing t, object[] objs)
    {
        // Ignores equipment changes on any thing other than the shown NPC.
        if (t != npc)
            return;

        UpdateDate();
    }

    void UpdateDate()
    {
        // Page 0 is used when the NPC practises no Gong, and page 1 otherwise.
        UIInfo.m_Mode.selectedIndex = npc.PropertyMgr.Practice.Gong == null ? 0 : 1;
        // Auto-wear can be toggled only for player-owned, non-visitor, Wisdom-race NPCs that are
        // neither puppets nor zombies.
        UIInfo.m_n97.enabled = npc.IsPlayerThing && !npc.IsVistor && npc.Race.RaceType == XiaWorld.g_emNpcRaceType.Wisdom && !npc.IsPuppet && !npc.IsZombie;
        UIInfo.m_n97.selected = npc.AutoWear;
        UIInfo.m_frame.title = npc.GetName();
        foreach (var item in bnts)
        {
            var equip = npc.Equip.GetEquipReal(item.Key);
            // Empty slots and normal weapons show no icon and get no tooltip or click handler.
            // Remove and Add keep a slot from ending up with duplicate or stale handlers across
            // refreshes.
            if (equip == null || npc.Equip.IsNormalWeapon(equip))
            {
                item.Value.icon = string.Empty;
                Wnd_TipPopPanel.Instance.RemoveBind(item.Value);
                item.Value.onClick.Remove(OnClick);
            } else
            {
                item.Value.icon = string.Format("thingid://{0}", equip.ID);
                Wnd_TipPopPanel.Instance.AddBind(item.Value, equip, npc);
                item.Value.onClick.Add(OnClick);
            }
        }

        // Tool buttons go back to the pool and are recreated, one for each enum value from Tool1
        // up to but not including ToolMax. Unlike the fixed slots, they skip the normal-weapon
        // check.
        UIInfo.m_n87.RemoveChildrenToPool();
        for (int i = (int)XiaWorld.g_emEquipType.Tool1; i < (int)XiaWorld.g_emEquipType.ToolMax; i++)
        {
            UI_Bnt_EquipItem item = (UI_Bnt_EquipItem)UIInfo.m_n87.AddItemFromPool();
            XiaWorld.g_emEquipType type = (XiaWorld.g_emEquipType)i;
            item.data = type;
            var equip = npc.Equip.GetEquipReal(type);
            if (equip == null)
            {
                item.icon = string.Empty;
                Wnd_TipPopPanel.Instance.RemoveBind(item);
                item.onClick.Remove(OnClick);
            } else
            {
                item.icon = string.Format("thingid://{0}", equip.ID);
                Wnd_TipPopPanel.Instance.AddBind(item, equip, npc);
                item.onClick.Add(OnClick);
            }
        }
    }

    void OnClick(EventContext context)
    {
        // Unequipping is blocked for NPCs that are not player-owned, are fighting, carry
        // FLAG_CANNOT_UNEQUPT, are visitors or are gods.
        if (!npc.IsPlayerThing || npc.FightBody.IsFighting || npc.HasSpecialFlag(XiaWorld.g_emNpcSpecailFlag.FLAG_CANNOT_UNEQUPT) || npc.IsVistor || npc.IsGod)
        {
            return;
        }
        XiaWorld.g_emEquipType et = (XiaWorld.g_emEquipType)((context.sender as GComponent).data);
        // Confirmation dialog: a reply of "1" unequips the slot captured in et, and the tooltip
        // panel is hidden whatever the answer.
        Wnd_Message.Show(TFMgr.Get("卸下这个装备吗？"), 2, (str) =>
        {
            if (str == "1")
            {
                npc.Equip.UnEquipItem(et);
            }
            Wnd_TipPopPanel.Instance.Hide();
        }, true, TFMgr.Get("装备"));
    }

    public override void OnHide()
    {
        if (npc != null && npc.view != null)
        {
            npc.view.ViewCamera.enabled = false;
        }
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.EquipUpdate, OnEquipUpdate);
        XiaWorld.EventMgr.Instance.RemoveEvent(XiaWorld.g_emEvent.SelectNpc, OnSelectNpc);
        npc = null;
    }
}
