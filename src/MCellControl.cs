namespace OpenXMLExcelExporter
{
    /// <summary>
    /// Ein Element in einer Zelle; Lage und Größe in Pixel von der linken oberen Ecke der Zelle.
    /// </summary>
    public class MCellControl
    {
        public int OffsetX;
        public int OffsetY;
        public int Width;
        public int Height;
        // Index in ExportDocument.Fonts
        public int FontRef;
    }

    public class MComboboxValue : MCellControl
    {
        public string[] Items;
        public int SelectedIndex;
        public string exportID;
    }

    public class MCheckboxValue : MCellControl
    {
        public string Caption;
        public bool Checked;
    }

    public class MRadiobuttonValue : MCellControl
    {
        public string Caption;
        public bool Checked;
        // Radiobuttons mit derselben GroupID stehen in einer Gruppenbox
        public int GroupID;
        public string GroupName;
    }

    public class MLabelItem : MCellControl
    {
        public string Text;
    }

    public class MEditItem : MCellControl
    {
        public string Text;
    }

    public class MImageItem : MCellControl
    {
        public string Path;
        public string exportID;
    }

    public class MRadioGroupBox
    {
        public string Caption;
        public int GroupID;
        public int row_start;
        public int row_end;
        public int col_start;
        public int col_end;
        // Offsets in Pixel innerhalb der Start- und Endzellen
        public double dx_col_start;
        public double dx_col_end;
        public double dy_row_start;
        public double dy_row_end;
    }

    public class MComboStrings
    {
        // z.B. "Auswahllisten!$A$1:$A$3"
        public string cellRange;
        public string[] items;
    }
}
