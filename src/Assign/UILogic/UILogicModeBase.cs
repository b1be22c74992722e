/*
 * Base for map interaction modes. The lifecycle hooks (enter, step, leave) and the input hooks
 * (drag, scroll, update) are virtual no-ops. OnClickMap and OnDestroy must be implemented by
 * subclasses, and TurnBack returns true unless it is overridden.
 */
using FairyGUI;
using UnityEngine;

namespace XiaWorld
{
    public abstract class UILogicModeBase
    {
        public string icon;

        public g_emUILogicMode Mode { get; protected set; }

        /// <summary>
        /// True only when the mode has opted in through HaveShift and left Shift is currently held.
        /// </summary>
        public bool InShift { get { return HaveShift && Input.GetKey(KeyCode.LeftShift);} }

        public bool HaveShift = false;    

        #region 生命周期
        public virtual void OnModeEnter(params object[] objs)
        {
        }

        public virtual void OnModeStep(int key, float dt)
        {

        }

        public virtual void OnModeLeave()
        {
        }
        #endregion

        #region 输入事件

        public abstract void OnClickMap(Vector3 v, int key, int bnt);

        public virtual void OnDragBegin(Vector3 pos, int key, int bnt)
        {
            
        }

        public virtual void OnDraging(Vector3 pos, int key, int bnt)
        {
            
        }

        public virtual void OnDragEnd(Vector3 pos, int key, int bnt)
        {
            
        }

        public virtual void OnScroll(Vector2 offset)
        {

        }

        public virtual void OnUpdate(int key, float dt)
        {
        }

        public virtual bool TurnBack()
        {
            return true;
        }

        public abstract void OnDestroy();
        #endregion
    }

}
