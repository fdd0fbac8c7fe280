// Stand-in for Visio's Pages, Page, Shapes and Connects objects (Microsoft.Office.Interop.Visio): pages
// holding shapes dropped from masters, drawn, or dropped linked to a data row, and the glue between them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Visio
{
    public class Pages : IEnumerable
    {
        internal readonly List<Page> list = new List<Page>();

        internal Pages(Document doc)
        {
            Document = doc;
        }

        public Document Document { get; private set; }

        public short Count
        {
            get { return (short)list.Count; }
        }

        /// <summary>
        /// A page by 1-based index or name; a missing one throws COMException.
        /// </summary>
        public Page this[object NameOrIndex]
        {
            get
            {
                foreach (Page page in list)
                {
                    if (NameOrIndex is string ? string.Equals(page.Name, (string)NameOrIndex, StringComparison.OrdinalIgnoreCase) : page.Index == Convert.ToInt32(NameOrIndex))
                    {
                        return page;
                    }
                }
                throw new COMException("Invalid page identifier.");
            }
        }

        public Page get_ItemU(object NameOrIndex)
        {
            return this[NameOrIndex];
        }

        /// <summary>
        /// Adds a page named Page-n after the others.
        /// </summary>
        public Page Add()
        {
            Page page = new Page(Document, Document.nextPageID++);
            int n = list.Count + 1;
            while (list.Exists(p => string.Equals(p.Name, "Page-" + n, StringComparison.OrdinalIgnoreCase)))
            {
                n++;
            }
            page.Name = "Page-" + n;
            list.Add(page);
            Document.Saved = false;
            return page;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class Page
    {
        internal readonly List<Connect> connects = new List<Connect>();
        internal int nextShapeID = 1;

        internal Page(Document doc, int id)
        {
            Document = doc;
            ID = id;
            Shapes = new Shapes();
            PageSheet = new Shape(doc, null);
            PageSheet.SetCell("PageWidth", "8.5 in");
            PageSheet.SetCell("PageHeight", "11 in");
        }

        public Document Document { get; private set; }
        public int ID { get; }
        public string Name { get; set; }
        public Shapes Shapes { get; private set; }
        public Shape PageSheet { get; private set; }

        public Application Application
        {
            get { return Document.Application; }
        }

        public string NameU
        {
            get { return Name; }
            set { Name = value; }
        }

        public short Index
        {
            get { return (short)(Document.Pages.list.IndexOf(this) + 1); }
        }

        public Connects Connects
        {
            get { return new Connects(connects); }
        }

        /// <summary>
        /// Drops a copy of a master with its pin at (xPos, yPos); the shape is named master.ID.
        /// </summary>
        public Shape Drop(object ObjectToDrop, double xPos, double yPos)
        {
            Master master = Document.Masters.Local((Master)ObjectToDrop);
            Shape shape = master.shape.Copy(Document, this);
            shape.ID = nextShapeID++;
            shape.Name = master.NameU + "." + shape.ID;
            shape.Master = master;
            shape.MoveTo(xPos, yPos);
            Shapes.list.Add(shape);
            Document.Saved = false;
            return shape;
        }

        /// <summary>
        /// Draws a rectangle between two corners; the shape is named Sheet.ID.
        /// </summary>
        public Shape DrawRectangle(double x1, double y1, double x2, double y2)
        {
            Shape shape = new Shape(Document, this);
            shape.ID = nextShapeID++;
            shape.Name = "Sheet." + shape.ID;
            shape.AddShapeCells(false);
            shape.SetCell("Width", Shape.Number(Math.Abs(x2 - x1)));
            shape.SetCell("Height", Shape.Number(Math.Abs(y2 - y1)));
            shape.SetCell("LocPinX", Shape.Number(Math.Abs(x2 - x1) / 2));
            shape.SetCell("LocPinY", Shape.Number(Math.Abs(y2 - y1) / 2));
            shape.MoveTo((x1 + x2) / 2, (y1 + y2) / 2);
            Shapes.list.Add(shape);
            Document.Saved = false;
            return shape;
        }

        /// <summary>
        /// Drops a master and links the shape to a data row, as Visio does: each column's value goes into
        /// the Prop row whose Label is the column's name, else into a new row Prop._VisDM_name.
        /// </summary>
        public Shape DropLinked(object ObjectToDrop, double x, double y, int DataRecordsetID, int DataRowID, bool ApplyDataGraphicAfterLink)
        {
            DataRecordset recordset = Document.DataRecordsets.get_ItemFromID(DataRecordsetID);
            DataRow row = recordset.Row(DataRowID);
            Shape shape = Drop(ObjectToDrop, x, y);
            shape.linkedRecordset = DataRecordsetID;
            shape.linkedRow = DataRowID;
            Link(shape, row);
            return shape;
        }

        internal static void Link(Shape shape, DataRow row)
        {
            foreach (System.Data.DataColumn column in row.Table.Columns)
            {
                if (column.Ordinal == 0)
                {
                    continue;
                }
                Row prop = shape.rows.Find(r => r.Section == (short)VisSectionIndices.visSectionProp &&
                    string.Equals(Shape.Unquote(r.Cell("Label").formula), column.ColumnName, StringComparison.OrdinalIgnoreCase));
                if (prop == null)
                {
                    prop = shape.NewRow((short)VisSectionIndices.visSectionProp, "_VisDM_" + Regex.Replace(column.ColumnName, "[^A-Za-z0-9]", "_"));
                    prop.Cell("Label").formula = Shape.Quote(column.ColumnName);
                }
                prop.Cell("Value").formula = Shape.Quote(row[column].ToString());
            }
        }

        /// <summary>
        /// The IDs of the shapes on this page linked to a data row.
        /// </summary>
        public void GetShapesLinkedToDataRow(int DataRecordsetID, int DataRowID, out Array ShapeIDs)
        {
            List<int> ids = new List<int>();
            foreach (Shape shape in Shapes.list)
            {
                if (shape.linkedRecordset == DataRecordsetID && shape.linkedRow == DataRowID)
                {
                    ids.Add(shape.ID);
                }
            }
            ShapeIDs = ids.ToArray();
        }

        /// <summary>
        /// Deletes the page unless a QueryCancelPageDelete handler answers true.
        /// </summary>
        public void Delete(short fRenumberPages = 0)
        {
            if (Document.OnQueryCancelPageDelete(this))
            {
                return;
            }
            Document.Pages.list.Remove(this);
            Document.Saved = false;
            foreach (Window win in Application.Windows)
            {
                if (win.Page == this)
                {
                    win.Page = Document.Pages.list.Count > 0 ? Document.Pages.list[0] : null;
                }
            }
        }
    }

    public class Shapes : IEnumerable
    {
        internal readonly List<Shape> list = new List<Shape>();

        public short Count
        {
            get { return (short)list.Count; }
        }

        /// <summary>
        /// A shape by name; a missing one throws COMException.
        /// </summary>
        public Shape this[object NameOrIndex]
        {
            get
            {
                foreach (Shape shape in list)
                {
                    if (string.Equals(shape.Name, (string)NameOrIndex, StringComparison.OrdinalIgnoreCase))
                    {
                        return shape;
                    }
                }
                throw new COMException("Invalid shape identifier.");
            }
        }

        public Shape get_ItemFromID(int ID)
        {
            Shape shape = list.Find(s => s.ID == ID);
            if (shape == null)
            {
                throw new COMException("Invalid shape identifier.");
            }
            return shape;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    /// <summary>
    /// One glue: a 1-D shape's begin or end cell glued to a connection point of another shape.
    /// </summary>
    public class Connect
    {
        internal Connect(Cell fromCell, Cell toCell)
        {
            FromCell = fromCell;
            ToCell = toCell;
        }

        public Cell FromCell { get; private set; }
        public Cell ToCell { get; private set; }

        public Shape FromSheet
        {
            get { return FromCell.Shape; }
        }

        public Shape ToSheet
        {
            get { return ToCell.Shape; }
        }
    }

    public class Connects : IEnumerable
    {
        private readonly Connect[] list;

        internal Connects(List<Connect> connects)
        {
            list = connects.ToArray();
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
