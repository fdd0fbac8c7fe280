// Stand-in for Excel's automation server (Microsoft.Office.Interop.Excel): a workbook of three sheets
// in memory that holds the cells written; SaveAs writes the active (first) sheet as CSV text for xlCSV,
// else the whole workbook as a minimal .xlsx.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlCSV = 6,
        xlOpenXMLWorkbook = 51
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public enum XlHAlign
    {
        xlHAlignCenter = -4108,
        xlHAlignLeft = -4131
    }

    public class Application
    {
        public Application()
        {
            Workbooks = new Workbooks();
        }

        public Workbooks Workbooks { get; private set; }

        /// <summary>
        /// Quit does nothing here, while Excel's Quit ends the Excel instance.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Workbooks : List<Workbook>
    {
        public Workbook Add(object Template)
        {
            Workbook workbook = new Workbook();
            base.Add(workbook);
            return workbook;
        }

        public void Close()
        {
            Clear();
        }
    }

    public class Workbook
    {
        public Workbook()
        {
            Sheets = new Sheets();
            // This stub always makes three sheets, while Excel makes as many as its
            // SheetsInNewWorkbook setting gives.
            for (int i = 1; i <= 3; i++)
            {
                Sheets.Add(new Worksheet { Name = "Sheet" + i });
            }
        }

        public Sheets Sheets { get; private set; }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup,
            XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            string file = (string)Filename;
            if (FileFormat is XlFileFormat && (XlFileFormat)FileFormat == XlFileFormat.xlCSV)
            {
                // CSV output takes the first sheet here, while Excel saves the active one;
                // Password, AccessMode, TextCodepage and the other options are ignored.
                Worksheet sheet = Sheets[1] as Worksheet;
                StringBuilder text = new StringBuilder();
                int rows = sheet.Values.Keys.Select(k => k.Item1).DefaultIfEmpty().Max();
                for (int r = 1; r <= rows; r++)
                {
                    text.AppendLine(string.Join(",", sheet.Row(r).Select(v => v.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? v : "\"" + v.Replace("\"", "\"\"") + "\"")));
                }
                File.WriteAllText(file, text.ToString());
                return;
            }
            XNamespace ns = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            XNamespace rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            XNamespace pkg = "http://schemas.openxmlformats.org/package/2006/relationships";
            XNamespace types = "http://schemas.openxmlformats.org/package/2006/content-types";
            string officeDocument = rel.NamespaceName + "/officeDocument", worksheet = rel.NamespaceName + "/worksheet";
            using (ZipArchive zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
            {
                Write(zip, "[Content_Types].xml", new XElement(types + "Types",
                    new XElement(types + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                    new XElement(types + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                    new XElement(types + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml")),
                    Enumerable.Range(1, Sheets.Count).Select(i => new XElement(types + "Override", new XAttribute("PartName", "/xl/worksheets/sheet" + i + ".xml"),
                        new XAttribute("ContentType", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml")))));
                Write(zip, "_rels/.rels", new XElement(pkg + "Relationships", new XElement(pkg + "Relationship",
                    new XAttribute("Id", "rId1"), new XAttribute("Type", officeDocument), new XAttribute("Target", "xl/workbook.xml"))));
                Write(zip, "xl/_rels/workbook.xml.rels", new XElement(pkg + "Relationships", Enumerable.Range(1, Sheets.Count).Select(i => new XElement(pkg + "Relationship",
                    new XAttribute("Id", "rId" + i), new XAttribute("Type", worksheet), new XAttribute("Target", "worksheets/sheet" + i + ".xml")))));
                Write(zip, "xl/workbook.xml", new XElement(ns + "workbook", new XAttribute(XNamespace.Xmlns + "r", rel),
                    new XElement(ns + "sheets", Enumerable.Range(1, Sheets.Count).Select(i => new XElement(ns + "sheet",
                        new XAttribute("name", ((Worksheet)Sheets[i]).Name), new XAttribute("sheetId", i), new XAttribute(rel + "id", "rId" + i))))));
                for (int i = 1; i <= Sheets.Count; i++)
                {
                    Worksheet sheet = (Worksheet)Sheets[i];
                    // Every value is written as an inline string, so numbers are saved as text,
                    // unlike Excel; fonts, widths, alignment and wrapping set on ranges are not
                    // saved.
                    Write(zip, "xl/worksheets/sheet" + i + ".xml", new XElement(ns + "worksheet", new XElement(ns + "sheetData",
                        sheet.Values.Where(c => c.Value != null).GroupBy(c => c.Key.Item1).OrderBy(g => g.Key).Select(g => new XElement(ns + "row", new XAttribute("r", g.Key),
                            g.OrderBy(c => c.Key.Item2).Select(c => new XElement(ns + "c", new XAttribute("r", Worksheet.Address(c.Key.Item1, c.Key.Item2)), new XAttribute("t", "inlineStr"),
                                new XElement(ns + "is", new XElement(ns + "t", Convert.ToString(c.Value, CultureInfo.InvariantCulture))))))))));
                }
            }
        }

        private static void Write(ZipArchive zip, string name, XElement part)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), part).Save(stream);
            }
        }

        /// <summary>
        /// Close does nothing here and leaves the workbook in Workbooks, while Excel closes it and
        /// can save it.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }

    public class Sheets : List<object>
    {
        /// <summary>Sheets are numbered from 1, as in Excel.</summary>
        public new object this[int index]
        {
            // Only a number works here; Excel also accepts a sheet name.
            get { return base[index - 1]; }
        }

        /// <summary>Adds a worksheet after the sheet given as After (first without one).</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            Worksheet sheet = new Worksheet { Name = "Sheet" + (base.Count + 1) };
            // Before, Count and Type are ignored here, while Excel adds Count sheets and places
            // them before Before.
            Insert(IndexOf(After) + 1, sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        internal readonly Dictionary<Tuple<int, int>, object> Values = new Dictionary<Tuple<int, int>, object>();

        public Worksheet()
        {
            Cells = new Range(this);
        }

        public string Name { get; set; }

        public Range Cells { get; private set; }

        /// <summary>
        /// Cell1 and Cell2 are ignored, so formatting set on the result reaches no cells, unlike
        /// Excel, which returns the given cells.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            return new Range(this);
        }

        internal IEnumerable<string> Row(int row)
        {
            int last = Values.Keys.Select(k => k.Item2).DefaultIfEmpty().Max();
            for (int c = 1; c <= last; c++)
            {
                object value;
                Values.TryGetValue(Tuple.Create(row, c), out value);
                yield return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        internal static string Address(int row, int column)
        {
            string letters = "";
            for (; column > 0; column = (column - 1) / 26)
            {
                letters = (char)('A' + (column - 1) % 26) + letters;
            }
            return letters + row;
        }
    }

    public class Range
    {
        private readonly Worksheet sheet;

        internal Range(Worksheet worksheet)
        {
            sheet = worksheet;
            Font = new Font();
        }

        /// <summary>Cells[row, column]: setting it stores the cell's value.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            set { sheet.Values[Tuple.Create((int)RowIndex, (int)ColumnIndex)] = value; }
        }

        public Font Font { get; private set; }

        public object ColumnWidth { get; set; }

        public object HorizontalAlignment { get; set; }

        public object WrapText { get; set; }
    }

    public class Font
    {
        public object Bold { get; set; }
    }
}
