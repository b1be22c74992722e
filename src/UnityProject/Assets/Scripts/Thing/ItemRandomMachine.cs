/*
 * Creates randomized items through ThingMgr. Each helper picks a def, a material (stuff) and a
 * quality, either from the given values or at random. Each creates the item on the world map
 * before configuring it and removes it again when setup fails. Fabao creation builds a temporary
 * source item, copies its def, stuff, name and element into the fabao, then removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public static class ItemRandomMachine
	{
		public static ItemThing RandomFu(string name = null)
		{
			if (string.IsNullOrEmpty(name))
			{
				// Without a name, a random spell name is chosen. The spell item then receives a
				// random value between 0.1 and 0.4.
				name = PracticeMgr.Instance.RandomSpellName();
			}
			return PracticeMgr.Instance.RandomSpellItem(null, name, World.RandomRange(0.1f, 0.4f), -1f, -1, false, 0);
		}

		public static ItemThing RandomFabao(g_emItemLable lable, int minrate = 0, int maxrate = 12, float Q = 0f, string oitemname = null, string ostuff = null, int rate = 0, bool keeprate = false)
		{
			string text = "TreasureFabao";
			if (lable == g_emItemLable.FightFabao)
			{
				text = "FightFaBao";
			}
			// The container item is created first, so every failure path below must remove it.
			ItemThing itemThing = ThingMgr.Instance.AddItemThing(0, text, World.Instance.map, 1, false);
			// A nonzero rate passed in overrides the random pick between minrate and maxrate.
			rate = ((rate == 0) ? World.RandomRange(minrate, maxrate) : rate);
			ItemThing itemThing2 = null;
			if (string.IsNullOrEmpty(oitemname))
			{
				// FabaoOitem holds no Esoterica, Spell or fabao label, so this call never
				// re-enters RandomFabao. A failed pick retries with the Other label.
				itemThing2 = ItemRandomMachine.RandomItem(ItemRandomMachine.FabaoOitem[World.RandomRange(0, ItemRandomMachine.FabaoOitem.Count)], 0, rate, 0f, g_emSeason.None, null);
				if (itemThing2 == null)
				{
					itemThing2 = ItemRandomMachine.RandomItem(g_emItemLable.Other, 0, rate, 0f, g_emSeason.None, null);
				}
			}
			else
			{
				// A named source item is created over the full 0 to 12 stuff range, regardless of
				// the chosen rate.
				itemThing2 = ItemRandomMachine.RandomItem(oitemname, ostuff, 0, 12, -1f, 1);
			}
			if (itemThing2 == null)
			{
				ThingMgr.Instance.RemoveThing(itemThing, false, false);
				return null;
			}
			if (maxrate > 12)
			{
				maxrate = 12;
			}
			// With keeprate, the rate is clamped to 0 to 12. Otherwise a RandomRate(0.3) roll
			// decides the cap: if it fails, a rate of 12 becomes 11. A Q of 0 means a random
			// quality from 0.1 to 0.8.
			itemThing.InitFabao(Mathf.Clamp(rate, 0, keeprate ? 12 : (World.RandomRate(0.3f) ? 12 : 11)), itemThing2.def, (itemThing2.StuffDef != null) ? itemThing2.StuffDef.Name : null, itemThing2.GetName(), lable, (Q == 0f) ? World.RandomRange(0.1f, 0.8f) : Q, null, itemThing2.ElementKind);
			itemThing.Fabao.OName = itemThing2.GetName();
			// The source item is removed only after its def, stuff, name and element have been
			// copied into the fabao.
			ThingMgr.Instance.RemoveThing(itemThing2, false, false);
			itemThing.SetName(ThingMgr.Instance.RandomFabaoName(itemThing2, null));
			return itemThing;
		}

		public static ItemThing CreateJieCloud()
		{
			string text = "JieCloud";
			ItemThing itemThing = ThingMgr.Instance.AddItemThing(0, text, World.Instance.map, 1, false);
			// The cloud is always built at rate 12 with quality 100 and no element.
			itemThing.InitFabao(12, itemThing.def, null, itemThing.GetName(), g_emItemLable.FightFabao, 100f, null, g_emElementKind.None);
			itemThing.Fabao.PS[6] = 100f;
			itemThing.AddLing(100f);
			return itemThing;
		}

		public static ItemThing RandomItem(string itemname, string stuff = null, int minrate = 0, int maxrate = 12, float qadd = -1f, int count = 1)
		{
			if (string.IsNullOrEmpty(itemname))
			{
				return null;
			}
			ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, itemname);
			// The count is capped at the def's MaxStack, so asking for 50 of an item stacking to
			// 10 yields 10.
			count = Mathf.Min(count, def.MaxStack);
			// The item is created outside the try, so the catch path can remove it.
			ItemThing itemThing = ThingMgr.Instance.AddItemThing(0, itemname, World.Instance.map, count, false);
			try
			{
				if (itemThing.def.Item.BeMade != null && itemThing.def.Item.BeMade.StuffCategories != null)
				{
					string stuffName = stuff;
					if (string.IsNullOrEmpty(stuffName))
					{
						// Without a given stuff, a random stuff category of the def is picked,
						// then a random stuff item in it within the rate range.
						StuffData stuffData = itemThing.def.Item.BeMade.StuffCategories[World.RandomRange(0, itemThing.def.Item.BeMade.StuffCategories.Count)];
						stuffName = ThingMgr.Instance.RandomStuffItemDefname(stuffData.name, minrate, maxrate);
					}
					ThingDef def2 = ThingMgr.Instance.GetDef(g_emThingType.Item, stuffName);
					// The stuff def's BeMaterial turns the def's CostStuffCount into the amount
					// inherited. A negative qadd means a random quality from 0.1 to 0.5.
					itemThing.InheritDataFromMade(def2, def2.Item.BeMaterial.GetCostCount((float)itemThing.def.Item.BeMade.CostStuffCount), 0f, null, (qadd < 0f) ? World.RandomRange(0.1f, 0.5f) : qadd);
				}
				else
				{
					// Items without stuff categories get only a quality.
					itemThing.SetQuality((qadd < 0f) ? World.RandomRange(0.1f, 0.5f) : qadd);
				}
				return itemThing;
			}
			catch (Exception ex)
			{
				// The log records the requested name and stuff. The created item is then removed,
				// and null is returned.
				KLog.Err(ex.ToString() + string.Format("\nItemName:{0} stuff:{1}", itemname, stuff), new object[0]);
			}
			ThingMgr.Instance.RemoveThing(itemThing, false, false);
			return null;
		}

		public static ItemThing RandomItem(g_emItemLable lable, int minrate = 0, int maxrate = 12, float Q = 0f, g_emSeason season = g_emSeason.None, string stuff = null)
		{
			if (lable == g_emItemLable.Esoterica)
			{
				// Esoterica items are created directly with a random rate between minrate and
				// maxrate.
				return ThingMgr.Instance.AddEsotericaItem(0, World.RandomRange(minrate, maxrate), World.Instance.map);
			}
			if (lable == g_emItemLable.FightFabao || lable == g_emItemLable.TreasureFabao)
			{
				return ItemRandomMachine.RandomFabao(lable, minrate, maxrate, Q, null, null, 0, false);
			}
			if (lable == g_emItemLable.Spell)
			{
				// Spell items get a random value from 0 to 99999 and no name, unlike RandomFu.
				return PracticeMgr.Instance.RandomSpellItem(null, null, World.RandomRange(0, 99999), -1f, -1, false, 0);
			}
			string text = string.Empty;
			if ((lable == g_emItemLable.Clothes || lable == g_emItemLable.Trousers) && season != g_emSeason.None)
			{
				// The season selects clothing only for clothes and trousers. Any other label, or
				// the None season, uses the rate-based def pick.
				text = ThingMgr.Instance.RandomClothDefname(lable, season);
			}
			else
			{
				text = ThingMgr.Instance.RandomItemDefname(lable, minrate, maxrate);
			}
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			ItemThing itemThing = ThingMgr.Instance.AddItemThing(0, text, World.Instance.map, 1, false);
			try
			{
				// Unlike the name-based overload, an item without stuff categories keeps its
				// default quality, and Q is ignored.
				if (itemThing.def.Item.BeMade != null && itemThing.def.Item.BeMade.StuffCategories != null)
				{
					if (string.IsNullOrEmpty(stuff))
					{
						StuffData stuffData = itemThing.def.Item.BeMade.StuffCategories[World.RandomRange(0, itemThing.def.Item.BeMade.StuffCategories.Count)];
						stuff = ThingMgr.Instance.RandomStuffItemDefname(stuffData.name, minrate, maxrate);
					}
					ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, stuff);
					itemThing.InheritDataFromMade(def, def.Item.BeMaterial.GetCostCount((float)itemThing.def.Item.BeMade.CostStuffCount), 0f, null, (Q == 0f) ? World.RandomRange(0.1f, 0.5f) : Q);
				}
				return itemThing;
			}
			catch (Exception ex)
			{
				KLog.Err(ex.ToString() + string.Format("\nItemName:{0} Lable:{1}", text, lable), new object[0]);
			}
			ThingMgr.Instance.RemoveThing(itemThing, false, false);
			return null;
		}

		/// <summary>
		/// The labels RandomFabao may pick a source item from. Each entry is equally likely.
		/// </summary>
		private static List<g_emItemLable> FabaoOitem = new List<g_emItemLable>
		{
			g_emItemLable.Wood,
			g_emItemLable.WoodBlock,
			g_emItemLable.Rock,
			g_emItemLable.RockBlock,
			g_emItemLable.Metal,
			g_emItemLable.Plant,
			g_emItemLable.PlantProduct,
			g_emItemLable.Ingredient,
			g_emItemLable.Meat,
			g_emItemLable.Leather,
			g_emItemLable.Cloth,
			g_emItemLable.Weapon,
			g_emItemLable.Clothes,
			g_emItemLable.Trousers,
			g_emItemLable.Food,
			g_emItemLable.Tool,
			g_emItemLable.MetalBlock,
			g_emItemLable.LeftoverMaterial,
			g_emItemLable.SpellPaper,
			g_emItemLable.Garbage,
			g_emItemLable.Other
		};
	}
}
