using System;
using System.Collections.Generic;
using System.Linq;

namespace OpenXMLExcelExporter
{
    /// <summary>
    /// Das Dokument, das ExcelExportClass.Export in eine .xlsx-Datei schreibt.
    /// </summary>
    public class ExportDocument
    {
        public string Editor;
        public List<MSheet> Sheets = new List<MSheet>();
        // CellData.Value.FontRef und MCellControl.FontRef zeigen in diese Liste
        public List<MFont> Fonts = new List<MFont>();
        // Die schon auf das Blatt "Auswahllisten" geschriebenen Listen der Comboboxen
        public List<MComboStrings> ComboItems = new List<MComboStrings>();
        // Farben kommen im Delphi-Format (BGR) und werden beim Export getauscht
        public bool DelphiColorRGBFormat;
        // Ohne Angabe gilt der Zeitpunkt des Exports
        public DateTime? CreationDate;
        public DateTime? ModificationDate;

        public DateTime GetCreationDate()
        {
            return CreationDate ?? DateTime.Now;
        }

        public DateTime GetModificationDate()
        {
            return ModificationDate ?? DateTime.Now;
        }

        /// <summary>
        /// true, wenn eine Zelle eines Blattes eine Combobox mit Einträgen hat.
        /// </summary>
        public bool HasComboboxes()
        {
            foreach (MSheet sheet in Sheets)
                for (int r = 0; r < sheet.RowCount; r++)
                    for (int c = 0; c < sheet.ColCount; c++)
                        if (sheet.Data(r, c).Comboboxes.Any(cb => cb.Items != null && cb.Items.Length > 0))
                            return true;
            return false;
        }

        /// <summary>
        /// Sucht eine schon geschriebene Liste mit denselben Einträgen und gibt deren Bereich
        /// zurück. maxIdx ist immer die nächste freie (0-basierte) Zeile der Auswahllisten.
        /// </summary>
        public bool SearchComboboxItems(string[] items, out string srcRange, out int maxIdx)
        {
            maxIdx = ComboItems.Sum(st => st.items.Length);
            MComboStrings found = ComboItems.FirstOrDefault(st => st.items.SequenceEqual(items));
            srcRange = (found == null) ? "" : found.cellRange;
            return found != null;
        }
    }
}
