/*
 * Sets Duration to 1 once the owner's LingV is 1 or below. On leaving, plays an effect at the
 * owner's view position, posts a message through whichever message system is active, and calls
 * PickUp on the owner.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using THEDARK;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_Jiangling : ModifierBase
    {
    protected override void OnEnter()
    {
      
    }

    protected override void OnLeave()
    
    {
        EffectPool.Instance.GetEffect(100003, Mgr.me.ViewPos, 10f, false);
        if (MessageMgr.UseOldMessage)
            
        {
            MsgMgr.Instance.AddMsg(55, null, Mgr.me.GetName(), Mgr.me.Key, true, false);
        }
        else
        {
            // The newer system also receives the owner as a list of things along with its name and
            // key.
            MessageMgr.Instance.AddMessage(14, new List<Thing> { Mgr.me }, Mgr.me.GetName(), 1, Mgr.me.Key, 0);
        }
            Mgr.me.PickUp();
    }

    protected override void OnStep(float dt)
    {
       
        if (Mgr.me.LingV <= 1f)
        {
            Duration = 1; 
          
        }

      
        
    }
    }
}
