/*
 * Plant area variant that sets the disciple flag at construction, uses its own tile id and a
 * different localized default name, and shows a HUD like its base.
 */
using Newtonsoft.Json;
namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AreaDisciplePlant : AreaPlant
    {
        public AreaDisciplePlant()
        {
            IsDisciple = true;
        }
        protected override int TiledID
        {
            get
            {
                return -38;
            }
        }
        protected override void OnInit(AreaTypeDef def)
        {
            if (string.IsNullOrEmpty(Name))
            {
                Name = TFMgr.Get("药田");
            }
            HasHUD = true;
        }
    }
}
