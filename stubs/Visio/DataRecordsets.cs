// Stand-in for Visio's DataRecordsets, DataRecordset, DataColumns and DataColumn objects
// (Microsoft.Office.Interop.Visio): a recordset is a table of text values read through OLE DB (the OleDb
// stand-in) or from ADO persisted XML, its rows numbered from 1, its rows linked to shapes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Office.Interop.Visio
{
    public class DataRecordsets : IEnumerable
    {
        internal readonly List<DataRecordset> list = new List<DataRecordset>();
        internal int nextID = 1;

        internal DataRecordsets(Document doc)
        {
            Document = doc;
        }

        public Document Document { get; private set; }

        public int Count
        {
            get { return list.Count; }
        }

        public DataRecordset get_ItemFromID(int ID)
        {
            DataRecordset recordset = list.Find(r => r.ID == ID);
            if (recordset == null)
            {
                throw new COMException("Invalid data recordset identifier.");
            }
            return recordset;
        }

        /// <summary>
        /// Runs the query over the connection string through OLE DB and keeps the rows.
        /// </summary>
        public DataRecordset Add(object ConnectionIDOrString, string CommandString, int AddOptions, string Name)
        {
            DataTable table = new DataTable();
            // ConnectionIDOrString is cast to string, so passing a data connection ID (an int)
            // throws InvalidCastException here, whereas Visio accepts either; AddOptions is
            // ignored and no DataRecordsetAdded event is raised.
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(CommandString, (string)ConnectionIDOrString))
            {
                adapter.Fill(table);
            }
            DataRecordset recordset = new DataRecordset(Document, nextID++, Name);
            recordset.Load(table, null);
            list.Add(recordset);
            return recordset;
        }

        /// <summary>
        /// Keeps the rows of an ADO persisted XML recordset.
        /// </summary>
        public DataRecordset AddFromXML(string XMLString, int AddOptions, string Name)
        {
            // AddOptions is ignored here, whereas Visio reads its flags, and no DataRecordsetAdded
            // event is raised.
            DataRecordset recordset = new DataRecordset(Document, nextID++, Name);
            recordset.RefreshUsingXML(XMLString);
            list.Add(recordset);
            return recordset;
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToArray().GetEnumerator();
        }
    }

    public class DataRecordset
    {
        internal const string RowIDColumn = "_Visio_RowID_";
        private const string SchemaNs = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
        private const string TypeNs = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
        private const string RowsetNs = "urn:schemas-microsoft-com:rowset";
        private const string RowNs = "#RowsetSchema";
        internal DataTable table;

        internal DataRecordset(Document doc, int id, string name)
        {
            Document = doc;
            ID = id;
            Name = name;
        }

        public Document Document { get; private set; }
        public int ID { get; private set; }
        /// <summary>
        /// This is read-only in this stub; in Visio a recordset's Name can be set.
        /// </summary>
        public string Name { get; }

        public DataColumns DataColumns
        {
            get { return new DataColumns(this); }
        }

        /// <summary>
        /// The IDs of the rows matching a filter in Visio's syntax ([col] Like 'x' AND ...); empty = all.
        /// </summary>
        public Array GetDataRowIDs(string CriteriaString)
        {
            DataRow[] rows = string.IsNullOrEmpty(CriteriaString) ? table.Select() : table.Select(CriteriaString);
            int[] ids = new int[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                ids[i] = (int)rows[i][0];
            }
            return ids;
        }

        /// <summary>
        /// A row's values; row 0 gives the column names.
        /// </summary>
        public Array GetRowData(int DataRowID)
        {
            DataRow row = DataRowID == 0 ? null : Row(DataRowID);
            object[] values = new object[table.Columns.Count - 1];
            for (int i = 1; i < table.Columns.Count; i++)
            {
                values[i - 1] = row == null ? table.Columns[i].ColumnName : row[i];
            }
            return values;
        }

        /// <summary>
        /// The rows as ADO persisted XML: c0 is the row ID, c1... the columns (rs:name = column name).
        /// </summary>
        public string DataAsXML
        {
            get
            {
                StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
                using (XmlWriter xml = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                {
                    xml.WriteStartElement("xml");
                    xml.WriteAttributeString("xmlns", "s", null, SchemaNs);
                    xml.WriteAttributeString("xmlns", "dt", null, TypeNs);
                    xml.WriteAttributeString("xmlns", "rs", null, RowsetNs);
                    xml.WriteAttributeString("xmlns", "z", null, RowNs);
                    xml.WriteStartElement("s", "Schema", SchemaNs);
                    xml.WriteAttributeString("id", "RowsetSchema");
                    xml.WriteStartElement("s", "ElementType", SchemaNs);
                    xml.WriteAttributeString("name", "row");
                    xml.WriteAttributeString("content", "eltOnly");
                    foreach (System.Data.DataColumn column in table.Columns)
                    {
                        xml.WriteStartElement("s", "AttributeType", SchemaNs);
                        xml.WriteAttributeString("name", "c" + column.Ordinal);
                        xml.WriteAttributeString("rs", "name", RowsetNs, column.ColumnName);
                        xml.WriteAttributeString("rs", "number", RowsetNs, (column.Ordinal + 1).ToString(CultureInfo.InvariantCulture));
                        xml.WriteStartElement("s", "datatype", SchemaNs);
                        xml.WriteAttributeString("dt", "type", TypeNs, column.Ordinal == 0 ? "int" : "string");
                        xml.WriteEndElement();
                        xml.WriteEndElement();
                    }
                    xml.WriteStartElement("s", "extends", SchemaNs);
                    xml.WriteAttributeString("type", "rs:rowbase");
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteStartElement("rs", "data", RowsetNs);
                    foreach (DataRow row in table.Rows)
                    {
                        xml.WriteStartElement("z", "row", RowNs);
                        foreach (System.Data.DataColumn column in table.Columns)
                        {
                            xml.WriteAttributeString("c" + column.Ordinal, Convert.ToString(row[column], CultureInfo.InvariantCulture));
                        }
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Replaces the rows with those of an ADO persisted XML recordset (rows keep the ID given in a
        /// _Visio_RowID_ column, else are numbered from 1) and refreshes the linked shapes' Prop cells.
        /// </summary>
        public void RefreshUsingXML(string NewDataAsXML)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(NewDataAsXML);
            XmlNamespaceManager ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("s", SchemaNs);
            ns.AddNamespace("rs", RowsetNs);
            ns.AddNamespace("z", RowNs);
            DataTable newTable = new DataTable();
            List<string> attributes = new List<string>();
            string idAttribute = null;
            foreach (XmlElement type in xml.SelectNodes("//s:Schema/s:ElementType/s:AttributeType", ns))
            {
                string name = type.HasAttribute("name", RowsetNs) ? type.GetAttribute("name", RowsetNs) : type.GetAttribute("name");
                if (name == RowIDColumn)
                {
                    idAttribute = type.GetAttribute("name");
                    continue;
                }
                newTable.Columns.Add(name, typeof(string));
                attributes.Add(type.GetAttribute("name"));
            }
            List<int> ids = new List<int>();
            foreach (XmlElement rowNode in xml.SelectNodes("//rs:data/z:row", ns))
            {
                DataRow row = newTable.NewRow();
                for (int i = 0; i < attributes.Count; i++)
                {
                    row[i] = rowNode.GetAttribute(attributes[i]);
                }
                newTable.Rows.Add(row);
                ids.Add(idAttribute == null ? ids.Count + 1 : int.Parse(rowNode.GetAttribute(idAttribute), CultureInfo.InvariantCulture));
            }
            Load(newTable, ids);
        }

        /// <summary>
        /// Deletes the recordset after raising BeforeDataRecordsetDelete; linked shapes keep their values.
        /// </summary>
        public void Delete()
        {
            Document.OnBeforeDataRecordsetDelete(this);
            Document.DataRecordsets.list.Remove(this);
            foreach (Shape shape in LinkedShapes())
            {
                shape.linkedRecordset = 0;
            }
        }

        /// <summary>
        /// Takes a table's rows as text with their IDs (null: numbered from 1) and refreshes linked shapes.
        /// </summary>
        internal void Load(DataTable source, List<int> ids)
        {
            DataTable newTable = new DataTable();
            newTable.Columns.Add(RowIDColumn, typeof(int));
            foreach (System.Data.DataColumn column in source.Columns)
            {
                newTable.Columns.Add(column.ColumnName, typeof(string));
            }
            for (int i = 0; i < source.Rows.Count; i++)
            {
                DataRow row = newTable.NewRow();
                row[0] = ids == null ? i + 1 : ids[i];
                for (int c = 0; c < source.Columns.Count; c++)
                {
                    row[c + 1] = Convert.ToString(source.Rows[i][c], CultureInfo.InvariantCulture);
                }
                newTable.Rows.Add(row);
            }
            table = newTable;
            foreach (Shape shape in LinkedShapes())
            {
                DataRow row = Array.Find(table.Select(), r => (int)r[0] == shape.linkedRow);
                if (row != null)
                {
                    Page.Link(shape, row);
                }
            }
        }

        internal DataRow Row(int id)
        {
            DataRow row = Array.Find(table.Select(), r => (int)r[0] == id);
            if (row == null)
            {
                throw new COMException("Invalid data row identifier.");
            }
            return row;
        }

        private List<Shape> LinkedShapes()
        {
            List<Shape> shapes = new List<Shape>();
            foreach (Page page in Document.Pages.list)
            {
                shapes.AddRange(page.Shapes.list.FindAll(s => s.linkedRecordset == ID));
            }
            return shapes;
        }
    }

    public class DataColumns
    {
        private readonly List<DataColumn> list = new List<DataColumn>();

        internal DataColumns(DataRecordset recordset)
        {
            for (int i = 1; i < recordset.table.Columns.Count; i++)
            {
                list.Add(new DataColumn(recordset.table.Columns[i].ColumnName));
            }
        }

        /// <summary>
        /// A column by name; a missing one throws COMException.
        /// </summary>
        public DataColumn this[object NameOrIndex]
        {
            get
            {
                foreach (DataColumn column in list)
                {
                    // NameOrIndex is cast to string, so an integer index throws
                    // InvalidCastException here, unlike Visio, which also takes a column index.
                    if (string.Equals(column.Name, (string)NameOrIndex, StringComparison.OrdinalIgnoreCase))
                    {
                        return column;
                    }
                }
                throw new COMException("Invalid data column identifier.");
            }
        }
    }

    public class DataColumn
    {
        internal DataColumn(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
