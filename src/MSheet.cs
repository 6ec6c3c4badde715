using System.Collections.Generic;

namespace OpenXMLExcelExporter
{
    public class MSheet
    {
        public string Name;
        // Relationship-IDs, die der Exporter setzt
        public string sheetID;
        public string drawingsPartID;
        public int RowCount;
        public int ColCount;
        // in Pixel
        public List<double> ColWidths = new List<double>();
        public List<double> RowHeights = new List<double>();

        private Dictionary<string, CellData> cells = new Dictionary<string, CellData>();

        /// <summary>
        /// Gibt die Zelle an der 0-basierten Stelle zurück; sie wird beim ersten Zugriff angelegt.
        /// </summary>
        public CellData Data(int row, int col)
        {
            string cref = CellData.GetCellReference(row, col);
            CellData data;
            if (!cells.TryGetValue(cref, out data))
            {
                data = new CellData();
                cells.Add(cref, data);
            }
            return data;
        }
    }
}
