/*
 * Builds parts of a spreadsheet export from the in-memory document: legacy VML markup strings for
 * group boxes, radio buttons and check boxes, embedded image parts with their one-cell drawing
 * anchors, merge ranges, and the fill, font, cell-format and border lists of the stylesheet.
 * Images link through img.exportID, which whichever of syteto_writeCellImages or
 * bjc_GenerateDrawingsPartContent runs first assigns and the other reuses, so both walk
 * ActiveSheet cells and Images in the same row-then-column order. Cell formats point into the
 * font, fill and border lists by index, so those lists must keep the positions this code gives
 * them.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;
using DocFormat = DocumentFormat.OpenXml.Spreadsheet;
using FontStyle = System.Drawing.FontStyle;
using Color = System.Drawing.Color;
using DocumentFormat.OpenXml.Packaging;

namespace OpenXMLExcelExporter
{
	public partial class ExcelExportClass
	{
		/// <summary>
		/// Converts the group box's position into VML anchor form and returns its shape markup; it
		/// rewrites the group's col/row and offset fields in place, so calling it twice on one
		/// group shifts the result again.
		/// </summary>
		string syteto_writeGroupBox(MRadioGroupBox grp)

		{
			// A captioned box is moved up 10 units so the caption line sits above the stated top
			// edge; the offset is clamped so it never goes below 0.
			double cp = (grp.Caption=="")?0:10;
			grp.dy_row_start = Math.Max(0d, grp.dy_row_start - cp);
			//Cells
			while (grp.dx_col_start > ActiveSheet.ColWidths[grp.col_start])
			{
				// Normalises an offset that runs past its column into a later column: with
				// ColWidths [64, 48], col 0 and dx 100, the loop moves to col 1 with dx 36 and
				// stops because 36 <= 48.
				grp.col_start++;
				grp.dx_col_start -= ActiveSheet.ColWidths[grp.col_start-1];
				// Stops at the last column so the index never passes the end of ColWidths; any
				// offset left over stays in dx.
				if (grp.col_start >=ActiveSheet.ColWidths.Count)
					break;
			}
			// Same carry for the top edge, using row heights instead of column widths.
			while (grp.dy_row_start > ActiveSheet.RowHeights[grp.row_start])
			{
				grp.row_start++;
				grp.dy_row_start -= ActiveSheet.RowHeights[grp.row_start-1];
				if (grp.row_start >= ActiveSheet.RowHeights.Count)
					break;
			}

			//End
			while (grp.dx_col_end > ActiveSheet.ColWidths[grp.col_end])
			{
				// The bottom-right corner is normalised the same way as the top-left.
				grp.col_end++;
				grp.dx_col_end -= ActiveSheet.ColWidths[grp.col_end-1];
				if (grp.col_end >=ActiveSheet.ColWidths.Count)
					break;
			}
			while (grp.dy_row_end > ActiveSheet.RowHeights[grp.row_end])
			{
				grp.row_end++;
				grp.dy_row_end -= ActiveSheet.RowHeights[grp.row_end-1];
				if (grp.row_end >=ActiveSheet.RowHeights.Count)
					break;
			}

			// The anchor is eight comma-separated values in the order start column, start x
			// offset, start row, start y offset, end column, end x offset, end row, end y offset;
			// invariant culture keeps a '.' decimal separator whatever the machine locale.
			string anchor = grp.col_start.ToString() +","+grp.dx_col_start.ToString(System.Globalization.CultureInfo.InvariantCulture)+","+grp.row_start.ToString() +","+
				grp.dy_row_start.ToString(System.Globalization.CultureInfo.InvariantCulture) +","+grp.col_end.ToString() +","+
				grp.dx_col_end.ToString(System.Globalization.CultureInfo.InvariantCulture)+","+grp.row_end.ToString() +","+
				grp.dy_row_end.ToString(System.Globalization.CultureInfo.InvariantCulture);
			// The XML is built by string concatenation, so the caption is escaped before it goes
			// into the markup. The fixed margin and size values in the style attribute are not derived from
			// the group; the Anchor element carries the real position.
			string str = "<v:shape id=\""+syteto_getBJCID()+@""" type=""#_x0000_t201"" style='position:absolute;
  margin-left:93pt;margin-top:32.25pt;width:166.5pt;height:77.25pt;z-index:1;
  mso-wrap-style:tight' filled=""f"" strokecolor=""windowText [64]"" o:insetmode=""auto"">
  <o:lock v:ext=""edit"" rotation=""t""/>
  <v:textbox style='mso-direction-alt:auto' o:singleclick=""f"">
   <div style='text-align:left'><font face=""Tahoma"" size=""160"" color=""auto"">"+System.Security.SecurityElement.Escape(grp.Caption)+@"</font></div>
  </v:textbox>
  <x:ClientData ObjectType=""GBox"">
   <x:SizeWithCells/>
   <x:Anchor>
"+anchor+@"</x:Anchor>
   <x:AutoFill>False</x:AutoFill>
   <x:NoThreeD/>
  </x:ClientData>
 </v:shape>";
			return str;
		}

		/// <summary>
		/// Returns the VML shape for one radio button; the position comes from
		/// syteto_getAnchorString for the given row and column, and the font from
		/// syteto_getFontStr.
		/// </summary>
		string syteto_writeCellRadiobutton(CellData data, WorksheetPart worksheetpart, MRadiobuttonValue rb, int row, int col)
		{
			string anchor = syteto_getAnchorString(rb,  row,  col);
			// VML stores the checked state as 1 or 0 rather than true/false.
			string chk = (rb.Checked)?"1":"0";
			string fontstr = syteto_getFontStr(rb);
			string str = "<v:shape id=\""+syteto_getBJCID()+@""" type=""#_x0000_t201"" style='position:absolute;
  margin-left:105.75pt;margin-top:52.5pt;width:65.25pt;height:16.5pt;z-index:2;
  mso-wrap-style:tight' filled=""f"" fillcolor=""window [65]"" stroked=""f""
  strokecolor=""windowText [64]"" o:insetmode=""auto"">
  <v:path shadowok=""t"" strokeok=""t"" fillok=""t""/>
  <o:lock v:ext=""edit"" rotation=""t""/>
  <v:textbox style='mso-direction-alt:auto' o:singleclick=""f"">
   <div style='text-align:left'><"+fontstr+">"+System.Security.SecurityElement.Escape(rb.Caption)+@"</font></div>
  </v:textbox>
  <x:ClientData ObjectType=""Radio"">
   <x:SizeWithCells/>
   <x:Anchor>
    "+anchor+@"</x:Anchor>
   <x:AutoFill>False</x:AutoFill>
   <x:AutoLine>False</x:AutoLine>
   <x:TextVAlign>Center</x:TextVAlign>
   <x:Checked>"+chk+@"</x:Checked>
 <x:NoThreeD/>
   <x:FirstButton/>
  </x:ClientData>
 </v:shape>";
			return str;
		}

		/// <summary>
		/// Returns the inner text of a font start tag without its angle brackets, so the callers
		/// wrap it in '&lt;' and '&gt;' and close it with '&lt;/font&gt;'.
		/// </summary>
		private string syteto_getFontStr(MCellControl ctrl)
		{
			// Only a FontRef that is a valid index into doc.Fonts is used; a negative or too-large
			// index falls back to Tahoma.
			if (ctrl.FontRef >=0 && doc.Fonts.Count > ctrl.FontRef)
			{
				MFont fnt = doc.Fonts[ctrl.FontRef];
				// VML font size is the point size times 16, so a 10-point font becomes size "160",
				// the same value as the fallback.
				return "font face=\""+fnt.Name+"\" size=\""+(fnt.Size*16).ToString()+"\" color=\"auto\"";
			}
			return "font face=\"Tahoma\" size=\"160\" color=\"auto\"";
		}

		/// <summary>
		/// Builds the check box shape like the radio button, differing only in ObjectType, the
		/// fixed style values and the absence of FirstButton.
		/// </summary>
		string syteto_writeCellCheckbox(CellData data, WorksheetPart worksheetpart, MCheckboxValue cb, int row, int col)
		{
			string chk = (cb.Checked)?"1":"0";
			string anchor = syteto_getAnchorString(cb,  row,  col);
			string fontstr = syteto_getFontStr(cb);

			string str = "<v:shape id=\""+syteto_getBJCID()+@""" type=""#_x0000_t201"" style='position:absolute;
  margin-left:77.25pt;margin-top:35.25pt;width:89.25pt;height:20.25pt;
  z-index:1;mso-wrap-style:tight' filled=""f"" fillcolor=""window [65]"" stroked=""f""
  strokecolor=""windowText [64]"" o:insetmode=""auto"">
  <v:path shadowok=""t"" strokeok=""t"" fillok=""t""/>
  <o:lock v:ext=""edit"" rotation=""t""/>
  <v:textbox style='mso-direction-alt:auto' o:singleclick=""f"">
   <div style='text-align:left'><"+fontstr+">"+System.Security.SecurityElement.Escape(cb.Caption)+@"</font></div>
  </v:textbox>
  <x:ClientData ObjectType=""Checkbox"">
   <x:SizeWithCells/>
   <x:Anchor>
    "+anchor+@"</x:Anchor>
   <x:AutoFill>False</x:AutoFill>
   <x:AutoLine>False</x:AutoLine>
   <x:TextVAlign>Center</x:TextVAlign>
  <x:Checked>"+chk+@"</x:Checked>
  <x:NoThreeD/>
  </x:ClientData>
 </v:shape>
";
			return str;
		}
		/// <summary>
		/// Adds one image part per image of every cell of the active sheet to the drawings part.
		/// </summary>
		void syteto_writeImages(DrawingsPart drawingsPart)
		{
			for (int ri = 0; ri < ActiveSheet.RowCount; ri++)
			{
				for (int ci = 0; ci < ActiveSheet.ColCount; ci++)
				{
					CellData cell = ActiveSheet.Data(ri, ci);
					for (int ii = 0; ii < cell.Images.Count; ii++)
					{
						MImageItem img = cell.Images[ii];
						syteto_writeCellImages(cell, drawingsPart, img);
					}
				}
			}
		}
		/// <summary>
		/// Stores one image file as an image part whose relationship id is the image's exportID,
		/// assigning a new id first if the image has none.
		/// </summary>
		void syteto_writeCellImages(CellData data, DrawingsPart drawingsPart, MImageItem img)
		{
			if (string.IsNullOrEmpty(img.exportID))
			{
				img.exportID = syteto_getBJCID();
			}
			// The part is always declared as image/jpeg, whatever the file format at img.Path.
			ImagePart imagePart = drawingsPart.AddNewPart<ImagePart>("image/jpeg",
				img.exportID);
			// The file is opened for reading and its bytes copied into the part before the stream
			// is closed.
			Stream file = new FileStream(img.Path, FileMode.Open);
			imagePart.FeedData(file);
			file.Close();
		}

		/// <summary>
		/// Legt die Zeichnung des aktiven Blattes an: ein Bild je MImageItem, verankert an seiner
		/// Zelle. Das Blip verweist auf img.exportID, unter der syteto_writeCellImages die Bilddaten
		/// ablegt.
		/// </summary>
		void bjc_GenerateDrawingsPartContent(DrawingsPart drawingsPart)
		{
			DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing wsd = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing();
			// picId is incremented before use, so the first picture gets id 1 and the name "Bild
			// 1", and ids stay unique across the whole sheet.
			uint picId = 0;
			for (int ri = 0; ri < ActiveSheet.RowCount; ri++)
			{
				for (int ci = 0; ci < ActiveSheet.ColCount; ci++)
				{
					CellData cell = ActiveSheet.Data(ri, ci);
					for (int ii = 0; ii < cell.Images.Count; ii++)
					{
						MImageItem img = cell.Images[ii];
						// Assigns the id here too, so the Blip can reference a part that
						// syteto_writeCellImages creates later under the same id.
						if (string.IsNullOrEmpty(img.exportID))
						{
							img.exportID = syteto_getBJCID();
						}
						picId++;
						// The anchor for the image at its cell comes from syteto_getOneCellAnchor;
						// the picture and an empty ClientData are then appended to it in that
						// order.
						DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor oca = syteto_getOneCellAnchor(img, ri, ci);
						DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture pic = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture(
							new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties(
								new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties() { Id = picId, Name = "Bild " + picId.ToString() },
								new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties()),
							new DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill(
								new DocumentFormat.OpenXml.Drawing.Blip() { Embed = img.exportID },
								new DocumentFormat.OpenXml.Drawing.Stretch(new DocumentFormat.OpenXml.Drawing.FillRectangle())),
							new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties(
								new DocumentFormat.OpenXml.Drawing.PresetGeometry(new DocumentFormat.OpenXml.Drawing.AdjustValueList()) { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }));
						oca.Append(pic);
						oca.Append(new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData());
						wsd.Append(oca);
					}
				}
			}
			// The new drawing replaces any WorksheetDrawing the part already held.
			drawingsPart.WorksheetDrawing = wsd;
		}

		/// <summary>
		/// Collects one merge range per cell that spans more than one row or column, taking that
		/// cell as the top-left corner.
		/// </summary>
		private List<MergeCell> syteto_mergeCells()
		{
			List<MergeCell> mergedCells = new List<MergeCell>();
			for (int ri = 0; ri < ActiveSheet.RowCount; ri++)
			{
				for (int ci = 0; ci < ActiveSheet.ColCount; ci++)
				{
					CellData data = ActiveSheet.Data(ri, ci);
					if (data.MergedCols > 1 || data.MergedRows > 1)
					{
						// Either span may be 0 or 1 when only the other dimension is merged;
						// Max(1, ...) treats it as one cell, so MergedRows 2 with MergedCols 0 at
						// (0,0) gives a range ending at (1,0).
						int rowS = Math.Max(1,data.MergedRows);
						int colS = Math.Max(1,data.MergedCols);
						string r = CellData.GetCellReference(ri, ci);
						string r1 = CellData.GetCellReference(ri+rowS-1, ci+colS-1);
						MergeCell cell = new MergeCell()
						{
							Reference = r+ ":" + r1,
						};
						mergedCells.Add(cell);
					}
				}
			}
			return mergedCells;
		}

		/// <summary>
		/// Writes the fills list with two leading defaults, so usedFills[i] ends up at fill index i
		/// + 2.
		/// </summary>
		private Fills syteto_writeFills()
		{
			// The count includes the two fills appended first.
			int c = usedFills.Count + 2;			
			Fills fills = new Fills() { Count = (uint)c };  // two default fills
			// Fill 0 has no pattern and fill 1 is Gray125; spreadsheet readers expect these two at
			// the start of the fills list.
			Fill nfill = new Fill();
			var pf = new PatternFill() { PatternType = PatternValues.None };
			nfill.Append(pf);
			fills.Append(nfill);

			Fill xfill = new Fill();
			var pff = new PatternFill() { PatternType = PatternValues.Gray125 };
			xfill.Append(pff);
			fills.Append(xfill);
			for (int i = 0; i < c-2; i++)
			{
				Fill newfill = new Fill();
				// Each used fill is a solid pattern whose foreground and background are the same
				// colour.
				var newpf = new PatternFill() { PatternType = PatternValues.Solid };


				Color back = Color.FromArgb(usedFills[i].Background);
				// Builds the colour as ARGB hex with alpha first, so an opaque blue becomes
				// "FF0000FF".
				string rgb = back.A.ToString("X2") + back.R.ToString("X2") + back.G.ToString("X2") + back.B.ToString("X2");

				var fgColor = new ForegroundColor() { Rgb = rgb };
				var bgColor = new BackgroundColor() { Rgb = rgb};

				newpf.Append(fgColor);
				newpf.Append(bgColor);

				newfill.Append(newpf);
				fills.Append(newfill);
			}

			return fills;
		}

		private DocFormat.Fonts syteto_writeFonts()
		{
			DocFormat.Fonts fonts = new DocFormat.Fonts() { Count = (uint)Math.Max(1, doc.Fonts.Count) };
			// Style 0 zeigt auf Font 0, deshalb gibt es ohne doc.Fonts eine Standardschrift.
			if (doc.Fonts.Count == 0)
				fonts.Append(new DocFormat.Font(new DocFormat.FontSize() { Val = 11D }, new DocFormat.FontName() { Val = "Calibri" }));
			for (int i = 0; i < doc.Fonts.Count; i++)
			{
				MFont fnt = doc.Fonts[i];
				DocFormat.Font font = new DocFormat.Font();
				// Das Schema verlangt die Reihenfolge b, i, u, sz, color, name.
				if ((fnt.Style & FontStyle.Bold) != 0) font.Append(new DocFormat.Bold());
				if ((fnt.Style & FontStyle.Italic) != 0) font.Append(new DocFormat.Italic());
				if ((fnt.Style & FontStyle.Underline) != 0) font.Append(new DocFormat.Underline());
				font.Append(new DocFormat.FontSize() { Val = fnt.Size });
				// ARGB als Hex, z.B. "FFFF0000"
				font.Append(new DocFormat.Color() { Rgb = fnt.Color.ToString("X8") });
				font.Append(new DocFormat.FontName() { Val = fnt.Name });
				fonts.Append(font);
			}
			return fonts;
		}

		/// <summary>
		/// Writes one cell format per used style after a default format 0, linking each to its
		/// number format, font, fill and border indexes.
		/// </summary>
		private DocFormat.CellFormats syteto_writeCellFormats()
		{
			DocFormat.CellFormats cellFormats = new DocFormat.CellFormats() { Count = (uint)(usedStyles.Count + 1) };
			// Format 0 ist der Standard, usedStyles[i] steht an Stelle i+1 (siehe syteto_getStyle).
			cellFormats.Append(new DocFormat.CellFormat() { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U, FormatId = 0U });
			for (int i = 0; i < usedStyles.Count; i++)
			{
				MStyle style = usedStyles[i];
				// 8 und 164 sind die in GenerateWorkbookStylesPart1Content angelegten Formate,
				// 14 und 21 die eingebauten für Datum und Uhrzeit.
				uint numFmt = 0;
				// Any other value type keeps number format 0, the General format.
				switch (style.ValueType)
				{
					case MValueType.Currency: numFmt = 8; break;
					case MValueType.Percent: numFmt = 164; break;
					case MValueType.Date: numFmt = 14; break;
					case MValueType.Time: numFmt = 21; break;
				}
				DocFormat.CellFormat cf = new DocFormat.CellFormat()
				{
					NumberFormatId = numFmt,
					FontId = (uint)style.Fontindex,
					FillId = (uint)style.Fillindex,
					BorderId = (uint)style.Borderindex,
					FormatId = 0U,
					ApplyNumberFormat = true,
					ApplyFont = true,
					ApplyFill = true,
					ApplyBorder = true,
					ApplyAlignment = true
				};
				cf.Append(new DocFormat.Alignment() { Horizontal = style.Align });
				cellFormats.Append(cf);
			}
			return cellFormats;
		}

		/// <summary>
		/// Writes one empty default border followed by one border per used border, so
		/// usedBorders[i] is border index i + 1 and the count is usedBorders.Count + 1.
		/// </summary>
		private DocFormat.Borders syteto_writeBorders()
		{
			int c = usedBorders.Count + 2;
			DocFormat.Borders borders = new DocFormat.Borders() { Count = (uint)(c - 1) };

			// The default border lists all five edges with no style, as the schema order left,
			// right, top, bottom, diagonal requires.
			DocFormat.Border first = new DocFormat.Border();
			DocFormat.LeftBorder left = new DocFormat.LeftBorder();
			DocFormat.RightBorder right = new DocFormat.RightBorder();
			DocFormat.TopBorder top = new DocFormat.TopBorder();
			DocFormat.BottomBorder bottom = new DocFormat.BottomBorder();
			DocFormat.DiagonalBorder diagonal = new DocFormat.DiagonalBorder();
			first.Append(left);
			first.Append(right);
			first.Append(top);
			first.Append(bottom);
			first.Append(diagonal);

			borders.Append(first);
			for (int i = 0; i < c-2; i++)
			{
				MBorder bdr = usedBorders[i];
				// The diagonal flags set which diagonal directions show; the diagonal edge below
				// carries their line style.
				DocFormat.Border newBorder = new DocFormat.Border()
				{
					DiagonalDown = bdr.DiagLT2RB,
					DiagonalUp = bdr.DiagRT2LB,
				};

				Color bc = Color.FromArgb(bdr.BorderColor);

				string colorStr = bc.A.ToString("X2") + bc.R.ToString("X2") + bc.G.ToString("X2") + bc.B.ToString("X2");

				// Linetype is cast straight to BorderStyleValues, so its integer must match that
				// enumeration; an edge that is turned off gets no style and so draws nothing.
				DocFormat.LeftBorder lb = (bdr.Left) ? new DocFormat.LeftBorder() { Style = (BorderStyleValues)bdr.Linetype } : new DocFormat.LeftBorder();
				DocFormat.RightBorder rb = (bdr.Right) ? new DocFormat.RightBorder() { Style = (BorderStyleValues)bdr.Linetype } : new DocFormat.RightBorder();
				DocFormat.TopBorder tb = (bdr.Top) ? new DocFormat.TopBorder() { Style = (BorderStyleValues)bdr.Linetype } : new DocFormat.TopBorder();
				DocFormat.BottomBorder bb = (bdr.Bottom) ? new DocFormat.BottomBorder() { Style = (BorderStyleValues)bdr.Linetype } : new DocFormat.BottomBorder();
				DocFormat.DiagonalBorder bg = (bdr.DiagLT2RB || bdr.DiagRT2LB) ? new DocFormat.DiagonalBorder() { Style = (BorderStyleValues)bdr.Linetype } : new DocFormat.DiagonalBorder();

				// Every edge gets the colour, including edges without a style, which then have no
				// visible effect.
				lb.Color = new DocFormat.Color() { Rgb = colorStr };
				rb.Color = new DocFormat.Color() { Rgb = colorStr };
				tb.Color = new DocFormat.Color() { Rgb = colorStr };
				bb.Color = new DocFormat.Color() { Rgb = colorStr };
				bg.Color = new DocFormat.Color() { Rgb = colorStr };

				// Edges are appended in the schema order left, right, top, bottom, diagonal.
				newBorder.Append(lb);
				newBorder.Append(rb);
				newBorder.Append(tb);
				newBorder.Append(bb);
				newBorder.Append(bg);
				borders.Append(newBorder);
			}

			return borders;
		}

	}
}
