// Stand-in for Visio's file format: reads and writes a small subset of Visio's XML format (VDX) for
// drawings (.vdx), templates (.vtx) and stencils (.vsx). A cell is an element holding its formula: text
// that is a number, Unit='STR' for a string literal (text without quotes), else the formula in F. A
// document names the stencils it opens in <Windows><Window WindowType='Stencil' Document='file'/>
// (relative to the file's folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Microsoft.Office.Interop.Visio
{
    /// <summary>
    /// Maps a Document's template, document sheet, masters, pages with their shapes and
    /// connections, data recordsets with the shape links to their rows, and its stencil list to and
    /// from VDX XML. Each sheet's cells go through WriteSheet/ReadSheet and WriteCell/ReadCell.
    /// Read appends to the collections of the Document it is given and raises its next page, shape
    /// and recordset IDs past those read. It handles the parts in file order, so shapes find their
    /// masters, and recordset rows find their pages and shapes, only when those parts come first,
    /// as Write emits them.
    /// </summary>
    internal static class VdxFile
    {
        private const string Ns = "http://schemas.microsoft.com/visio/2003/core";
        private static readonly string[] RowElements = { "User", "Prop", "Act", "Connection" };
        private static readonly short[] RowSections =
        {
            (short)VisSectionIndices.visSectionUser, (short)VisSectionIndices.visSectionProp,
            (short)VisSectionIndices.visSectionAction, (short)VisSectionIndices.visSectionConnectionPts
        };

        internal static void Write(Document doc, string path)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement root = Add(xml, "VisioDocument");
            Add(Add(root, "DocumentProperties"), "Template").InnerText = doc.Template;
            WriteSheet(Add(root, "DocumentSheet"), doc.DocumentSheet);
            XmlElement masters = Add(root, "Masters");
            foreach (Master master in doc.Masters.list)
            {
                XmlElement masterElement = Add(masters, "Master");
                masterElement.SetAttribute("ID", master.ID.ToString(CultureInfo.InvariantCulture));
                masterElement.SetAttribute("NameU", master.NameU);
                WriteShape(Add(Add(masterElement, "Shapes"), "Shape"), master.shape);
            }
            XmlElement pages = Add(root, "Pages");
            foreach (Page page in doc.Pages.list)
            {
                XmlElement pageElement = Add(pages, "Page");
                pageElement.SetAttribute("ID", page.ID.ToString(CultureInfo.InvariantCulture));
                pageElement.SetAttribute("NameU", page.Name);
                WriteSheet(Add(pageElement, "PageSheet"), page.PageSheet);
                XmlElement shapes = Add(pageElement, "Shapes");
                foreach (Shape shape in page.Shapes.list)
                {
                    WriteShape(Add(shapes, "Shape"), shape);
                }
                XmlElement connects = Add(pageElement, "Connects");
                foreach (Connect connect in page.connects)
                {
                    XmlElement connectElement = Add(connects, "Connect");
                    connectElement.SetAttribute("FromSheet", connect.FromSheet.ID.ToString(CultureInfo.InvariantCulture));
                    connectElement.SetAttribute("FromCell", connect.FromCell.Name);
                    connectElement.SetAttribute("ToSheet", connect.ToSheet.ID.ToString(CultureInfo.InvariantCulture));
                    connectElement.SetAttribute("ToCell", connect.ToCell.Name);
                }
            }
            XmlElement recordsets = Add(root, "DataRecordSets");
            foreach (DataRecordset recordset in doc.DataRecordsets.list)
            {
                XmlElement recordsetElement = Add(recordsets, "DataRecordSet");
                recordsetElement.SetAttribute("ID", recordset.ID.ToString(CultureInfo.InvariantCulture));
                recordsetElement.SetAttribute("Name", recordset.Name);
                Add(recordsetElement, "ADOData").InnerText = recordset.DataAsXML;
                foreach (Page page in doc.Pages.list)
                {
                    foreach (Shape shape in page.Shapes.list.FindAll(s => s.linkedRecordset == recordset.ID))
                    {
                        XmlElement rowMap = Add(recordsetElement, "RowMap");
                        rowMap.SetAttribute("RowID", shape.linkedRow.ToString(CultureInfo.InvariantCulture));
                        rowMap.SetAttribute("PageID", page.ID.ToString(CultureInfo.InvariantCulture));
                        rowMap.SetAttribute("ShapeID", shape.ID.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            XmlElement windows = Add(root, "Windows");
            foreach (string stencil in doc.stencils)
            {
                XmlElement window = Add(windows, "Window");
                window.SetAttribute("WindowType", "Stencil");
                window.SetAttribute("Document", stencil);
            }
            xml.Save(path);
        }

        internal static void Read(Document doc, string path)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(path);
            foreach (XmlElement part in Children(xml.DocumentElement, null))
            {
                switch (part.LocalName)
                {
                    case "DocumentProperties":
                        doc.Template = part.InnerText;
                        break;
                    case "DocumentSheet":
                        ReadSheet(part, doc.DocumentSheet);
                        break;
                    case "Masters":
                        foreach (XmlElement masterElement in Children(part, "Master"))
                        {
                            XmlElement shapeElement = Children(Children(masterElement, "Shapes")[0], "Shape")[0];
                            doc.Masters.list.Add(new Master(doc, Id(masterElement, "ID"), masterElement.GetAttribute("NameU"), ReadShape(shapeElement, doc, null)));
                        }
                        break;
                    case "Pages":
                        foreach (XmlElement pageElement in Children(part, "Page"))
                        {
                            ReadPage(pageElement, doc);
                        }
                        break;
                    case "DataRecordSets":
                        foreach (XmlElement recordsetElement in Children(part, "DataRecordSet"))
                        {
                            ReadRecordset(recordsetElement, doc);
                        }
                        break;
                    case "Windows":
                        foreach (XmlElement window in Children(part, "Window"))
                        {
                            if (window.GetAttribute("WindowType") == "Stencil")
                            {
                                doc.stencils.Add(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), window.GetAttribute("Document"))));
                            }
                        }
                        break;
                }
            }
        }

        private static void ReadPage(XmlElement pageElement, Document doc)
        {
            Page page = new Page(doc, Id(pageElement, "ID"));
            page.Name = pageElement.GetAttribute("NameU");
            doc.nextPageID = Math.Max(doc.nextPageID, page.ID + 1);
            doc.Pages.list.Add(page);
            foreach (XmlElement part in Children(pageElement, null))
            {
                if (part.LocalName == "PageSheet")
                {
                    ReadSheet(part, page.PageSheet);
                }
                else if (part.LocalName == "Shapes")
                {
                    foreach (XmlElement shapeElement in Children(part, "Shape"))
                    {
                        Shape shape = ReadShape(shapeElement, doc, page);
                        shape.ID = Id(shapeElement, "ID");
                        shape.Name = shapeElement.GetAttribute("NameU");
                        if (shapeElement.HasAttribute("Master"))
                        {
                            shape.Master = doc.Masters.list.Find(m => m.ID == Id(shapeElement, "Master"));
                        }
                        page.nextShapeID = Math.Max(page.nextShapeID, shape.ID + 1);
                        page.Shapes.list.Add(shape);
                    }
                }
                else if (part.LocalName == "Connects")
                {
                    foreach (XmlElement connect in Children(part, "Connect"))
                    {
                        Cell from = page.Shapes.get_ItemFromID(Id(connect, "FromSheet")).get_CellsU(connect.GetAttribute("FromCell"));
                        Cell to = page.Shapes.get_ItemFromID(Id(connect, "ToSheet")).get_CellsU(connect.GetAttribute("ToCell"));
                        page.connects.Add(new Connect(from, to));
                    }
                }
            }
        }

        private static void ReadRecordset(XmlElement recordsetElement, Document doc)
        {
            DataRecordset recordset = new DataRecordset(doc, Id(recordsetElement, "ID"), recordsetElement.GetAttribute("Name"));
            recordset.RefreshUsingXML(Children(recordsetElement, "ADOData")[0].InnerText);
            doc.DataRecordsets.list.Add(recordset);
            doc.DataRecordsets.nextID = Math.Max(doc.DataRecordsets.nextID, recordset.ID + 1);
            foreach (XmlElement rowMap in Children(recordsetElement, "RowMap"))
            {
                Page page = doc.Pages.list.Find(p => p.ID == Id(rowMap, "PageID"));
                Shape shape = page.Shapes.get_ItemFromID(Id(rowMap, "ShapeID"));
                shape.linkedRecordset = recordset.ID;
                shape.linkedRow = Id(rowMap, "RowID");
            }
        }

        private static void WriteShape(XmlElement element, Shape shape)
        {
            element.SetAttribute("ID", shape.ID.ToString(CultureInfo.InvariantCulture));
            if (shape.Name != null)
            {
                element.SetAttribute("NameU", shape.Name);
            }
            if (shape.Master != null)
            {
                element.SetAttribute("Master", shape.Master.ID.ToString(CultureInfo.InvariantCulture));
            }
            foreach (string style in new[] { "LineStyle", "FillStyle", "TextStyle" })
            {
                string value = style == "LineStyle" ? shape.LineStyle : style == "FillStyle" ? shape.FillStyle : shape.TextStyle;
                if (value != null)
                {
                    element.SetAttribute(style, value);
                }
            }
            WriteSheet(element, shape);
            if (shape.Text.Length > 0)
            {
                Add(element, "Text").InnerText = shape.Text;
            }
        }

        private static Shape ReadShape(XmlElement element, Document doc, Page page)
        {
            Shape shape = new Shape(doc, page);
            shape.AddShapeCells(Children(element, "XForm1D").Count > 0);
            shape.LineStyle = element.HasAttribute("LineStyle") ? element.GetAttribute("LineStyle") : null;
            shape.FillStyle = element.HasAttribute("FillStyle") ? element.GetAttribute("FillStyle") : null;
            shape.TextStyle = element.HasAttribute("TextStyle") ? element.GetAttribute("TextStyle") : null;
            ReadSheet(element, shape);
            return shape;
        }

        /// <summary>
        /// Writes the cells: XForm, XForm1D, Line, Fill, Char (row 0), PageProps and Misc groups, then the
        /// User, Prop, Act and Connection rows (named rows by NameU, others by IX).
        /// </summary>
        private static void WriteSheet(XmlElement element, Shape shape)
        {
            foreach (Cell cell in shape.cells)
            {
                string group = Group(cell.Name);
                XmlElement groupElement = Children(element, group).Count > 0 ? Children(element, group)[0] : Add(element, group);
                if (group == "Char")
                {
                    // Only Char row 0 is kept here; in Visio the Character section can hold
                    // several rows, one per formatting run of the shape's text.
                    groupElement.SetAttribute("IX", "0");
                }
                WriteCell(groupElement, group == "Char" ? cell.Name.Substring("Char.".Length) : cell.Name, cell.formula);
            }
            foreach (Row row in shape.rows)
            {
                XmlElement rowElement = Add(element, RowElements[Array.IndexOf(RowSections, row.Section)]);
                if (row.Name != null)
                {
                    rowElement.SetAttribute("NameU", row.Name);
                }
                else
                {
                    rowElement.SetAttribute("IX", shape.rows.FindAll(r => r.Section == row.Section).IndexOf(row).ToString(CultureInfo.InvariantCulture));
                }
                foreach (Cell cell in row.Cells)
                {
                    if (cell.formula.Length > 0)
                    {
                        WriteCell(rowElement, cell.column, cell.formula);
                    }
                }
            }
        }

        private static void ReadSheet(XmlElement element, Shape shape)
        {
            foreach (XmlElement part in Children(element, null))
            {
                int rowKind = Array.IndexOf(RowElements, part.LocalName);
                if (part.LocalName == "Text")
                {
                    shape.Text = part.InnerText;
                }
                else if (rowKind >= 0)
                {
                    Row row = shape.NewRow(RowSections[rowKind], part.HasAttribute("NameU") ? part.GetAttribute("NameU") : null);
                    foreach (XmlElement cell in Children(part, null))
                    {
                        row.Cell(cell.LocalName).formula = ReadCell(cell);
                    }
                }
                else
                {
                    foreach (XmlElement cell in Children(part, null))
                    {
                        shape.SetCell(part.LocalName == "Char" ? "Char." + cell.LocalName : cell.LocalName, ReadCell(cell));
                    }
                }
            }
        }

        private static void WriteCell(XmlElement parent, string name, string formula)
        {
            XmlElement cell = Add(parent, name);
            double number;
            if (Regex.IsMatch(formula, "^\"([^\"]|\"\")*\"$"))
            {
                cell.SetAttribute("Unit", "STR");
                cell.InnerText = Shape.Unquote(formula);
            }
            else if (double.TryParse(formula, NumberStyles.Float, CultureInfo.InvariantCulture, out number) || formula.Length == 0)
            {
                cell.InnerText = formula;
            }
            else
            {
                // A formula cell gets only its F attribute here, with no element text. A VDX file
                // saved by Visio stores the cell's computed value as the element text alongside F.
                cell.SetAttribute("F", formula);
            }
        }

        private static string ReadCell(XmlElement cell)
        {
            if (cell.HasAttribute("F"))
            {
                return cell.GetAttribute("F");
            }
            return cell.GetAttribute("Unit") == "STR" ? Shape.Quote(cell.InnerText) : cell.InnerText;
        }

        private static string Group(string cellName)
        {
            if (Array.IndexOf(new[] { "PinX", "PinY", "Width", "Height", "LocPinX", "LocPinY", "Angle" }, cellName) >= 0)
            {
                return "XForm";
            }
            if (Regex.IsMatch(cellName, "^(Begin|End)[XY]$"))
            {
                return "XForm1D";
            }
            if (cellName.StartsWith("Char.", StringComparison.Ordinal))
            {
                return "Char";
            }
            if (cellName.StartsWith("Line", StringComparison.Ordinal) || cellName.StartsWith("Fill", StringComparison.Ordinal))
            {
                return cellName.Substring(0, 4);
            }
            return cellName.StartsWith("Page", StringComparison.Ordinal) ? "PageProps" : "Misc";
        }

        private static int Id(XmlElement element, string attribute)
        {
            return int.Parse(element.GetAttribute(attribute), CultureInfo.InvariantCulture);
        }

        private static List<XmlElement> Children(XmlNode parent, string localName)
        {
            List<XmlElement> children = new List<XmlElement>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement && (localName == null || node.LocalName == localName))
                {
                    children.Add((XmlElement)node);
                }
            }
            return children;
        }

        private static XmlElement Add(XmlNode parent, string name)
        {
            XmlDocument xml = parent as XmlDocument ?? parent.OwnerDocument;
            return (XmlElement)parent.AppendChild(xml.CreateElement(name, Ns));
        }
    }
}
