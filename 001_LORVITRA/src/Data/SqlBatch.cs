/*
 * Holds an ordered list of SQL statements that can be built from a string, stream, file or
 * embedded resource, written back out as text, and run against an open database connection. Every
 * loading path ends in FromString, which creates an empty instance and lets SqlBatchParser fill
 * its Statements collection. Execution sends each statement as its own command inside a single
 * transaction. The overloads without a transaction open a serializable one and commit or roll back
 * themselves. The overloads that take a transaction leave that decision to the caller.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Text;
using LORVITRA.Text;

namespace LORVITRA.Data {
    public class SqlBatch {
        #region Private fields
        /// <summary>
        /// Used by the parameterless constructor and by every factory overload that takes no
        /// delimiter.
        /// </summary>
        public const string DefaultDelimiter = "GO";
        /// <summary>
        /// Filled by the parser after construction and exposed as-is through Statements, so outside
        /// edits change what Save, ToString and the Execute methods see.
        /// </summary>
        private StringCollection _Statements;
        /// <summary>
        /// Kept trimmed and used as the default separator by Save and ToString.
        /// </summary>
        private string _Delimiter;
        private SqlBatchOptions _Options;
        #endregion
        #region Construction
        public SqlBatch() : this(DefaultDelimiter) {
        }
        public SqlBatch(string delimiter) : this(delimiter, SqlBatchOptions.Default) {
        }
        /// <summary>
        /// The check runs on the trimmed value, so a delimiter of only spaces throws here even
        /// though the factory methods, which check only Length, let it through; " GO " is stored as
        /// "GO".
        /// </summary>
        public SqlBatch(string delimiter, SqlBatchOptions options) {
            if(delimiter == null || delimiter.Trim().Length == 0)
                throw new ArgumentNullException("delimiter");
            _Statements = new StringCollection();
            _Delimiter = delimiter.Trim();
            _Options = options;
        }
        #endregion
        #region Public properties
        /// <summary>
        /// Returns the live collection rather than a copy.
        /// </summary>
        public StringCollection Statements {
            get { return _Statements; }
        }
        public string Delimiter {
            get { return _Delimiter; }
        }
        public SqlBatchOptions Options {
            get { return _Options; }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Writes the delimiter between statements but not after the last one. Statements "A" and
        /// "B" with "GO" give A, newline, GO, newline, newline, B, newline. An empty collection
        /// gives an empty string.
        /// </summary>
        private string GetAsString(string delimiter) {
            Debug.Assert(delimiter != null && delimiter.Length > 0);
            StringBuilder result = new StringBuilder();
            bool isFirst = true;
            foreach(string statement in this.Statements) {
                if(!isFirst) {
                    // Write delimiter that was for previous statement
                    result.Append(delimiter).Append(Environment.NewLine).Append(Environment.NewLine);
                }
                // Write statement, replacing all EOL chars with the standard newline
                foreach(string line in StringHelper.SplitLines(statement)) {
                    result.Append(line).Append(Environment.NewLine);
                }
                isFirst = false;
            }
            return result.ToString();
        }
        /// <summary>
        /// The public Execute overloads check these conditions before calling, and the asserts
        /// restate them. Tables from all statements are gathered in statement order. If a statement
        /// throws, the exception propagates and the statements already run stay inside the caller's
        /// transaction.
        /// </summary>
        private DataTable[] InternalExecute(string methodName, IDbConnection connection, IDbTransaction transaction, bool returnTables) {
            Debug.Assert(methodName != null && methodName.Length > 0);
            Debug.Assert(connection != null);
            Debug.Assert(transaction != null);
            Debug.Assert(connection.State == ConnectionState.Open);
            Debug.Assert(transaction.Connection == connection);
            System.Collections.ArrayList tables = new System.Collections.ArrayList();
            foreach(string statement in _Statements) {
                // A new command is made and disposed for each statement, and each is bound to the
                // same transaction.
                using(IDbCommand command = connection.CreateCommand()) {
                    command.Transaction = transaction;
                    command.CommandText = statement;
                    if(returnTables) {
                        using(IDataReader reader = command.ExecuteReader()) {
                            Debug.Assert(reader != null);
                            // The reader starts on its first result set, so that set is handled
                            // before NextResult moves on to the next.
                            do {
                                System.Data.DataTable schemaTable = reader.GetSchemaTable();
                                // Result sets without columns, such as those from plain updates,
                                // are skipped, so the number of tables can be smaller than the
                                // number of statements.
                                if(schemaTable != null && schemaTable.Rows.Count > 0) {
                                    tables.Add(DataUtils.DataReaderToDataTable(reader));
                                }
                            } while(reader.NextResult());
                        }
                    }
                    else {
                        command.ExecuteNonQuery();
                    }
                }
            }
            // When nothing produced a table this is an empty array, not null, which the callers
            // assert.
            DataTable[] result = new DataTable[tables.Count];
            tables.CopyTo(result);
            return result;
        }
        #endregion
        #region Static methods
        public static SqlBatch FromStream(Stream stream) { return SqlBatch.FromStream(stream, DefaultDelimiter, SqlBatchOptions.Default); }
        public static SqlBatch FromStream(Stream stream, string delimiter) { return SqlBatch.FromStream(stream, delimiter, SqlBatchOptions.Default); }
        /// <summary>
        /// Disposing the StreamReader also closes the caller's stream. Its encoding is detected
        /// from a byte order mark and otherwise taken as UTF-8.
        /// </summary>
        public static SqlBatch FromStream(Stream stream, string delimiter, SqlBatchOptions options) {
            if(stream == null)
                throw new ArgumentNullException("stream");
            if(delimiter == null || delimiter.Length == 0)
                throw new ArgumentNullException("delimiter");
            string batchText;
            using(StreamReader reader = new StreamReader(stream))
                batchText = reader.ReadToEnd();
            return SqlBatch.FromString(batchText, delimiter, options);
        }
        public static SqlBatch FromResource(Type type, string resource) { return SqlBatch.FromResource(type, resource, DefaultDelimiter, SqlBatchOptions.Default); }
        public static SqlBatch FromResource(Type type, string resource, string delimiter) { return SqlBatch.FromResource(type, resource, delimiter, SqlBatchOptions.Default); }
        /// <summary>
        /// The resource name is scoped by the namespace of type, so a type in namespace N with
        /// resource "x.sql" looks for "N.x.sql".
        /// </summary>
        public static SqlBatch FromResource(Type type, string resource, string delimiter, SqlBatchOptions options) {
            if(type == null)
                throw new ArgumentNullException("type");
            if(resource == null || resource.Length == 0)
                throw new ArgumentNullException("resource");
            if(delimiter == null || delimiter.Length == 0)
                throw new ArgumentNullException("delimiter");
            using(Stream batchTextStream = type.Module.Assembly.GetManifestResourceStream(type, resource)) {
                // A missing resource yields null rather than an exception, so the error message is
                // built from this class's own resource table.
                if(batchTextStream == null) {
                    ResourceManager resources = new ResourceManager(typeof(SqlBatch));
                    string fmt = resources.GetString("ResourceNotFound");
                    throw new ArgumentException(string.Format(fmt, type, resource));
                }
                return SqlBatch.FromStream(batchTextStream, delimiter, options);
            }
        }
        public static SqlBatch FromString(string batchText) { return SqlBatch.FromString(batchText, DefaultDelimiter, SqlBatchOptions.Default); }
        public static SqlBatch FromString(string batchText, string delimiter) { return SqlBatch.FromString(batchText, delimiter, SqlBatchOptions.Default); }
        /// <summary>
        /// Empty text is rejected before the parser runs; the delimiter is trimmed by the
        /// constructor.
        /// </summary>
        public static SqlBatch FromString(string batchText, string delimiter, SqlBatchOptions options) {
            if(batchText == null || batchText.Length == 0)
                throw new ArgumentNullException("batchText");
            if(delimiter == null || delimiter.Length == 0)
                throw new ArgumentNullException("delimiter");
            SqlBatch result = new SqlBatch(delimiter, options);
            SqlBatchParser.Parse(result, batchText);
            return result;
        }
        public static SqlBatch FromFile(string filename) { return SqlBatch.FromFile(filename, DefaultDelimiter, SqlBatchOptions.Default); }
        public static SqlBatch FromFile(string filename, string delimiter) { return SqlBatch.FromFile(filename, delimiter, SqlBatchOptions.Default); }
        /// <summary>
        /// FileMode.Open throws if the file does not exist; FileShare.Read lets other readers open
        /// it while it is loaded.
        /// </summary>
        public static SqlBatch FromFile(string filename, string delimiter, SqlBatchOptions options) {
            if(filename == null || filename.Length == 0)
                throw new ArgumentNullException("filename");
            if(delimiter == null || delimiter.Length == 0)
                throw new ArgumentNullException("delimiter");
            using(FileStream reader = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                return SqlBatch.FromStream(reader, delimiter, options);
        }
        #endregion
        #region Public methods
        public void Save(string filename) { Save(filename, this.Delimiter); }
        /// <summary>
        /// FileMode.Create replaces any existing file. The delimiter passed here is used only for
        /// this output and does not change the stored one.
        /// </summary>
        public void Save(string filename, string delimiter) {
            if(filename == null || filename.Length == 0)
                throw new ArgumentNullException("filename");
            if(delimiter == null || delimiter.Length == 0)
                throw new ArgumentNullException("delimiter");
            using(FileStream writer = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                Save(writer, delimiter);
        }
        public void Save(Stream stream) { Save(stream, this.Delimiter); }
        /// <summary>
        /// Disposing the StreamWriter flushes and closes the caller's stream; the text is written
        /// as UTF-8.
        /// </summary>
        public void Save(Stream stream, string delimiter) {
            if(stream == null)
                throw new ArgumentNullException("stream");
            if(delimiter == null || delimiter.Length == 0)
                throw new ArgumentNullException("delimiter");
            using(StreamWriter writer = new StreamWriter(stream))
                writer.Write(GetAsString(delimiter));
        }
        /// <summary>
        /// Produces the same text that Save writes with the stored delimiter.
        /// </summary>
        public override string ToString() { return GetAsString(this.Delimiter); }
        public void ExecuteNoQueries(IDbConnection connection) {
            if(connection == null)
                throw new ArgumentNullException("connection");
            if(connection.State != ConnectionState.Open) {
                ResourceManager resources = new ResourceManager(typeof(SqlBatch));
                string fmt = resources.GetString("ConnectionNotOpen");
                throw new InvalidOperationException(string.Format(fmt, "ExecuteNoQueries", connection.State));
            }
            // Serializable isolation is used for the whole batch, and the transaction is disposed
            // when the block ends.
            using(IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.Serializable)) {
                try {
                    ExecuteNoQueries(connection, transaction);
                    transaction.Commit();
                }
                catch(Exception) {
                    // Rollback comes before the rethrow so no statement from a failed batch stays
                    // applied; a bare throw keeps the original stack trace.
                    transaction.Rollback();
                    throw;
                }
            }
        }
        public DataTable[] ExecuteQueries(IDbConnection connection) {
            if(connection == null)
                throw new ArgumentNullException("connection");
            if(connection.State != ConnectionState.Open) {
                ResourceManager resources = new ResourceManager(typeof(SqlBatch));
                string fmt = resources.GetString("ConnectionNotOpen");
                throw new InvalidOperationException(string.Format(fmt, "ExecuteQueries", connection.State));
            }
            // Tables are fully read into memory before Commit, so they stay usable after the
            // transaction ends.
            using(IDbTransaction transaction = connection.BeginTransaction(IsolationLevel.Serializable)) {
                try {
                    DataTable[] tables = ExecuteQueries(connection, transaction);
                    Debug.Assert(tables != null);
                    transaction.Commit();
                    return tables;
                }
                catch(Exception) {
                    transaction.Rollback();
                    throw;
                }
            }
        }
        /// <summary>
        /// The caller owns the transaction, so nothing is committed or rolled back here, even on
        /// failure.
        /// </summary>
        public void ExecuteNoQueries(IDbConnection connection, IDbTransaction transaction) {
            if(connection == null)
                throw new ArgumentNullException("connection");
            if(transaction == null)
                throw new ArgumentNullException("transaction");
            if(connection.State != ConnectionState.Open) {
                ResourceManager resources = new ResourceManager(typeof(SqlBatch));
                string fmt = resources.GetString("ConnectionNotOpen");
                throw new InvalidOperationException(string.Format(fmt, "ExecuteNoQueries", connection.State));
            }
            // The comparison is by reference, so a transaction must report exactly this connection
            // object.
            if(transaction.Connection != connection)
                throw new ArgumentException(new ResourceManager(typeof(SqlBatch)).GetString("TransactionNotFromConnection"));
            InternalExecute("ExecuteNoQueries", connection, transaction, false);
        }
        /// <summary>
        /// Same checks as ExecuteNoQueries, but each result set with columns comes back as a table,
        /// in order, inside the caller's transaction.
        /// </summary>
        public DataTable[] ExecuteQueries(IDbConnection connection, IDbTransaction transaction) {
            if(connection == null)
                throw new ArgumentNullException("connection");
            if(transaction == null)
                throw new ArgumentNullException("transaction");
            if(connection.State != ConnectionState.Open) {
                ResourceManager resources = new ResourceManager(typeof(SqlBatch));
                string fmt = resources.GetString("ConnectionNotOpen");
                throw new InvalidOperationException(string.Format(fmt, "ExecuteQueries", connection.State));
            }
            if(transaction.Connection != connection)
                throw new ArgumentException(new ResourceManager(typeof(SqlBatch)).GetString("TransactionNotFromConnection"));
            DataTable[] tables = InternalExecute("ExecuteQueries", connection, transaction, true);
            Debug.Assert(tables != null);
            return tables;
        }
        #endregion
    }
}
