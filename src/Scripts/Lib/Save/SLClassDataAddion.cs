/*
 * Lets a class saved with Json.NET attach extra data through a private property, which Json.NET
 * still reads and writes because of its JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 存档附加数据基类：对象被Json存档时，GetSaveData()的结果作为附加数据写在最后；
    /// 读档时对象自身的Json属性读完后，附加数据交给LoadSaveData()
    /// </summary>
    public abstract class SLClassDataAddion<T> where T : class
    {
        /// <summary>
        /// Order int.MaxValue places this property after all others. Replace makes Json.NET build a
        /// new T for the setter instead of filling the object the getter returns.
        /// </summary>
        [JsonProperty("SLData", Order = int.MaxValue, ObjectCreationHandling = ObjectCreationHandling.Replace)]
        private T SLData
        {
            get { return GetSaveData(); }
            set
            {
                // A null or absent SLData leaves LoadSaveData uncalled.
                if (value != null)
                {
                    LoadSaveData(value);
                }
            }
        }

        public abstract T GetSaveData();

        public abstract void LoadSaveData(T data);
    }
}
