/*
 * Holds plain style data for the exporter. MStyle groups a value type, indices of fill, font and
 * border, and an alignment. MFont, MFill and MBorder describe those parts. MBorder can copy
 * another border field by field and compare with one. Colours are stored as ARGB integers.
 */
namespace OpenXMLExcelExporter
{
    public class MStyle
    {
        public MValueType ValueType;
        public int Fillindex;
        public int Fontindex;
        public int Borderindex;
        public DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues Align;
    }

    public class MFont
    {
        public string Name;
        // in Punkt
        public double Size;
        /// <summary>
        /// System.Drawing.FontStyle flags. The tests check that Bold reaches the file.
        /// </summary>
        public System.Drawing.FontStyle Style;
        // ARGB
        public int Color;
    }

    public class MFill
    {
        // ARGB
        public int Foreground;
        public int Background;
    }

    public class MBorder
    {
        public bool Left;
        public bool Right;
        public bool Top;
        public bool Bottom;
        public bool DiagLT2RB;
        public bool DiagRT2LB;
        // nummeriert wie BorderStyleValues
        public int Linetype;
        // ARGB
        public int BorderColor;

        /// <summary>
        /// Copies all eight fields. A new field must be added here and to Equals together.
        /// </summary>
        public void Assign(MBorder src)
        {
            Left = src.Left;
            Right = src.Right;
            Top = src.Top;
            Bottom = src.Bottom;
            DiagLT2RB = src.DiagLT2RB;
            DiagRT2LB = src.DiagRT2LB;
            Linetype = src.Linetype;
            BorderColor = src.BorderColor;
        }

        /// <summary>
        /// An overload, not an override of object.Equals, so collections using default equality
        /// still compare by reference. Returns false for null, otherwise compares all eight fields.
        /// </summary>
        public bool Equals(MBorder other)
        {
            return other != null && Left == other.Left && Right == other.Right && Top == other.Top && Bottom == other.Bottom
                && DiagLT2RB == other.DiagLT2RB && DiagRT2LB == other.DiagRT2LB && Linetype == other.Linetype && BorderColor == other.BorderColor;
        }
    }
}
