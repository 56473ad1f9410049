/*
 * Steps through cell addresses row by row in A1 notation. SeekBegin must run first to set column
 * and row to 1. After that, NextCell and NextRow move the position, and MakeAddress turns it into
 * a string such as "C2".
 */
using System;
using System.Text.RegularExpressions;

namespace MSOffice.Excel2007
{
    class CellAddressManager
    {
        /// <summary>
        /// Index 0 is a placeholder so the letters sit at 1 to 26. The loop in ColIdxToAlpha adds 1
        /// to each remainder to stay in that range.
        /// </summary>
        private string[] AlphaTable = 
        {
            "", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", 
                "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"
        };

        private int ColumnIdx;
        private int RowIdx;

        public void SeekBegin()
        { ColumnIdx = 1; RowIdx = 1; }
        public void NextCell()
        { ColumnIdx++; }
        /// <summary>
        /// 17576 is 26 cubed, and the check turns true once the column index reaches it.
        /// </summary>
        public bool IsLimitCell()
        { return ColumnIdx >= 17576; }
        public void NextRow()
        { ColumnIdx = 1; RowIdx++; }
        public string MakeAddress()
        {
            return string.Format("{0}{1}", ColIdxToAlpha(ColumnIdx), RowIdx);
        }
        // 返値　address < RowIdx:負の値，address == RowIdx:0，address > RowIdx:正の値
        public int CompareAddress(string address)
        {
            Regex replace_num = new Regex("[^0-9]+", RegexOptions.Singleline );
            string num_str = replace_num.Replace(address, "");

            return int.Parse(num_str).CompareTo(RowIdx);
        }
        //---------------------------------------------
        // 数値表現からアルファベット表現への変換
        private string ColIdxToAlpha(int index)
        {
            if( index <= 26 )   // 1 - 26
                return AlphaTable[index];

            string alpha = string.Empty;
            // For 28, the first pass takes 27, and 27%26+1=2 gives B before dividing to 1. The
            // second pass takes 0, and 0%26+1=1 gives A, so the result is "AB".
            while (index > 0)
            {
                index--;
                alpha = AlphaTable[index % 26 + 1] + alpha;
                index /= 26;
            }
            return alpha;
        }
    }
}
