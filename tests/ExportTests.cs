/*
 * xUnit tests that export documents to temporary .xlsx files and reopen them read-only with the
 * Open XML SDK. They check sheet order and package properties, cell types and formulas, shared
 * style records, column and row sizes, merges, hyperlinks, image anchors, drop-down lists and VML
 * form controls. Builder methods create one sheet per feature. The last test combines all of them
 * and runs the SDK validator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Validation;
using OpenXMLExcelExporter;
using Xunit;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

public class ExportTests
{
    /// <summary>
    /// The VML namespace holds the shape elements. The Excel office namespace holds each shape's
    /// x:ClientData, whose ObjectType attribute and child elements the helpers read.
    /// </summary>
    static readonly XNamespace V = "urn:schemas-microsoft-com:vml", X = "urn:schemas-microsoft-com:office:excel";

    /// <summary>
    /// Fills ColWidths and RowHeights with one equal entry per column and row, so their counts
    /// match ColCount and RowCount.
    /// </summary>
    static MSheet NewSheet(string name, int rows, int cols, double width, double height)
    {
        MSheet sheet = new MSheet() { Name = name, RowCount = rows, ColCount = cols };
        sheet.ColWidths.AddRange(Enumerable.Repeat(width, cols));
        sheet.RowHeights.AddRange(Enumerable.Repeat(height, rows));
        return sheet;
    }

    static ExportDocument NewDocument(params MSheet[] sheets)
    {
        ExportDocument doc = new ExportDocument();
        doc.Sheets.AddRange(sheets);
        return doc;
    }

    /// <summary>
    /// A GUID file name keeps parallel tests apart. The export must report success before the file
    /// is opened read-only, and the caller disposes the returned document.
    /// </summary>
    static SpreadsheetDocument Export(ExportDocument doc)
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        Assert.True(new ExcelExportClass().Export(doc, path));
        return SpreadsheetDocument.Open(path, false);
    }

    /// <summary>
    /// Finds the sheet by its shown name and follows its relationship ID. Single throws if the name
    /// is missing or appears twice.
    /// </summary>
    static WorksheetPart SheetPart(SpreadsheetDocument d, string name)
    {
        Sheet sheet = d.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Single(s => s.Name == name);
        return (WorksheetPart)d.WorkbookPart.GetPartById(sheet.Id);
    }

    static Cell CellAt(WorksheetPart part, string reference)
    {
        return part.Worksheet.Descendants<Cell>().Single(c => c.CellReference == reference);
    }

    static List<XElement> VmlShapes(WorksheetPart part)
    {
        // The legacy drawing of the sheet points at its VML part.
        VmlDrawingPart vml = (VmlDrawingPart)part.GetPartById(part.Worksheet.Elements<LegacyDrawing>().Single().Id);
        using (Stream stream = vml.GetStream())
            return XDocument.Load(stream).Descendants(V + "shape").ToList();
    }

    /// <summary>
    /// Returns the child's text, or null when that child is absent, because casting a null XElement
    /// to string gives null.
    /// </summary>
    static string ClientData(XElement shape, string name)
    {
        return (string)shape.Element(X + "ClientData").Element(X + name);
    }

    static string ObjectType(XElement shape)
    {
        return (string)shape.Element(X + "ClientData").Attribute("ObjectType");
    }

    /// <summary>
    /// One row per MValueType member, each with text "1". Row 1 (Number) also gets a formula, and
    /// row 7 (HREF) gets a link target in Formula.
    /// </summary>
    static MSheet ValuesSheet()
    {
        MValueType[] types = (MValueType[])Enum.GetValues(typeof(MValueType));
        MSheet sheet = NewSheet("Werte", types.Length, 1, 64, 20);
        for (int r = 0; r < types.Length; r++)
            sheet.Data(r, 0).Value = new MCellValue() { Text = "1", ValueType = types[r] };
        sheet.Data(1, 0).Value.Formula = "2-1";
        sheet.Data(7, 0).Value.Formula = "https://example.com/";
        return sheet;
    }

    /// <summary>
    /// All three cells share font 1, the fill and an equal border. C1 alone differs by Percent and
    /// Center alignment, so it needs its own style record while reusing the same border.
    /// </summary>
    static MSheet StyledSheet()
    {
        MSheet sheet = NewSheet("Stile", 1, 3, 64, 20);
        for (int c = 0; c < 3; c++)
        {
            CellData data = sheet.Data(0, c);
            data.Value = new MCellValue() { Text = "1", ValueType = MValueType.Currency, FontRef = 1 };
            // Delphi TColor $00BBGGRR: pure red
            data.Background = 0x000000FF;
            data.Border = new MBorder() { Left = true, Top = true, Linetype = (int)BorderStyleValues.Thin, BorderColor = System.Drawing.Color.Blue.ToArgb() };
        }
        sheet.Data(0, 2).Value.ValueType = MValueType.Percent;
        sheet.Data(0, 2).Align = HorizontalAlignmentValues.Center;
        return sheet;
    }

    /// <summary>
    /// Registers font 0 (Calibri) and font 1 (bold Arial), and marks colours as Delphi BGR so
    /// backgrounds are swapped on export.
    /// </summary>
    static ExportDocument StyledDocument(params MSheet[] sheets)
    {
        ExportDocument doc = NewDocument(sheets);
        doc.DelphiColorRGBFormat = true;
        doc.Fonts.Add(new MFont() { Name = "Calibri", Size = 11 });
        doc.Fonts.Add(new MFont() { Name = "Arial", Size = 12, Style = System.Drawing.FontStyle.Bold });
        return doc;
    }

    /// <summary>
    /// Two links with different targets, one plain text cell, and one HREF cell without a target.
    /// Only the first two should yield hyperlinks.
    /// </summary>
    static MSheet LinkSheet()
    {
        MSheet sheet = NewSheet("Links", 4, 1, 64, 20);
        sheet.Data(0, 0).Value = new MCellValue() { Text = "Eins", Formula = "https://example.com/eins", ValueType = MValueType.HREF };
        sheet.Data(1, 0).Value = new MCellValue() { Text = "Zwei", Formula = "https://example.org/zwei", ValueType = MValueType.HREF };
        sheet.Data(2, 0).Value = new MCellValue() { Text = "kein Link" };
        sheet.Data(3, 0).Value = new MCellValue() { Text = "ohne Ziel", ValueType = MValueType.HREF };
        return sheet;
    }

    /// <summary>
    /// OffsetX 100 is larger than the 64 px first column, so the anchor has to move into column B.
    /// </summary>
    static MSheet ImageSheet(string path)
    {
        MSheet sheet = NewSheet("Bild", 2, 2, 64, 20);
        sheet.Data(0, 0).Images.Add(new MImageItem() { Path = path, OffsetX = 100, Width = 100, Height = 50 });
        return sheet;
    }

    /// <summary>
    /// The first two drop-downs have equal lists and the third has a different one, to check that
    /// lists are shared.
    /// </summary>
    static MSheet DropDownSheet()
    {
        MSheet sheet = NewSheet("Listen", 3, 1, 100, 20);
        sheet.Data(0, 0).Comboboxes.Add(new MComboboxValue() { Items = new[] { "a", "b", "c" }, Width = 80, Height = 18 });
        sheet.Data(1, 0).Comboboxes.Add(new MComboboxValue() { Items = new[] { "a", "b", "c" }, SelectedIndex = 1, Width = 80, Height = 18 });
        sheet.Data(2, 0).Comboboxes.Add(new MComboboxValue() { Items = new[] { "x", "y" }, Width = 80, Height = 18 });
        return sheet;
    }

    /// <summary>
    /// Captions and texts contain &amp; and &lt; to check that they survive XML escaping.
    /// </summary>
    static MSheet ControlsSheet()
    {
        MSheet sheet = NewSheet("Formular", 3, 2, 150, 30);
        sheet.Data(0, 0).Checkboxes.Add(new MCheckboxValue() { Caption = "Geprüft & <ok>", Checked = true, Width = 100, Height = 20 });
        sheet.Data(1, 1).Radiobuttons.Add(new MRadiobuttonValue() { Caption = "<Eins>", Checked = true, GroupID = 1, GroupName = "Gruppe & Co", OffsetX = 10, Width = 100, Height = 20 });
        sheet.Data(2, 1).Radiobuttons.Add(new MRadiobuttonValue() { Caption = "Zwei", GroupID = 1, GroupName = "Gruppe & Co", OffsetX = 10, Width = 100, Height = 20 });
        sheet.Data(1, 0).Labels.Add(new MLabelItem() { Text = "Name <&>:", Width = 100, Height = 20 });
        sheet.Data(2, 0).Edits.Add(new MEditItem() { Text = "frei & leer", Width = 100, Height = 20 });
        return sheet;
    }

    [Fact]
    public void ExportListsSheetsInOrderWithProperties()
    {
        DateTime created = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        DateTime modified = new DateTime(2021, 6, 7, 8, 9, 10, DateTimeKind.Utc);
        ExportDocument doc = NewDocument(NewSheet("Eins", 1, 1, 64, 20), NewSheet("Zwei", 1, 1, 64, 20), NewSheet(null, 1, 1, 64, 20));
        doc.Editor = "Erika";
        doc.CreationDate = created;
        doc.ModificationDate = modified;
        using (SpreadsheetDocument d = Export(doc))
        {
            // The unnamed third sheet is called "Tabelle3" after its 1-based position.
            Assert.Equal(new[] { "Eins", "Zwei", "Tabelle3" }, d.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.Name.Value));
            Assert.NotNull(SheetPart(d, "Tabelle3").Worksheet);
            Assert.Equal("Erika", d.PackageProperties.Creator);
            Assert.Equal("Erika", d.PackageProperties.LastModifiedBy);
            // Dates are compared after conversion to UTC, since they were given in UTC.
            Assert.Equal(created, d.PackageProperties.Created.Value.ToUniversalTime());
            Assert.Equal(modified, d.PackageProperties.Modified.Value.ToUniversalTime());
        }
    }

    [Fact]
    public void EachValueTypeGetsItsCellTypeAndFormulaComesFirst()
    {
        using (SpreadsheetDocument d = Export(NewDocument(ValuesSheet())))
        {
            WorksheetPart part = SheetPart(d, "Werte");
            // One entry per row in enum order. Currency, Date, Time and Percent are all written as
            // numbers, and HREF as a string.
            CellValues[] expected = { CellValues.String, CellValues.Number, CellValues.Number, CellValues.Number, CellValues.Number, CellValues.Number, CellValues.Boolean, CellValues.String };
            for (int r = 0; r < expected.Length; r++)
            {
                Cell cell = CellAt(part, "A" + (r + 1));
                Assert.Equal(expected[r], cell.DataType.Value);
                Assert.Equal("1", cell.CellValue.Text);
            }
            Cell withFormula = CellAt(part, "A2");
            // Within the cell, the formula element comes first and the cached value last.
            Assert.Equal("2-1", Assert.IsType<CellFormula>(withFormula.FirstChild).Text);
            Assert.IsType<CellValue>(withFormula.LastChild);
            // The target of a link is never written as a formula.
            Assert.Null(CellAt(part, "A8").CellFormula);
        }
    }

    [Fact]
    public void StylesCarryFontFillBorderNumberFormatAndAlignment()
    {
        using (SpreadsheetDocument d = Export(StyledDocument(StyledSheet())))
        {
            WorksheetPart part = SheetPart(d, "Stile");
            Stylesheet styles = d.WorkbookPart.WorkbookStylesPart.Stylesheet;
            uint a = CellAt(part, "A1").StyleIndex, b = CellAt(part, "B1").StyleIndex, c = CellAt(part, "C1").StyleIndex;
            // A1 and B1 have identical formatting and so share one cell format. C1 differs and
            // gets another.
            Assert.Equal(a, b);
            Assert.NotEqual(a, c);

            CellFormat currency = styles.CellFormats.Elements<CellFormat>().ElementAt((int)a);
            // Built-in number format 8 for Currency.
            Assert.Equal(8U, currency.NumberFormatId.Value);
            Font font = styles.Fonts.Elements<Font>().ElementAt((int)currency.FontId.Value);
            Assert.NotNull(font.Bold);
            Assert.Equal("Arial", font.FontName.Val.Value);
            Fill fill = styles.Fills.Elements<Fill>().ElementAt((int)currency.FillId.Value);
            // 0x000000FF read as BGR is red, so it is written as ARGB FFFF0000.
            Assert.Equal("FFFF0000", fill.PatternFill.ForegroundColor.Rgb.Value);
            Border border = styles.Borders.Elements<Border>().ElementAt((int)currency.BorderId.Value);
            Assert.Equal(BorderStyleValues.Thin, border.LeftBorder.Style.Value);
            Assert.Equal(BorderStyleValues.Thin, border.TopBorder.Style.Value);
            // Only Left and Top were set, so the right edge has no style.
            Assert.Null(border.RightBorder.Style);
            // The border colour arrives as Color.Blue.ToArgb() and is expected unchanged in the
            // file.
            Assert.Equal("FF0000FF", border.LeftBorder.Color.Rgb.Value);

            CellFormat percent = styles.CellFormats.Elements<CellFormat>().ElementAt((int)c);
            // 164 is the first ID available for custom number formats, used here for Percent.
            Assert.Equal(164U, percent.NumberFormatId.Value);
            Assert.Equal(HorizontalAlignmentValues.Center, percent.Alignment.Horizontal.Value);
            // Equal borders map to one border record even though each cell has its own MBorder
            // instance.
            Assert.Equal(currency.BorderId.Value, percent.BorderId.Value);
        }
    }

    [Fact]
    public void DefaultsWithoutFontsOrColours()
    {
        MSheet sheet = NewSheet("Leer", 1, 2, 64, 20);
        sheet.Data(0, 0).Value = new MCellValue() { Text = "x" };
        // Alpha 0 but not Transparent: the colour is taken as opaque.
        sheet.Data(0, 1).Background = 0x0000FF00;
        using (SpreadsheetDocument d = Export(NewDocument(sheet)))
        {
            Stylesheet styles = d.WorkbookPart.WorkbookStylesPart.Stylesheet;
            // A document without fonts still gets exactly one font in the stylesheet.
            Assert.Single(styles.Fonts.Elements<Font>());
            WorksheetPart part = SheetPart(d, "Leer");
            CellFormat plain = styles.CellFormats.Elements<CellFormat>().ElementAt((int)CellAt(part, "A1").StyleIndex.Value);
            // A cell with no border uses border record 0.
            Assert.Equal(0U, plain.BorderId.Value);
            CellFormat green = styles.CellFormats.Elements<CellFormat>().ElementAt((int)CellAt(part, "B1").StyleIndex.Value);
            Assert.Equal("FF00FF00", styles.Fills.Elements<Fill>().ElementAt((int)green.FillId.Value).PatternFill.ForegroundColor.Rgb.Value);
        }
    }

    [Fact]
    public void LayoutHasWidthsHeightsDimensionAndMerges()
    {
        MSheet sheet = NewSheet("Raster", 2, 2, 70, 26);
        sheet.ColWidths[1] = 140;
        sheet.RowHeights[1] = 39;
        sheet.Data(0, 0).MergedRows = 2;
        sheet.Data(0, 0).MergedCols = 2;
        using (SpreadsheetDocument d = Export(NewDocument(sheet)))
        {
            Worksheet ws = SheetPart(d, "Raster").Worksheet;
            // The expected numbers trace as 70 px → 10 and 140 px → 20 (divided by 7) for widths,
            // and 26 px → 20 and 39 px → 30 (divided by 1.3) for heights.
            Assert.Equal(new[] { 10d, 20d }, ws.Descendants<Column>().Select(c => c.Width.Value));
            Assert.Equal(new[] { 20d, 30d }, ws.Descendants<Row>().Select(r => r.Height.Value));
            Assert.Equal("A1:B2", ws.SheetDimension.Reference.Value);
            Assert.Equal("A1:B2", ws.Descendants<MergeCell>().Single().Reference.Value);
        }
    }

    [Fact]
    public void CellReferencesGoPastColumnZ()
    {
        using (SpreadsheetDocument d = Export(NewDocument(NewSheet("Breit", 1, 28, 64, 20))))
        {
            Worksheet ws = SheetPart(d, "Breit").Worksheet;
            Assert.Equal("A1:AB1", ws.SheetDimension.Reference.Value);
            // No values are set, yet all 28 cells are expected in order, so skipping 25 leaves Z1,
            // AA1 and AB1.
            Assert.Equal(new[] { "Z1", "AA1", "AB1" }, ws.Descendants<Cell>().Skip(25).Select(c => c.CellReference.Value));
        }
    }

    [Fact]
    public void HrefCellsLinkToTheirOwnTargets()
    {
        using (SpreadsheetDocument d = Export(NewDocument(LinkSheet())))
        {
            WorksheetPart part = SheetPart(d, "Links");
            // Maps each hyperlink's cell reference to the URI of the relationship it names.
            Dictionary<string, string> links = part.Worksheet.Descendants<Hyperlink>().ToDictionary(
                h => h.Reference.Value, h => part.HyperlinkRelationships.Single(r => r.Id == h.Id).Uri.ToString());
            // A3 has no HREF type and A4 has no target, so neither gets a hyperlink.
            Assert.Equal(2, links.Count);
            Assert.Equal("https://example.com/eins", links["A1"]);
            Assert.Equal("https://example.org/zwei", links["A2"]);
            Assert.Equal("Eins", CellAt(part, "A1").CellValue.Text);
            Assert.Equal("Zwei", CellAt(part, "A2").CellValue.Text);
        }
    }

    [Fact]
    public void ImageIsAnchoredAtItsCellAndEmbedded()
    {
        string path = Path.GetTempFileName();
        // Arbitrary bytes. The test only checks that they are embedded unchanged.
        byte[] bytes = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
        File.WriteAllBytes(path, bytes);
        using (SpreadsheetDocument d = Export(NewDocument(ImageSheet(path))))
        {
            WorksheetPart part = SheetPart(d, "Bild");
            // The sheet's drawing element must point at the sheet's own drawings part.
            Assert.Same(part.DrawingsPart, part.GetPartById(part.Worksheet.Elements<Drawing>().Single().Id));
            Xdr.OneCellAnchor anchor = part.DrawingsPart.WorksheetDrawing.Elements<Xdr.OneCellAnchor>().Single();
            // 100 px past A1 with two columns of 64 px: 36 px into column B.
            Assert.Equal("1", anchor.FromMarker.ColumnId.Text);
            // 36 px at 9525 EMU per pixel is 342900.
            Assert.Equal("342900", anchor.FromMarker.ColumnOffset.Text);
            Assert.Equal("0", anchor.FromMarker.RowId.Text);
            // The extent is 100 × 50 px, that is 952500 × 476250 EMU.
            Assert.Equal(952500L, anchor.Extent.Cx.Value);
            Assert.Equal(476250L, anchor.Extent.Cy.Value);
            string embed = anchor.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Single().Embed;
            using (Stream stream = part.DrawingsPart.GetPartById(embed).GetStream())
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                Assert.Equal(bytes, copy.ToArray());
            }
        }
        string missing = path + ".fehlt";
        // A missing image file makes Export throw instead of returning false.
        Assert.Throws<FileNotFoundException>(() => new ExcelExportClass().Export(NewDocument(ImageSheet(missing)), path + ".xlsx"));
    }

    [Fact]
    public void DropDownsShareEqualListsOnTheChoiceSheet()
    {
        using (SpreadsheetDocument d = Export(NewDocument(DropDownSheet())))
        {
            WorksheetPart lists = SheetPart(d, "Auswahllisten");
            // Five entries only: the repeated a, b, c list is written once.
            Assert.Equal(new[] { "A1", "A2", "A3", "A4", "A5" }, lists.Worksheet.Descendants<Cell>().Select(c => c.CellReference.Value));
            Assert.Equal(new[] { "a", "b", "c", "x", "y" }, lists.Worksheet.Descendants<Cell>().Select(c => c.CellValue.Text));
            List<XElement> drops = VmlShapes(SheetPart(d, "Listen"));
            Assert.All(drops, s => Assert.Equal("Drop", ObjectType(s)));
            Assert.Equal(new[] { "Auswahllisten!$A$1:$A$3", "Auswahllisten!$A$1:$A$3", "Auswahllisten!$A$4:$A$5" }, drops.Select(s => ClientData(s, "FmlaRange")));
            // Sel is SelectedIndex + 1, so the default index 0 gives "1".
            Assert.Equal(new[] { "1", "2", "1" }, drops.Select(s => ClientData(s, "Sel")));
        }
        // A document without comboboxes gets no "Auswahllisten" sheet.
        using (SpreadsheetDocument d = Export(NewDocument(LinkSheet())))
            Assert.Equal(new[] { "Links" }, d.WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.Name.Value));
    }

    [Fact]
    public void ControlsLandInTheSheetsVml()
    {
        MSheet sheet = ControlsSheet();
        // Half pixels give fractional offsets, which a German culture would write with a comma.
        sheet.ColWidths[0] = 150.5;
        sheet.Data(2, 0).Edits[0].OffsetX = 160;
        // The thread culture is saved here and restored in finally, so the de-DE setting does not
        // leak into other tests.
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            using (SpreadsheetDocument d = Export(NewDocument(sheet)))
            {
                List<XElement> shapes = VmlShapes(SheetPart(d, "Formular"));
                XElement checkbox = shapes.Single(s => ObjectType(s) == "Checkbox");
                Assert.Equal("1", ClientData(checkbox, "Checked"));
                // Value is the parsed text, so & and < must come back intact after escaping in the
                // file.
                Assert.Contains("Geprüft & <ok>", checkbox.Value);
                // Radio buttons appear in cell order: "Eins" (checked) before "Zwei".
                Assert.Equal(new[] { "1", "0" }, shapes.Where(s => ObjectType(s) == "Radio").Select(s => ClientData(s, "Checked")));
                Assert.Contains("<Eins>", shapes.First(s => ObjectType(s) == "Radio").Value);
                // The group box reaches from 10 px into B2 to 110 px into B3, 20 px down.
                XElement box = shapes.Single(s => ObjectType(s) == "GBox");
                Assert.Equal("1,10,1,0,1,110,2,20", ClientData(box, "Anchor").Trim());
                Assert.Contains("Gruppe & Co", box.Value);
                // The edit is written as a Label shape as well, after the label, so both texts are
                // read from v:textbox.
                Assert.Equal(new[] { "Name <&>:", "frei & leer" }, shapes.Where(s => ObjectType(s) == "Label").Select(s => s.Element(V + "textbox").Value.Trim()));
                // 160 px past a column of 150.5 px: 9.5 px into B3.
                Assert.Equal("1, 9.5, 2, 0, 1, 109.5, 2, 20", ClientData(shapes.Last(s => ObjectType(s) == "Label"), "Anchor").Trim());
            }
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FileWithEveryFeatureIsValid()
    {
        string image = Path.GetTempFileName();
        File.WriteAllBytes(image, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
        ExportDocument doc = StyledDocument(ValuesSheet(), StyledSheet(), LinkSheet(), ImageSheet(image), DropDownSheet(), ControlsSheet(), NewSheet(null, 2, 2, 64, 20));
        // A1:B1 on the values sheet needs a second column, so ColCount and ColWidths grow
        // together.
        doc.Sheets[0].Data(0, 0).MergedCols = 2;
        doc.Sheets[0].ColCount = 2;
        doc.Sheets[0].ColWidths.Add(64);
        // Each validation error becomes its path plus description, so a failing run lists what is
        // wrong.
        using (SpreadsheetDocument d = Export(doc))
            Assert.Empty(new OpenXmlValidator().Validate(d).Select(e => e.Path?.XPath + " " + e.Description));
    }
}
