/*
 * Builds a two-sheet sample document and writes it to the path given as the first argument. Two
 * fonts are registered first, so cells and controls can refer to them by list index. The first
 * sheet has one row per value type, plus a formula cell with a fill, centred text and a border, a
 * merge and an image. The second sheet holds only form controls. The exit code is 0 when the
 * export reports success and 1 otherwise.
 */
using System;
using System.Drawing;
using OpenXMLExcelExporter;

// Baut ein kleines Dokument mit allem, was der Exporter kann, und schreibt es in die Datei aus
// dem ersten Argument.
class Program
{
    static int Main(string[] args)
    {
        // Fonts are referred to by their position in this list. Calibri is index 0, which is also
        // the default FontRef, and the bold Arial added next is index 1.
        ExportDocument doc = new ExportDocument() { Editor = "Beispiel" };
        doc.Fonts.Add(new MFont() { Name = "Calibri", Size = 11, Color = Color.Black.ToArgb() });
        doc.Fonts.Add(new MFont() { Name = "Arial", Size = 12, Style = FontStyle.Bold, Color = Color.DarkBlue.ToArgb() });

        MSheet sheet = new MSheet() { Name = "Werte", RowCount = 9, ColCount = 3 };
        sheet.ColWidths.AddRange(new double[] { 140, 100, 100 });
        // Adds one height per row, so RowHeights has as many entries as RowCount (9).
        for (int r = 0; r < sheet.RowCount; r++) sheet.RowHeights.Add(24);
        // texts and types are parallel arrays of eight entries each and fill rows 0 to 7. Row 8 is
        // left for the formula cell below.
        string[] texts = { "Text", "42", "19.99", DateTime.Today.ToOADate().ToString(), "0.5", "0.125", "1", "Beispielseite" };
        MValueType[] types = { MValueType.Text, MValueType.Number, MValueType.Currency, MValueType.Date, MValueType.Time, MValueType.Percent, MValueType.Boolean, MValueType.HREF };
        for (int r = 0; r < texts.Length; r++)
        {
            // Column A names the value type in font 1 (bold Arial). Column B holds the sample text
            // with that type.
            sheet.Data(r, 0).Value = new MCellValue() { Text = types[r].ToString(), FontRef = 1 };
            sheet.Data(r, 1).Value = new MCellValue() { Text = texts[r], ValueType = types[r] };
        }
        // Row 7 is the HREF row. Its Formula is set afterwards to hold the link target, while the
        // Text set above is what the cell shows.
        sheet.Data(7, 1).Value.Formula = "https://example.com/";
        // The text 61.99 is the result shown for B2+B3, that is 42 from row 1 plus 19.99 from row
        // 2 of column B.
        sheet.Data(8, 1).Value = new MCellValue() { Text = "61.99", Formula = "B2+B3", ValueType = MValueType.Number };
        sheet.Data(8, 1).Background = Color.LightYellow.ToArgb();
        sheet.Data(8, 1).Align = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center;
        sheet.Data(8, 1).Border = new MBorder() { Left = true, Right = true, Top = true, Bottom = true, Linetype = 1, BorderColor = Color.Red.ToArgb() };
        // The tests show that a span of 2 at A1 covers A1:B2, so this span of 2 at B1 covers
        // B1:C1, which fits within ColCount 3.
        sheet.Data(0, 1).MergedCols = 2;
        // The tests show that a missing image file makes Export throw FileNotFoundException rather
        // than return false, so logo.jpg must sit next to the executable.
        sheet.Data(1, 2).Images.Add(new MImageItem() { Path = AppDomain.CurrentDomain.BaseDirectory + "logo.jpg", OffsetX = 10, OffsetY = 4, Width = 48, Height = 32 });
        doc.Sheets.Add(sheet);

        // No Name is given. The tests show that an unnamed sheet is called "Tabelle" plus its
        // 1-based position, so this one becomes "Tabelle2".
        MSheet form = new MSheet() { RowCount = 5, ColCount = 2 };
        form.ColWidths.AddRange(new double[] { 150, 150 });
        for (int r = 0; r < form.RowCount; r++) form.RowHeights.Add(30);
        string[] colours = { "rot", "grün", "blau" };
        // Both comboboxes use the same items. The tests show that equal lists are written once to
        // the "Auswahllisten" sheet and share one range, so "ja"/"nein" lands in the next free
        // rows.
        form.Data(0, 0).Comboboxes.Add(new MComboboxValue() { Items = colours, Width = 120, Height = 20 });
        // SelectedIndex is 0-based. The tests show it written as Sel = index + 1, so 2 selects
        // "blau" as Sel 3.
        form.Data(1, 0).Comboboxes.Add(new MComboboxValue() { Items = colours, SelectedIndex = 2, Width = 120, Height = 20 });
        form.Data(2, 0).Comboboxes.Add(new MComboboxValue() { Items = new string[] { "ja", "nein" }, Width = 120, Height = 20 });
        form.Data(0, 1).Checkboxes.Add(new MCheckboxValue() { Caption = "Geprüft", Checked = true, Width = 100, Height = 20 });
        // Both radio buttons carry GroupID 1, so they share one group box captioned with
        // GroupName.
        form.Data(1, 1).Radiobuttons.Add(new MRadiobuttonValue() { Caption = "Eins", Checked = true, GroupID = 1, GroupName = "Auswahl", OffsetX = 10, Width = 100, Height = 20 });
        form.Data(2, 1).Radiobuttons.Add(new MRadiobuttonValue() { Caption = "Zwei", GroupID = 1, GroupName = "Auswahl", OffsetX = 10, Width = 100, Height = 20 });
        form.Data(3, 0).Labels.Add(new MLabelItem() { Text = "Bemerkung:", Width = 100, Height = 20 });
        form.Data(3, 1).Edits.Add(new MEditItem() { Text = "frei", Width = 120, Height = 20 });
        doc.Sheets.Add(form);

        // Requires a path in args[0]. Without an argument, indexing args throws
        // IndexOutOfRangeException before any export.
        bool ok = new ExcelExportClass().Export(doc, args[0]);
        Console.WriteLine(ok ? "geschrieben: " + args[0] : "Export fehlgeschlagen");
        return ok ? 0 : 1;
    }
}
