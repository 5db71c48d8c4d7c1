using System;
using System.Collections;
using System.Text;
using LORVITRA.Text;

namespace LORVITRA.Data {
    /// <summary>
    /// Splits a SQL script into the statements of a <see cref="SqlBatch"/>. A line holding only the
    /// batch's delimiter (white space around it, any letter case) ends a statement.
    /// </summary>
    internal sealed class SqlBatchParser {
        private SqlBatchParser() {
        }
        public static void Parse(SqlBatch batch, string batchText) {
            if(batch == null)
                throw new ArgumentNullException("batch");
            if(batchText == null)
                throw new ArgumentNullException("batchText");
            ArrayList lines = new ArrayList();
            foreach(string line in StringHelper.SplitLines(batchText)) {
                if(string.Compare(line.Trim(), batch.Delimiter, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                    AddStatement(batch, lines);
                    lines.Clear();
                }
                else
                    lines.Add(line);
            }
            AddStatement(batch, lines);
        }
        /// <summary>
        /// Adds the lines as one statement, without the blank lines around it; a statement of blank
        /// lines only is not kept.
        /// </summary>
        private static void AddStatement(SqlBatch batch, ArrayList lines) {
            int first = 0, last = lines.Count - 1;
            while(first <= last && ((string)lines[first]).Trim().Length == 0)
                first++;
            while(last >= first && ((string)lines[last]).Trim().Length == 0)
                last--;
            if(first > last)
                return;
            StringBuilder statement = new StringBuilder();
            for(int i = first; i <= last; i++) {
                if(i > first)
                    statement.Append(Environment.NewLine);
                statement.Append((string)lines[i]);
            }
            batch.Statements.Add(statement.ToString());
        }
    }
}
