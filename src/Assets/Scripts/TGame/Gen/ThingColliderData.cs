/*
 * Turns text rows of cell numbers into a footprint grid for a thing and stores one grid for each
 * facing. Init builds the Down grid with y counting up from the bottom row, then makes Left, Up
 * and Right by turning it a quarter turn each time. GetGridsData runs Init on first use and uses
 * Down for directions it does not have.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 物体的碰撞体定义：格子形状按 g_emThingColliderUnit 标记（占据、锚点、工作位），
    /// 一行一个字符串（第一行在最上方），数值以逗号分隔；以朝下为原始方向
    /// </summary>
    public class ThingColliderData
    {
        public class WorkOffsetData
        {
            [XmlAttribute] public int Index;
            [XmlAttribute] public float X;
            [XmlAttribute] public float Y;
            [XmlAttribute] public float Z;
            [XmlAttribute] public float Ang;
        }

        [XmlArray("Grids"), XmlArrayItem("Row")]
        public List<string> Grids = new List<string>();

        // 表现的偏移
        public Vector2 Offset = Vector2.zero;

        [XmlArray("WorkOffset"), XmlArrayItem("Offset")]
        public List<WorkOffsetData> WorkOffset;

        [XmlIgnore]
        private Dictionary<g_emThingDir, int[,]> m_mapGrids;

        public void Init()
        {
            m_mapGrids = new Dictionary<g_emThingDir, int[,]>();
            int h = Grids != null ? Grids.Count : 0;
            int w = 0;
            List<int[]> rows = new List<int[]>();
            for (int i = 0; i < h; i++)
            {
                // Commas and spaces both separate cells and empty entries are dropped; a cell that
                // fails to parse becomes 0.
                string[] cells = Grids[i].Split(new char[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                int[] row = new int[cells.Length];
                for (int j = 0; j < cells.Length; j++)
                {
                    int.TryParse(cells[j], out row[j]);
                }
                // Rows may differ in length; the width is the longest row, and shorter rows leave
                // 0 in their cells on the right.
                w = Mathf.Max(w, row.Length);
                rows.Add(row);
            }
            // No rows, or rows with no cells, give a single Base_Center cell.
            if (h == 0 || w == 0)
            {
                rows.Clear();
                rows.Add(new int[] { (int)g_emThingColliderUnit.Base_Center });
                h = w = 1;
            }
            //[x,y]，y 向上
            int[,] down = new int[w, h];
            for (int y = 0; y < h; y++)
            {
                // The last text row becomes y = 0; with rows "1,2" and "3,4", down[0,0] is 3 and
                // down[0,1] is 1.
                int[] row = rows[h - 1 - y];
                for (int x = 0; x < row.Length; x++)
                {
                    down[x, y] = row[x];
                }
            }
            m_mapGrids[g_emThingDir.Down] = down;
            // None uses the same array as Down.
            m_mapGrids[g_emThingDir.None] = down;
            m_mapGrids[g_emThingDir.Left] = Rotate(down);
            m_mapGrids[g_emThingDir.Up] = Rotate(m_mapGrids[g_emThingDir.Left]);
            m_mapGrids[g_emThingDir.Right] = Rotate(m_mapGrids[g_emThingDir.Up]);
        }

        private static int[,] Rotate(int[,] src)
        {
            int w = src.GetLength(0), h = src.GetLength(1);
            int[,] rs = new int[h, w];
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    // A grid w wide and h tall becomes h wide and w tall, with cell (x, y) moving
                    // to (h-1-y, x); a one-row pair [a, b] becomes a column with a at the bottom
                    // and b on top.
                    rs[h - 1 - y, x] = src[x, y];
                }
            }
            return rs;
        }

        public int[,] GetGridsData(g_emThingDir dir)
        {
            if (m_mapGrids == null)
            {
                Init();
            }
            int[,] rs;
            if (!m_mapGrids.TryGetValue(dir, out rs))
            {
                rs = m_mapGrids[g_emThingDir.Down];
            }
            return rs;
        }
    }
}
