// Stand-in for the Access Database Engine's Excel OLE DB provider (System.Data.OleDb over
// Microsoft.ACE.OLEDB.12.0), which Mono does not have: reads the workbook named by "Data Source="
// with ExcelDataReader and answers the SQL this program writes, first row = column names, values as text.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    internal sealed class OleDbException : Exception
    {
        public OleDbException(string message) : base(message)
        {
        }
    }

    internal static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    internal class OleDbConnection : IDisposable
    {
        private readonly string dataSource;
        private List<DataTable> sheets;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            dataSource = (string)builder["Data Source"];
        }

        /// <summary>Reads every sheet of the workbook, each as a table named "sheet$".</summary>
        public void Open()
        {
            if (!File.Exists(dataSource))
            {
                throw new OleDbException("Could not find file '" + dataSource + "'.");
            }
            sheets = new List<DataTable>();
            using (FileStream stream = File.Open(dataSource, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    DataTable table = new DataTable(reader.Name + "$");
                    table.Locale = CultureInfo.InvariantCulture;
                    bool header = true;
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        bool empty = true;
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            object value = reader.GetValue(i);
                            // Values are kept only as text; the real provider gives typed columns
                            // inferred from the data.
                            values[i] = value == null ? (object)DBNull.Value : Convert.ToString(value, CultureInfo.InvariantCulture);
                            empty &= value == null;
                        }
                        // The first row always gives the column names, and HDR=No in the
                        // connection string is ignored; the real provider then reads that row as
                        // data instead.
                        if (header)
                        {
                            for (int i = 0; i < values.Length; i++)
                            {
                                table.Columns.Add(values[i] == DBNull.Value ? "F" + (i + 1) : (string)values[i], typeof(string));
                            }
                            header = false;
                        }
                        else if (!empty)
                        {
                            table.Rows.Add(values);
                        }
                    }
                    sheets.Add(table);
                }
                while (reader.NextResult());
            }
        }

        public void Close()
        {
            sheets = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The schema and restrictions arguments are ignored and only TABLE_NAME is returned; the
        /// real provider adds columns such as TABLE_TYPE and filters by the restrictions.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            DataTable tables = new DataTable("Tables");
            tables.Columns.Add("TABLE_NAME", typeof(string));
            foreach (DataTable sheet in sheets)
            {
                tables.Rows.Add(sheet.TableName);
            }
            return tables;
        }

        internal DataTable GetSheet(string name)
        {
            DataTable sheet = sheets.Find(t => string.Equals(t.TableName, name, StringComparison.OrdinalIgnoreCase));
            if (sheet == null)
            {
                throw new OleDbException("The Microsoft Access database engine could not find the object '" + name + "'. Make sure the object exists and that you spell its name and the path name correctly.");
            }
            return sheet;
        }
    }

    internal class OleDbDataAdapter : IDisposable
    {
        private static readonly Regex Query = new Regex(@"^\s*SELECT\s+(?<list>.*?)\s+FROM\s+\[(?<sheet>[^\]]+)\]\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        // In a bracketed name "]]" stands for "]".
        private static readonly Regex Item = new Regex(@"(?:\[(?<column>(?:[^\]]|\]\])*)\]|'(?<text>[^']*)')(?:\s+as\s+\[(?<alias>[^\]]*)\])?", RegexOptions.IgnoreCase);
        private readonly string selectCommand;
        private readonly string connectionString;

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
        {
            selectCommand = selectCommandText;
            connectionString = selectConnectionString;
        }

        /// <summary>Runs "SELECT * FROM [s$]" or "SELECT [a] as [b], '' as [c] FROM [s$]" into the table.</summary>
        public int Fill(DataTable dataTable)
        {
            Match query = Query.Match(selectCommand);
            if (!query.Success)
            {
                throw new OleDbException("Syntax error in query '" + selectCommand + "'.");
            }
            DataTable sheet;
            using (OleDbConnection connection = new OleDbConnection(connectionString))
            {
                connection.Open();
                sheet = connection.GetSheet(query.Groups["sheet"].Value);
            }
            List<Match> items = new List<Match>();
            if (query.Groups["list"].Value.Trim() != "*")
            {
                foreach (Match item in Item.Matches(query.Groups["list"].Value))
                {
                    if (item.Groups["column"].Success && !sheet.Columns.Contains(Column(item)))
                    {
                        throw new OleDbException("No value given for one or more required parameters: no column [" + Column(item) + "] in '" + sheet.TableName + "'.");
                    }
                    items.Add(item);
                }
            }
            // When the table already has columns, rows are added by position; a real data adapter
            // matches result columns to the table's columns by name.
            if (dataTable.Columns.Count == 0)
            {
                if (items.Count == 0)
                {
                    foreach (DataColumn column in sheet.Columns)
                    {
                        dataTable.Columns.Add(column.ColumnName, typeof(string));
                    }
                }
                foreach (Match item in items)
                {
                    dataTable.Columns.Add(item.Groups["alias"].Success ? item.Groups["alias"].Value : Column(item), typeof(string));
                }
            }
            foreach (DataRow row in sheet.Rows)
            {
                object[] values = row.ItemArray;
                if (items.Count > 0)
                {
                    values = items.ConvertAll(item => item.Groups["column"].Success ? row[Column(item)] : item.Groups["text"].Value).ToArray();
                }
                dataTable.Rows.Add(values);
            }
            return sheet.Rows.Count;
        }

        private static string Column(Match item)
        {
            return item.Groups["column"].Value.Replace("]]", "]");
        }

        public void Dispose()
        {
        }
    }
}
