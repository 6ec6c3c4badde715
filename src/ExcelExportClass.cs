/*
 * Writes an ExportDocument to an .xlsx file with the Open XML SDK, building every part of the
 * package in code. Export resets the per-export state (output paths, the document, the used style
 * lists), then CreatePackage creates the file and CreateParts adds the parts in a fixed order. The
 * workbook step gives each sheet its relationship ID before the sheet loop uses that ID to create
 * the sheet's worksheet part. An extra "Auswahllisten" sheet is listed when the document has
 * comboboxes. Instance fields carry the shared state between steps: doc, ActiveSheet for the sheet
 * being built, comboboxSheetData for the list sheet, and the lists of used styles, fills and
 * borders.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace OpenXMLExcelExporter
{
    public partial class ExcelExportClass
    {
        /// <summary>
        /// Exports the given document to the output file.
        /// </summary>
        /// <param name="document">Document to export</param>
        /// <param name="outputFile">Full path to the output file including file name with extension</param>
        public bool Export(ExportDocument document, string outputFile)
        {
            // For "C:\out\Report.xlsx" this gives "C:\out\Report files", and the relative form on
            // the next line gives "Report files". The directory and the name are joined with a
            // literal backslash.
            additionalFilesPath = System.IO.Path.GetDirectoryName(outputFile) + "\\" + System.IO.Path.GetFileNameWithoutExtension(outputFile) + " files";
            additionalFilesPathRelative = System.IO.Path.GetFileNameWithoutExtension(outputFile) + " files";

            // doc must be set before CreatePackage runs, because CreateParts and every generator
            // read it. CreatePackage is public; calling it on a fresh instance fails with a null
            // reference at the first doc.Sheets access in the extended-properties step, after the
            // file has already been created.
            doc = document;

            // Clearing restarts the indices at zero for each export, so a second Export on the
            // same instance starts from empty lists. The positions in the styles part are derived
            // from these indices.
            usedStyles.Clear();
            usedFills.Clear();
            usedBorders.Clear();

            CreatePackage(outputFile);
            // Reports whether the file is on disk after the package was disposed. An exception
            // thrown while building the parts propagates out of Export instead of producing false.
            return System.IO.File.Exists(outputFile);
        }

        public void CreatePackage(string filePath)
        {
            // SpreadsheetDocument.Create replaces an existing file at the path. Disposing the
            // package at the end of the using block writes the parts, including elements appended
            // after a part's root was assigned, such as rows added to comboboxSheetData.
            using (SpreadsheetDocument package = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook))
            {
                CreateParts(package);
            }
        }

        // Adds child parts and generates content of the spreadsheet document.
        private void CreateParts(SpreadsheetDocument document)
        {
            // "rId3" here is a relationship of the package itself. The "rId3" used for a worksheet
            // below belongs to the workbook part, so the two do not clash.
            ExtendedFilePropertiesPart extendedFilePropertiesPart1 = document.AddNewPart<ExtendedFilePropertiesPart>("rId3");
            GenerateExtendedFilePropertiesPart1Content(extendedFilePropertiesPart1);

            WorkbookPart workbookPart1 = document.AddWorkbookPart();
            // Must run before the sheet loop: it assigns each MSheet.sheetID, which the loop then
            // uses as the relationship ID of that sheet's worksheet part.
            GenerateWorkbookPart1Content(workbookPart1);

            // An empty one-cell sheet under the workbook's "rId3". The workbook's Sheets list
            // shown here refers only to the IDs from syteto_getBJCID and to "rId2".
            WorksheetPart worksheetPart1 = workbookPart1.AddNewPart<WorksheetPart>("rId3");
            GenerateWorksheetPart1Content(worksheetPart1);

            // "rId2" is the ID that the workbook's "Auswahllisten" entry points to.
            // comboboxSheetData is taken from this part.
            WorksheetPart worksheetPart2 = workbookPart1.AddNewPart<WorksheetPart>("rId2");
            GenerateWorksheetPart2Content(worksheetPart2);

            for (int i = 0; i < doc.Sheets.Count; i++)
            {
                // Set currently active sheet
                ActiveSheet = doc.Sheets[i];
                // The ID is scoped to the worksheet part, so each sheet has its own drawings
                // relationship, numbered by its 1-based position: "rIdDrawing1", "rIdDrawing2",
                // and so on.
                ActiveSheet.drawingsPartID = "rIdDrawing" + (i + 1);
                // The ID must equal the Id written for this sheet in the workbook's Sheets
                // element, or that entry cannot be resolved to this part. IDs from syteto_getBJCID
                // must also differ from the fixed rId2 to rId5 in the same workbook part.
                WorksheetPart worksheetPart = workbookPart1.AddNewPart<WorksheetPart>(ActiveSheet.sheetID);
                Worksheet worksheet;
                // The generated Worksheet comes back through the out parameter, so
                // syteto_writeControls can work on the same element tree.
                GenerateWorksheetPart3Content(worksheetPart, out worksheet);

                // Drawing content is generated first, then images and controls are added to that
                // drawings part. Controls also receive the worksheet part and the 1-based sheet
                // number.
                DrawingsPart drawingsPart = worksheetPart.AddNewPart<DrawingsPart>(ActiveSheet.drawingsPartID);
                bjc_GenerateDrawingsPartContent(drawingsPart);
                syteto_writeImages(drawingsPart);
                syteto_writeControls(worksheetPart, worksheet, drawingsPart, i + 1);
            }

            // Created only after every sheet part exists, so whatever the sheet loop added to
            // usedStyles, usedFills and usedBorders is present when this runs.
            WorkbookStylesPart workbookStylesPart1 = workbookPart1.AddNewPart<WorkbookStylesPart>("rId5");
            GenerateWorkbookStylesPart1Content(workbookStylesPart1);

            ThemePart themePart1 = workbookPart1.AddNewPart<ThemePart>("rId4");
            GenerateThemePart1Content(themePart1);

            // Runs last, after all other parts have been added.
            SetPackageProperties(document);
        }

        // Generates content of extendedFilePropertiesPart1.
        private void GenerateExtendedFilePropertiesPart1Content(ExtendedFilePropertiesPart extendedFilePropertiesPart1)
        {
            DocumentFormat.OpenXml.ExtendedProperties.Properties properties1 = new DocumentFormat.OpenXml.ExtendedProperties.Properties();
            properties1.AddNamespaceDeclaration("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
            DocumentFormat.OpenXml.ExtendedProperties.TotalTime totalTime1 = new DocumentFormat.OpenXml.ExtendedProperties.TotalTime();
            totalTime1.Text = "0";
            DocumentFormat.OpenXml.ExtendedProperties.Application application1 = new DocumentFormat.OpenXml.ExtendedProperties.Application();
            application1.Text = "Microsoft Excel";
            DocumentFormat.OpenXml.ExtendedProperties.DocumentSecurity documentSecurity1 = new DocumentFormat.OpenXml.ExtendedProperties.DocumentSecurity();
            documentSecurity1.Text = "0";
            DocumentFormat.OpenXml.ExtendedProperties.ScaleCrop scaleCrop1 = new DocumentFormat.OpenXml.ExtendedProperties.ScaleCrop();
            scaleCrop1.Text = "false";

            DocumentFormat.OpenXml.ExtendedProperties.HeadingPairs headingPairs1 = new DocumentFormat.OpenXml.ExtendedProperties.HeadingPairs();

            // HeadingPairs holds one label/count pair: the label string followed by the number of
            // sheet titles listed in TitlesOfParts.
            DocumentFormat.OpenXml.VariantTypes.VTVector vTVector1 = new DocumentFormat.OpenXml.VariantTypes.VTVector() { BaseType = DocumentFormat.OpenXml.VariantTypes.VectorBaseValues.Variant, Size = 2U };

            DocumentFormat.OpenXml.VariantTypes.Variant variant1 = new DocumentFormat.OpenXml.VariantTypes.Variant();
            DocumentFormat.OpenXml.VariantTypes.VTLPSTR vTLPSTR1 = new DocumentFormat.OpenXml.VariantTypes.VTLPSTR();
            vTLPSTR1.Text = "Arbeitsblätter";

            variant1.Append(vTLPSTR1);

            DocumentFormat.OpenXml.VariantTypes.Variant variant2 = new DocumentFormat.OpenXml.VariantTypes.Variant();
            DocumentFormat.OpenXml.VariantTypes.VTInt32 vTInt322 = new DocumentFormat.OpenXml.VariantTypes.VTInt32();
            // Counts the extra "Auswahllisten" sheet. For example, 3 document sheets with
            // comboboxes give 4, both here and as the Size of the titles vector.
            int sheetCount = doc.Sheets.Count;
            if (doc.HasComboboxes()) sheetCount++;
            vTInt322.Text = sheetCount.ToString();

            variant2.Append(vTInt322);

            vTVector1.Append(variant1);
            vTVector1.Append(variant2);

            headingPairs1.Append(vTVector1);

            DocumentFormat.OpenXml.ExtendedProperties.TitlesOfParts titlesOfParts1 = new DocumentFormat.OpenXml.ExtendedProperties.TitlesOfParts();
            DocumentFormat.OpenXml.VariantTypes.VTVector vTVector2 = new DocumentFormat.OpenXml.VariantTypes.VTVector() { BaseType = DocumentFormat.OpenXml.VariantTypes.VectorBaseValues.Lpstr, Size = (uint)sheetCount };
            // Titles follow the workbook's sheet order. With 3 sheets plus comboboxes, indices 0
            // to 2 take the document sheet names and index 3 takes "Auswahllisten".
            for (int i = 0; i < sheetCount; i++)
            {
                DocumentFormat.OpenXml.VariantTypes.VTLPSTR sheetNameLPSTR = new DocumentFormat.OpenXml.VariantTypes.VTLPSTR();
                if (i < doc.Sheets.Count) sheetNameLPSTR.Text = doc.Sheets[i].Name; else sheetNameLPSTR.Text = "Auswahllisten";
                vTVector2.Append(sheetNameLPSTR);
            }

            titlesOfParts1.Append(vTVector2);
            DocumentFormat.OpenXml.ExtendedProperties.LinksUpToDate linksUpToDate1 = new DocumentFormat.OpenXml.ExtendedProperties.LinksUpToDate();
            linksUpToDate1.Text = "false";
            DocumentFormat.OpenXml.ExtendedProperties.SharedDocument sharedDocument1 = new DocumentFormat.OpenXml.ExtendedProperties.SharedDocument();
            sharedDocument1.Text = "false";
            DocumentFormat.OpenXml.ExtendedProperties.HyperlinksChanged hyperlinksChanged1 = new DocumentFormat.OpenXml.ExtendedProperties.HyperlinksChanged();
            hyperlinksChanged1.Text = "false";
            DocumentFormat.OpenXml.ExtendedProperties.ApplicationVersion applicationVersion1 = new DocumentFormat.OpenXml.ExtendedProperties.ApplicationVersion();
            applicationVersion1.Text = "12.0000";

            properties1.Append(totalTime1);
            properties1.Append(application1);
            properties1.Append(documentSecurity1);
            properties1.Append(scaleCrop1);

            properties1.Append(headingPairs1);
            properties1.Append(titlesOfParts1);

            properties1.Append(linksUpToDate1);
            properties1.Append(sharedDocument1);
            properties1.Append(hyperlinksChanged1);
            properties1.Append(applicationVersion1);

            extendedFilePropertiesPart1.Properties = properties1;
        }

        // Generates content of workbookPart1.
        private void GenerateWorkbookPart1Content(WorkbookPart workbookPart1)
        {
            DocumentFormat.OpenXml.Spreadsheet.Workbook workbook1 = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
            workbook1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            DocumentFormat.OpenXml.Spreadsheet.FileVersion fileVersion1 = new DocumentFormat.OpenXml.Spreadsheet.FileVersion() { ApplicationName = "xl", LastEdited = "4", LowestEdited = "4", BuildVersion = "4506" };
            DocumentFormat.OpenXml.Spreadsheet.WorkbookProperties workbookProperties1 = new DocumentFormat.OpenXml.Spreadsheet.WorkbookProperties() { DefaultThemeVersion = 124226U };

            DocumentFormat.OpenXml.Spreadsheet.BookViews bookViews1 = new DocumentFormat.OpenXml.Spreadsheet.BookViews();
            DocumentFormat.OpenXml.Spreadsheet.WorkbookView workbookView1 = new DocumentFormat.OpenXml.Spreadsheet.WorkbookView() { XWindow = 360, YWindow = 90, WindowWidth = 23715U, WindowHeight = 11535U };

            bookViews1.Append(workbookView1);

            DocumentFormat.OpenXml.Spreadsheet.Sheets sheets1 = new DocumentFormat.OpenXml.Spreadsheet.Sheets();

            // SheetId is the 1-based position. Id is the relationship ID stored on the MSheet for
            // the sheet loop. An empty or null name becomes "Tabelle" plus the position, so an
            // unnamed second sheet is called "Tabelle2".
            for (int i = 0; i < doc.Sheets.Count; i++)
            {
                MSheet sheet = doc.Sheets[i];
                sheet.sheetID = syteto_getBJCID();
                String sheetName = string.IsNullOrEmpty(sheet.Name) ? "Tabelle" + (i + 1).ToString() : sheet.Name;
                DocumentFormat.OpenXml.Spreadsheet.Sheet s1 = new DocumentFormat.OpenXml.Spreadsheet.Sheet() { Name = sheetName, SheetId = (uint)(i + 1), Id = sheet.sheetID };
                sheets1.Append(s1);
            }

            if (doc.HasComboboxes())
            {
                // Placed after all document sheets with SheetId Count + 1. Its Id must stay "rId2"
                // to match the worksheet part added in CreateParts.
                DocumentFormat.OpenXml.Spreadsheet.Sheet s1 = new DocumentFormat.OpenXml.Spreadsheet.Sheet() { Name = "Auswahllisten", SheetId = (uint)(doc.Sheets.Count + 1), Id = "rId2" };
                sheets1.Append(s1);
            }

            DocumentFormat.OpenXml.Spreadsheet.CalculationProperties calculationProperties1 = new DocumentFormat.OpenXml.Spreadsheet.CalculationProperties() { CalculationId = 125725U };

            // Children are appended in the sequence the SpreadsheetML schema prescribes for
            // workbook: fileVersion, workbookPr, bookViews, sheets, calcPr.
            workbook1.Append(fileVersion1);
            workbook1.Append(workbookProperties1);
            workbook1.Append(bookViews1);
            workbook1.Append(sheets1);
            workbook1.Append(calculationProperties1);

            workbookPart1.Workbook = workbook1;
        }

        // Generates content of worksheetPart1.
        private void GenerateWorksheetPart1Content(WorksheetPart worksheetPart1)
        {
            DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet1 = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();
            worksheet1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            DocumentFormat.OpenXml.Spreadsheet.SheetDimension sheetDimension1 = new DocumentFormat.OpenXml.Spreadsheet.SheetDimension() { Reference = "A1" };

            DocumentFormat.OpenXml.Spreadsheet.SheetViews sheetViews1 = new DocumentFormat.OpenXml.Spreadsheet.SheetViews();
            DocumentFormat.OpenXml.Spreadsheet.SheetView sheetView1 = new DocumentFormat.OpenXml.Spreadsheet.SheetView() { WorkbookViewId = 0U };

            sheetViews1.Append(sheetView1);
            DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties sheetFormatProperties1 = new DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties() { BaseColumnWidth = 10U, DefaultRowHeight = 15D };
            DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData1 = new DocumentFormat.OpenXml.Spreadsheet.SheetData();

            DocumentFormat.OpenXml.Spreadsheet.PageMargins pageMargins1 = new DocumentFormat.OpenXml.Spreadsheet.PageMargins() { Left = 0.7D, Right = 0.7D, Top = 0.787401575D, Bottom = 0.787401575D, Header = 0.3D, Footer = 0.3D };

            // Worksheet children must appear in schema order: dimension, sheetViews,
            // sheetFormatPr, sheetData, pageMargins. Appending them out of order produces an
            // invalid part.
            worksheet1.Append(sheetDimension1);
            worksheet1.Append(sheetViews1);
            worksheet1.Append(sheetFormatProperties1);
            worksheet1.Append(sheetData1);
            worksheet1.Append(pageMargins1);
            worksheetPart1.Worksheet = worksheet1;
        }

        // Generates content of worksheetPart2.
        private void GenerateWorksheetPart2Content(WorksheetPart worksheetPart2)
        {
            DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet1 = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();
            worksheet1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            // Declares column A, rows 1 to 100000, as the used range, although the sheet data
            // starts empty.
            DocumentFormat.OpenXml.Spreadsheet.SheetDimension sheetDimension1 = new DocumentFormat.OpenXml.Spreadsheet.SheetDimension() { Reference = "A1:A100000" };

            DocumentFormat.OpenXml.Spreadsheet.SheetViews sheetViews1 = new DocumentFormat.OpenXml.Spreadsheet.SheetViews();
            DocumentFormat.OpenXml.Spreadsheet.SheetView sheetView1 = new DocumentFormat.OpenXml.Spreadsheet.SheetView() { WorkbookViewId = 0U };

            sheetViews1.Append(sheetView1);
            DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties sheetFormatProperties1 = new DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties() { BaseColumnWidth = 10U, DefaultRowHeight = 15D };
            DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData1 = new DocumentFormat.OpenXml.Spreadsheet.SheetData();

            DocumentFormat.OpenXml.Spreadsheet.PageMargins pageMargins1 = new DocumentFormat.OpenXml.Spreadsheet.PageMargins() { Left = 0.7D, Right = 0.7D, Top = 0.787401575D, Bottom = 0.787401575D, Header = 0.3D, Footer = 0.3D };

            worksheet1.Append(sheetDimension1);
            worksheet1.Append(sheetViews1);
            worksheet1.Append(sheetFormatProperties1);
            worksheet1.Append(sheetData1);
            worksheet1.Append(pageMargins1);
            worksheetPart2.Worksheet = worksheet1;

            // Keeps a reference to the empty SheetData after the part's root has been assigned.
            // Rows appended to it later are still written when the package is disposed.
            comboboxSheetData = sheetData1;
        }

        // Generates content of themePart1: das schlichte Office-Design (Farben, Schriften, Formate).
        private void GenerateThemePart1Content(ThemePart themePart1)
        {
            // Die Formatlisten brauchen je mindestens drei Einträge.
            string fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>";
            string fills = fill + fill + fill;
            // Line width 9525 EMU equals 0.75 pt, at 12700 EMU per point.
            string line = "<a:ln w=\"9525\">" + fill + "</a:ln>";
            string effect = "<a:effectStyle><a:effectLst/></a:effectStyle>";
            string fonts = "<a:ea typeface=\"\"/><a:cs typeface=\"\"/>";
            // The Theme is built from its outer XML in one string, with the "a" DrawingML
            // namespace declared on the root element.
            themePart1.Theme = new DocumentFormat.OpenXml.Drawing.Theme(
                "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office\"><a:themeElements>" +
                "<a:clrScheme name=\"Office\">" +
                "<a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1><a:lt1><a:sysClr val=\"window\" lastClr=\"FFFFFF\"/></a:lt1>" +
                "<a:dk2><a:srgbClr val=\"1F497D\"/></a:dk2><a:lt2><a:srgbClr val=\"EEECE1\"/></a:lt2>" +
                "<a:accent1><a:srgbClr val=\"4F81BD\"/></a:accent1><a:accent2><a:srgbClr val=\"C0504D\"/></a:accent2>" +
                "<a:accent3><a:srgbClr val=\"9BBB59\"/></a:accent3><a:accent4><a:srgbClr val=\"8064A2\"/></a:accent4>" +
                "<a:accent5><a:srgbClr val=\"4BACC6\"/></a:accent5><a:accent6><a:srgbClr val=\"F79646\"/></a:accent6>" +
                "<a:hlink><a:srgbClr val=\"0000FF\"/></a:hlink><a:folHlink><a:srgbClr val=\"800080\"/></a:folHlink></a:clrScheme>" +
                "<a:fontScheme name=\"Office\"><a:majorFont><a:latin typeface=\"Cambria\"/>" + fonts + "</a:majorFont>" +
                "<a:minorFont><a:latin typeface=\"Calibri\"/>" + fonts + "</a:minorFont></a:fontScheme>" +
                "<a:fmtScheme name=\"Office\"><a:fillStyleLst>" + fills + "</a:fillStyleLst>" +
                "<a:lnStyleLst>" + line + line + line + "</a:lnStyleLst>" +
                "<a:effectStyleLst>" + effect + effect + effect + "</a:effectStyleLst>" +
                "<a:bgFillStyleLst>" + fills + "</a:bgFillStyleLst></a:fmtScheme>" +
                "</a:themeElements></a:theme>");
        }

        /// <summary>
        /// Set to each document sheet in turn before that sheet's parts are created. After the loop
        /// it still refers to the last sheet.
        /// </summary>
        MSheet ActiveSheet = null;

        /// <summary>
        /// Assigned only by Export. Nearly every generator in this class dereferences it.
        /// </summary>
        private ExportDocument doc;
        /// <summary>
        /// The SheetData of the "Auswahllisten" worksheet. It is assigned in
        /// GenerateWorksheetPart2Content and stays null until that runs.
        /// </summary>
        private SheetData comboboxSheetData;

        // Zähler für syteto_getBJCID
        private int sytetoID = 0;
        // Index i steht im Styles-Part an Stelle i+1 (Styles, Borders) bzw. i+2 (Fills)
        private System.Collections.Generic.List<MStyle> usedStyles = new System.Collections.Generic.List<MStyle>();
        /// <summary>
        /// Example for the mapping noted above: usedFills[0] ends up at fill position 2 and
        /// usedBorders[0] at border position 1.
        /// </summary>
        private System.Collections.Generic.List<MFill> usedFills = new System.Collections.Generic.List<MFill>();
        private System.Collections.Generic.List<MBorder> usedBorders = new System.Collections.Generic.List<MBorder>();
        // Relationship-ID und Ziel der Links des aktiven Blattes (syteto_writeHyperlinks)
        private System.Collections.Generic.Dictionary<string, string> usedHyperlinks = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Both paths are derived from the output file name in Export. The absolute form sits next
        /// to the output file, and the relative form is the bare folder name.
        /// </summary>
        private string additionalFilesPath;
        private string additionalFilesPathRelative;
    }
}
