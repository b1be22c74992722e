/*
 * Parses tab-separated text into rows of cells and maps each header name to its 1-based column.
 * Cells are then read by row and column number or by column name and converted to the requested
 * type. The header itself is row 1 and counts in Row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace XiaWorld
{
    //制表符分隔的表格：第1行是列名，行列都从1开始，Row是总行数
    public class KTabObject
    {
        private List<string[]> m_lisRows = new List<string[]>();
        private Dictionary<string, int> m_mapColumns = new Dictionary<string, int>();

        public int Row
        {
            get { return m_lisRows.Count; }
        }

        public KTabObject(string text)
        {
            string[] lines = text.Split('\n');
            int count = lines.Length;
            // Only trailing blank lines are dropped, so text ending in a newline gets no empty
            // last row. Blank lines in the middle stay as rows.
            while (count > 0 && lines[count - 1].Trim('\r').Length == 0)
            {
                count--;
            }
            for (int i = 0; i < count; i++)
            {
                // Each line keeps its own cell count. A cell wrapped in quotes loses them and
                // doubled quotes become one, so "a""b" reads as a"b. Tabs inside quotes still
                // split cells.
                string[] cells = lines[i].TrimEnd('\r').Split('\t');
                for (int j = 0; j < cells.Length; j++)
                {
                    cells[j] = Unquote(cells[j]);
                }
                m_lisRows.Add(cells);
            }
            if (m_lisRows.Count > 0)
            {
                string[] head = m_lisRows[0];
                for (int j = 0; j < head.Length; j++)
                {
                    string name = head[j].Trim();
                    // Header names are trimmed, blank names are skipped, and for a duplicate name
                    // the first column wins.
                    if (name.Length > 0 && !m_mapColumns.ContainsKey(name))
                    {
                        // Columns are stored 1-based, so the third header cell maps to 3.
                        m_mapColumns.Add(name, j + 1);
                    }
                }
            }
        }

        private static string Unquote(string cell)
        {
            if (cell.Length >= 2 && cell[0] == '"' && cell[cell.Length - 1] == '"')
            {
                return cell.Substring(1, cell.Length - 2).Replace("\"\"", "\"");
            }
            return cell;
        }

        public string GetCell(int row, int col)
        {
            // Out-of-range rows or columns return null instead of throwing.
            if (row < 1 || row > m_lisRows.Count)
            {
                return null;
            }
            string[] cells = m_lisRows[row - 1];
            if (col < 1 || col > cells.Length)
            {
                return null;
            }
            return cells[col - 1];
        }

        public int GetColumnNumber(string name)
        {
            int col;
            // An unknown name gives 0, which GetCell treats as out of range, so GetValue falls
            // back to def.
            return m_mapColumns.TryGetValue(name, out col) ? col : 0;
        }

        public T GetValue<T>(int row, int col, T def = default(T))
        {
            string cell = GetCell(row, col);
            // An empty or missing cell gives def. A non-empty cell that cannot be parsed throws
            // from the conversion.
            if (string.IsNullOrEmpty(cell))
            {
                return def;
            }
            return (T)ConvertValue(cell, typeof(T));
        }

        public T GetValue<T>(int row, string name, T def = default(T))
        {
            return GetValue<T>(row, GetColumnNumber(name), def);
        }

        public string GetValue(int row, string name, string def)
        {
            return GetValue<string>(row, GetColumnNumber(name), def);
        }

        private static object ConvertValue(string cell, Type type)
        {
            // Nullable targets convert as their underlying type, so int? parses as int.
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string))
            {
                return cell;
            }
            // Strings keep their surrounding spaces, while every other type is trimmed first.
            cell = cell.Trim();
            if (t.IsEnum)
            {
                // Enum names match ignoring case, and a numeric string also parses to that enum
                // value.
                return Enum.Parse(t, cell, true);
            }
            if (t == typeof(bool))
            {
                int v;
                // Numbers are accepted, with nonzero meaning true, so "2" is true and "0" is
                // false. Otherwise the text must be true or false.
                if (int.TryParse(cell, out v))
                {
                    return v != 0;
                }
                return bool.Parse(cell);
            }
            // Invariant culture means "1.5" reads as one and a half whatever the system locale is.
            return Convert.ChangeType(cell, t, CultureInfo.InvariantCulture);
        }
    }
}
