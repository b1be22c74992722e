/*
 * Base class for modules run by MainManager. Each module must implement Init and Destroy.
 * Per-frame stepping, saving and each load step default to doing nothing, and PauseUpdate defaults
 * to false.
 */
using System.Collections;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    //MainManager管理的模块基类：初始化、每帧更新、存读档、销毁
    public abstract class IManagerModule
    {
        public abstract void Init();

        public virtual void PreRun()
        {
        }

        public virtual void Step(float dt)
        {
        }

        public virtual void Save(SL_GAME data)
        {
        }

        public virtual IEnumerator Load(SL_GAME data)
        {
            yield break;
        }

        public virtual void AfterLoad(SL_GAME data)
        {
        }

        public virtual void AfterLoad2(SL_GAME data)
        {
        }

        public abstract void Destroy();

        //暂停时是否仍然更新
        public virtual bool PauseUpdate
        {
            get { return false; }
        }
    }
}
