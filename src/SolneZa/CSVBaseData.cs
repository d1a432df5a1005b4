/*
 * Serves as the base for one typed row of a config table. A subclass implements ParseData and
 * pulls each field from the row with the protected Read helpers, which find the cell by header
 * name through GetCell. The single-value readers fall back to a default on unparsable text. The
 * array readers and ParseIDCountArray parse each part strictly and let a malformed part throw.
 * Number parsing uses the invariant culture, so the decimal separator is '.' whatever the device
 * locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SolneZa
{
    /// <summary>
    /// One row of a config table (CSV). ParseData gets the header row and the row's cells; the
    /// Read helpers find a column by its header name. A missing column or an empty or unreadable
    /// cell gives the default (null for arrays from a missing column; an empty cell gives an
    /// empty array). Array cells separate their values with commas.
    /// </summary>
    public abstract class CSVBaseData
    {
        public abstract uint GetID();

        public abstract string GetName();

        public abstract string GetPrimaryKey();

        public abstract void ParseData(long index, int fieldCount, string[] headers, string[] values);

        /// <summary>
        /// The cell of column key, trimmed; null when the column is missing.
        /// </summary>
        private static string GetCell(string key, string[] headers, string[] values)
        {
            if (headers == null || values == null)
            {
                return null;
            }
            // Stops at the shorter of the two arrays, so a header whose row has fewer cells counts
            // as a missing column (null), not an empty one. If a header name repeats, the first
            // match wins.
            for (int i = 0; i < headers.Length && i < values.Length; i++)
            {
                // Only the header is trimmed before an ordinal, case-sensitive compare, so 'Name'
                // does not find 'name'.
                if (string.Equals(headers[i].Trim(), key, StringComparison.Ordinal))
                {
                    // A null cell becomes empty, which keeps null meaning only that the column is
                    // missing.
                    return values[i] == null ? string.Empty : values[i].Trim();
                }
            }
            return null;
        }

        protected static string ReadString(string key, string[] headers, string[] values, string defaultValue = null)
        {
            string cell = GetCell(key, headers, values);
            // Both a missing column and an empty cell give defaultValue.
            return string.IsNullOrEmpty(cell) ? defaultValue : cell;
        }

        protected static int ReadInt(string key, string[] headers, string[] values, int defaultValue = 0)
        {
            int value;
            string cell = GetCell(key, headers, values);
            // TryParse fails on null, so a missing column also gives the default.
            // NumberStyles.Integer rejects decimals: '1.5' gives defaultValue, while '-3' parses.
            return int.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        protected static uint ReadUInt(string key, string[] headers, string[] values, uint defaultValue = 0)
        {
            uint value;
            string cell = GetCell(key, headers, values);
            // A negative cell such as '-1' does not parse as uint and gives defaultValue.
            return uint.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        protected static float ReadFloat(string key, string[] headers, string[] values, float defaultValue = 0f)
        {
            float value;
            string cell = GetCell(key, headers, values);
            // NumberStyles.Float allows no thousands separator, so '1,5' gives defaultValue while
            // '1.5' and '2e3' parse.
            return float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// true/false, or a number (non-zero is true).
        /// </summary>
        protected static bool ReadBoolean(string key, string[] headers, string[] values, bool defaultValue = false)
        {
            string cell = GetCell(key, headers, values);
            bool value;
            // bool.TryParse takes 'true' or 'false' in any letter case. Anything else falls
            // through to the number check: '2' is true, '0' is false and 'yes' gives the default.
            if (bool.TryParse(cell, out value))
            {
                return value;
            }
            int number;
            if (int.TryParse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return defaultValue;
        }

        protected static string[] ReadStringArray(string key, string[] headers, string[] values)
        {
            string cell = GetCell(key, headers, values);
            if (cell == null)
            {
                return null;
            }
            // An empty cell gives an empty array rather than an array holding one empty string.
            if (cell.Length == 0)
            {
                return new string[0];
            }
            // Empty parts are kept after trimming: 'a, b,,c' gives {"a","b","","c"}.
            string[] parts = cell.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = parts[i].Trim();
            }
            return parts;
        }

        protected static int[] ReadIntArray(string key, string[] headers, string[] values)
        {
            string[] parts = ReadStringArray(key, headers, values);
            if (parts == null)
            {
                return null;
            }
            int[] result = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // Unlike ReadInt, Parse throws on a part that is not a number, such as the empty
                // part left by a trailing comma.
                result[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return result;
        }

        protected static uint[] ReadUIntArray(string key, string[] headers, string[] values)
        {
            string[] parts = ReadStringArray(key, headers, values);
            if (parts == null)
            {
                return null;
            }
            uint[] result = new uint[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                // Throws for negative or out-of-range parts as well as for non-numbers.
                result[i] = uint.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return result;
        }

        protected static float[] ReadFloatArray(string key, string[] headers, string[] values)
        {
            string[] parts = ReadStringArray(key, headers, values);
            if (parts == null)
            {
                return null;
            }
            float[] result = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                result[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// Reads "id:count[:level]" entries separated by commas, e.g. "101:2,205:1:3" gives ids
        /// {101,205}, counts {2,1} and levels {0,3}. An empty text gives empty arrays.
        /// </summary>
        protected static void ParseIDCountArray(string content, ref ushort[] ids, ref int[] counts, ref byte[] levels)
        {
            // The three lists each gain one element per accepted entry, so the output arrays stay
            // parallel and equal in length.
            List<ushort> idList = new List<ushort>();
            List<int> countList = new List<int>();
            List<byte> levelList = new List<byte>();
            if (!string.IsNullOrEmpty(content))
            {
                foreach (string entry in content.Split(','))
                {
                    string[] fields = entry.Trim().Split(':');
                    // Entries without a count are skipped: '101:2,7' gives only id 101. Fields
                    // after the third are ignored.
                    if (fields.Length < 2)
                    {
                        continue;
                    }
                    // ushort limits ids to 0..65535 and Parse throws beyond that, as byte.Parse
                    // does for a level above 255.
                    idList.Add(ushort.Parse(fields[0].Trim(), CultureInfo.InvariantCulture));
                    countList.Add(int.Parse(fields[1].Trim(), CultureInfo.InvariantCulture));
                    levelList.Add(fields.Length > 2 ? byte.Parse(fields[2].Trim(), CultureInfo.InvariantCulture) : (byte)0);
                }
            }
            // The ref arrays are always replaced, so null or empty content leaves all three empty
            // rather than keeping their old values.
            ids = idList.ToArray();
            counts = countList.ToArray();
            levels = levelList.ToArray();
        }
    }
}
