/*
 * Holds the mod string recorded in a save. SetMods replaces or extends it and returns itself, so
 * calls can be chained.
 */
namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 存档时启用的模组(ModsMgr.GetModNames的格式，读档时交给ModsMgr.CheckMods)
    /// </summary>
    public class SL_Mods
    {
        public string Mods;

        public SL_Mods SetMods(string mods, bool append)
        {
            // In C#, null + mods yields mods, so appending to an unset field works. No separator
            // is added between the parts.
            Mods = append ? Mods + mods : mods;
            return this;
        }
    }
}
