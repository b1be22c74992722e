/*
 * Records one mouse event on the map: its g_emMouseOnMap kind, the position Pos, and the Key and
 * Bnt integers as passed in. Frame is filled in later by ReplayMgr.
 */
using UnityEngine;

namespace XiaWorld
{
    //地图上的点击与拖拽
    public class ReplayCommandMouseOnMap : ReplayCommand
    {
        public g_emMouseOnMap Kind;
        public Vector3 Pos;
        public int Key;
        public int Bnt;

        public ReplayCommandMouseOnMap(g_emMouseOnMap kind, Vector3 pos, int key, int bnt)
        {
            Kind = kind;
            Pos = pos;
            Key = key;
            Bnt = bnt;
        }
    }
}
