/*
 * Turns the active sheet's grid into OpenXML parts: column widths, rows of cells with style
 * indexes, and floating form controls written as legacy VML. Style, fill and border indexes come
 * from linear searches over usedStyles, usedFills and usedBorders, which gain an entry whenever a
 * new combination appears, so those lists are complete only after every cell has been written.
 * Each control becomes a VML shape string; all of them are joined and written into one
 * VmlDrawingPart that the worksheet links through a LegacyDrawing element. Pixel offsets relative
 * to a cell are turned into column and row anchors by walking ColWidths and RowHeights. Combobox
 * item lists go into comboboxSheetData once and are reused by range through
 * doc.SearchComboboxItems.
 */
using System;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Xml;

namespace OpenXMLExcelExporter{
  public partial class ExcelExportClass{

    /// <summary>
    /// gibt ein OneCellAnchor an der gewünschten Stelle zurück.
    /// </summary>
    private DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor syteto_getOneCellAnchor(MCellControl ctrl, int i, int j)
    {
        //passende Zelle suchen
        double offx = ctrl.OffsetX;
        double offy = ctrl.OffsetY;
        double width = ctrl.Width;
        double height = ctrl.Height;

        // r and c start at the control's own cell and move right or down while the offset is
        // larger than the current column or row.
        int r = i;
        int c = j;
        // Example: ColWidths [64, 80, 100], j = 0, offx = 150. 64 < 150 gives c = 1 and offx = 86.
        // 80 < 86 gives c = 2 and offx = 6. 100 < 6 fails, so the anchor is column 2 with offset
        // 6. The break stops the walk at the last column so the next loop test cannot index past
        // the list, and the leftover offset is kept.
        while (ActiveSheet.ColWidths[c] < offx)
        {
            c++;
            offx -= ActiveSheet.ColWidths[c - 1];
            if (c >= ActiveSheet.ColWidths.Count) break;
        }

        while (ActiveSheet.RowHeights[r] < offy)
        {
            r++;
            offy -= ActiveSheet.RowHeights[r - 1];
            if (r >= ActiveSheet.RowHeights.Count) break;

        }
        // A one-cell anchor ties only the top-left corner to a cell. The size comes from the
        // Extent, so the shape does not stretch with the cells.
        DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor oca = new DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor();

        DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker fm = new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker();
        
        DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId cid = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId();
        // Column and row ids are zero-based here, unlike the one-based cell references.
        cid.Text = c.ToString();
        
        DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset co = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset();
        co.Text = this.syteto_Pixel2EMU(offx).ToString();
        
        DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId rid = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId();
        rid.Text = r.ToString();
        
        DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset ro = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset();
        ro.Text = this.syteto_Pixel2EMU(offy).ToString();
        
        // The from marker must hold its children in the order col, colOff, row, rowOff, so the
        // append order matters.
        fm.Append(cid);
        fm.Append(co);
        fm.Append(rid);
        fm.Append(ro);
        DocumentFormat.OpenXml.Drawing.Spreadsheet.Extent ext = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Extent();
        ext.Cx = (long)this.syteto_Pixel2EMU(width);
        ext.Cy = (long)this.syteto_Pixel2EMU(height);
        // The from marker must come before the extent inside the anchor.
        oca.Append(fm);
        oca.Append(ext);
        return oca;
    }

    /// <summary>
    /// Post-increment gives each call a new number, for example "syteto_Id0" and then "syteto_Id1".
    /// The same counter feeds relationship ids, shape ids and combobox export ids, so they stay
    /// distinct as long as sytetoID is not reset.
    /// </summary>
    private string syteto_getBJCID()
    {
      return "syteto_Id" + (sytetoID++).ToString();
    }

    /// <summary>
    /// editt das Columns Element
    /// </summary>
    /// <returns></returns>
    private DocumentFormat.OpenXml.Spreadsheet.Columns syteto_setColumns()
    {

        // Writes one Column element per column, with Min = Max = i, where i is one-based.
        DocumentFormat.OpenXml.Spreadsheet.Columns cs = new DocumentFormat.OpenXml.Spreadsheet.Columns();
        for (uint i = 1; i <= ActiveSheet.ColCount; i++)
        {
            // i is one-based, so the width list is read at i - 1. Columns with no stored width
            // fall back to 50 pixels.
            double w = ActiveSheet.ColWidths.Count >= i ? ActiveSheet.ColWidths[(int)i - 1] : 50;
            w = w / 7;  //  pixel in ... ich hatt mal irgendwo was gelesen
            // Example: 64 pixels / 7 = 9.14, which rounds to a width of 9. The default 50 pixels
            // gives 7.
            int cw = (int)Math.Round(w);
            DocumentFormat.OpenXml.Spreadsheet.Column c = new DocumentFormat.OpenXml.Spreadsheet.Column()
            {
                Min = i,
                Max = i,
                Width = cw, //col width
                BestFit = true,
                CustomWidth = true
            };
            cs.Append(c);
        }
        return cs;
    }

    SheetData syteto_writeCells()
    {

        // Every row from 0 to RowCount - 1 is written, even one with no content, so that its
        // custom height still applies.
        DocumentFormat.OpenXml.Spreadsheet.SheetData sd = new SheetData();
        for (int r = 0; r < ActiveSheet.RowCount; r++)
        {
            // Rows with no stored height use 100. Example: 20 pixels / 1.3 = 15.38, and 100 gives
            // 76.92.
            double h = ActiveSheet.RowHeights.Count > r ? ActiveSheet.RowHeights[r] : 100;
            h = h / 1.3; // pixel in ... ich hatt mal irgendwo was gelesen
            // RowIndex is one-based. Spans is the fixed text "1:2" whatever ColCount is.
            DocumentFormat.OpenXml.Spreadsheet.Row row = new DocumentFormat.OpenXml.Spreadsheet.Row()
            {
                RowIndex = (uint)(r + 1),
                Spans = new ListValue<StringValue>() { InnerText = "1:2" },
                Height = h,
                CustomHeight = true
            };
            
            for (int c = 0; c < ActiveSheet.ColCount; c++)
            {
                // A Cell element is made for every column, even an empty one, so that its fill,
                // border and alignment style still shows.
                CellData cdata = ActiveSheet.Data(r, c);
                string cref = CellData.GetCellReference(r, c);
                DocumentFormat.OpenXml.Spreadsheet.Cell cell = new DocumentFormat.OpenXml.Spreadsheet.Cell()
                {
                    CellReference = cref,
                    DataType = CellValues.String
                };

                int cellstyle = syteto_getStyle(cdata); // fieser hack wegen $"... die index beginnt bei 1
                // The index points into usedStyles, offset by one. Index 0 is never returned,
                // because syteto_getStyle always yields at least 1.
                cell.StyleIndex = (uint)cellstyle;
                // Cells with no value object or empty text keep DataType String and get no
                // CellValue child.
                if (cdata.Value != null && !string.IsNullOrEmpty(cdata.Value.Text))
                    syteto_writeCellText(cell, cdata);
                row.Append(cell);
            }
            sd.Append(row);
        }
        return sd;
    }

    private void syteto_writeCellText(DocumentFormat.OpenXml.Spreadsheet.Cell cell, CellData data)
    {
        // All numeric-like types are written as Number with Text copied unchanged, so Text must
        // already be in a form the number type accepts. No conversion happens here.
        switch (data.Value.ValueType)
        {
            case MValueType.Currency:
            case MValueType.Number:
            case MValueType.Date:
            case MValueType.Time:
            case MValueType.Percent:
                cell.DataType = CellValues.Number;
                break;
            case MValueType.Boolean:
                cell.DataType = CellValues.Boolean;
                break;
            default:
                cell.DataType = CellValues.String;
                break;
        }

        DocumentFormat.OpenXml.Spreadsheet.CellValue cval = new DocumentFormat.OpenXml.Spreadsheet.CellValue();
        cval.Text = data.Value.Text;
        // HREF values never get a formula, even when Formula is set.
        if (!string.IsNullOrEmpty(data.Value.Formula) && data.Value.ValueType != MValueType.HREF)
        {
        	DocumentFormat.OpenXml.Spreadsheet.CellFormula cf = new DocumentFormat.OpenXml.Spreadsheet.CellFormula();
            cf.Text = data.Value.Formula;
            // The formula element has to come before the value element inside a cell, so cf is
            // appended first and cval after it.
            cell.Append(cf);
        }
        cell.Append(cval);
    }


    private int syteto_getStyle(CellData data)
    {
      // A missing value is styled as Text with font 0, so empty cells share one style whenever
      // fill, border and alignment agree.
      MValueType cat = data.Value == null? MValueType.Text : data.Value.ValueType;
      int font = data.Value == null? 0 : data.Value.FontRef;
      int fi = syteto_getFillIndex(data);
      int bi = syteto_getBorderIndex(data);

      // A style is reused only when all five fields match. The result is the position plus one: a
      // match at index 1 returns 2.
      for (int i = 0; i < usedStyles.Count; i++)
      {
        MStyle style = usedStyles[i];
        if (style.ValueType == cat && style.Fillindex == fi && style.Fontindex == font && style.Borderindex == bi && style.Align == data.Align)
          return i+1;
      }

      MStyle s = new MStyle();
      s.Fillindex = fi;
      s.Borderindex = bi;
      s.ValueType = cat;
      s.Fontindex = font;
      s.Align = data.Align;

      // A new style is appended, and the new Count is its one-based index. Example: two entries
      // exist, the third is added, and 3 is returned.
      usedStyles.Add(s);
      return usedStyles.Count ;
    }

    private int syteto_getBorderIndex(CellData data)
    {
      // Index 0 means no border.
      if (data.Border == null) return 0;
      for (int i = 0; i < usedBorders.Count; i++)
      {
        // Borders are compared with Equals. A match at index i returns i + 1, as for styles.
        if(usedBorders[i].Equals(data.Border))
          return i+1;
      }

      // A new MBorder filled through Assign is stored, not the data.Border instance itself.
      MBorder nb = new MBorder();
      nb.Assign(data.Border);
      usedBorders.Add(nb);
      return usedBorders.Count;
    }

    private int syteto_getFillIndex(CellData data)
    {
      //Background ist im BGRA Format der Workbook-Editor Farbe. Bei Alpha = 0 ist die Hintergrundfarbe nicht definiert 
      //Da die Farbe im BGRA Format vorliegt, müssen Byte 1 und 2 getauscht werden ...  
      System.Drawing.Color hg = System.Drawing.Color.FromArgb(data.Background);
      // Only a value exactly equal to Color.Transparent counts. Any other value with alpha 0 still
      // gets a fill.
      int t = System.Drawing.Color.Transparent.ToArgb();
      // Only an exact Transparent value maps to fill 0, which means no fill. It is checked
      // before alpha is forced to 255 below.
      if (data.Background == t) return 0;
      // The result is written back into data.Background, so the cell keeps the converted value.
      // Example: 0x00112233 reads as A = 0, R = 0x11, G = 0x22, B = 0x33 and becomes 0xFF332211.
      if (doc.DelphiColorRGBFormat)
      {
        data.Background = System.Drawing.Color.FromArgb(255, hg.B, hg.G, hg.R).ToArgb();
      }
      else if (hg.A == 0)
      {
        // Outside the RGB-swap mode, only the alpha is raised to 255. The RGB bytes stay as they
        // are.
        data.Background = System.Drawing.Color.FromArgb(255, hg).ToArgb();
      }

      // Example: with usedFills empty, the first new colour is added and Count + 1 = 2 is
      // returned. The same colour later matches at i = 0 and also returns 2.
      for (int i = 0; i < usedFills.Count; i++)
      {
        if (usedFills[i].Background == data.Background) return i + 2; // die iindex Zählung beginnt mit 2
      }

      MFill fill = new MFill();
      fill.Background = data.Background;
      usedFills.Add(fill);
      return usedFills.Count + 1;
    }

    private void syteto_writeControls(DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetpart, DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet,
        DocumentFormat.OpenXml.Packaging.DrawingsPart drawingsPart, int idx)
    {
      //Damit Excel Tipps an einer Controlle ausgibt, muss ein relationship zu vmldrawing erstellt werden
      string vmlid =  this.syteto_getBJCID();
      // The relationship id of the VML part is reused as the LegacyDrawing Id, and that shared id
      // is what links the worksheet to its controls.
      DocumentFormat.OpenXml.Packaging.VmlDrawingPart vmlpart = worksheetpart.AddNewPart<DocumentFormat.OpenXml.Packaging.VmlDrawingPart>(vmlid);

      DocumentFormat.OpenXml.Spreadsheet.LegacyDrawing ld = new LegacyDrawing() { Id = vmlid };

      // The writer takes a stream created fresh on the part. All content goes in later as one raw
      // string.
      XmlTextWriter vmlW = new XmlTextWriter(vmlpart.GetStream(System.IO.FileMode.Create), System.Text.Encoding.UTF8);
      // Every control shape below points to the shapetype id in this header through its type
      // attribute. idx is placed into the idmap data attribute.
      string sVMLHeader = @"<xml xmlns:v=""urn:schemas-microsoft-com:vml""
 xmlns:o=""urn:schemas-microsoft-com:office:office""
 xmlns:x=""urn:schemas-microsoft-com:office:excel"">
 <o:shapelayout v:ext=""edit"">
  <o:idmap v:ext=""edit"" data=""" + idx.ToString() + @"""/>
 </o:shapelayout><v:shapetype id=""_x0000_t201"" coordsize=""21600,21600"" o:spt=""201""
  path=""m,l,21600r21600,l21600,xe"">
  <v:stroke joinstyle=""miter""/>
  <v:path shadowok=""f"" o:extrusionok=""f"" strokeok=""f"" fillok=""f"" o:connecttype=""rect""/>
  <o:lock v:ext=""edit"" shapetype=""t""/>
 </v:shapetype>";

      //Radiobutton-Gruppen vorberechnen
      List<MRadioGroupBox> grp = new List<MRadioGroupBox>();
      // First pass: finds one bounding box per radio GroupID across the whole sheet, from the
      // top-left-most button to the bottom-right-most, in cell plus pixel offset.
      for (int r = 0; r < ActiveSheet.RowCount; r++)
      {
        for (int c = 0; c < ActiveSheet.ColCount; c++)
        {
          CellData data = ActiveSheet.Data(r, c);
          for (int i = 0; i < data.Radiobuttons.Count; i++)
          {
            MRadiobuttonValue rb = data.Radiobuttons[i];

            bool isFound = false;
            for (int j = 0; j < grp.Count; j++)
            {
              if (rb.GroupID == grp[j].GroupID)
              {
                MRadioGroupBox rgb = grp[j];
                                
                // Moving to an earlier column resets the start offset. In the same column, the
                // smaller offset wins. The end and row edges below follow the same rule.
                if (rgb.col_start > c)
                {
                  rgb.col_start = c;
                  rgb.dx_col_start = rb.OffsetX;
                }
                else if (rgb.col_start == c)
                {
                  rgb.dx_col_start = Math.Min(rgb.dx_col_start, rb.OffsetX);  
                }

                  // The end edge is the right side of the button, OffsetX + Width. Example:
                  // buttons in column 1 at 10 with width 40 and at 60 with width 40 give col_start
                  // 1 at 10 and col_end 1 at 100.
                  if (rgb.col_end < c)
                  {
                    rgb.col_end = c;
                    rgb.dx_col_end = rb.OffsetX + rb.Width;
                  }
                  else if (rgb.col_end == c)
                  {
                    rgb.dx_col_end = Math.Max(rgb.dx_col_end, rb.OffsetX + rb.Width);
                  }

                  if (rgb.row_start > r)
                  {
                    rgb.row_start = r;
                    rgb.dy_row_start = rb.OffsetY;
                  }
                  else if (rgb.row_start == r)
                  {
                    rgb.dy_row_start = Math.Min(rgb.dy_row_start, rb.OffsetY);
                  }

                  if (rgb.row_end < r)
                  {
                    rgb.row_end = r;
                    rgb.dy_row_end = rb.OffsetY + rb.Height;
                  }
                  else if (rgb.row_end == r)
                  {
                    rgb.dy_row_end = Math.Max(rgb.dy_row_end, rb.OffsetY + rb.Height);
                  }

                // The changed box is stored back into the list. If MRadioGroupBox is a value type,
                // the edits to rgb would otherwise be lost.
                grp[j] = rgb;
                isFound = true;
                break;
              }
            }
            if (!isFound)
            {
              // The first button of a group seeds the box with its own cell and extent, and takes
              // the caption from its GroupName.
              MRadioGroupBox rgb = new MRadioGroupBox();
              rgb.Caption = rb.GroupName;
              rgb.GroupID = rb.GroupID;
              rgb.row_start = r;
              rgb.row_end = r;
              rgb.col_start = c;
              rgb.col_end = c;
              rgb.dx_col_start= rb.OffsetX ;
              rgb.dx_col_end = rb.OffsetX+rb.Width;
              rgb.dy_row_start = rb.OffsetY;
              rgb.dy_row_end = rb.OffsetY+rb.Height;
              grp.Add(rgb);            
            }
          }
        }
      }
      string sRG="";
      // Group boxes go into the string before any control shape, so they come first in the VML.
      for (int i = 0; i < grp.Count; i++)
      {
        sRG += this.syteto_writeGroupBox(grp[i]);

      }
     
      //Loop through CellData
      for (int row = 0; row < ActiveSheet.RowCount; row++)
      {
        for (int col = 0; col < ActiveSheet.ColCount; col++)
        {
          // Zellin holen
          CellData data = ActiveSheet.Data(row, col);

          //ComboBoxen schreiben und Datenquelle nach unten extern
          if (data.Comboboxes != null)
          {
            for (int i = 0; i < data.Comboboxes.Count; i++)
            {
              MComboboxValue cb = data.Comboboxes[i];
              // Comboboxes with null or empty Items produce no shape and no item list.
              if (cb.Items != null && cb.Items.Length > 0)
                sRG+= syteto_writeCellCombobox(data, worksheetpart, cb, row, col);
            }
          }

          //Chechboxen schreiben.
          if (data.Checkboxes != null)
          {
            for (int i = 0; i < data.Checkboxes.Count; i++)
            {
              MCheckboxValue checkbox = data.Checkboxes[i];
              sRG += syteto_writeCellCheckbox(data, worksheetpart, checkbox, row, col);
            }
          }

          // Radiobuttons schreiben
          if (data.Radiobuttons != null)
          {
            for (int i = 0; i < data.Radiobuttons.Count; i++)
            {
              MRadiobuttonValue rb = data.Radiobuttons[i];
              sRG += syteto_writeCellRadiobutton(data, worksheetpart, rb, row, col);
            }
          }

          if (data.Labels != null)
          {
            for (int i = 0; i < data.Labels.Count; i++)
            {
              MLabelItem lab = data.Labels[i];
              sRG += this.syteto_writeCellLabel(data, worksheetpart, lab, row, col);
            }
          }

          if (data.Edits != null)
          {
            for (int i = 0; i < data.Edits.Count; i++)
            {
              MEditItem ed = data.Edits[i];
              sRG += this.syteto_writeCellEdit(data, worksheetpart, ed, row, col);
            }
          }

        }//next col
      }//nect row

      // The header, all shapes and the closing tag are written in a single raw call, with no XML
      // escaping beyond what each shape builder did.
      string sVMLEnd = "</xml>";
      vmlW.WriteRaw(sVMLHeader+sRG+sVMLEnd);
      vmlW.Flush();
      // Close also closes the part stream, so nothing can be written to this VML part afterward.
      vmlW.Close();

      // Links the worksheet to the VML part through the relationship id made above.
      worksheet.Append(ld);
    }

    string syteto_getAnchorString(MCellControl ctrl, int row, int col)
    {
      // ox2 and oy2 are the bottom-right corner in pixels, measured from the same starting cell as
      // the top-left.
      double ox = ctrl.OffsetX;
      double oy = ctrl.OffsetY;
      double ox2 = ctrl.Width + ox;
      double oy2 = ctrl.Height + oy;

      // r2 and c2 keep the original cell, because row and col move during the top-left walk.
      int r2 = row, c2 = col;
      while (ActiveSheet.ColWidths[col] < ox)
      {
        col++;
        ox -= ActiveSheet.ColWidths[col - 1];
        if (col >= ActiveSheet.ColWidths.Count) break;
      }
      while (ActiveSheet.RowHeights[row] < oy)
      {
        row++;
        oy -= ActiveSheet.RowHeights[row - 1];
        if (row >= ActiveSheet.RowHeights.Count) break;
      }
      // Example: ColWidths [64, 80], col 0, OffsetX 10, Width 100. The start stays at column 0
      // with offset 10. The end gives 64 < 110, so c2 = 1 and ox2 = 46; then 80 < 46 fails, so the
      // end is column 1 with offset 46.
      while (ActiveSheet.ColWidths[c2] < ox2)
      {
        c2++;
        ox2 -= ActiveSheet.ColWidths[c2 - 1];
        if (c2 >= ActiveSheet.ColWidths.Count) break;
      }
      while (ActiveSheet.RowHeights[r2] < oy2)
      {
        r2++;
        oy2 -= ActiveSheet.RowHeights[r2 - 1];
        if (r2 >= ActiveSheet.RowHeights.Count) break;
      }

      // Produces the eight VML anchor numbers: left column, left offset, top row, top offset,
      // right column, right offset, bottom row, bottom offset. Offsets stay in pixels.
      // InvariantCulture keeps '.' as the decimal mark in every culture.
      return col.ToString() + ", " + ox.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + row.ToString() + ", " + oy.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + c2 .ToString()+ ", "
        + ox2.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + r2.ToString() + ", " + oy2.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private string syteto_writeCellCombobox(CellData data, DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetpart, MComboboxValue cb, int row, int col)
    {
      // The export id is assigned only once and is kept on the combobox object.
      if (string.IsNullOrEmpty(cb.exportID))
        cb.exportID = this.syteto_getBJCID();

      //Items nach einem existierenden Bereich (einige sind multifunktional) durchsuchen - wenn kopie, dann diesen nehmen
      string srcRange = "";
      int maxIdx = 0;
      // When an identical item list was already written, srcRange points to it. Otherwise maxIdx
      // is the first free row in the list sheet.
      if (!doc.SearchComboboxItems(cb.Items, out srcRange, out maxIdx))
      {
        // Registering the new list in doc.ComboItems lets later comboboxes with the same items
        // reuse this range instead of writing it again.
        this.syteto_writeComboStrings(cb.Items, out srcRange, maxIdx);
        MComboStrings st = new MComboStrings();
        st.cellRange = srcRange;
        st.items = cb.Items;
        doc.ComboItems.Add(st);
      }
        //Jetzt muss eine ComboBox ans WorkSheet gelinkt werden.
        //Dabei ist die postion in Pixeln angegeben, der Spalte und (der Offset), bzw der Zelle und vom Offset im Pixel auszurechnen.
        //Da die Zelle eine bestimmte Größe hat kann es sogein, dass die ComboBox über mehrere Zellenbereiche geht.

        string sel, anchor;
        // Sel is one-based. SelectedIndex 0 gives "1", and -1 gives "0".
        sel = (cb.SelectedIndex + 1).ToString();
        anchor = syteto_getAnchorString(cb, row, col);
        string xml= @"<v:shape id=""" + syteto_getBJCID() + @""" type=""#_x0000_t201"" style='position:absolute;
  margin-left:0pt;margin-top:0pt;width:0pt;height:0pt;z-index:1'
  stroked=""f"" strokecolor=""windowText [64]"" o:insetmode=""auto"">
  <o:lock v:ext=""edit"" rotation=""t"" text=""t""/>
  <x:ClientData ObjectType=""Drop"">
   <x:SizeWithCells/>
   <x:Anchor>
    "+anchor+@"</x:Anchor>
   <x:AutoLine>False</x:AutoLine>
  <x:Val>0</x:Val>
   <x:Min>0</x:Min>
   <x:Max>0</x:Max>
   <x:Inc>1</x:Inc>
   <x:Page>3</x:Page>
   <x:Dx>16</x:Dx>
   <x:FmlaRange>"+srcRange+@"</x:FmlaRange>
   <x:Sel>"+sel+@"</x:Sel>
   <x:NoThreeD2/>
   <x:SelType>Single</x:SelType>
   <x:LCT>Normal</x:LCT>
   <x:DropStyle>Combo</x:DropStyle>
   <x:DropLines>8</x:DropLines>
  </x:ClientData>
 </v:shape>
";
        return xml;
    }

    /// <summary>
    /// Writes each item into column A of its own row, starting at zero-based row maxIdx, and
    /// returns the absolute range that covers them.
    /// </summary>
    private void syteto_writeComboStrings(string[] items, out string srcRange, int maxIdx)
    {
      DocumentFormat.OpenXml.Spreadsheet.Row r;
      for (int i = 0; i < items.Length; i++)
      {
        // Example: maxIdx 5 with three items fills zero-based rows 5 to 7, which are RowIndex 6 to
        // 8.
        int rc = maxIdx + i;

        r = new DocumentFormat.OpenXml.Spreadsheet.Row()
        {
          RowIndex = (uint)(rc + 1),
          Spans = new ListValue<StringValue>() { InnerText = "1:2" }
        };
        string cref = CellData.GetCellReference(rc, 0);
        DocumentFormat.OpenXml.Spreadsheet.Cell cell = new DocumentFormat.OpenXml.Spreadsheet.Cell()
        {
          CellReference = cref,
          DataType = CellValues.String
        };

        DocumentFormat.OpenXml.Spreadsheet.CellValue cval = new DocumentFormat.OpenXml.Spreadsheet.CellValue();
        cval.Text = items[i];
        cell.Append(cval);


        r.Append(cell);
        comboboxSheetData.Append(r);
      }
      // For the same example the range is Auswahllisten!$A$6:$A$8.
      srcRange = "Auswahllisten!$A$" + (maxIdx + 1).ToString() + ":$A$" + (maxIdx + items.Length).ToString();
    }
                


    
        private string syteto_writeCellEdit(CellData data, DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetpart, MEditItem ed, int row, int col)
        {
        // Edits are written with ObjectType Label, in markup identical to the label builder below.
        // Only the source of the text differs.
        string anchor = this.syteto_getAnchorString(ed, row, col);
        // The font string supplies the content of the opening tag, and the markup closes it with a
        // literal </font>. SecurityElement.Escape escapes the XML special characters in the text.
        string font = syteto_getFontStr(ed);
        string xml = @"<v:shape id=""" + syteto_getBJCID() + @""" type=""#_x0000_t201"" style='position:absolute;
  margin-left:93pt;margin-top:23.25pt;width:97.5pt;height:19.5pt;z-index:1;
  mso-wrap-style:tight' filled=""f"" fillcolor=""window [65]"" stroked=""f""
  strokecolor=""windowText [64]"" o:insetmode=""auto"">
  <o:lock v:ext=""edit"" rotation=""t""/>
  <v:textbox style='mso-direction-alt:auto' o:singleclick=""f"">
   <div style='text-align:left'><"+font+">"+System.Security.SecurityElement.Escape(ed.Text)+@"</font></div>
  </v:textbox>
  <x:ClientData ObjectType=""Label"">
   <x:Anchor>
"+anchor+@"</x:Anchor>
   <x:AutoFill>False</x:AutoFill>
   <x:AutoLine>False</x:AutoLine>
  </x:ClientData>
 </v:shape>";
        return xml;
      }

      private string syteto_writeCellLabel(CellData data, DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetpart, MLabelItem lab, int row, int col)
      {
        // The margins and size in the style attribute are fixed text. The placement comes from the
        // Anchor values.
        string anchor = this.syteto_getAnchorString(lab, row, col);
        string font = syteto_getFontStr(lab);
        string xml = @"<v:shape id=""" + syteto_getBJCID() + @""" type=""#_x0000_t201"" style='position:absolute;
  margin-left:93pt;margin-top:23.25pt;width:97.5pt;height:19.5pt;z-index:1;
  mso-wrap-style:tight' filled=""f"" fillcolor=""window [65]"" stroked=""f""
  strokecolor=""windowText [64]"" o:insetmode=""auto"">
  <o:lock v:ext=""edit"" rotation=""t""/>
  <v:textbox style='mso-direction-alt:auto' o:singleclick=""f"">
   <div style='text-align:left'><" + font + ">" + System.Security.SecurityElement.Escape(lab.Text) + @"</font></div>
  </v:textbox>
  <x:ClientData ObjectType=""Label"">
   <x:Anchor>
" + anchor + @"</x:Anchor>
   <x:AutoFill>False</x:AutoFill>
   <x:AutoLine>False</x:AutoLine>
  </x:ClientData>
 </v:shape>";
        return xml;
      }
  }
}
