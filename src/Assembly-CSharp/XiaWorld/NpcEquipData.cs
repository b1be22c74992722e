/*
 * Tracks which item an NPC has in each equipment slot, keyed by slot number, and applies or
 * removes the stat bonuses those items give. EquipItem first clears the slot through UnEquipItem.
 * It then adds modifiers and property changes scaled by the item's quality value, stores the item
 * and fires update events. UnEquipItem subtracts the same amounts and, for the weapon slot, puts
 * the fixed normal weapon back. Items equipped with normal false have their destroy event hooked
 * so a destroyed item leaves its slot. Init must set the owner before any equip, and GetSaveData
 * and AfterLoad carry the slot map to and from save data as item IDs.
 */
using System.Collections.Generic;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	public class NpcEquipData
	{
		/// <summary>
		/// Owner whose modifiers and properties change; EquipItem does nothing while it is null.
		/// </summary>
		public Npc me;

		/// <summary>
		/// Slot number to item. Unequipping stores null instead of removing the key, so every
		/// reader skips null values.
		/// </summary>
		private Dictionary<int, ItemThing> m_mapEquips = new Dictionary<int, ItemThing>();

		/// <summary>
		/// The fallback weapon: UnEquipItem never removes it, GetEquip returns it when the weapon
		/// slot holds nothing better, and DamageBroken leaves it undamaged.
		/// </summary>
		public ItemThing NormalWeapon
		{
			get;
			private set;
		}

		public NpcEquipData()
		{
		}

		public void Init(Npc me)
		{
			this.me = me;
		}

		/// <summary>
		/// RandomRange(1, Count + 1) gives a step count from 1 to Count, and the enumerator is
		/// advanced that many times. With 3 slots, a roll of 2 returns the second entry in
		/// dictionary order. The result is null when that entry is the normal weapon, and the entry
		/// itself may also be null after an unequip.
		/// </summary>
		public ItemThing GetRandomEqupt()
		{
			Dictionary<int, ItemThing>.Enumerator enumerator = this.m_mapEquips.GetEnumerator();
			int num = World.RandomRange(1, this.m_mapEquips.Count + 1);
			for (int i = 0; i < num; i++)
			{
				enumerator.MoveNext();
			}
			if (enumerator.Current.Value != this.NormalWeapon)
			{
				return enumerator.Current.Value;
			}
			return null;
		}

		/// <summary>
		/// Writes the normal weapon's ID and each non-null slot as slot number to item ID,
		/// replacing any earlier equip record in data.
		/// </summary>
		public void GetSaveData(SL_Npc data)
		{
			data.Equip = new SL_NpcEquip();
			if (this.NormalWeapon != null)
			{
				data.Equip.Normal = this.NormalWeapon.ID;
			}
			foreach (KeyValuePair<int, ItemThing> item in this.m_mapEquips)
			{
				if (item.Value != null)
				{
					data.Equip.Equips.Add(item.Key, item.Value.ID);
				}
			}
		}

		/// <summary>
		/// Resolves saved IDs back to items and fills the slots directly, hooking their destroy
		/// events. It does not go through EquipItem, so no modifiers or events are applied here.
		/// IDs that no longer resolve to an ItemThing are skipped.
		/// </summary>
		public void AfterLoad(SL_Npc data)
		{
			if (data.Equip == null)
			{
				return;
			}
			this.NormalWeapon = (ThingMgr.Instance.FindThingByID(data.Equip.Normal) as ItemThing);
			foreach (KeyValuePair<int, int> equip in data.Equip.Equips)
			{
				ItemThing itemThing = ThingMgr.Instance.FindThingByID(equip.Value) as ItemThing;
				if (itemThing != null)
				{
					this.m_mapEquips[equip.Key] = itemThing;
					itemThing.EventOnDestroy += this.OnItemDestroy;
				}
			}
		}

		/// <summary>
		/// Sums the stack Count of equipped items that pass both filters. An empty name or tag
		/// turns that filter off, and the tag filter needs CheckTag over tmin..tmax to return more
		/// than zero. With no filters it counts every item in every non-empty slot.
		/// </summary>
		public int CheckEquptCount(string name, string tag = null, int tmin = 1, int tmax = 999)
		{
			int num = 0;
			if (this.m_mapEquips == null)
			{
				return num;
			}
			foreach (KeyValuePair<int, ItemThing> mapEquip in this.m_mapEquips)
			{
				if (mapEquip.Value != null)
				{
					if (!string.IsNullOrEmpty(name) && mapEquip.Value.def.Name != name)
					{
						continue;
					}
					if (!string.IsNullOrEmpty(tag) && mapEquip.Value.TagData.CheckTag(tag, tmin, tmax) <= 0)
					{
						continue;
					}
					num += mapEquip.Value.Count;
				}
			}
			return num;
		}

		/// <summary>
		/// Scans tool slots Tool1 through Tool7 inclusive and returns the first one whose
		/// definition name matches exactly, or null.
		/// </summary>
		public ItemThing FindTool(string name)
		{
			for (g_emEquipType equipType = g_emEquipType.Tool1; equipType <= g_emEquipType.Tool7; equipType++)
			{
				ItemThing equip = this.GetEquip(equipType);
				if (equip != null && equip.def.Name == name)
				{
					return equip;
				}
			}
			return null;
		}

		/// <summary>
		/// Only fills the weapon slot when it is truly empty, since GetEquipReal ignores fallbacks.
		/// It does so with normal false, so the item's modifiers are applied like any other equip.
		/// </summary>
		public void SetNormalAttackWeapon(ItemThing t)
		{
			this.NormalWeapon = t;
			if (this.GetEquipReal(g_emEquipType.Weapon) == null)
			{
				this.EquipItem(t, g_emEquipType.Weapon, false);
			}
		}

		/// <summary>
		/// Damages the item by fraction p of its max HP, so p = 0.1 on MaxHp 200 deals 20. GetEquip
		/// is used, so for the weapon slot this can hit the axe or pickaxe fallback, while the
		/// normal weapon is never damaged.
		/// </summary>
		public void DamageBroken(g_emEquipType type, float p)
		{
			ItemThing equip = this.GetEquip(type);
			if (equip != null)
			{
				if (equip == this.NormalWeapon)
				{
					return;
				}
				equip.ReduceDamage(equip.MaxHp * p, null, g_emElementKind.None, g_emDamageSource.None, null);
			}
		}

		/// <summary>
		/// Every guard must pass (a real slot type, a non-null item, an owner that is set, valid
		/// and alive, and a PropertyMgr) or nothing happens.
		/// </summary>
		public void EquipItem(ItemThing item, g_emEquipType type, bool normal = false)
		{
			if (type != g_emEquipType.None)
			{
				if (item != null)
				{
					if (this.me != null)
					{
						if (this.me.IsValid)
						{
							if (!this.me.IsDeath)
							{
								if (this.me.PropertyMgr != null)
								{
									// The effective weapon is captured before anything changes, so
									// the UpdateNpcWeapon event at the end fires only when it
									// differs.
									ItemThing equip = this.GetEquip(g_emEquipType.Weapon);
									// With normal true, which is how UnEquipItem restores the
									// normal weapon, there is no slot clearing, no modifiers and
									// no destroy hook; the item is only stored and the events
									// fire.
									if (!normal)
									{
										if (World.Instance.NewBee && this.me.IsPlayerThing && !this.me.IsVistor && item.GetName() == TFMgr.Get("轻身符"))
										{
											TeachMgr.Instance.FinishTask(15);
										}
										// Clearing the slot first removes the old item's bonuses
										// so they are not stacked with the new ones.
										this.UnEquipItem(type, true, 0);
										float qualityEquipValue = item.GetQualityEquipValue();
										if (item.def.Item.Equip != null)
										{
											if (!string.IsNullOrEmpty(item.def.Item.Equip.ToolModifier))
											{
												// Tool modifier strength defaults to the quality
												// value, but a material with BeMaterial data
												// replaces it outright instead of scaling it.
												// Quality 1.5 gives 1.5, yet a material coefficient
												// of 1.2 gives 1.2.
												float @base = 1f * qualityEquipValue;
												if (item.StuffDef != null && item.StuffDef.Item.BeMaterial != null)
												{
													@base = item.StuffDef.Item.BeMaterial.WorkSpeedCoefficientWhenBeMain;
												}
												this.me.AddModifier(item.def.Item.Equip.ToolModifier, @base, false, 1);
											}
											if (!string.IsNullOrEmpty(item.def.Item.Equip.Modifier))
											{
												this.me.AddModifier(item.def.Item.Equip.Modifier, qualityEquipValue, false, 1);
											}
											if (item.def.Item.Equip.EquptData != null)
											{
												foreach (ItemEquptData equptDatum in item.def.Item.Equip.EquptData)
												{
													this.me.PropertyMgr.ModifierProperty(equptDatum.name, equptDatum.addv * qualityEquipValue, equptDatum.addp * qualityEquipValue, 0f, 0f);
												}
											}
										}
										// Temperature range bonuses widen both the comfort and the
										// tolerance limit by the same scaled amount.
										if (item.TempMaxAdd != 0f)
										{
											this.me.PropertyMgr.ModifierProperty("ComfyTMax", item.TempMaxAdd * qualityEquipValue, 0f, 0f, 0f);
											this.me.PropertyMgr.ModifierProperty("ToleranceTMax", item.TempMaxAdd * qualityEquipValue, 0f, 0f, 0f);
										}
										if (item.TempMinAdd != 0f)
										{
											this.me.PropertyMgr.ModifierProperty("ComfyTMin", item.TempMinAdd * qualityEquipValue, 0f, 0f, 0f);
											this.me.PropertyMgr.ModifierProperty("ToleranceTMin", item.TempMinAdd * qualityEquipValue, 0f, 0f, 0f);
										}
										if (item.LingShield != 0f)
										{
											this.me.PropertyMgr.ModifierProperty("NpcFight_ShieldConversionEquipAdd", item.LingShield * qualityEquipValue, 0f, 0f, 0f);
										}
										if (item.EquptData != null)
										{
											foreach (ItemEquptData equptDatum2 in item.EquptData)
											{
												this.me.PropertyMgr.ModifierProperty(equptDatum2.name, equptDatum2.addv * qualityEquipValue, equptDatum2.addp * qualityEquipValue, 0f, 0f);
											}
										}
										// Lets OnItemDestroy empty the slot if the item is
										// destroyed while worn.
										item.EventOnDestroy += this.OnItemDestroy;
									}
									this.m_mapEquips[(int)type] = item;
									if (type == g_emEquipType.AtkFabao)
									{
										this.AddFabaoModifier(item);
									}
									if (type == g_emEquipType.Weapon && this.me.FightBody != null)
									{
										// A weapon's attack skill becomes the fighter's normal
										// attack.
										this.me.FightBody.SetNormalAttack(item.def.Item.Equip.AttackSkill);
									}
									if (type == g_emEquipType.Weapon && !item.IsNormalWeapon && !MessageMgr.UseOldMessage)
									{
										MessageMgr.Instance.RemoveMessage(28, new List<Thing>
										{
											this.me
										});
									}
									// Equipping one of these three system tools clears the
									// matching reminder message for this NPC.
									switch (item.def.Name)
									{
									case "Item_SysAxe":
										if (!MessageMgr.UseOldMessage)
										{
											MessageMgr.Instance.RemoveMessage(29, new List<Thing>
											{
												this.me
											});
										}
										break;
									case "Item_SysPickaxe":
										if (!MessageMgr.UseOldMessage)
										{
											MessageMgr.Instance.RemoveMessage(30, new List<Thing>
											{
												this.me
											});
										}
										break;
									case "Item_SysSickle":
										if (!MessageMgr.UseOldMessage)
										{
											MessageMgr.Instance.RemoveMessage(31, new List<Thing>
											{
												this.me
											});
										}
										break;
									}
									EventMgr.Instance.EventTrigger(g_emEvent.EquipUpdate, this.me, item);
									// Only these three slots change how the NPC looks, so only
									// they request a view refresh.
									if (type == g_emEquipType.Clothes || type == g_emEquipType.Hat || type == g_emEquipType.Trousers)
									{
										EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcView, this.me);
									}
									if (equip != this.GetEquip(g_emEquipType.Weapon))
									{
										EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcWeapon, this.me);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the slot holding the destroyed thing. If none matches, type stays None and
		/// UnEquipItem returns at once.
		/// </summary>
		private void OnItemDestroy(Thing t)
		{
			g_emEquipType type = g_emEquipType.None;
			foreach (KeyValuePair<int, ItemThing> mapEquip in this.m_mapEquips)
			{
				if (mapEquip.Value == t)
				{
					type = (g_emEquipType)mapEquip.Key;
					break;
				}
			}
			this.UnEquipItem(type, true, 0);
		}

		/// <summary>
		/// Raw slot lookup with no weapon fallback; returns null for None or an empty slot.
		/// </summary>
		public ItemThing GetEquipReal(g_emEquipType type)
		{
			if (type != g_emEquipType.None)
			{
				ItemThing result = null;
				this.m_mapEquips.TryGetValue((int)type, out result);
				return result;
			}
			return null;
		}

		/// <summary>
		/// For the weapon slot, an empty slot or one holding only the normal weapon falls back to
		/// an equipped axe tool, then a pickaxe tool, then the normal weapon itself.
		/// </summary>
		public ItemThing GetEquip(g_emEquipType type)
		{
			if (type != g_emEquipType.None)
			{
				ItemThing result = null;
				this.m_mapEquips.TryGetValue((int)type, out result);
				if (type == g_emEquipType.Weapon)
				{
					if (result == null || result == this.NormalWeapon)
					{
						result = this.FindTool("Item_SysAxe");
						if (result == null)
						{
							result = this.FindTool("Item_SysPickaxe");
						}
						if (result == null)
						{
							result = this.NormalWeapon;
						}
					}
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// With the LostHand flag at 2 or more, only the normal weapon is usable, whatever is
		/// equipped.
		/// </summary>
		public ItemThing GetWeapon()
		{
			if (this.me.CheckSpecialFlag(g_emNpcSpecailFlag.LostHand) >= 2)
			{
				return this.NormalWeapon;
			}
			return this.GetEquip(g_emEquipType.Weapon);
		}

		/// <summary>
		/// Walks every slot number below Pants and unequips each one; None returns at once in
		/// UnEquipItem.
		/// </summary>
		public void UnEquipAll(bool drop = true)
		{
			for (g_emEquipType equipType = g_emEquipType.None; equipType < g_emEquipType.Pants; equipType++)
			{
				this.UnEquipItem(equipType, drop, 0);
			}
		}

		/// <summary>
		/// Refills the attack fabao's ling from the NPC's own ling while the fabao is not fighting
		/// and is below its max.
		/// </summary>
		public void Step(float dt)
		{
			ItemThing equip = this.GetEquip(g_emEquipType.AtkFabao);
			if (this.me != null && equip != null && equip.Fabao != null && !equip.Fabao.IsFighting && equip.LingV < equip.MaxLing)
			{
				// For example, LingRecover 10 with an add-percent of 0.5 and dt 0.2 gives 10 × 1.5
				// × 0.2 = 3. The transfer is skipped unless the NPC has strictly more ling than
				// that.
				float num = equip.Fabao.GetProperty(g_emFaBaoP.LingRecover) * (1f + this.me.GetProperty("NpcFight_FabaoLingRecoverAddP")) * dt;
				if (this.me.LingV > num)
				{
					equip.AddLing(num);
					this.me.AddLing(0f - num);
				}
			}
		}

		/// <summary>
		/// Finds the first slot, from Weapon up to just before Pants, whose raw item is this one
		/// and unequips it. Nothing happens if the item is not equipped.
		/// </summary>
		public void UnEquipItem(ItemThing item, bool drop = true, int key = 0)
		{
			for (g_emEquipType equipType = g_emEquipType.Weapon; equipType < g_emEquipType.Pants; equipType++)
			{
				if (this.GetEquipReal(equipType) == item)
				{
					this.UnEquipItem(equipType, drop, key);
					break;
				}
			}
		}

		/// <summary>
		/// Adds one bonus modifier chosen by how the fabao's element relates to the element of the
		/// NPC's practiced gong; any other relation adds nothing. UnEquipItem removes all three
		/// names.
		/// </summary>
		private void AddFabaoModifier(ItemThing item)
		{
			switch (GameDefine.CheckElementRelation(item.ElementKind, this.me.PropertyMgr.Practice.Gong.ElementKind))
			{
			case g_emElementRelation.Born:
				this.me.AddModifier("SysFabao_Positive", 1f, false, 1);
				break;
			case g_emElementRelation.Same:
				this.me.AddModifier("SysFabao_Same", 1f, false, 1);
				break;
			case g_emElementRelation.Contrary:
				this.me.AddModifier("SysFabao_Negative", 1f, false, 1);
				break;
			}
		}

		/// <summary>
		/// Returns the removed item, or null when the slot is None, is empty, or holds the normal
		/// weapon, which cannot be unequipped.
		/// </summary>
		public ItemThing UnEquipItem(g_emEquipType type, bool drop = true, int key = 0)
		{
			if (type == g_emEquipType.None)
			{
				return null;
			}
			ItemThing equipReal = this.GetEquipReal(type);
			if (equipReal == null)
			{
				return null;
			}
			if (equipReal == this.NormalWeapon)
			{
				return null;
			}
			ItemThing equipReal2 = this.GetEquipReal(type);
			// Amounts are recomputed from the item's current quality value and subtracted,
			// mirroring EquipItem step by step, so they cancel only when that value matches the
			// one used at equip time.
			float qualityEquipValue = equipReal.GetQualityEquipValue();
			if (equipReal.def.Item.Equip != null)
			{
				if (!string.IsNullOrEmpty(equipReal.def.Item.Equip.ToolModifier))
				{
					this.me.RemoveModifier(equipReal.def.Item.Equip.ToolModifier);
				}
				if (!string.IsNullOrEmpty(equipReal.def.Item.Equip.Modifier))
				{
					this.me.RemoveModifier(equipReal.def.Item.Equip.Modifier);
				}
				if (equipReal.def.Item.Equip.EquptData != null)
				{
					foreach (ItemEquptData equptDatum in equipReal.def.Item.Equip.EquptData)
					{
						this.me.PropertyMgr.ModifierProperty(equptDatum.name, (0f - equptDatum.addv) * qualityEquipValue, (0f - equptDatum.addp) * qualityEquipValue, 0f, 0f);
					}
				}
			}
			if (equipReal.TempMaxAdd != 0f)
			{
				this.me.PropertyMgr.ModifierProperty("ComfyTMax", (0f - equipReal.TempMaxAdd) * qualityEquipValue, 0f, 0f, 0f);
				this.me.PropertyMgr.ModifierProperty("ToleranceTMax", (0f - equipReal.TempMaxAdd) * qualityEquipValue, 0f, 0f, 0f);
			}
			if (equipReal.TempMinAdd != 0f)
			{
				this.me.PropertyMgr.ModifierProperty("ComfyTMin", (0f - equipReal.TempMinAdd) * qualityEquipValue, 0f, 0f, 0f);
				this.me.PropertyMgr.ModifierProperty("ToleranceTMin", (0f - equipReal.TempMinAdd) * qualityEquipValue, 0f, 0f, 0f);
			}
			if (equipReal.LingShield != 0f)
			{
				this.me.PropertyMgr.ModifierProperty("NpcFight_ShieldConversionEquipAdd", (0f - equipReal.LingShield) * qualityEquipValue, 0f, 0f, 0f);
			}
			if (equipReal.EquptData != null)
			{
				foreach (ItemEquptData equptDatum2 in equipReal.EquptData)
				{
					this.me.PropertyMgr.ModifierProperty(equptDatum2.name, (0f - equptDatum2.addv) * qualityEquipValue, (0f - equptDatum2.addp) * qualityEquipValue, 0f, 0f);
				}
			}
			equipReal.EventOnDestroy -= this.OnItemDestroy;
			this.m_mapEquips[(int)type] = null;
			// With drop true the item is dropped only if it is still in the NPC's bag; key is
			// passed on to DropItem.
			if (equipReal != this.NormalWeapon && drop && this.me.Bag.ItemInBag(equipReal))
			{
				this.me.Bag.DropItem(equipReal, key);
			}
			if (type == g_emEquipType.Weapon)
			{
				// Puts the normal weapon back with normal true, so it gets no modifiers; a null
				// normal weapon leaves the slot empty.
				this.EquipItem(this.NormalWeapon, g_emEquipType.Weapon, true);
			}
			if (type == g_emEquipType.AtkFabao)
			{
				this.me.RemoveModifier("SysFabao_Positive");
				this.me.RemoveModifier("SysFabao_Same");
				this.me.RemoveModifier("SysFabao_Negative");
			}
			EventMgr.Instance.EventTrigger(g_emEvent.EquipUpdate, this.me);
			if (type == g_emEquipType.Clothes || type == g_emEquipType.Hat || type == g_emEquipType.Trousers)
			{
				EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcView, this.me);
			}
			// equipReal2 is the raw weapon-slot item before removal, compared with the raw slot
			// afterwards to decide on a weapon event.
			if (equipReal2 != this.GetEquipReal(g_emEquipType.Weapon))
			{
				EventMgr.Instance.EventTrigger(g_emEvent.UpdateNpcWeapon, this.me);
			}
			return equipReal;
		}

		/// <summary>
		/// True when the raw weapon slot is empty or holds only the normal weapon; axe and pickaxe
		/// fallbacks don't count.
		/// </summary>
		public bool NoWeapon()
		{
			ItemThing itemThing = this.GetEquipReal(g_emEquipType.Weapon);
			return itemThing == null || itemThing == this.NormalWeapon;
		}

		public bool IsNormalWeapon(ItemThing item)
		{
			return item == this.NormalWeapon;
		}
	}
}
