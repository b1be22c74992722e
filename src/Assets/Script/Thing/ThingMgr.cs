/*
 * Keeps every thing in the world (items, plants, buildings, spaces, command markers and NPCs) and
 * the definitions they are built from, with lookup by ID and by type. Init loads and merges
 * definitions from the mod XML, then builds the label indexes, clothes tables and producer lists
 * from them, so those indexes depend on the definitions already being loaded. New things enter
 * through the Add* factories, which all go through AddThing for an ID. Step updates a slice of
 * them each frame and drops the ones that became invalid. GetSaveData and LoadSaveData turn this
 * state into an SL_Things and back, and AfterLoad must follow LoadSaveData to finish rebuilding
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using XiaWorld;
using System.Xml.Serialization;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    //plant mgr npc mgr
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class ThingMgr : IManagerModule
    {
        /// <summary>
        /// Definitions grouped by the int value of their g_emThingType, then by def name. Entries
        /// hold raw XML data until GetDef first resolves their parent chain.
        /// </summary>
        public Dictionary<int, Dictionary<string, ThingDef>> m_mapThingDefs = new Dictionary<int, Dictionary<string, ThingDef>>();

        /// <summary>
        /// Built and initialised in Init; read by GetSpecialRandomName and GetSpecialNameDesc.
        /// </summary>
        private SpecialNamesDatas m_cSpecialNames;
        /// <summary>
        /// Built and initialised in Init; backs RandomArtData and GetArtData.
        /// </summary>
        private ArtItemDatas m_cArtItems;

        /// <summary>
        /// Next free thing ID, starting at 1 so that 0 can mean "no ID yet" in AddThing and
        /// FindThingByID can reject ids ≤ 0. It is written to and read back from the save so IDs
        /// stay unique across loads.
        /// </summary>
        private int mid = 1;

        /// <summary>
        /// Things grouped by the int value of their ThingType. GetThingList and GetSaveData read
        /// it, and AfterLoad walks all of it.
        /// </summary>
        private Dictionary<int, List<Thing>> m_mapThings = new Dictionary<int, List<Thing>>();
        /// <summary>
        /// ID lookup for every registered thing. AddThing fills it at once, even while deferring,
        /// so FindThingByID sees new things during Step.
        /// </summary>
        public Dictionary<int, Thing> m_mapThingbyID = new Dictionary<int, Thing>();

        /// <summary>
        /// Things added while Step is iterating. They are already in m_mapThingbyID and go into the
        /// lists once Step finishes.
        /// </summary>
        List<Thing> delayList = new List<Thing>();

        /// <summary>
        /// All non-NPC things in the order Step walks them, a slice per frame, using lastindex.
        /// </summary>
        List<Thing> m_lisThingsWithoutNpc = new List<Thing>();
        /// <summary>
        /// NPCs only. Step updates all of them each frame, and NpcJobStep walks them a few at a
        /// time.
        /// </summary>
        public List<Npc> NpcList = new List<Npc>();

        public static ThingMgr Instance { get; private set; }

        /// <summary>
        /// Def name mapped to the ID of the single shared weapon item made by GetNormalWeapon.
        /// Saved and restored with the game.
        /// </summary>
        Dictionary<string, int> mapNormalWeapon = new Dictionary<string, int>();
        /// <summary>
        /// Physical label defs by name, filled from ItemPhysicalLable.xml by LoadPhysicalLables.
        /// </summary>
        Dictionary<string, PhysicalLableDef> mapPhysicalLables = new Dictionary<string, PhysicalLableDef>();
        /// <summary>
        /// Item label mapped to the def names that random item generation may pick: non-equipment
        /// items, or equipment that has a BeMade recipe.
        /// </summary>
        Dictionary<g_emItemLable, List<string>> mapLable2ItemName = new Dictionary<g_emItemLable, List<string>>();
        /// <summary>
        /// Item label mapped to the def names of items that can serve as building or crafting
        /// material (BeMaterial set).
        /// </summary>
        Dictionary<g_emItemLable, List<string>> mapLable2StuffItemName = new Dictionary<g_emItemLable, List<string>>();

        /// <summary>
        /// Keys look like "&lt;ID&gt;_M&lt;j&gt;" or "&lt;ID&gt;_F&lt;j&gt;" with j from 0 to 5.
        /// Each value holds two colours.
        /// </summary>
        Dictionary<string, Color[]> mapClothesColors = new Dictionary<string, Color[]>();
        /// <summary>
        /// Clothes ID mapped to a pair: index 0 is the male mod, index 1 the female mod.
        /// </summary>
        Dictionary<int, int[]> mapClothesMod = new Dictionary<int, int[]>();

        /// <summary>
        /// Item label mapped to the ThingNames of the buildings whose Produces list yields an item
        /// with that label.
        /// </summary>
        Dictionary<g_emItemLable, List<string>> ProduceFrom = new Dictionary<g_emItemLable, List<string>>();
        /// <summary>
        /// Hotkey number mapped to the IDs of the things bound to it. Each Thing also keeps its own
        /// HotKey, and the two are kept in step by SetHotKey and AfterLoad.
        /// </summary>
        Dictionary<int, List<int>> HotKeyEx = new Dictionary<int, List<int>>();

        /// <summary>
        /// Resolved in Init through GetDef, so its parent chain is already merged.
        /// </summary>
        static public ThingDef WoodDef { get; private set; }

      

        /// <summary>
        /// Shared fallback of two whites. The same array instance is stored for every empty colour
        /// cell and returned for every missing key.
        /// </summary>
        Color[] defcolor = new Color[] { Color.white,Color.white};

        /// <summary>
        /// Sets Instance first, because later steps such as GetDef callers may reach back through
        /// ThingMgr.Instance. The index builders run last, since they read the merged definitions.
        /// </summary>
        public override void Init()
        {
            Instance = this;

            KLog.Log(KLogLevel.Load, "Load ThingDefs");
            // Clearing lets Init run again without old definitions surviving.
            m_mapThingDefs.Clear();
            int count = 0;
            // The callback runs once per XML file the mod loader finds. A def with the same type
            // and name as one already loaded replaces it, so later files override earlier ones.
            ModsMgr.Instance.LoadXmlDefs<ThingDefs>("Settings/ThingDef", (ThingDefs defs, int flag) =>
            {
                foreach (ThingDef def in defs.Defs)
                {
                    // Null entries and defs with Disable above zero are skipped and never become
                    // available through GetDef.
                    if (def == null)
                        continue;
                    if (def.Disable > 0)
                        continue;
                    
                    // Collider data is prepared once here, at load time.
                    if (def.Collider != null)
                        def.Collider.Init();
                    if (!m_mapThingDefs.ContainsKey((int)def.Type))
                        m_mapThingDefs[(int)def.Type] = new Dictionary<string, ThingDef>();

                    if(!m_mapThingDefs[(int)def.Type].ContainsKey(def.Name))
                        m_mapThingDefs[(int)def.Type].Add(def.Name,def);
                    else
                        m_mapThingDefs[(int)def.Type][def.Name]= def;

                    // Counts every accepted def, replacements included, so the logged total can
                    // exceed the number of distinct names.
                    count++;
                }
            }, "*.xml");

            // Each text names its def's type in sParam as a g_emThingType member name, parsed with
            // Enum.Parse. Its Name picks the def, which must already exist from the load above.
            ModsMgr.Instance.LoadXmlDefsLanguage<XmlTexts>("Settings/ThingDef", (XmlTexts defs, int flag) =>
            {
                foreach (XmlText text in defs.texts)
                {
                    if (text == null)
                        continue;
                    GameUlt.FillText<ThingDef>(m_mapThingDefs[(int)Enum.Parse(typeof(g_emThingType), text.sParam)][text.Name], text);      
                }
            });

            // Done after all XML is loaded so the Item_Wood def can inherit from its parent.
            ThingMgr.WoodDef = GetDef(g_emThingType.Item, "Item_Wood"); 

            KLog.Log(KLogLevel.Load, "Load ThingDefs Count:"+count);

            // Both data sets are created fresh on every Init.
            m_cSpecialNames = new SpecialNamesDatas();
            m_cSpecialNames.Init();
            m_cArtItems = new ArtItemDatas();
            m_cArtItems.Init();

            // Physical labels do not depend on ThingDefs. The next calls do, and they also call
            // GetDef, which resolves inheritance as a side effect.
            LoadPhysicalLables();
            InitItemLableMap();
        

            InitClothesColor();
            InitClothesMod();

            InitItemProduce();
        }

        /// <summary>
        /// Fills mapClothesColors from every ClothesColor table the mod loader finds. A later table
        /// overwrites keys an earlier one set.
        /// </summary>
        void InitClothesColor()
        {
            mapClothesColors.Clear();

            ModsMgr.Instance.LoadTable("Settings/Display/ClothesColor",
   (KTabObject tab, int flag, string filepath) =>
   {
       // Data starts at row 3 of the table, and the last row is included.
       for (int row = 3; row <= tab.Row; row++)
       {

           // Six model slots per row, each with a male column M<j> and a female column F<j>.
           for (int j = 0; j <= 5; j++)
           {
               string id = tab.GetValue<string>(row, "ID");
               // For example, ID 7 and j = 2 give the key "7_M2"; GetClothesColor builds the same
               // string.
               string key = id + "_M" + j ; 
               string value = tab.GetValue<string>(row, "M" + j);
               // An empty cell still gets an entry, so the fallback is explicit rather than a
               // missing key.
               if (string.IsNullOrEmpty(value))
               {
                   mapClothesColors[key] = defcolor;
               }
               else
               {
                   // A filled cell holds two HTML colour strings joined by '|'. The first becomes
                   // index 0 and the second index 1.
                   Color[] one = new Color[2];
                        string[] split = value.Split('|');
                   for (int i = 0; i < 2; i++)
                   {
                       one[i ] = GameUlt.HtmlString2Color(split[i]);
                   }
                   mapClothesColors[key] = one;

               }

               // Same handling for the female column of this slot.
               key = id + "_F" + j;
               value = tab.GetValue<string>(row, "F" + j);
               if (string.IsNullOrEmpty(value))
               {
                   mapClothesColors[key] = defcolor;
               }
               else
               {
                   Color[] one = new Color[2];
                   string[] split = value.Split('|');
                   for (int i = 0; i < 2; i++)
                   {
                       one[i] = GameUlt.HtmlString2Color(split[i]);
                   }
                   mapClothesColors[key] = one;

               }
           }

       }
   }, "*.txt");
        }

        /// <summary>
        /// Binds a hotkey to one thing. Everything previously bound to that key gets HotKey -1
        /// before the list is replaced.
        /// </summary>
        public void SetHotKey(Thing t, int key)
        {
            if (HotKeyEx.ContainsKey(key))
            {
                foreach(int tid in HotKeyEx[key])
                {
                    Thing thing = FindThingByID(tid);
                    if (thing != null)
                        thing.HotKey = -1;
                }
            }

            // The old list is replaced, not merged. The thing's own previous key (if any) keeps
            // its list entry; only the HotKey field moves.
            HotKeyEx[key] = new List<int> { t.ID};
            t.HotKey = key;
        }

        /// <summary>
        /// Group version of SetHotKey. Null entries in ts are skipped, so the stored list can be
        /// shorter than ts, or empty.
        /// </summary>
        public void SetHotKey(List<Thing> ts, int key)
        {
            if (HotKeyEx.ContainsKey(key))
            {
                var levious = HotKeyEx[key];
                foreach (int tid in levious)
                {
                    Thing thing = FindThingByID(tid);
                    if (thing != null)
                        thing.HotKey = -1;
                }
            }
            // The new list is created even when ts is empty, which leaves the key bound to
            // nothing.
            HotKeyEx[key] = new List<int>();
            foreach (Thing t in ts)
            {
                if(t!=null)
                {
                    HotKeyEx[key].Add(t.ID);
                    t.HotKey = key;
                }
            }
        }

        /// <summary>
        /// Selects what a hotkey points to. Things that are hidden or not on the ground are passed
        /// over.
        /// </summary>
        public void Jump2HotKey(int key)
        {
            if (HotKeyEx.ContainsKey(key))
            {
                List<int> ids = HotKeyEx[key];
                if (ids.Count == 0)
                    return;
                // One bound thing: pressing the key while it is already selected also moves the
                // camera to it, so a second press centres the view.
                if(ids.Count==1)
                {
                    Thing thing = FindThingByID(ids[0]);
                    
                    if (thing != null&&!thing.IsHide&&thing.AtG)               
                    {
                        if (thing.IsSelected)
                            MapCamera.Instance.LookKey(thing.Key);
                        UILogicMode_Select.Instance.SelectThing(thing);
                    }
                }
                else
                {
                    // Several bound things are filtered and passed together to SelectNpcs. The
                    // filtered list may be empty.
                    List<Thing> selects = new List<Thing>();
                    foreach(int tid in ids)
                    {
                        Thing thing = FindThingByID(tid);
                        if(thing!=null&&!thing.IsHide&&thing.AtG)
                        {
                            selects.Add(thing);
                        }
                    }
                    UILogicMode_Select.Instance.SelectNpcs(selects);
                }
            }
        }

        /// <summary>
        /// Builds the same key format as InitClothesColor. Female gives "_F" and every other sex
        /// gives "_M", so id 7, Female, mod 2 looks up "7_F2".
        /// </summary>
        public Color[] GetClothesColor(int id, g_emNpcSex sex, int mod)
        {
            string key = id + (sex == g_emNpcSex.Female ? "_F" : "_M") + mod;
            Color[] result = null;
            // Missing keys return the shared defcolor array.
            if (!mapClothesColors.TryGetValue(key, out result))
                return defcolor;
            return result;
        }

        /// <summary>
        /// Reads ClothesMod.txt directly through GFileUtil, not through the per-mod table loader
        /// used for colours.
        /// </summary>
        void InitClothesMod()
        {
            mapClothesMod.Clear();

            string filepath = GFileUtil.LocateFile("Settings/Display/ClothesMod.txt");
            string path = GFileUtil.ReadTXT(filepath.Replace("\\","/"), true);
            KTabObject buff = KTabReader.OpenString(path, System.Text.Encoding.UTF8);

            // Rows start at 3. Rows whose ID is zero or negative are skipped, and a repeated ID
            // overwrites the earlier row.
            for (int row = 3; row <= buff.Row; row++)
            {
                int id= buff.GetValue<int>(row, "ID");
                if (id <= 0)
                    continue;

                mapClothesMod[id]=new int[2] { buff.GetValue<int>(row, "MMod"), buff.GetValue<int>(row, "FMod") };
            }
        }

        /// <summary>
        /// Both name tables are opened on first use by RandomFabaoName and then kept for the rest
        /// of the session.
        /// </summary>
        KTabObject FabaoPrefix;
        KTabObject FabaoMid;
        /// <summary>
        /// Joins a prefix, a middle part and a suffix. Prefixes come from a row of Prefix.txt,
        /// middles from a row of Mid.txt, and suffixes from the item def's comma-separated
        /// FabaoSuffix. Each row's column 1 is a comma-separated list that one entry is drawn from.
        /// </summary>
        public string RandomFabaoName(ItemThing item, g_emPrestigeRank? rank = null)
        {
            if (FabaoPrefix == null)
                FabaoPrefix = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/FabaoName/Prefix.txt", System.Text.Encoding.UTF8);
            // Row 1 is the prefix row used when the element does not decide it.
            int index = 1;
            if (item.ElementKind != g_emElementKind.None)
            {
                // An item with an element uses the row for that element with probability 0.8. For
                // example, an element kind whose enum value is 3 reads row 4.
                if (World.RandomRate(0.8f))
                {
                    index = (int)item.ElementKind + 1;
                }
            }

            string[] sps = FabaoPrefix.GetValue<string>(index, 1).Split(',');
            string prefix = sps[World.RandomRange(1, sps.Length)];

            if (FabaoMid == null)
                FabaoMid = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/FabaoName/Mid.txt", System.Text.Encoding.UTF8);
            // The middle row is random unless a rank is given. None forces row 1, Xiaxing or above
            // row 2, Hundaozei or below row 3; any other rank keeps the random row.
            index = World.RandomRange(1, 4);
            if (rank != null)
            {
                if (rank == g_emPrestigeRank.None)
                    index = 1;
                else if (rank >= g_emPrestigeRank.Xiaxing)
                    index = 2;
                else if (rank <= g_emPrestigeRank.Hundaozei)
                {
                    index = 3;
                }
            }

            sps = FabaoMid.GetValue<string>(index, 1).Split(',');
            // This local mid hides the mid ID counter field inside this method.
            string mid = sps[World.RandomRange(1,sps.Length)];
            // When the middle part equals the prefix it is dropped, so the same word is not
            // repeated.
            if (mid == prefix)
                mid = string.Empty;

            // Suffixes are drawn from index 0, while prefix and middle draws start their range at
            // 1.
            sps = item.def.Item.FabaoSuffix.Split(',');
            string suffix = sps[World.RandomRange(0, sps.Length)];

            return prefix + mid + suffix;
        }

        /// <summary>
        /// Unknown clothes IDs give 0. Male reads the MMod column and any other sex reads FMod.
        /// </summary>
        public int GetClothesModIndex(int id, g_emNpcSex sex)
        {
            int[] value = null;
            if (!mapClothesMod.TryGetValue(id, out value))
                return 0;
            return value[sex == g_emNpcSex.Male ? 0 : 1];
        }

        /// <summary>
        /// Builds ProduceFrom so GetItemFrom can answer which buildings make items of a label.
        /// Needs the Building defs to be loaded; every building name is resolved through GetDef to
        /// get inherited Produces.
        /// </summary>
        void InitItemProduce()
        {
            ProduceFrom.Clear();
            Dictionary<string, ThingDef> buildings = m_mapThingDefs[(int)g_emThingType.Building];
            foreach (var at in buildings)
            {
                ThingDef def = GetDef(g_emThingType.Building, at.Key);
                // Buildings with no Produces are skipped, as are defs whose name ends in "Base".
                if (def.Building.Produces == null || def.Building.Produces.Count == 0 || def.Name.EndsWith("Base"))
                    continue;

                foreach (var pat in def.Building.Produces)
                {
                    // Each produced entry's item def is resolved, and the building is listed under
                    // that item's label. Duplicates are filtered so a building appears once per
                    // label.
                    ThingDef item = GetDef(g_emThingType.Item, pat.ThingDef);
                    g_emItemLable lable = item.Item.Lable;
                    List<string> ss = null;
                    if (!ProduceFrom.TryGetValue(lable, out ss))
                    {
                        ss = new List<string>();
                        ProduceFrom[lable] = ss;
                    }
                    if(!ss.Contains(def.ThingName))
                    ss.Add(def.ThingName);

                }

            }

        }

        /// <summary>
        /// Returns the internal list itself, or null when no building produces that label.
        /// </summary>
        public List<string> GetItemFrom(g_emItemLable name)
        {
            List<string> ss = null;
            ProduceFrom.TryGetValue(name, out ss);
            return ss;
        }

        /// <summary>
        /// Fills the two label indexes used by the random item pickers. Each item def is resolved
        /// through GetDef first, so inherited fields are included.
        /// </summary>
        void InitItemLableMap()
        {
            mapLable2StuffItemName.Clear();
            mapLable2ItemName.Clear();
            Dictionary<string, ThingDef> items = m_mapThingDefs[(int)g_emThingType.Item];
            foreach (var at in items)
            {
                ThingDef def = GetDef(g_emThingType.Item, at.Key);
                if(def.Item==null)
                {
                    KLog.Err("def.Item == null " + at.Key);
                    continue;
                }
                // NotRandom 1 always excludes an item. NotRandom 2 excludes it unless the game is
                // in Build mode at the time Init runs.
                if (def.Item.NotRandom == 1||(def.Item.NotRandom==2&&GameWatch.Instance.Mode!=g_emGameMode.Build))
                    continue;

                if (def.Item != null && !def.Name.EndsWith("Base"))
                {
                    // Equipment enters the random pool only if it has a BeMade recipe; all other
                    // kinds enter regardless.
                    if (def.Item.Kind != g_emItemKind.Equipment || def.Item.BeMade != null)
                    {
                        //有制作的物品才需要做此标记
                        List<string> ss = null;
                        if (!mapLable2ItemName.TryGetValue(def.Item.Lable, out ss))
                        {
                            ss = new List<string>();
                            mapLable2ItemName[def.Item.Lable] = ss;
                        }

                        if (!ss.Contains(def.Name))
                        {
                            ss.Add(def.Name);
                        }
                    }

                    // Any item with BeMaterial also goes into the stuff index, so an item can sit
                    // in both indexes.
                    if (def.Item.BeMaterial != null)
                    {
                        List<string> ss = null;
                        if (!mapLable2StuffItemName.TryGetValue(def.Item.Lable, out ss))
                        {
                            ss = new List<string>();
                            mapLable2StuffItemName[def.Item.Lable] = ss;
                        }

                        if (!ss.Contains(def.Name))
                        {
                            ss.Add(def.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads ItemPhysicalLable.xml into mapPhysicalLables. An empty file leaves the map empty.
        /// </summary>
        private void LoadPhysicalLables()
        {
            mapPhysicalLables.Clear();
            try
            {
                string path = GFileUtil.ReadTXT(GFileUtil.LocateFile("Settings/World/ItemPhysicalLable.xml"), true);
                if (path.Length==0)
                    return;
                XmlSerializer xs = new XmlSerializer(typeof(PhysicalLableDefs));

                PhysicalLableDefs parser = (PhysicalLableDefs)xs.Deserialize(new System.IO.StringReader(path));
                foreach (var at in parser.Lables)
                {
                    // Dictionary.Add throws on a repeated name. The catch below then logs it, and
                    // the labels added before the duplicate remain.
                    mapPhysicalLables.Add(at.Name, at);
                }
            }
            catch (Exception err)
            {
                KLog.Err("LoadPhysicalLables Error！\n" + err);
            }
        }

        //随机返回某物品lable的defname，有rate限制
        public string RandomItemDefname(g_emItemLable lable, int minr = 0, int maxr = 12)
        {
            // Labels with no entry return null.
            List<string> ss = null;
            if (!mapLable2ItemName.TryGetValue(lable, out ss))
            {
                return null;
            }

            // With the default full range, every name has an equal chance and Rate is not checked.
            if (minr <= 0 && maxr >= 12)
            {
                return ss[World.RandomRange(0, ss.Count)];
            }

            // Otherwise a random starting point is chosen, and the list is scanned once, wrapping
            // around, for the first name whose Rate lies within [minr, maxr]. For [A, B, C] with
            // ncount 2, Current starts at B, then C, then wraps to A.
            var it = ss.GetEnumerator();

            int ncount = World.RandomRange(1, ss.Count + 1);

            for (int i = 0; i < ncount; i++)
                it.MoveNext();
            for (int i = 0; i < ss.Count; i++)
            {
                ThingDef def = GetDef(g_emThingType.Item, it.Current);
                if (def.Rate <= maxr && def.Rate >= minr)
                {
                    return it.Current;
                }
                if (!it.MoveNext())
                {
                    // At the end of the list a fresh enumerator restarts at index 0.
                    it = ss.GetEnumerator();
                    it.MoveNext();
                }
            }
            // If no name fits the range, a name is picked without the rate filter, so a non-null
            // label never yields null here.
            return ss[World.RandomRange(0, ss.Count)];
        }

        /// <summary>
        /// Uses the same wrapping scan over the random item index, but tests season fit instead of
        /// rate. Each candidate must have Equip data.
        /// </summary>
        public string RandomClothDefname(g_emItemLable lable,g_emSeason sesson)
        {
            List<string> ss = null;
            if (!mapLable2ItemName.TryGetValue(lable, out ss))
            {
                return null;
            }

            var it = ss.GetEnumerator();

            int ncount = World.RandomRange(1, ss.Count + 1);

            for (int i = 0; i < ncount; i++)
                it.MoveNext();
            for (int i = 0; i < ss.Count; i++)
            {
                string cur = it.Current;
                ThingDef def = GetDef(g_emThingType.Item, cur);
                // Summer wants TemperatureMaxAdd of at least 2, and Winter wants TemperatureMinAdd
                // of -4 or lower. Any other season wants a mild item: MaxAdd below 4 and MinAdd
                // above -6.
                if (sesson == g_emSeason.Summer)
                {
                    if (def.Item.Equip.TemperatureMaxAdd >= 2)
                        return cur;
                }
                else if(sesson== g_emSeason.Winter)
                {
                    if (def.Item.Equip.TemperatureMinAdd <= -4)
                        return cur;
                }
                else if(def.Item.Equip.TemperatureMaxAdd <4&&def.Item.Equip.TemperatureMinAdd > -6)
                    {
                        return cur;
                    }

                if (!it.MoveNext())
                {
                    it = ss.GetEnumerator();
                    it.MoveNext();
                }
            }

            // Unlike the rate pickers, there is no fallback; when nothing fits the season, the
            // result is null.
            return null;
        }

        /// <summary>
        /// Lists every material item def a building can be built from, by collecting the stuff
        /// index entries for each of its StuffCategories labels. With no categories, or labels with
        /// no material, the list is empty.
        /// </summary>
        public List<ThingDef> GetBuildingAllStuff(string defname)
        {
            List<ThingDef> total = new List<ThingDef>();
            ThingDef def = GetDef(g_emThingType.Building,defname);
            if (def.Building.BeMade.StuffCategories!=null)
            {
                foreach(StuffData sd in def.Building.BeMade.StuffCategories)
                {
                    List<string> ss = null;
                    if (!mapLable2StuffItemName.TryGetValue(sd.name, out ss))
                    {
                        continue;
                    }

                    foreach(string su in ss)
                    {
                        total.Add(GetDef(g_emThingType.Item, su));
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// Same random pick as RandomItemDefname, drawn from the material index instead of the
        /// random item index.
        /// </summary>
        public string RandomStuffItemDefname(g_emItemLable lable, int minrate = 0, int maxrate = 12)
        {
            List<string> ss = null;
            if (!mapLable2StuffItemName.TryGetValue(lable, out ss))
            {
                return null;
            }
            // The defaults 0 and 12 again skip the rate check.
            if ( maxrate >= 12 &&  minrate <= 0)
            {
                return ss[World.RandomRange(0, ss.Count)];
            }

            var it = ss.GetEnumerator();

            int ncount = World.RandomRange(1, ss.Count + 1);

            for (int i = 0; i < ncount; i++)
                it.MoveNext();
            for (int i = 0; i < ss.Count; i++)
            {
                ThingDef def = GetDef(g_emThingType.Item, it.Current);
                if (def.Rate <= maxrate && def.Rate >= minrate)
                {
                    return it.Current;
                }
                if (!it.MoveNext())
                {
                    it = ss.GetEnumerator();
                    it.MoveNext();
                }
            }
            // No name in range leads to a pick that ignores rate.
            return ss[World.RandomRange(0, ss.Count)];
        }

        /// <summary>
        /// Unknown names log an error and return null.
        /// </summary>
        public PhysicalLableDef GetPhysicalLable(string name)
        {
            PhysicalLableDef def = null;
            if(!mapPhysicalLables.TryGetValue(name,out def))
            {
                KLog.Err("GetPhysicalLable Error！ " + name);
            }

            return def;
        }

        /// <summary>
        /// Builds the save snapshot. HotKeyEx and mapNormalWeapon go in as references, not copies.
        /// </summary>
        public SL_Things GetSaveData()
        {
            SL_Things save = new SL_Things();

            save.HotKeyEx = HotKeyEx;

            save.NormalWeapons = mapNormalWeapon;
            // Items with no count or not IsValid are left out of the save.
            List<Thing> td = GetThingList(g_emThingType.Item);
            if (td != null)
            {
                foreach (Thing p in td)
                {
                    if (p.Count <= 0)
                        continue;
                    //一个都捡不起来，没有保存的必要
                    if (!p.IsValid)
                        continue;
                    save.Things.Add(p);
                }
            }

            td = GetThingList(g_emThingType.Plant);
            if (td != null)
            {
                foreach (PlantThing p in td)
                {
                    if (!p.IsValid)
                        continue;

                    // Plants are saved in full if they are (selectable or glowing) and not in the
                    // dark, or if they hold any lock, belong to a space, or have a command. The &&
                    // binds before the ||.
                    if ((p.def.SelectAble > 0 || p.GlowPlant) && !World.Instance.map.IsInDark(p.Key) || (p.Lock.LockCount > 0 || p.CMDLock.LockCount > 0 || p.m_SpaceID != 0 
                        || CommandMgr.Instance.ThingHaveCommand(p)))
                        save.Things.Add(p);
                    else
                    {
                        // Every other plant is stored only as its def name plus position key.
                        // AfterLoad recreates these with fresh random growth. Visible plants go to
                        // SmallPlants and hidden ones to SmallHides.
                        if (!p.IsHide)
                        {
                            List<int> pos = null;
                            if(!save.SmallPlants.TryGetValue(p.def.Name,out pos))
                            {
                                save.SmallPlants[p.def.Name] = new List<int>();
                            }
                            save.SmallPlants[p.def.Name].Add(p.Key);
                        }
                        else
                        {
                            List<int> pos = null;
                            if (!save.SmallHides.TryGetValue(p.def.Name, out pos))
                            {
                                save.SmallHides[p.def.Name] = new List<int>();
                            }
                            save.SmallHides[p.def.Name].Add(p.Key);
                        }
                    }
                        
                }
            }

            // Spaces and command markers are saved without filtering.
            td = GetThingList(g_emThingType.Space);
            if (td != null)
            {
                save.Things.AddRange(td);
            }

            td = GetThingList(g_emThingType.Building);
            if(td !=null)
            {
                // Buildings are kept if on the ground or in the Exist state. Others, such as
                // unplaced ones, are dropped.
                foreach (BuildingThing p in td)
                {
                    if (p.AtG||p.BuildingState==g_emBuildingState.Exist)
                        save.Things.Add(p);
                }
            }

            td = GetThingList(g_emThingType.CMD);
            if (td != null)
            {
                save.Things.AddRange(td);
            }

            // Every NPC is saved, valid or not.
            foreach (var p in NpcList)
            {
                save.Things.Add(p);
            }

            save.MID = mid;

            return save;
        }

        SL_Things loaddata;
        /// <summary>
        /// Registers the saved things and restores the hotkeys, the normal weapons and the ID
        /// counter. AfterLoad must run afterwards, because it reads loaddata for the compact plants
        /// and then clears it.
        /// </summary>
        public void LoadSaveData(SL_Things tdata)
        {
            loaddata = tdata;
            foreach (Thing t in tdata.Things)
            {
                // Saves whose LoadVersion is at or below this threshold skip Building_Tower
                // entries.
                if (GameWatch.Instance.LoadVersion <= 0.9448f)
                {
                    if (t.def != null && t.def.Name == "Building_Tower")
                        continue;
                }
                // Items, plants, buildings and the types between them in the enum are skipped when
                // their def could not be restored.
                if (t.ThingType >= g_emThingType.Item && t.ThingType <= g_emThingType.Building)
                {
                    if (t.def == null)
                        continue;
                }
                // Saved things keep their IDs, because AddThing assigns an ID only when ID is 0.
                AddThing(t);
            }

            HotKeyEx = tdata.HotKeyEx;
            // Older or partial saves may hold no hotkey map, so an empty one replaces null.
            if (HotKeyEx == null)
                HotKeyEx = new Dictionary<int, List<int>>();

            mapNormalWeapon = tdata.NormalWeapons;
            // Restoring mid after the things keeps new IDs from colliding with saved ones, as long
            // as the saved counter is past them.
            mid = tdata.MID;
        }

        /// <summary>
        /// Finishes a load in three passes. First it fixes stacks and runs each thing's AfterLoad.
        /// Then it rebuilds the compact plants from loaddata. Then it copies hotkeys back onto the
        /// things.
        /// </summary>
        public void AfterLoad()
        {
            foreach (var at in m_mapThings)
            {
                foreach (Thing t in at.Value)
                {
                    if (t.ThingType == g_emThingType.Item)
                    {
                        // Items over MaxStack are cut back, but never below what is locked. For
                        // example, MaxStack 50, count 80 and 60 locked gives 60. The Carry command
                        // is then recreated. Exceptions here are swallowed so one bad item does
                        // not stop the load.
                        if (t.Count > t.def.MaxStack)
                        {
                            int count = Mathf.Max(t.def.MaxStack, t.Lock.LockCount);
                            try
                            {
                                t.ChangeCount(count, false);
                                t.RemoveCommand("Carry",false);
                                t.AddCommandIfNotExist("Carry");
                            }
                            catch(Exception)
                            {

                            }
                        }
                    }
                    // AfterLoad runs for valid things that have a key and are on the ground, for
                    // buildings in the Exist state, and for every NPC and item whatever their
                    // state.
                    if((t.IsValid &&t.Key != 0 
                        && t.AtG)||(t.ThingType== g_emThingType.Building&&(t as BuildingThing).BuildingState == g_emBuildingState.Exist) || (t.ThingType == g_emThingType.Npc||t.ThingType==g_emThingType.Item))
                    {
                        t.AfterLoad();
                    }
                }
            }

            Map map = World.Instance.map;
            // SmallPlants is read without a null check, while SmallHides below is checked first.
            foreach(var val in loaddata.SmallPlants)
            {
                string defname = val.Key;
                foreach (int pos in val.Value)
                {
                    int key = pos;
                    PlantThing plant= Instance.AddPlantThing(key, defname, map);
                    float Fertility = map.GetFertility(key);
                    float Ling = map.GetLing(key);
                    // Growth is a random value from 10×fertility to 100, capped at 100 + ling/5.
                    // For example, fertility 3 and ling 0 gives a draw between 30 and 100.
                    plant.GrowProgress = Mathf.Min(100 + Ling / 5,UnityEngine.Random.Range(10 * Fertility, 100));
                    
                    // A plant that comes out fully grown also gets harvest progress between 50 and
                    // 100.
                    if(plant.GrowProgress==100)
                        plant.HarvestProgress=UnityEngine.Random.Range(50f, 100f);

                    // Harvestable plants may be made fully ripe: a draw from [GrowProgress, 200]
                    // above 100 sets both progresses to 100. At GrowProgress 40 that is about 100
                    // of a 160-wide range.
                    if(plant.def.Harvest!=null&&plant.def.Harvest.HarvestItems!=null&&plant.def.Harvest.HarvestItems.Count>0)
                    {
                        if(UnityEngine.Random.Range(plant.GrowProgress,200)>100)
                        {
                            plant.GrowProgress = 100;
                            plant.HarvestProgress = 100;
                        }
                    }

                    //发光草 发光树
                    if (!string.IsNullOrEmpty(plant.def.Plant.GlowTexPath) && !map.CheckGridWalkAble(key))
                    {
                        // Glowing plants appear only on cells that are not walkable and only for
                        // defs with a glow texture. High plants become glowing with chance 0.05;
                        // low plants with chance 0.1, and only on LingSoil. Each glowing plant
                        // also gains 100 ling.
                        if (plant.def.Plant.Kind == g_emPlantKind.HighPlant&&World.RandomRate(0.05f))
                        {
                            plant.GlowPlant = true;
                            plant.AddLing(100);
                        }
                        if (plant.def.Plant.Kind == g_emPlantKind.LowPlant && map.Terrain.GetTerrain(key).Name=="LingSoil"
                            && World.RandomRate(0.1f))
                        {
                            plant.GlowPlant = true;
                            plant.AddLing(100);
                        }
                    }

                    plant.AfterLoad();
                }
            }
            if (loaddata.SmallHides != null)
            {
                foreach (var val in loaddata.SmallHides)
                {
                    string defname = val.Key;
                    foreach (int pos in val.Value)
                    {
                        int key = pos;
                        // Hidden compact plants are recreated and put straight back into the
                        // withered-hidden state.
                        PlantThing plant = Instance.AddPlantThing(key, defname, map);
                        plant.WitherHide();
                    }
                }
            }

            // Thing.HotKey is filled back in from the restored map. IDs that no longer resolve are
            // skipped.
            foreach (var val in HotKeyEx)
            {
                foreach(int tid in val.Value)
                {
                    Thing thing = FindThingByID(tid);
                    if (thing != null)
                        thing.HotKey = val.Key;
                }
            }

            // Frees the snapshot; a second AfterLoad without a new LoadSaveData would have no
            // loaddata.
            loaddata = null;
        }

        /// <summary>
        /// Returns one shared weapon item per def name, creating it on first request without a map
        /// position and recording its ID. That ID is saved, so later calls and later loads reuse
        /// the same item.
        /// </summary>
        public ItemThing GetNormalWeapon(string name)
        {
            int id=0;
            if(!mapNormalWeapon.TryGetValue(name,out id))
            {
                ItemThing weapon = Instance.AddItemThing(0, name, World.Instance.map);
                id = weapon.ID;
                weapon.IsNormalWeapon = true;
                mapNormalWeapon[name] = id;
            }
            
            // If the recorded ID no longer resolves to an ItemThing, the result is null.
            return FindThingByID(id) as ItemThing;
        }

        public string GetSpecialRandomName(ThingDef item, ThingDef stuff)
        {
            // A missing stuff def is looked up under the name "None".
            return m_cSpecialNames.GetRandomName(item.Name,stuff!=null?stuff.Name:"None");
        }

        public ArtItemDef.ArtItemData RandomArtData(string name)
        {
            return m_cArtItems.RandomData(name);
        }

        public ArtItemDef.ArtItemData GetArtData(string name, int index)
        {
            return m_cArtItems.GetData(name, index);
        }

        public string GetSpecialNameDesc(string name)
        {
            return m_cSpecialNames.GetDesc(name);
        }

        /// <summary>
        /// IDs of 0 or below are never assigned by AddThing, so they return null without a lookup.
        /// </summary>
        public Thing FindThingByID(int id)
        {
            if (id <= 0)
                return null;

            Thing t = null;
            m_mapThingbyID.TryGetValue(id, out t);
            return t;
        }

        /// <summary>
        /// Resolves a definition on first request. It merges the def with its Parent (or
        /// ThingDef._Base when it has none) through InheritClass. The parent is fetched through
        /// GetDef too, so whole chains resolve recursively. An empty name returns null, and an
        /// unknown type or name logs an error and returns null.
        /// </summary>
        public ThingDef GetDef(g_emThingType type, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            ThingDef d = null;
            Dictionary<string, ThingDef> dicts=null;
            if (!m_mapThingDefs.TryGetValue((int)type, out dicts))
            {
                KLog.Err("cant find def:" + name);
                return d;
            }
            if (!dicts.TryGetValue(name, out d))
            {
                KLog.Err("cant find def:" + name);
                return d;
            }

            if(!d._Init)
            {
                ThingDef tParent = ThingDef._Base;
                if (!string.IsNullOrEmpty(d.Parent))
                {
                    tParent = GetDef(type, d.Parent);
                }
                // The merged def is what gets returned and marked _Init.
                d= GameUlt.InheritClass<ThingDef>(d, tParent, null);
                d._Init = true;

                if (d.Item != null)
                {
                    //init itemdef modify
                    if (d.Item.Lable == g_emItemLable.None)
                        d.Item.Lable = g_emItemLable.Other;
                }

                // NoElementKind forces the element kind to None after inheritance, so a parent's
                // element is not carried over.
                if (d.NoElementKind > 0)
                    d.ElementKind = g_emElementKind.None;
            }

            return d;
        }

        /// <summary>
        /// True only while Step is walking the lists; AddThing reads it to decide whether to defer.
        /// </summary>
        private bool m_bIsSteping = false;


        /// <summary>
        /// Time gathered since the current pass over the non-NPC list began. m_fLastUpdateTime
        /// holds the total for the last finished pass and is the dt passed to each thing's Step.
        /// </summary>
        float m_fUpdateTime = 0.0f;
        /// <summary>
        /// The same pair of timers for the NPC job pass in NpcJobStep.
        /// </summary>
        float m_fNpcUpdateTime = 0.0f;
        float m_fLastUpdateTime = 0.2f;
        float m_fNpcLastUpdateTime = 0.2f;
        /// <summary>
        /// Per-frame update. It steps part of the non-NPC list, runs NPC job steps, steps every NPC
        /// that is on the ground, removes things that became invalid, and then adds the things
        /// deferred during the update.
        /// </summary>
        public override void Step(float dt)
        {
            m_bIsSteping = true;

            m_fUpdateTime = m_fUpdateTime +dt;

            // The per-frame budget shrinks as game speed grows. For example, a time scale of 2
            // allows 50 things per frame, so a full pass covers more game time and each thing gets
            // the larger accumulated dt.
            for ( int i=0;i< 100f / Time.timeScale;i++)
            {

                lastindex = lastindex + 1;
                // Reaching the end closes the pass: its accumulated time becomes the dt for the
                // next pass, and the index restarts.
                if (lastindex >= m_lisThingsWithoutNpc.Count)
                {
                    m_fLastUpdateTime = m_fUpdateTime;
                    m_fUpdateTime = 0f;
                    lastindex = -1;
                    // After the first complete pass, AreaMgr.AfterLoad2 runs once.
                    if (frist)
                    {
                        AreaMgr.Instance.AfterLoad2();
                        frist = false;
                    }
                    break;
                }

                Thing t = m_lisThingsWithoutNpc[lastindex];
                if (t.IsValid)
                {
                    // Valid things are stepped, except plants in teach mode.
                    if(!GameMain.Instance.TeachMode|| t.ThingType != g_emThingType.Plant)
                        t.Step(m_fLastUpdateTime);
                }
                else
                {
                    // An invalid thing stays in the lists while any command still refers to it.
                    if (CommandMgr.Instance.ThingHaveCommand(t))
                    {
                       
                    }
                    else
                    {
                        // A removal does not use up the per-frame budget.
                        lisRemove.Add(t);
                        i--;
                    }
                }
            }
            NpcJobStep(dt);

            // NPCs are not sliced: every valid NPC on the ground gets the real frame dt each
            // frame.
            for (int i = 0; i < NpcList.Count; i++)
            {
                Npc t = NpcList[i] ;
                if (t.IsValid)
                {
                    if (t.AtG)
                        t.Step(dt);
                }
                else
                {
                    if (CommandMgr.Instance.ThingHaveCommand(t))
                    {

                    }
                    else
                    {
                        lisRemove.Add(t);
                    }
                }
            }
            // Removal waits until both loops are done. Each removed thing is dropped from its type
            // list, from the flat or NPC list, and from the ID map.
            for(int i=0;i<lisRemove.Count;i++)
            {
                Thing t = lisRemove[i];
                m_mapThings[(int)t.ThingType].Remove(t);
                if (t.ThingType != g_emThingType.Npc)
                {
                    m_lisThingsWithoutNpc.Remove(t);
                }
                else
                {
                    NpcList.Remove((Npc)t);
                }
                m_mapThingbyID.Remove(t.ID);
                t = null;
            }
            lisRemove.Clear();

            m_bIsSteping = false;
            // Things created during this update are registered now that the lists are no longer
            // being iterated. Their IDs were assigned when AddThing first saw them.
            if (delayList.Count > 0)
            {
                for (int i = 0; i < delayList.Count; i++)
                {
                    AddThing(delayList[i]);
                }
                delayList.Clear();
            }
        }

        /// <summary>
        /// Runs at most three counted NPC job steps per frame, continuing from npclastindex. When
        /// JobStep returns false the step is not counted, but mCount caps a frame at 11 NPCs looked
        /// at. Invalid NPCs use up a counted step.
        /// </summary>
        private void NpcJobStep(float dt)
        {
            m_fNpcUpdateTime = m_fNpcUpdateTime + dt;
            int mCount = 0;
            for (int i = 0; i < 3; i++)
            {
                mCount++;
                npclastindex = npclastindex + 1;
                // As in Step, reaching the end stores the pass's accumulated time as the dt for
                // the next pass.
                if (npclastindex >= NpcList.Count)
                {
                    m_fNpcLastUpdateTime = m_fNpcUpdateTime;
                    m_fNpcUpdateTime = 0f;
                    npclastindex = -1;
                    break;
                }
                Npc t = NpcList[npclastindex];


                if (t.IsValid && !t.JobStep(m_fNpcLastUpdateTime))
                {
                    i--;
                }
                if (mCount > 10)
                    break;
            }
        }

        /// <summary>
        /// Filled during Step and emptied at its end.
        /// </summary>
        List<Thing> lisRemove = new List<Thing>();

        /// <summary>
        /// Controls the one-time AreaMgr.AfterLoad2 call in Step.
        /// </summary>
        bool frist = true;
        int lastindex = -1;
        int npclastindex = -1;
        /// <summary>
        /// Draws valid things that are on the ground. Things in dark cells are drawn only if they
        /// are NPCs that belong to the player or are attackers. Nothing is drawn in debug mode.
        /// </summary>
        public void Render(float dt)
        {
            if (GameMain.Instance.DebugMode)
                return;
            foreach (var it in m_mapThingbyID)
            {
                if (it.Value != null && it.Value.IsValid)
                {
                    if (it.Value.AtG)
                        if (!World.Instance.map.IsInDark(it.Value.Key) || (it.Value.ThingType == g_emThingType.Npc && (it.Value.IsPlayerThing || (it.Value as Npc).EnemyType == Fight.g_emEnemyType.Attacker)))
                            it.Value.Render(dt);
                }
            }
        }

        /// <summary>
        /// Gives an NPC of the Wisdom race starting gear, and for glevel above 0 also cultivation,
        /// gold, ling, books and a fabao. Other races are left unchanged. The rich label's row in
        /// mapNpcMakeRichData supplies quality bounds at indices 2 and 3, and a range at indices 0
        /// and 1 for a value drawn per item.
        /// </summary>
        public void EquptNpc(Npc npc, int glevel, g_emNpcRichLable lable, bool justneed = false, bool vip = false, int morelearn = 0, float goldadd = 0)
        {
            if (npc.Race.RaceType != g_emNpcRaceType.Wisdom)
                return;
            float[] param = GameDefine.mapNpcMakeRichData[lable];
            int qualityMin = (int)param[2];
            int qualityMax = (int)param[3];

            string stuff = null;
            // A reincarnated NPC takes the clothes material from its reincarnation data, if that
            // is found.
            if (npc.Reaincarnate > 0)
            {
                ReincarnateData rdata = NpcMgr.Instance.GetReincarnateDataByID(npc.Reaincarnate);
                if (rdata != null)
                {
                    stuff = rdata.ClothesStuff;
                }

            }
            // Females always get clothes; others get them with chance 0.8. Trousers are always
            // given.
            if (npc.Sex == g_emNpcSex.Female || World.RandomRate(0.8f))
            {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Clothes, qualityMin, qualityMax, World.RandomRange(param[0], param[1]),npc.world.Weather.GetSeason(),stuff), g_emEquipType.None);
            }
            npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Trousers, qualityMin, qualityMax, World.RandomRange(param[0], param[1]), npc.world.Weather.GetSeason(), stuff), g_emEquipType.None);
            //穿武器

            float weaponrate = 1;
            // Labels at Poor or below get a weapon with chance 0.5 instead of always. With
            // justneed set, no weapon is given.
            if (lable <= g_emNpcRichLable.Poor)
                weaponrate = 0.5f;

            if (!justneed && World.RandomRate(weaponrate))
            {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Weapon,
                    qualityMin, qualityMax, World.RandomRange(param[0], param[1])), g_emEquipType.None);
            }
            // 0.1% 神兵
            if (!justneed && World.RandomRate(0.001f))
            {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.TreasureFabao,
                qualityMin, qualityMax, World.RandomRange(param[0], param[1])), g_emEquipType.None);
            }
            // 10%穿工具 
            if (!justneed && (int)lable >= (int)g_emNpcRichLable.Well && World.RandomRate(0.1f))
            {
                npc.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Tool), g_emEquipType.None);
            }
            //1%穿护符
            if (vip || (!justneed && (int)lable >= (int)g_emNpcRichLable.Well && World.RandomRate(0.01f)))
            {
                npc.EquipItem(ItemRandomMachine.RandomFu(), g_emEquipType.None);
            }

            // Cultivation starts with a randomly picked gong at the stage that glevel maps to. If
            // there is a next bottleneck, random progress up to 10 below its location is added.
            if (!justneed && glevel > 0)
            {
                //学习功法
                List<string> gongs = PracticeMgr.Instance.GetAllGongName();
                GongDef defgong = PracticeMgr.Instance.GetGongDef(gongs[World.RandomRange(0, gongs.Count)]);

                npc.PropertyMgr.Practice.Up2Disciple(defgong.Name, defgong.GetLogic2Stage(glevel));
                if (npc.PropertyMgr.Practice.NextNeck != null)
                {
                    GongStage curstage = npc.PropertyMgr.Practice.CurStage;
                    float location = curstage.Value * npc.PropertyMgr.Practice.NextNeck.Location;
                    if (location > 0)
                        npc.PropertyMgr.Practice.AddPractice(World.RandomRange(0,location - 10));
                }

                npc.PropertyMgr.Practice.RefushAfterBeRobBody(false);
                npc.PropertyMgr.Practice.RandomTree();
                //其它学习
                if(morelearn>0)
                {
                    List<string> gongnames = PracticeMgr.Instance.GetAllGongName();
                    gongnames.Remove(defgong.Name);
                    for(int i=0;i< morelearn; i++)
                    {
                        string addgong = gongnames[World.RandomRange(0, gongnames.Count)];
                        npc.PropertyMgr.Practice.RandomTree(false, addgong);
                        gongnames.Remove(addgong);
                    }
                }

                //金钱
                if (npc.PropertyMgr.Practice.GoldLevel <= 0 && npc.PropertyMgr.Practice.GongStateLevel >=g_emGongStageLevel.Dan2 )
                {
                    int gold = World.RandomRange(1000, 20000);
                    while (World.RandomRate(Mathf.Min(0.9f,vip?0.8f:0.4f+goldadd)))
                    {
                        gold += World.RandomRange(1000, 20000);
                    }
                    npc.PropertyMgr.Practice.MakeGold(gold);
                }
                //灵气
                npc.AddLing(npc.MaxLing * World.RandomRange(0.75f, 1) * (1 + GameEventMgr.Instance.GetCurDriver().ThunderAddion));
                //功法书
                if (vip||World.RandomRate(0.3f))
                {
                      ItemThing book= Instance.AddEsotericaItem(0, glevel, World.Instance.map);
                    npc.EquipItem(book, g_emEquipType.None);
                }
                if (vip || World.RandomRate(0.2f))
                {
                    npc.EquipItem(ItemRandomMachine.RandomFu(), g_emEquipType.None);
                }
                //法宝
                ItemThing fabao = ItemRandomMachine.RandomItem(g_emItemLable.FightFabao,1, glevel);
                if(fabao!=null)
                {
                    npc.EquipItem(fabao, g_emEquipType.None);
                    fabao.AddLing(fabao.MaxLing);
                }
            }
        }

        /// <summary>
        /// Makes a random NPC of the race in the given school, then equips it as non-vip with full
        /// gear.
        /// </summary>
        public Npc CallNpc(string race, g_emNpcRichLable lable, int glevel, int morelearn = 0, float goldadd = 0, int school = 0)
        {
            Npc npc = NpcRandomMechine.RandomNpc(race, g_emNpcSex.None, 0,null,null,null,false,school);
            EquptNpc(npc, glevel, lable, false, false, morelearn, goldadd);
            return npc;
        }

        /// <summary>
        /// Gives a new thing the next ID and registers it. Saved things keep their ID. During Step,
        /// only the ID map is updated at once, and the lists get the thing when Step ends.
        /// </summary>
        public void AddThing(Thing thing)
        {
            if (thing.ID == 0)
                thing.ID = mid++;

            if (!m_bIsSteping)
            {
                if (!m_mapThings.ContainsKey((int)thing.ThingType))
                    m_mapThings[(int)thing.ThingType] = new List<Thing>();

                m_mapThings[(int)thing.ThingType].Add(thing);
                if (thing.ThingType != g_emThingType.Npc)
                {
                    m_lisThingsWithoutNpc.Add(thing);
                }
                else
                {
                    NpcList.Add((Npc)thing);
                }
                m_mapThingbyID[thing.ID] = thing;
            }
            else
            {//确保id不发生重复
                m_mapThingbyID[thing.ID] = thing;
                //保障迭代
                delayList.Add(thing);
            }
        }

        /// <summary>
        /// Only destroys the thing, and optionally its commands; the collections are not changed
        /// here. Step drops it from them once it is not IsValid and has no command.
        /// </summary>
        public void RemoveThing(Thing t, bool removecmd = false, bool npcdestroy = false)
        {
            if (t == null)
                return;
            if (removecmd)
            {
                CommandMgr.Instance.RemoveCommandByThing(t);
            }
            t.Destroy(npcdestroy);
        }

        /// <summary>
        /// Asks every NPC with relation data to clear its mask entry for this NPC.
        /// </summary>
        public void CleanNpcMask(Npc npc)
        {
            foreach (Npc other in NpcList)
            {
                if (other.PropertyMgr.RelationData != null)
                    other.PropertyMgr.RelationData.CleanNpcMask(npc);
            }
        }

        /// <summary>
        /// Each Add* factory falls back to the world map when map is null. It registers the thing
        /// before Init and SetPostion, so the thing already has an ID while it initialises.
        /// </summary>
        public SpaceThing AddSpaceThing(int key, string name, Map map)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }
            SpaceThing newThing = new SpaceThing(map,g_emThingType.Space);
            AddThing(newThing);
            newThing.Init(GetDef(g_emThingType.Space, name));
            newThing.SetPostion(key);

            return newThing;
        }

        /// <summary>
        /// A command marker is a SpaceThing with type CMD and the fixed CMDThing def.
        /// </summary>
        public SpaceThing AddCMDThing(int key, Map map)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }
            SpaceThing newThing = new SpaceThing(map, g_emThingType.CMD);
            AddThing(newThing);
            newThing.Init(GetDef(g_emThingType.CMD, "CMDThing"));
            newThing.SetPostion(key);

            return newThing;
        }

        /// <summary>
        /// The camp is set before placement. A building created to receive a moved one waits for
        /// it, and ruins are put into the Destroied state, also before SetPostion runs.
        /// </summary>
        public BuildingThing AddBuildingThing(int key, string name, Map map, string stuff = null, g_emThingDir dir = g_emThingDir.Down,
            Fight.g_emFightCamp camp = Fight.g_emFightCamp.None,BuildingThing move=null,bool ruins = false)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }
            BuildingThing newThing = new BuildingThing(map, stuff, dir);
            AddThing(newThing);
            newThing.Init(GetDef(g_emThingType.Building, name));
            newThing.SetCamp(camp);
            if(move!=null)
            {
                newThing.WaitMoveHere(move);
            }
            if(ruins)
            {
                newThing.ChangeState(g_emBuildingState.Destroied);
            }
            newThing.SetPostion(key);

            return newThing;
        }

        /// <summary>
        /// Creates an empty NPC from the race's template def, then initialises it from the race and
        /// rolls age, sex and name. NpcMgr.AddNpc places it and returns the result.
        /// </summary>
        public Npc AddNpc(string race, int key, Map map, Fight.g_emFightCamp camp)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }

            RaceDef rdef = NpcMgr.Instance.GetRaceDef(race);
            Npc npc = AddEmptyNpcThing(rdef.Template);

            npc.InitNpc(rdef);
            npc.PropertyMgr.RandomAgeSexAndName();           
            return NpcMgr.Instance.AddNpc(npc, key, map, camp);
        }

        /// <summary>
        /// Positions an existing NPC only when key is not 0; nothing is registered here.
        /// </summary>
        public Npc AddNpcThing(Npc npc, int key, Map map)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }

            if (key != 0)
                npc.SetPostion(key);
            return npc;
        }

        /// <summary>
        /// Registers a bare NPC from a def name. The caller must finish it, for example with
        /// InitNpc.
        /// </summary>
        public Npc AddEmptyNpcThing(string name)
        {
            Npc newThing = new Npc();
            AddThing(newThing);
            newThing.Init(GetDef(g_emThingType.Npc, name));
            return newThing;
        }

        /// <summary>
        /// Creates a player-camp puppet. When made from an item, it takes that item's stuff def (or
        /// the item def) as its source, and a rate of 0 becomes the item's rate. Stats scale with
        /// rate: MaxHp = 6000 + 600×rate² and a MoveSpeed modifier of 6 + 2×rate, so rate 3 gives
        /// 11400 and 12.
        /// </summary>
        public Npc AddPuppet(int rate, int key, ItemThing oitem = null)
        {
            Npc npc = Instance.AddNpc("Puppet", 0, World.Instance.map, Fight.g_emFightCamp.Player);

            if (oitem != null)
            {                
                npc.InheritDataFromMade(oitem.StuffDef!=null?oitem.StuffDef:oitem.def, 1, 0);
                if (rate == 0)
                    rate = oitem.Rate;
            }
            npc.Rate = rate;
            npc.PropertyMgr.SetPropertyOverwrite("MaxHp",6000+ 600 * rate * rate);
            npc.PropertyMgr.ModifierProperty("MoveSpeed",  6 + rate * 2);

            npc.SetLight(false);
            // Health is reset after MaxHp is overwritten, so the puppet starts full.
            npc.RestHp();
            npc.SetPostion(key);

            return npc;
        }

        /// <summary>
        /// A key of 0 leaves the item registered but unplaced, as GetNormalWeapon and the book
        /// factories use it.
        /// </summary>
        public ItemThing AddItemThing(int key, string name, Map map, int count = 1,bool needclick=false)
        {

            if (map == null)
            {
                map = World.Instance.map;
            }
            ItemThing newThing = new ItemThing(map, count);
            if (needclick)
                newThing.NeedClick = true;
            AddThing(newThing);
            newThing.Init(GetDef(g_emThingType.Item, name));         
            if(key!=0)
            newThing.SetPostion(key);
            return newThing;
        }

        /// <summary>
        /// Puts a NeedClean command on a walkable cell near key; nothing happens if that lookup
        /// returns 0 or less.
        /// </summary>
        public void AddDust(int key)
        {
            key = World.Instance.map.GetWalkableAround(key);
            if(key>0)
            CommandMgr.Instance.AddSingleCMD("NeedClean",key);
        }

        /// <summary>
        /// Makes a FightFaBao item for the FightFabao label and a TreasureFabao item for every
        /// other label, on the source item's map, then lets InitFabao build it from the source.
        /// </summary>
        public ItemThing AddFaBao(ItemThing oitem, g_emItemLable kind, float lingfix =1,float Qualityadd=0,float godrate=1)
        {
            string name = "TreasureFabao";
            if (kind == g_emItemLable.FightFabao)
                name = "FightFaBao";
            ItemThing fabao = AddItemThing(0, name, oitem.map);
            fabao.InitFabao(oitem,kind,lingfix,Qualityadd, godrate);
            return fabao;
        }

        public ItemThing AddEsotericaItem(int key, int glevel, Map map)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }
            // The book is drawn from the esoterica that glevel allows.
            ItemThing book = AddItemThing(key, "Item_Esoterica", map);
            EsotericaData data= EsotericaMgr.Instance.RandomEsoterica(glevel);
            book.InitEsoterica(data);
            return book;
        }

        public ItemThing AddEsotericaItemById(int key, string id, Map map)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }
            // The book is created before the lookup. If the id is unknown it is removed again and
            // null returned.
            ItemThing book = AddItemThing(key, "Item_Esoterica", map);
            EsotericaData data = EsotericaMgr.Instance.GetEsoterica(id);
            if (data == null)
            {
                RemoveThing(book);
                return null;
            }
            book.InitEsoterica(data);
            return book;
        }

        public ItemThing AddSysEsotericaItem(int key, string id, Map map)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }
            // Same as AddEsotericaItemById but looks up the system esoterica set.
            ItemThing book = AddItemThing(key, "Item_Esoterica", map);
            EsotericaData data = EsotericaMgr.Instance.GetSysEsoterica(id);
            if (data == null)
            {
                RemoveThing(book);
                return null;
            }
            book.InitEsoterica(data);
            return book;
        }

        public PlantThing AddPlantThing(int key,string name, Map map)
        {
            if (map == null)
            {
                map = World.Instance.map;
            }
            PlantThing newThing = new PlantThing(map);
            AddThing(newThing);
            newThing.Init(GetDef(g_emThingType.Plant, name));

            // A key of 0 or below leaves the plant unplaced.
            if(key>0)
            newThing.SetPostion(key);

            return newThing;
        }

        /// <summary>
        /// Returns the live internal list, or null if no thing of that type has been added yet.
        /// </summary>
        public List<Thing> GetThingList(g_emThingType type)
        {
            List<Thing> result = null;
            m_mapThings.TryGetValue((int)type, out result);
            return result;
        }

        /// <summary>
        /// Only clears the static Instance; the maps and lists are left as they are.
        /// </summary>
        public override void Destroy()
        {
            Instance = null;
        }
    }
}
