/*
 * Saved command list and an id value. Each command carries a type name when it is not a plain
 * Command, so subclasses reload correctly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 命令存档数据
    /// </summary>
    public class SL_CMDs
    {
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<Command> CMDs = new List<Command>();
        public int id;
    }
}
