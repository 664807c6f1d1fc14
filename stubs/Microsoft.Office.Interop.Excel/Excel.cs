// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel), which reaches Excel through
// COM and has no host here. Only the members the report code calls are here; the workbooks are
// read and written with ClosedXML.
using System;
using System.Collections.Generic;
using System.Globalization;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Imitates the parts of Excel's interop model that the reports call, using ClosedXML files
    /// instead of a running Excel. Unlike Excel, Visible, DisplayAlerts and UserControl have no
    /// effect. SaveAs uses only Filename and ignores format, passwords and access mode. Close does
    /// nothing.
    /// </summary>
    public enum XlSaveAsAccessMode
    {
        xlExclusive = 3,
        xlNoChange = 1,
        xlShared = 2
    }

    /// <summary>
    /// Excel's colour constants are BGR values.
    /// </summary>
    public enum XlRgbColor
    {
        rgbDarkViolet = 13828244,
        rgbLightBlue = 15128749
    }

    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool UserControl { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
            foreach (var workbook in Workbooks.Opened)
            {
                workbook.Book.Dispose();
            }
            Workbooks.Opened.Clear();
        }
    }

    public class Workbooks
    {
        internal List<Workbook> Opened = new List<Workbook>();

        public Workbook Open(string Filename)
        {
            var workbook = new Workbook(new XLWorkbook(Filename));
            Opened.Add(workbook);
            return workbook;
        }

        public Workbook _Open(string Filename)
        {
            return Open(Filename);
        }
    }

    public class Workbook
    {
        internal XLWorkbook Book;

        internal Workbook(XLWorkbook book)
        {
            Book = book;
        }

        /// <summary>
        /// One-based, as in Excel.
        /// </summary>
        public IReadOnlyList<Worksheet> Worksheets
        {
            get
            {
                // Index 0 holds null, so Count is one more than the number of sheets, whereas
                // Excel's Worksheets throws for index 0.
                var sheets = new List<Worksheet> { null };
                foreach (var sheet in Book.Worksheets)
                {
                    sheets.Add(new Worksheet(sheet));
                }
                return sheets;
            }
        }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup,
            XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            Book.SaveAs((string)Filename);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }

    public class Worksheet
    {
        private readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public string Name
        {
            get { return sheet.Name; }
            set { sheet.Name = value; }
        }

        /// <summary>
        /// Cells[row, column], the column a number or a letter.
        /// </summary>
        public Range Cells => new Range(sheet.Range(1, 1, 1, 1), sheet);

        /// <summary>
        /// Range["A4", "K4"], or Range["A4", Type.Missing] for one cell.
        /// </summary>
        public Range Range => Cells;
    }

    public class Range
    {
        private readonly IXLRange range;
        private readonly IXLWorksheet sheet;

        internal Range(IXLRange range, IXLWorksheet sheet)
        {
            this.range = range;
            this.sheet = sheet;
        }

        public dynamic this[object Cell1, object Cell2]
        {
            get
            {
                if (Cell1 is string first)
                {
                    return new Range(sheet.Range(Cell2 is string last ? first + ":" + last : first), sheet);
                }
                return new Range(Cell(Cell1, Cell2).AsRange(), sheet);
            }
            set
            {
                var cell = Cell(Cell1, Cell2);
                var text = value as string;
                if (text != null && text.StartsWith("="))
                {
                    cell.FormulaA1 = text;
                }
                else if (text != null && double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out var number))
                {
                    cell.Value = number;
                }
                else
                {
                    cell.Value = XLCellValue.FromObject(value);
                }
            }
        }

        private IXLCell Cell(object row, object column)
        {
            return column is string letter ? sheet.Cell(Convert.ToInt32(row), letter) : sheet.Cell(Convert.ToInt32(row), Convert.ToInt32(column));
        }

        public Range Cells => this;

        public Interior Interior => new Interior(range.Style);

        public Borders Borders => new Borders(range.Style);

        public Font Font => new Font(range.Style);

        public object NumberFormat
        {
            get { return range.Style.NumberFormat.Format; }
            set { range.Style.NumberFormat.Format = (string)value; }
        }

        public object ColumnWidth
        {
            // Only the range's first column is read or set, whereas Excel sets every column and
            // reads null when the widths differ.
            get { return sheet.Column(range.RangeAddress.FirstAddress.ColumnNumber).Width; }
            set { sheet.Column(range.RangeAddress.FirstAddress.ColumnNumber).Width = Convert.ToDouble(value); }
        }

        /// <summary>
        /// Accepts a System.Drawing.Color, an XlRgbColor or a BGR number, as Excel does.
        /// </summary>
        internal static XLColor ToColor(object value)
        {
            if (value is System.Drawing.Color color)
            {
                return XLColor.FromArgb(color.R, color.G, color.B);
            }
            var bgr = Convert.ToInt32(value);
            return XLColor.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
        }
    }

    public class Interior
    {
        private readonly IXLStyle style;

        internal Interior(IXLStyle style)
        {
            this.style = style;
        }

        public object Color
        {
            // Gives a ClosedXML XLColor, where Excel gives a BGR number.
            get { return style.Fill.BackgroundColor; }
            set { style.Fill.BackgroundColor = Range.ToColor(value); }
        }
    }

    public class Borders
    {
        private readonly IXLStyle style;

        internal Borders(IXLStyle style)
        {
            this.style = style;
        }

        public object Color
        {
            get { return style.Border.TopBorderColor; }
            set
            {
                var color = Range.ToColor(value);
                style.Border.SetOutsideBorder(XLBorderStyleValues.Thin).Border.SetInsideBorder(XLBorderStyleValues.Thin)
                    .Border.SetOutsideBorderColor(color).Border.SetInsideBorderColor(color);
            }
        }
    }

    public class Font
    {
        private readonly IXLStyle style;

        internal Font(IXLStyle style)
        {
            this.style = style;
        }

        public object Bold
        {
            get { return style.Font.Bold; }
            set { style.Font.Bold = (bool)value; }
        }

        public object Color
        {
            get { return style.Font.FontColor; }
            set { style.Font.FontColor = Range.ToColor(value); }
        }
    }
}
