/*
 * Describes one action button for a selected thing: display fields plus swappable delegates, each
 * taking the thing and an area, that pick targets, check validity and enablement, run the action
 * and report whether it ran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{



    public class ThingUIActionBntBase
    {
        public g_emSelectThingSort ThingSort;
        public int index;
        public bool Hide;
        public string Name;
        public string Icon;
        public string Desc;
        public bool Shift;
        public string Flag;

        public g_emBehaviourWorkKind WorkKind;
        /// <summary>
        /// The default yields null, not an empty list.
        /// </summary>
        public Func<Thing, AreaBase, List<Vector3>> GetTargetPos = delegate (Thing a, AreaBase b) { return null; };
        public Func<Thing,AreaBase, bool> IsVaild = delegate (Thing t, AreaBase a) { return true; };
        public Action<Thing, AreaBase> Act = delegate (Thing t, AreaBase a) { };
        public Func<Thing, AreaBase, bool> IsActed = delegate (Thing t, AreaBase a) { return false; };
        public Func<Thing, AreaBase, bool> IsEnable = delegate (Thing t, AreaBase a) { return true; };


    }

}
