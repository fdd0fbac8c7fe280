// Stand-in for Visio's Shape, Cell, Characters, Masters and Master objects (Microsoft.Office.Interop.Visio):
// a shape (also a page's or document's sheet) is a set of named cells holding formulas: XForm, XForm1D,
// line, fill and character cells, and the rows of the User, Prop, Actions and Connections sections.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Visio
{
    public class Shape
    {
        private static readonly string[] XFormCells = { "PinX", "PinY", "Width", "Height", "LocPinX", "LocPinY", "Angle" };
        private static readonly string[] XForm1DCells = { "BeginX", "BeginY", "EndX", "EndY" };
        internal readonly List<Cell> cells = new List<Cell>();
        internal readonly List<Row> rows = new List<Row>();
        internal readonly List<short> sections = new List<short>();
        internal bool oneD;
        internal int linkedRecordset;
        internal int linkedRow;

        internal Shape(Document doc, Page page)
        {
            Document = doc;
            ContainingPage = page;
            Text = string.Empty;
            Cells = new CellsByName(this);
            CellsU = Cells;
        }

        public int ID { get; internal set; }
        public string Name { get; set; }
        public Master Master { get; internal set; }
        public string Text { get; set; }
        public string LineStyle { get; set; }
        public string FillStyle { get; set; }
        public string TextStyle { get; set; }
        public Document Document { get; private set; }
        public Page ContainingPage { get; private set; }

        /// <summary>
        /// Cells by name, as in Cells["Prop.RackName.Value"].
        /// </summary>
        public CellsByName Cells { get; private set; }
        public CellsByName CellsU { get; private set; }

        public string NameU
        {
            get { return Name; }
            set { Name = value; }
        }

        public Application Application
        {
            get { return Document.Application; }
        }

        public Characters Characters
        {
            get { return new Characters(this); }
        }

        /// <summary>
        /// A cell by name: PinX, BeginX, LinePattern, Char.Size, User.X (= User.X.Value), Prop.X.Label,
        /// Actions.X.Action, Connections.X1 ... A missing one throws COMException.
        /// </summary>
        public Cell get_CellsU(string localeIndependentCellName)
        {
            Cell cell = Find(localeIndependentCellName);
            if (cell == null)
            {
                throw new COMException("Unexpected end of file.  Cell " + localeIndependentCellName + " does not exist.");
            }
            return cell;
        }

        public Cell get_Cells(string localeSpecificCellName)
        {
            // The name is looked up exactly as a universal name in this stub, whereas Visio's
            // Cells property resolves the localized names of the user interface's language.
            return get_CellsU(localeSpecificCellName);
        }

        public short get_CellExistsU(string localeIndependentCellName, short fExistsLocally)
        {
            // fExistsLocally is ignored here; in Visio a nonzero value limits the check to cells
            // stored locally on the shape rather than inherited from its master or styles.
            return (short)(Find(localeIndependentCellName) != null ? -1 : 0);
        }

        /// <summary>
        /// A cell by section, row and cell index: the XForm and XForm1D rows of the object section,
        /// character size and style of row 0, and any cell of the User, Prop, Actions and Connections rows.
        /// </summary>
        public Cell get_CellsSRC(short Section, short Row, short Column)
        {
            Cell cell = null;
            if (Section == (short)VisSectionIndices.visSectionObject && Row == (short)VisRowIndices.visRowXFormOut && Column < XFormCells.Length)
            {
                cell = Find(XFormCells[Column]);
            }
            else if (Section == (short)VisSectionIndices.visSectionObject && Row == (short)VisRowIndices.visRowXForm1D && Column < XForm1DCells.Length)
            {
                cell = Find(XForm1DCells[Column]);
            }
            else if (Section == (short)VisSectionIndices.visSectionCharacter && Row == 0)
            {
                // Only character row 0 and its style and size columns are known to this stub;
                // Visio addresses every row and column of the character section, so other columns
                // throw here.
                cell = Find(Column == (short)VisCellIndices.visCharacterStyle ? "Char.Style" : Column == (short)VisCellIndices.visCharacterSize ? "Char.Size" : string.Empty);
            }
            else
            {
                List<Row> sectionRows = rows.FindAll(r => r.Section == Section);
                if (Row < sectionRows.Count && Column < sectionRows[Row].Cells.Count)
                {
                    cell = sectionRows[Row].Cells[Column];
                }
            }
            if (cell == null)
            {
                throw new COMException("Cell (" + Section + ", " + Row + ", " + Column + ") does not exist.");
            }
            return cell;
        }

        public short get_RowCount(short Section)
        {
            return (short)rows.FindAll(r => r.Section == Section).Count;
        }

        public short get_SectionExists(short Section, short fExistsLocally)
        {
            // fExistsLocally is ignored here too, whereas Visio uses it to tell local sections
            // from ones inherited from a master.
            bool exists = Section == (short)VisSectionIndices.visSectionObject || Section == (short)VisSectionIndices.visSectionCharacter
                ? Find("PinX") != null
                : sections.Contains(Section) || rows.Exists(r => r.Section == Section);
            return (short)(exists ? -1 : 0);
        }

        public short AddSection(short Section)
        {
            if (!sections.Contains(Section))
            {
                sections.Add(Section);
            }
            return Section;
        }

        /// <summary>
        /// Adds a named row to the User, Prop, Actions or Connections section; returns its index there.
        /// </summary>
        public short AddNamedRow(short Section, string RowName, short RowTag)
        {
            // RowTag is ignored in this stub; Visio uses it to choose the kind of row to add.
            NewRow(Section, RowName);
            return (short)(get_RowCount(Section) - 1);
        }

        /// <summary>
        /// The data row this shape is linked to in a recordset; COMException when it is not linked.
        /// </summary>
        public int GetLinkedDataRow(int DataRecordsetID)
        {
            if (linkedRecordset != DataRecordsetID || linkedRecordset == 0)
            {
                throw new COMException("The shape is not linked to a row of this data recordset.");
            }
            return linkedRow;
        }

        /// <summary>
        /// Removes the shape from its page, its glue and the windows' selections.
        /// </summary>
        public void Delete()
        {
            if (ContainingPage == null)
            {
                return;
            }
            ContainingPage.Shapes.list.Remove(this);
            ContainingPage.connects.RemoveAll(c => c.FromSheet == this || c.ToSheet == this);
            foreach (Window win in Application.Windows)
            {
                win.selected.Remove(this);
            }
            Document.Saved = false;
        }

        internal Cell Find(string name)
        {
            if (Regex.IsMatch(name, @"^(User|Prop)\.[^.]+\.Value$", RegexOptions.IgnoreCase))
            {
                name = name.Substring(0, name.Length - ".Value".Length);
            }
            Cell cell = cells.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            foreach (Row row in rows)
            {
                cell = cell ?? row.Cells.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            }
            return cell;
        }

        internal void SetCell(string name, string formula)
        {
            Cell cell = Find(name);
            if (cell == null)
            {
                cell = new Cell(this, null, name, name);
                cells.Add(cell);
            }
            cell.formula = formula;
        }

        /// <summary>
        /// Gives a drawn shape its XForm, line, fill and character cells (1-D shapes also XForm1D).
        /// </summary>
        internal void AddShapeCells(bool isOneD)
        {
            oneD = isOneD;
            foreach (string name in isOneD ? new[] { "PinX", "PinY", "Width", "Height", "LocPinX", "LocPinY", "Angle", "BeginX", "BeginY", "EndX", "EndY" } : XFormCells)
            {
                SetCell(name, "0");
            }
            SetCell("LinePattern", "1");
            SetCell("FillForegnd", "1");
            SetCell("Char.Size", "12 pt");
            SetCell("Char.Style", "0");
        }

        internal Row NewRow(short section, string name)
        {
            if (name != null && rows.Exists(r => r.Section == section && string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new COMException("A row named " + name + " already exists.");
            }
            string[] columns;
            string prefix;
            switch (section)
            {
                case (short)VisSectionIndices.visSectionUser:
                    columns = new[] { "Value", "Prompt" };
                    prefix = "User.";
                    break;
                case (short)VisSectionIndices.visSectionProp:
                    columns = new[] { "Value", "Prompt", "Label", "Format", "SortKey", "Type", "Invisible" };
                    prefix = "Prop.";
                    break;
                case (short)VisSectionIndices.visSectionAction:
                    columns = new[] { "Menu", "Prompt", "Help", "Action", "Checked", "Disabled" };
                    prefix = "Actions.";
                    break;
                case (short)VisSectionIndices.visSectionConnectionPts:
                    columns = new[] { "X", "Y", "DirX", "DirY", "Type" };
                    prefix = "Connections.";
                    break;
                default:
                    throw new COMException("Rows can't be added to section " + section + ".");
            }
            Row row = new Row(section, name);
            int index = get_RowCount(section) + 1;
            foreach (string column in columns)
            {
                string cellName = name == null ? prefix + column + index : column == "Value" ? prefix + name : prefix + name + "." + column;
                row.Cells.Add(new Cell(this, row, column, cellName));
            }
            rows.Add(row);
            AddSection(section);
            return row;
        }

        internal double Value(string name)
        {
            return get_CellsU(name).ResultIU;
        }

        /// <summary>
        /// Puts the pin at (x, y); a 1-D shape moves its begin and end points with it.
        /// </summary>
        internal void MoveTo(double x, double y)
        {
            if (oneD)
            {
                double dx = x - Value("PinX");
                double dy = y - Value("PinY");
                Find("BeginX").formula = Number(Value("BeginX") + dx);
                Find("BeginY").formula = Number(Value("BeginY") + dy);
                Find("EndX").formula = Number(Value("EndX") + dx);
                Find("EndY").formula = Number(Value("EndY") + dy);
                Update1D();
            }
            else
            {
                Find("PinX").formula = Number(x);
                Find("PinY").formula = Number(y);
            }
        }

        /// <summary>
        /// A 1-D shape's pin, width (its length), angle and LocPinX follow its begin and end points.
        /// </summary>
        internal void Update1D()
        {
            double dx = Value("EndX") - Value("BeginX");
            double dy = Value("EndY") - Value("BeginY");
            double length = Math.Sqrt(dx * dx + dy * dy);
            Find("PinX").formula = Number((Value("BeginX") + Value("EndX")) / 2);
            Find("PinY").formula = Number((Value("BeginY") + Value("EndY")) / 2);
            Find("Width").formula = Number(length);
            Find("LocPinX").formula = Number(length / 2);
            Find("Angle").formula = Number(Math.Atan2(dy, dx));
        }

        internal Shape Copy(Document doc, Page page)
        {
            Shape copy = new Shape(doc, page);
            copy.Text = Text;
            copy.LineStyle = LineStyle;
            copy.FillStyle = FillStyle;
            copy.TextStyle = TextStyle;
            copy.oneD = oneD;
            copy.sections.AddRange(sections);
            foreach (Cell cell in cells)
            {
                copy.SetCell(cell.Name, cell.formula);
            }
            foreach (Row row in rows)
            {
                Row newRow = copy.NewRow(row.Section, row.Name);
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    newRow.Cells[i].formula = row.Cells[i].formula;
                }
            }
            return copy;
        }

        internal static string Number(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        internal static string Quote(string text)
        {
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        internal static string Unquote(string formula)
        {
            string f = formula.TrimStart('=').Trim();
            return f.Length >= 2 && f[0] == '"' && f[f.Length - 1] == '"' ? f.Substring(1, f.Length - 2).Replace("\"\"", "\"") : f;
        }
    }

    /// <summary>
    /// The object behind Shape.Cells[...] and Shape.CellsU[...].
    /// </summary>
    public class CellsByName
    {
        private readonly Shape shape;

        internal CellsByName(Shape shape)
        {
            this.shape = shape;
        }

        public Cell this[string name]
        {
            get { return shape.get_CellsU(name); }
        }
    }

    internal class Row
    {
        public readonly short Section;
        public readonly string Name;
        public readonly List<Cell> Cells = new List<Cell>();

        public Row(short section, string name)
        {
            Section = section;
            Name = name;
        }

        public Cell Cell(string column)
        {
            return Cells.Find(c => c.column == column);
        }
    }

    public class Cell
    {
        private static readonly Regex NumberWithUnit = new Regex(@"^(-?[0-9.]+(?:E[+-]?[0-9]+)?)\s*(in|pt|mm|cm|ft|deg|rad|"")?$", RegexOptions.IgnoreCase);
        internal readonly Row row;
        internal readonly string column;
        internal string formula = string.Empty;

        internal Cell(Shape shape, Row row, string column, string name)
        {
            Shape = shape;
            this.row = row;
            this.column = column;
            Name = name;
        }

        public Shape Shape { get; private set; }
        public string Name { get; private set; }

        public string FormulaU
        {
            get { return formula; }
            set
            {
                // Any text is stored without parsing, whereas Visio rejects a formula it can't
                // parse with an error and recalculates every dependent cell; here only a 1-D
                // shape's begin and end cells trigger any recalculation.
                formula = value;
                Shape.Document.Saved = false;
                if (Shape.oneD && Regex.IsMatch(Name, "^(Begin|End)[XY]$"))
                {
                    Shape.Update1D();
                }
            }
        }

        /// <summary>
        /// The value in inches (internal units): a number with an optional unit, TRUE/FALSE, or 0 for text.
        /// Other formulas are not evaluated by the stand-in and throw COMException.
        /// </summary>
        public double ResultIU
        {
            get
            {
                string f = formula.TrimStart('=').Trim();
                Match m = NumberWithUnit.Match(f);
                if (f.Length == 0 || f.StartsWith("\"", StringComparison.Ordinal) || string.Equals(f, "FALSE", StringComparison.OrdinalIgnoreCase))
                {
                    return 0;
                }
                if (string.Equals(f, "TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    return 1;
                }
                if (!m.Success)
                {
                    throw new COMException("The stand-in can't evaluate the formula " + formula + " of " + Name + ".");
                }
                double value = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "pt":
                        return value / 72;
                    case "mm":
                        return value / 25.4;
                    case "cm":
                        return value / 2.54;
                    case "ft":
                        return value * 12;
                    case "deg":
                        return value * Math.PI / 180;
                    default:
                        return value;
                }
            }
            set { FormulaU = Visio.Shape.Number(value); }
        }

        /// <summary>
        /// The result as text: a quoted literal without its quotes, else the formula itself.
        /// </summary>
        public string get_ResultStr(object UnitsNameOrCode)
        {
            // UnitsNameOrCode is ignored and no formula is evaluated, whereas Visio returns the
            // cell's evaluated result formatted in the requested units, so a formula like 2 in * 3
            // comes back as its own text here.
            return Visio.Shape.Unquote(formula);
        }

        public string get_ResultStrU(object UnitsNameOrCode)
        {
            return get_ResultStr(UnitsNameOrCode);
        }

        /// <summary>
        /// Glues a 1-D shape's begin or end point to a connection point (its X cell) of another shape: the
        /// point moves there and the glue is kept on the page.
        /// </summary>
        public void GlueTo(Cell CellObject)
        {
            Row point = CellObject.row;
            string end = Name.StartsWith("Begin", StringComparison.Ordinal) ? "Begin" : "End";
            Page page = Shape.ContainingPage;
            // Only connection-point rows are accepted as targets in this stub; Visio also glues to
            // other cells, such as a shape's PinX for dynamic glue, and to guides.
            if (!Shape.oneD || !Regex.IsMatch(Name, "^(Begin|End)[XY]$") || point == null || point.Section != (short)VisSectionIndices.visSectionConnectionPts || page == null)
            {
                throw new COMException("Inappropriate target object for this action.");
            }
            Shape to = CellObject.Shape;
            Cell fromCell = Shape.Find(end + "X");
            // The target's Angle and any flip aren't applied, whereas Visio maps the connection
            // point through the shape's full transform, so a rotated target gets a wrong glue
            // point here.
            fromCell.formula = Visio.Shape.Number(to.Value("PinX") - to.Value("LocPinX") + point.Cell("X").ResultIU);
            Shape.Find(end + "Y").formula = Visio.Shape.Number(to.Value("PinY") - to.Value("LocPinY") + point.Cell("Y").ResultIU);
            Shape.Update1D();
            page.connects.RemoveAll(c => c.FromCell == fromCell);
            page.connects.Add(new Connect(fromCell, point.Cell("X")));
            Shape.Document.Saved = false;
        }
    }

    /// <summary>
    /// A range of a shape's text; set_CharProps formats the shape's first character row.
    /// </summary>
    public class Characters
    {
        internal Characters(Shape shape)
        {
            Shape = shape;
            End = shape.Text.Length;
        }

        public Shape Shape { get; private set; }
        public int Begin { get; set; }
        public int End { get; set; }

        public void set_CharProps(short CellIndex, short NewValue)
        {
            // Begin and End are ignored and row 0 always gets the value, whereas Visio formats
            // only the characters in the range, splitting character rows as needed.
            Shape.get_CellsSRC((short)VisSectionIndices.visSectionCharacter, 0, CellIndex).FormulaU = NewValue.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class Masters
    {
        internal readonly List<Master> list = new List<Master>();

        internal Masters(Document doc)
        {
            Document = doc;
        }

        public Document Document { get; private set; }

        /// <summary>
        /// A master by name; a missing one throws COMException.
        /// </summary>
        public Master this[object NameOrIndex]
        {
            get
            {
                foreach (Master master in list)
                {
                    // The index is always cast to string, so an integer index throws
                    // InvalidCastException in this stub; Visio's Masters.Item also accepts a
                    // 1-based index.
                    if (string.Equals(master.NameU, (string)NameOrIndex, StringComparison.OrdinalIgnoreCase))
                    {
                        return master;
                    }
                }
                throw new COMException("Invalid master identifier.");
            }
        }

        public Master get_ItemU(object NameOrIndex)
        {
            return this[NameOrIndex];
        }

        /// <summary>
        /// This document's copy of a master dropped from another document (its document stencil).
        /// </summary>
        internal Master Local(Master master)
        {
            if (master.Document == Document)
            {
                return master;
            }
            Master local = list.Find(m => string.Equals(m.NameU, master.NameU, StringComparison.OrdinalIgnoreCase));
            if (local == null)
            {
                local = new Master(Document, list.Count == 0 ? 1 : list.Max(m => m.ID) + 1, master.NameU, master.shape.Copy(Document, null));
                list.Add(local);
            }
            return local;
        }
    }

    public class Master
    {
        internal readonly Shape shape;

        internal Master(Document doc, int id, string name, Shape shape)
        {
            Document = doc;
            ID = id;
            NameU = name;
            this.shape = shape;
        }

        public Document Document { get; private set; }
        public int ID { get; private set; }
        public string NameU { get; }
    }
}
