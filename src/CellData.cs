/*
 * Holds everything one cell can carry: a typed value with an optional formula and a font index, an
 * alignment, a border, a background colour, merge spans, and lists of controls and images placed
 * in the cell. GetCellReference turns a 0-based row and column into an A1-style reference. MSheet
 * uses that reference as the key for its cells.
 */
using System.Collections.Generic;

namespace OpenXMLExcelExporter
{
    /// <summary>
    /// The tests build one row per member in declaration order and check the cell type row by row,
    /// so reordering members changes those expectations.
    /// </summary>
    public enum MValueType { Text, Number, Currency, Date, Time, Percent, Boolean, HREF }

    public class MCellValue
    {
        public string Text;
        // Formel; bei HREF das Ziel des Links
        public string Formula;
        public MValueType ValueType;
        // Index in ExportDocument.Fonts
        public int FontRef;
    }

    public class CellData
    {
        public MCellValue Value;
        public DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues Align = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.General;
        public MBorder Border;
        // ARGB, bei ExportDocument.DelphiColorRGBFormat BGR
        public int Background = System.Drawing.Color.Transparent.ToArgb();
        /// <summary>
        /// The tests show that a span counts the starting cell: MergedRows = MergedCols = 2 at A1
        /// yields the merge A1:B2.
        /// </summary>
        public int MergedRows;
        public int MergedCols;
        public List<MComboboxValue> Comboboxes = new List<MComboboxValue>();
        public List<MCheckboxValue> Checkboxes = new List<MCheckboxValue>();
        public List<MRadiobuttonValue> Radiobuttons = new List<MRadiobuttonValue>();
        public List<MLabelItem> Labels = new List<MLabelItem>();
        public List<MEditItem> Edits = new List<MEditItem>();
        public List<MImageItem> Images = new List<MImageItem>();

        /// <summary>
        /// Zellbezug zur 0-basierten Stelle: (0, 0) gibt "A1", Spalte 26 gibt "AA".
        /// </summary>
        public static string GetCellReference(int row, int col)
        {
            string colName = "";
            // Works in bijective base 26, where c runs from col + 1 down. For col 27: c = 28 gives
            // (27 % 26) = 'B', then c = 27 / 26 = 1 gives 'A', so the result is "AB". A negative
            // col yields no letters.
            for (int c = col + 1; c > 0; c = (c - 1) / 26)
                colName = (char)('A' + (c - 1) % 26) + colName;
            return colName + (row + 1).ToString();
        }
    }
}
