using System;
using System.Data;

namespace LORVITRA.Data {
    /// <summary>
    /// Helpers for ADO.NET data.
    /// </summary>
    public sealed class DataUtils {
        private DataUtils() {
        }
        /// <summary>
        /// Reads the reader's current result set into a DataTable: a column for each field, with its
        /// name and type, and a row for each record. The reader stays on that result set.
        /// </summary>
        public static DataTable DataReaderToDataTable(IDataReader reader) {
            if(reader == null)
                throw new ArgumentNullException("reader");
            DataTable table = new DataTable();
            for(int i = 0; i < reader.FieldCount; i++) {
                string name = reader.GetName(i);
                // Two fields of one name (or none) still get a column each
                if(name == null || name.Length == 0 || table.Columns.Contains(name))
                    name = "Column" + (i + 1);
                table.Columns.Add(name, reader.GetFieldType(i));
            }
            object[] values = new object[reader.FieldCount];
            while(reader.Read()) {
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
