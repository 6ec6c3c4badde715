/*
 * Builds the worksheet XML and the stylesheet for an Excel export with the Open XML SDK.
 * GenerateWorksheetPart3Content assembles the worksheet children from helper methods, attaches the
 * worksheet to its part and then registers hyperlink relationships. syteto_writeHyperlinks fills
 * the shared usedHyperlinks dictionary with relationship ids and targets, and syteto_addHyperlinks
 * reads that dictionary afterwards, so the writer must run first.
 * GenerateWorkbookStylesPart1Content combines fixed number formats, one cell style format and one
 * named style with the fonts, fills, borders and cell formats that helper methods produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;

namespace OpenXMLExcelExporter
{
    public partial class ExcelExportClass
    {
        private void GenerateWorksheetPart3Content(DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetPart3, out DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet3)
        {
            worksheet3 = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();
            worksheet3.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

            DocumentFormat.OpenXml.Spreadsheet.SheetDimension sheetDimension1 = syteto_getSheetDimension();
            DocumentFormat.OpenXml.Spreadsheet.SheetViews sheetViews1 = new DocumentFormat.OpenXml.Spreadsheet.SheetViews();
            DocumentFormat.OpenXml.Spreadsheet.SheetView sheetView1 = new DocumentFormat.OpenXml.Spreadsheet.SheetView() { TabSelected = true, WorkbookViewId = 0U };
            sheetViews1.Append(sheetView1);
            DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties sheetFormatProperties1 = new DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties() { BaseColumnWidth = 10U, DefaultRowHeight = 15D };
            DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData1 = new DocumentFormat.OpenXml.Spreadsheet.SheetData();
            DocumentFormat.OpenXml.Spreadsheet.PageMargins pageMargins1 = new DocumentFormat.OpenXml.Spreadsheet.PageMargins() { Left = 0.7D, Right = 0.7D, Top = 0.787401575D, Bottom = 0.787401575D, Header = 0.3D, Footer = 0.3D };
            DocumentFormat.OpenXml.Spreadsheet.Drawing drawing1 = new DocumentFormat.OpenXml.Spreadsheet.Drawing() { Id = ActiveSheet.drawingsPartID };

            // Children are appended in the order the SpreadsheetML schema prescribes for a
            // worksheet (dimension, views, format properties, columns, data, merges, hyperlinks,
            // margins, drawing); moving one, such as margins before the merges, produces a file
            // that Excel may report as corrupt.
            worksheet3.Append(sheetDimension1);
            worksheet3.Append(sheetViews1);
            worksheet3.Append(sheetFormatProperties1);
            worksheet3.Append(syteto_setColumns());
            worksheet3.Append(syteto_writeCells());

            //mergeCells
            List<DocumentFormat.OpenXml.Spreadsheet.MergeCell> mergeCells = syteto_mergeCells();
            // A mergeCells element is only written when at least one merge exists, and its Count
            // is set to the list length.
            if (mergeCells.Count > 0)
            {
                DocumentFormat.OpenXml.Spreadsheet.MergeCells mcs = new DocumentFormat.OpenXml.Spreadsheet.MergeCells() { Count = (UInt32)mergeCells.Count };
                for (int i = 0; i < mergeCells.Count; i++)
                    mcs.Append(mergeCells[i]);
                worksheet3.Append(mcs);
            }

            //Hyperlinks
            DocumentFormat.OpenXml.Spreadsheet.Hyperlinks hyperlink = syteto_writeHyperlinks();
            // Count() enumerates the child Hyperlink elements, so the container is left out when
            // no cell qualified.
            if (hyperlink.Count() > 0)
                worksheet3.Append(hyperlink);

            worksheet3.Append(pageMargins1);
            worksheet3.Append(drawing1);

            // The worksheet is attached before the relationships are added, and the ids written by
            // syteto_writeHyperlinks must match those registered in syteto_addHyperlinks.
            worksheetPart3.Worksheet = worksheet3;

            syteto_addHyperlinks(worksheetPart3);
        }
        //getSheetDimension
        private DocumentFormat.OpenXml.Spreadsheet.SheetDimension syteto_getSheetDimension()
        {
            // Row and column counts are turned into the last zero-based indices, the same
            // convention the hyperlink loop uses, so the dimension spans from A1 to the
            // bottom-right cell.
            string LastCell = CellData.GetCellReference(ActiveSheet.RowCount - 1, ActiveSheet.ColCount - 1);
            return new DocumentFormat.OpenXml.Spreadsheet.SheetDimension() { Reference = "A1:" + LastCell };
        }

        // Ein Hyperlink je HREF-Zelle mit Ziel; das Ziel steht in Value.Formula.
        private DocumentFormat.OpenXml.Spreadsheet.Hyperlinks syteto_writeHyperlinks()
        {
            DocumentFormat.OpenXml.Spreadsheet.Hyperlinks hyperlinks1 = new DocumentFormat.OpenXml.Spreadsheet.Hyperlinks();
            // Clearing the shared dictionary keeps links from an earlier call from being
            // registered on this worksheet part.
            usedHyperlinks.Clear();
            for (int r = 0; r < ActiveSheet.RowCount; r++)
            {
                for (int c = 0; c < ActiveSheet.ColCount; c++)
                {
                    CellData data = ActiveSheet.Data(r, c);
                    // Cells with a null Value, a type other than HREF or an empty Formula produce
                    // no hyperlink.
                    if (data.Value != null && data.Value.ValueType == MValueType.HREF && !string.IsNullOrEmpty(data.Value.Formula))
                    {
                        string id = syteto_getBJCID();
                        // Dictionary.Add throws if syteto_getBJCID returns a key that is already
                        // present.
                        usedHyperlinks.Add(id, data.Value.Formula);
                        hyperlinks1.Append(new DocumentFormat.OpenXml.Spreadsheet.Hyperlink() { Reference = CellData.GetCellReference(r, c), Id = id });
                    }
                }
            }
            return hyperlinks1;
        }

        // Legt zu jedem Hyperlink aus syteto_writeHyperlinks die externe Relationship an.
        private void syteto_addHyperlinks(DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetPart)
        {
            foreach (KeyValuePair<string, string> link in usedHyperlinks)
                worksheetPart.AddHyperlinkRelationship(new Uri(link.Value, UriKind.RelativeOrAbsolute), true, link.Key);
        }

        private void GenerateWorkbookStylesPart1Content(DocumentFormat.OpenXml.Packaging.WorkbookStylesPart workbookStylesPart1)
        {
            DocumentFormat.OpenXml.Spreadsheet.Stylesheet stylesheet1 = new DocumentFormat.OpenXml.Spreadsheet.Stylesheet();

            //NumberingFormats
            DocumentFormat.OpenXml.Spreadsheet.NumberingFormats numberingFormats1 = new DocumentFormat.OpenXml.Spreadsheet.NumberingFormats() { Count = 2U };
            // Id 8 is a built-in currency format id and is given a euro format here. Ids from 164
            // upward are the custom range, so 164 holds the one-decimal percentage.
            DocumentFormat.OpenXml.Spreadsheet.NumberingFormat numberingFormat1 = new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 8U, FormatCode = "#,##0.00\\ \"€\";[Red]\\-#,##0.00\\ \"€\"" };
            DocumentFormat.OpenXml.Spreadsheet.NumberingFormat numberingFormat2 = new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 164U, FormatCode = "0.0%" };
            numberingFormats1.Append(numberingFormat1);
            numberingFormats1.Append(numberingFormat2);

            DocumentFormat.OpenXml.Spreadsheet.Fonts fonts1 = syteto_writeFonts();
            DocumentFormat.OpenXml.Spreadsheet.Fills fills1 = syteto_writeFills();
            DocumentFormat.OpenXml.Spreadsheet.Borders borders1 = syteto_writeBorders();

            DocumentFormat.OpenXml.Spreadsheet.CellStyleFormats cellStyleFormats1 = new DocumentFormat.OpenXml.Spreadsheet.CellStyleFormats() { Count = 1U };
            // The single cell style format points at index 0 of the number format, font, fill and
            // border lists, so each helper's list needs a first entry.
            DocumentFormat.OpenXml.Spreadsheet.CellFormat cellFormat1 = new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U };
            cellStyleFormats1.Append(cellFormat1);

            DocumentFormat.OpenXml.Spreadsheet.CellFormats cellFormats1 = syteto_writeCellFormats();

            DocumentFormat.OpenXml.Spreadsheet.CellStyles cellStyles1 = new DocumentFormat.OpenXml.Spreadsheet.CellStyles() { Count = 1U };
            // FormatId 0 links the "Standard" style to the single cell style format above.
            DocumentFormat.OpenXml.Spreadsheet.CellStyle cellStyle1 = new DocumentFormat.OpenXml.Spreadsheet.CellStyle() { Name = "Standard", FormatId = 0U, BuiltinId = 0U };
            cellStyles1.Append(cellStyle1);
            DocumentFormat.OpenXml.Spreadsheet.DifferentialFormats differentialFormats1 = new DocumentFormat.OpenXml.Spreadsheet.DifferentialFormats() { Count = 0U };
            DocumentFormat.OpenXml.Spreadsheet.TableStyles tableStyles1 = new DocumentFormat.OpenXml.Spreadsheet.TableStyles() { Count = 0U, DefaultTableStyle = "TableStyleMedium9", DefaultPivotStyle = "PivotStyleLight16" };

            // Stylesheet children follow the schema order: numFmts, fonts, fills, borders,
            // cellStyleXfs, cellXfs, cellStyles, dxfs, tableStyles.
            stylesheet1.Append(numberingFormats1);
            stylesheet1.Append(fonts1);
            stylesheet1.Append(fills1);
            stylesheet1.Append(borders1);
            stylesheet1.Append(cellStyleFormats1);
            stylesheet1.Append(cellFormats1);
            stylesheet1.Append(cellStyles1);
            stylesheet1.Append(differentialFormats1);
            stylesheet1.Append(tableStyles1);

            workbookStylesPart1.Stylesheet = stylesheet1;
        }
    }
}
