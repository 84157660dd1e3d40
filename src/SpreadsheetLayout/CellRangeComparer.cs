/*
 * Sorts cell ranges by their top-left corner: row then column by default, or column then row when
 * columnsFirst is set; bottom and right edges are ignored.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace SpreadsheetLayout
{
    internal class CellRangeComparer : IComparer<TXlsCellRange>
    {
        private bool columnsFirst;

        public CellRangeComparer(bool columnsFirst)
        {
            this.columnsFirst = columnsFirst;
        }

        public int Compare(TXlsCellRange x, TXlsCellRange y)
        {
            int result;

            if (columnsFirst)
            {
                result = x.Left.CompareTo(y.Left);

                if (result != 0)
                {
                    return result;
                }
            }

            result = x.Top.CompareTo(y.Top);

            if (result != 0)
            {
                return result;
            }

            // With columnsFirst set, Left already matched above, so this returns 0 there.
            return x.Left.CompareTo(y.Left);
        }
    }
}
