/*
 * Tests for SqlBatch, which splits a script into statements on delimiter lines and runs them on an
 * open connection against an in-memory SQLite database. Queries come back as one DataTable per
 * statement that returns rows, and a failing statement undoes the whole batch. The connection's
 * state, the transaction's owner, resource names and the script text are all checked.
 */
using System;
using System.Data;
using LORVITRA.Data;
using Mono.Data.Sqlite;
using Xunit;

namespace LORVITRA.Tests
{
	public class SqlBatchTests
	{
		/// <summary>
		/// "go" and "  GO  " also split, in any case and with \r\n or \n; the empty part between
		/// two GO lines is dropped and the last statement needs none, so there are four statements,
		/// the two INSERTs joined by ";" counting as one.
		/// </summary>
		const string Script =
			"CREATE TABLE fruit (id INTEGER PRIMARY KEY, name TEXT)\r\ngo\n" +
			"INSERT INTO fruit (id, name) VALUES (1, 'apple');\nINSERT INTO fruit (id, name) VALUES (2, 'pear')\n  GO  \n" +
			"SELECT name FROM fruit ORDER BY id\nGO\n\nGO\n" +
			"SELECT COUNT(*) AS n FROM fruit\n";

		static SqliteConnection Open()
		{
			// Each ":memory:" connection opens its own empty database, so every test starts from
			// nothing.
			SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
			connection.Open();
			return connection;
		}

		[Fact]
		public void ScriptRunsAsOneBatchAndReturnsItsTables()
		{
			SqlBatch batch = SqlBatch.FromString(Script);
			Assert.Equal(4, batch.Statements.Count);
			using (SqliteConnection connection = Open())
			{
				// Only the two SELECT statements give tables; CREATE and INSERT give none.
				DataTable[] tables = batch.ExecuteQueries(connection);
				Assert.Equal(2, tables.Length);
				Assert.Equal("name", tables[0].Columns[0].ColumnName);
				Assert.Equal(new object[] { "apple", "pear" }, new object[] { tables[0].Rows[0][0], tables[0].Rows[1][0] });
				Assert.Equal(2L, Convert.ToInt64(tables[1].Rows[0]["n"]));
			}
			using (SqliteConnection connection = Open())
			{
				// A fresh database, so the two rows counted come from this run of the script
				// alone.
				batch.ExecuteNoQueries(connection);
				Assert.Equal(2L, Convert.ToInt64(SqlBatch.FromString("SELECT COUNT(*) FROM fruit").ExecuteQueries(connection)[0].Rows[0][0]));
			}
		}

		[Fact]
		public void FailingStatementRollsBackTheWholeBatch()
		{
			using (SqliteConnection connection = Open())
			{
				SqlBatch.FromString("CREATE TABLE t (id INTEGER PRIMARY KEY)").ExecuteNoQueries(connection);
				SqlBatch failing = SqlBatch.FromString("INSERT INTO t (id) VALUES (1)\nGO\nINSERT INTO missing_table (id) VALUES (2)");
				// The second statement fails on a missing table, and the count of 0 shows the
				// first INSERT was rolled back too.
				Assert.ThrowsAny<Exception>(() => failing.ExecuteNoQueries(connection));
				DataTable[] count = SqlBatch.FromString("SELECT COUNT(*) FROM t").ExecuteQueries(connection);
				Assert.Equal(0L, Convert.ToInt64(count[0].Rows[0][0]));
			}
		}

		[Fact]
		public void ConnectionAndTransactionAreChecked()
		{
			SqlBatch batch = SqlBatch.FromString("SELECT 1");
			using (SqliteConnection closed = new SqliteConnection("Data Source=:memory:"))
			{
				// The message names the method and the connection state.
				string message = Assert.Throws<InvalidOperationException>(() => batch.ExecuteQueries(closed)).Message;
				Assert.Contains("ExecuteQueries", message);
				Assert.Contains("Closed", message);
			}
			using (SqliteConnection one = Open())
			using (SqliteConnection other = Open())
			using (IDbTransaction transaction = other.BeginTransaction())
				Assert.Throws<ArgumentException>(() => batch.ExecuteNoQueries(one, transaction));
		}

		[Fact]
		public void ScriptSourcesAndDelimiters()
		{
			string message = Assert.Throws<ArgumentException>(() => SqlBatch.FromResource(typeof(SqlBatchTests), "missing.sql")).Message;
			Assert.Contains("missing.sql", message);
			Assert.Contains(typeof(SqlBatchTests).FullName, message);

			// With ";;" as the delimiter, ToString must give text that parses back to the same
			// statements, the \r\n inside the second one coming back as Environment.NewLine.
			SqlBatch batch = SqlBatch.FromString("SELECT 1\n;;\nSELECT 2\r\nFROM x\n;;", ";;");
			SqlBatch again = SqlBatch.FromString(batch.ToString(), ";;");
			Assert.Equal(new[] { "SELECT 1", "SELECT 2" + Environment.NewLine + "FROM x" }, new[] { again.Statements[0], again.Statements[1] });
			Assert.Equal(2, again.Statements.Count);
			// A script of only whitespace holds no statement and is rejected.
			Assert.ThrowsAny<ArgumentException>(() => new SqlBatch("   "));
		}
	}
}
