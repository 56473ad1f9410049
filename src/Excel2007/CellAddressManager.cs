/*
 * Keeps a 1-based column and row cursor over a worksheet and turns it into A1-style addresses such
 * as "AB3". SeekBegin must run first, because both indexes start at zero and column zero produces
 * no letters. NextCell moves right, NextRow goes back to column 1 on the next row, and
 * CompareAddress checks a parsed address's row against the cursor row.
 */
using System;
using System.Text;

namespace MSOffice.Excel2007
{
    class CellAddressManager
    {
        int ColumnIdx;
        int RowIdx;
        string[] AlphaTable = { "", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

        public void SeekBegin()
        {
            ColumnIdx = 1;
            RowIdx = 1;
        }

        public void NextCell()
        {
            ColumnIdx++;
        }

        /// <summary>
        /// Returns true once the column index reaches 17576.
        /// </summary>
        public bool IsLimitCell()
        {
            return 17576 <= ColumnIdx;
        }

        public void NextRow()
        {
            ColumnIdx = 1;
            RowIdx++;
        }

        public string MakeAddress()
        {
            return String.Format("{0}{1}", ColIdxToAlpha(ColumnIdx), RowIdx);
        }

        /// <summary>
        /// Drops every non-digit, so "B12" becomes 12; a positive result means the address row is
        /// below the cursor row. An address with no digits leaves an empty string, which
        /// Int32.Parse rejects with an exception.
        /// </summary>
        public int CompareAddress(string address)
        {
            System.Text.RegularExpressions.Regex nonDigits = new System.Text.RegularExpressions.Regex("[^0-9]+", System.Text.RegularExpressions.RegexOptions.Singleline);
            string rowstr = nonDigits.Replace(address, "");
            int row = Int32.Parse(rowstr);

            return row.CompareTo(RowIdx);
        }

        /// <summary>
        /// Converts to letters with no zero digit, built from the right. For 28: 27 % 26 gives "B"
        /// and 27 / 26 leaves 1, then 0 % 26 gives "A", so the result is "AB".
        /// </summary>
        string ColIdxToAlpha(int index)
        {
            StringBuilder result = new StringBuilder();
            while (index > 0)
            {
                // Decrementing first maps 1 to 26 onto table entries "A" to "Z".
                index--;
                result.Insert(0, AlphaTable[(index % 26) + 1]);
                index /= 26;
            }
            return result.ToString();
        }
    }
}
