/*
 * Maps a square map's cells to integer keys (x + y * Size) and back, to world positions at one
 * unit per cell, and to neighbours, distances, rings and selection shapes. A single shared
 * instance is created on first use, and its constructor builds a table of offsets ordered ring by
 * ring out to 50 cells. Init must set the size before any key math, because keys are split with %
 * and / by Size. Key 0 stands for no cell: KeyVaild rejects it, and lookups that leave the map
 * return 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 地图格子：key = x + y * Size，0 号格留作“无”
    /// </summary>
    public class GridMgr
    {
        private static GridMgr s_Inst;
        /// <summary>
        /// Created lazily on first access; the ring table is built then, but Size stays 0 until
        /// Init is called.
        /// </summary>
        public static GridMgr Inst
        {
            get
            {
                if (s_Inst == null)
                {
                    s_Inst = new GridMgr();
                }
                return s_Inst;
            }
        }

        public int Size { get; private set; }
        public int GridCount { get; private set; }

        //按圈排好的偏移：第 d 圈的序号在 [(2d-1)^2, (2d+1)^2) 之间
        public List<int[]> baseAround50 { get; private set; }
        public List<int[]> baseAround { get { return baseAround50; } }

        /// <summary>
        /// Ring d adds the rows y = d and y = -d (x from -d to d), then the columns x = -d and x =
        /// d without their corners, which is 8d offsets. The total through ring r is therefore
        /// (2r+1)^2. For example, ring 1 adds 6 + 2 = 8 offsets after the centre, giving 9 = 3^2.
        /// </summary>
        private GridMgr()
        {
            baseAround50 = new List<int[]>();
            baseAround50.Add(new int[] { 0, 0 });
            for (int d = 1; d <= 50; d++)
            {
                for (int x = -d; x <= d; x++)
                {
                    baseAround50.Add(new int[] { x, d });
                    baseAround50.Add(new int[] { x, -d });
                }
                for (int y = -d + 1; y <= d - 1; y++)
                {
                    baseAround50.Add(new int[] { -d, y });
                    baseAround50.Add(new int[] { d, y });
                }
            }
        }

        /// <summary>
        /// GridCount is Size squared. Size 100 gives keys 0 to 9999, with (x, y) stored at x +
        /// 100y.
        /// </summary>
        public void Init(int size)
        {
            Size = size;
            GridCount = size * size;
        }

        /// <summary>
        /// Cell (0,0) has key 0, so it counts as invalid here like any off-map key.
        /// </summary>
        public bool KeyVaild(int key)
        {
            return key > 0 && key < GridCount;
        }

        public bool PVaild(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Size && y < Size;
        }

        /// <summary>
        /// With check, an off-map point gives 0. Without check, it is clamped onto the nearest edge
        /// cell. For example, with Size 100, (-5, 120) clamps to (0, 99), which is key 9900.
        /// </summary>
        public int P2Key(int x, int y, bool check = true)
        {
            if (check && !PVaild(x, y))
            {
                return 0;
            }
            x = Mathf.Clamp(x, 0, Size - 1);
            y = Mathf.Clamp(y, 0, Size - 1);
            return x + y * Size;
        }

        /// <summary>
        /// Inverse of P2Key: with Size 100, key 205 gives x = 205 % 100 = 5 and y = 205 / 100 = 2.
        /// </summary>
        public int[] Key2P(int key)
        {
            return new int[] { key % Size, key / Size };
        }

        public void Key2P(int key, out int x, out int y)
        {
            x = key % Size;
            y = key / Size;
        }

        public Vector3 Grid2Postion(int key)
        {
            return Grid2Postion(key % Size, key / Size);
        }

        public Vector3 Grid2Postion(int x, int y)
        {
            return new Vector3(x, y, 0);
        }

        /// <summary>
        /// Positions are floored, so x 3.7 falls in column 3 and x -0.2 in column -1. Column -1 is
        /// off the map, so the result is 0 when check is set.
        /// </summary>
        public int Postion2Key(Vector3 pos, bool check = true)
        {
            return P2Key(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y), check);
        }

        /// <summary>
        /// Steps one cell in the given direction, with y growing upward. A direction not listed in
        /// the switch leaves x and y unchanged, so the cell's own key comes back. A neighbour off
        /// the map, or at key 0, gives 0.
        /// </summary>
        public int GetGrid(int key, g_emGridDir dir, bool check = true)
        {
            int x, y;
            Key2P(key, out x, out y);
            switch (dir)
            {
                case g_emGridDir.Up: y++; break;
                case g_emGridDir.Down: y--; break;
                case g_emGridDir.Left: x--; break;
                case g_emGridDir.Right: x++; break;
                case g_emGridDir.LeftUp: x--; y++; break;
                case g_emGridDir.LeftDown: x--; y--; break;
                case g_emGridDir.RightUp: x++; y++; break;
                case g_emGridDir.RightDown: x++; y--; break;
            }
            if (!PVaild(x, y))
            {
                return 0;
            }
            int rs = x + y * Size;
            if (check && !KeyVaild(rs))
            {
                return 0;
            }
            return rs;
        }

        /// <summary>
        /// Squared distance in cells, worked out from keys. With Size 100, keys 205 (5,2) and 1008
        /// (8,10) give dx = -3 and dy = -8, so the result is 9 + 64 = 73.
        /// </summary>
        public int sqrDistance(int a, int b)
        {
            int dx = a % Size - b % Size;
            int dy = a / Size - b / Size;
            return dx * dx + dy * dy;
        }

        public float Distance(int a, int b)
        {
            return Mathf.Sqrt(sqrDistance(a, b));
        }

        /// <summary>
        /// 由近及远一圈圈遍历 r 圈内的格子，回调返回 false 时停止
        /// </summary>
        public void DoAroundKey(int key, int r, Func<int, int, bool> fun)
        {
            int x, y;
            Key2P(key, out x, out y);
            // The offset table only covers 50 rings, so larger radii are cut to 50 and negative
            // ones to 0.
            r = Mathf.Clamp(r, 0, 50);
            // The number of table entries for rings 0 to r. For example, r = 2 visits 25 offsets:
            // the centre, 8 in ring 1 and 16 in ring 2.
            int end = (2 * r + 1) * (2 * r + 1);
            for (int i = 0; i < end; i++)
            {
                int[] o = baseAround50[i];
                int nx = x + o[0], ny = y + o[1];
                // Offsets that leave the map are skipped rather than clamped. Near an edge the
                // callback therefore sees fewer cells, but its index i still matches the table.
                if (!PVaild(nx, ny))
                {
                    continue;
                }
                int node = nx + ny * Size;
                if (!KeyVaild(node))
                {
                    continue;
                }
                // The callback gets the table index, which Base50ToKey turns back into a key for
                // any centre, and the cell key. The callback returning false ends the walk early.
                if (!fun(i, node))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Turns a ring-table index, as passed to DoAroundKey callbacks, into the key at that
        /// offset from key. An index outside the table, or an offset landing off the map, returns
        /// 0.
        /// </summary>
        public int Base50ToKey(int key, int index)
        {
            if (index < 0 || index >= baseAround50.Count)
            {
                return 0;
            }
            int x, y;
            Key2P(key, out x, out y);
            int[] o = baseAround50[index];
            return P2Key(x + o[0], y + o[1]);
        }

        /// <summary>
        /// Collects every in-map cell within r rings, nearest rings first. With self false the
        /// centre key itself is left out.
        /// </summary>
        public List<int> GetAroundGrid(int key, int r, bool self = true)
        {
            List<int> rs = new List<int>();
            DoAroundKey(key, r, (i, node) =>
            {
                if (self || node != key)
                {
                    rs.Add(node);
                }
                return true;
            });
            return rs;
        }

        /// <summary>
        /// 上下左右四邻
        /// </summary>
        public List<int> GetNeighbor(int key)
        {
            List<int> rs = new List<int>(4);
            // The loop relies on the four straight directions having consecutive enum values from
            // Up to Left. Off-map neighbours and key 0 come back as 0 and are dropped, so edge and
            // corner cells return fewer than four keys.
            for (int d = (int)g_emGridDir.Up; d <= (int)g_emGridDir.Left; d++)
            {
                int k = GetGrid(key, (g_emGridDir)d);
                if (k != 0)
                {
                    rs.Add(k);
                }
            }
            return rs;
        }

        /// <summary>
        /// Includes both corners, whichever order they come in, and walks column by column. Off-map
        /// cells and key 0 are dropped. For example, (2,3) to (0,1) gives up to 9 keys.
        /// </summary>
        public List<int> GetRectGrid(int x1, int y1, int x2, int y2)
        {
            List<int> rs = new List<int>();
            for (int x = Mathf.Min(x1, x2); x <= Mathf.Max(x1, x2); x++)
            {
                for (int y = Mathf.Min(y1, y2); y <= Mathf.Max(y1, y2); y++)
                {
                    int k = P2Key(x, y);
                    if (k != 0)
                    {
                        rs.Add(k);
                    }
                }
            }
            return rs;
        }

        /// <summary>
        /// 横或竖的直线：沿变化更大的方向拉直
        /// </summary>
        public List<int> GetLinearGrid(int x1, int y1, int x2, int y2)
        {
            // The longer axis wins, and a tie goes horizontal. For example, (0,0) to (5,3) becomes
            // the row y = 0 from x 0 to 5.
            if (Mathf.Abs(x2 - x1) >= Mathf.Abs(y2 - y1))
            {
                y2 = y1;
            }
            else
            {
                x2 = x1;
            }
            return GetRectGrid(x1, y1, x2, y2);
        }

        public List<int> GetShape(int x1, int y1, int x2, int y2, g_emSelectMode mode)
        {
            switch (mode)
            {
                // Single uses only the end point (x2, y2) of the drag.
                case g_emSelectMode.Single:
                    {
                        List<int> rs = new List<int>();
                        int k = P2Key(x2, y2);
                        if (k != 0)
                        {
                            rs.Add(k);
                        }
                        return rs;
                    }
                case g_emSelectMode.Line:
                case g_emSelectMode.Straight:
                    return GetLinearGrid(x1, y1, x2, y2);
                case g_emSelectMode.Ellipse:
                    {
                        List<int> rs = new List<int>();
                        // The extra 0.5 on each radius lets the edge cells of the dragged box pass
                        // the test. For (0,0) to (4,2), the centre is (2,1) with rx 2.5 and ry
                        // 1.5. Cell (4,1) scores 0.64 and is kept, while corner (4,2) scores 0.64
                        // + 0.44 = 1.08 and is dropped.
                        float cx = (x1 + x2) * 0.5f, cy = (y1 + y2) * 0.5f;
                        float rx = Mathf.Abs(x2 - x1) * 0.5f + 0.5f, ry = Mathf.Abs(y2 - y1) * 0.5f + 0.5f;
                        foreach (int k in GetRectGrid(x1, y1, x2, y2))
                        {
                            float dx = (k % Size - cx) / rx, dy = (k / Size - cy) / ry;
                            if (dx * dx + dy * dy <= 1)
                            {
                                rs.Add(k);
                            }
                        }
                        return rs;
                    }
                default:
                    return GetRectGrid(x1, y1, x2, y2);
            }
        }
    }
}
