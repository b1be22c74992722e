/*
 * Manager module that only publishes itself as Instance on Init and clears it on Destroy; it holds
 * no state of its own.
 */
namespace XiaWorld
{
    //界面设置模块
    public class UiSetting : IManagerModule
    {
        public static UiSetting Instance { get; private set; }

        public override void Init()
        {
            Instance = this;
        }

        public override void Destroy()
        {
            Instance = null;
        }
    }
}
