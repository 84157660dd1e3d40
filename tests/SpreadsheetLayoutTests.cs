/*
 * Checks two layout helpers with xUnit: a CellWindow's row clamping and inclusive row and column
 * counts against a given sheet size, and a CellRangeComparer that sorts ranges row-first or
 * column-first depending on its flag.
 */
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using SpreadsheetLayout;
using Xunit;

namespace Tests
{
    public class SpreadsheetLayoutTests
    {
        [Fact]
        public void CellWindowClampsToTheSheetAndCountsInclusively()
        {
            CellWindow window = new CellWindow(2, 50, 1, 5);
            Assert.Equal(9, window.ClampRow(10));
            // Inclusive count: 8 equals the clamped end 9 minus the first constructor argument 2,
            // plus one.
            Assert.Equal(8, window.CountRows(10));
            Assert.Equal(3, window.CountColumns(4));
            Assert.Equal(0, window.CountRows(0));
            // When the window's first argument lies past the sheet size (12 against 10, 3 against
            // 2), the count is zero rather than negative.
            Assert.Equal(0, new CellWindow(12, 50, 3, 5).CountRows(10));
            Assert.Equal(0, new CellWindow(12, 50, 3, 5).CountColumns(2));
        }

        [Fact]
        public void CellRangeComparerOrdersByRowsOrByColumnsFirst()
        {
            List<TXlsCellRange> ranges = new List<TXlsCellRange>
            {
                new TXlsCellRange { Top = 2, Left = 1 },
                new TXlsCellRange { Top = 1, Left = 3 },
                new TXlsCellRange { Top = 1, Left = 2 },
            };
            Assert.Equal(new[] { "1,2", "1,3", "2,1" }, ranges.OrderBy(r => r, new CellRangeComparer(false)).Select(r => r.Top + "," + r.Left));
            // With the flag set, Left is compared before Top, so the range in column 1 comes first
            // despite its higher row.
            Assert.Equal(new[] { "2,1", "1,2", "1,3" }, ranges.OrderBy(r => r, new CellRangeComparer(true)).Select(r => r.Top + "," + r.Left));
        }
    }
}
