/*
 * Holds an inclusive row and column window and measures how much of it fits in a sheet of a given
 * size, clipping only the far edges to the last zero-based index.
 */
namespace SpreadsheetLayout
{
    internal class CellWindow
    {
        internal int FirstRow;
        internal int LastRow;
        internal int FirstColumn;
        internal int LastColumn;

        internal CellWindow(int firstRow, int lastRow, int firstColumn, int lastColumn)
        {
            FirstRow = firstRow;
            LastRow = lastRow;
            FirstColumn = firstColumn;
            LastColumn = lastColumn;
        }

        internal int ClampRow(int rowCount)
        {
            return System.Math.Min(LastRow, rowCount - 1);
        }

        internal int ClampColumn(int columnCount)
        {
            return System.Math.Min(LastColumn, columnCount - 1);
        }

        internal int CountRows(int rowCount)
        {
            int lastRow = ClampRow(rowCount);

            // Example: FirstRow 3, LastRow 10, rowCount 6 clamps to 5, giving 3 rows; a window
            // starting past the sheet yields 0.
            if (lastRow >= FirstRow)
            {
                return lastRow - FirstRow + 1;
            }

            return 0;
        }

        internal int CountColumns(int columnCount)
        {
            int lastColumn = ClampColumn(columnCount);

            // Same clipping as CountRows, applied to columns.
            if (lastColumn >= FirstColumn)
            {
                return lastColumn - FirstColumn + 1;
            }

            return 0;
        }
    }
}
