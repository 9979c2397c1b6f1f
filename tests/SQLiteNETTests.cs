/*
 * Tests the SQLiteNET wrapper, with a new database file in its own temporary folder for each test.
 * Shows builds a three-row table, and the tests check change counts, DataTable filling, per-row
 * events, error codes, and library metadata.
 */
using System.Collections.Generic;
using System.IO;
using SQLiteNET;
using Xunit;

namespace BeyondTV.Tests
{
    public class SQLiteNETTests
    {
        static DataBase Shows()
        {
            var db = new DataBase(Path.Combine(Run.TempDir(), "shows.db"));
            db.Execute("create table shows(title text, channel text)");
            // Three inserts run in one Execute call, so Changes is 3 afterwards. The third insert
            // leaves channel null, which is why Quiz reads back as DBNull.
            db.Execute("insert into shows values('News','5'); insert into shows values('Movie','7'); insert into shows(title) values('Quiz')");
            return db;
        }

        [Fact]
        public void InsertsCountChangesAndSelectFillsTheDataTable()
        {
            var db = Shows();
            Assert.Equal(3, db.Changes);
            // A select returns 0 and resets Changes to 0. Descending title order gives Quiz, News,
            // Movie, so News is row 1.
            Assert.Equal(0, db.Execute("select title, channel from shows order by title desc"));
            Assert.Equal(0, db.Changes);
            Assert.Equal("title", db.DataTable.Columns[0].ColumnName);
            Assert.Equal(new object[] { "Quiz", System.DBNull.Value }, db.DataTable.Rows[0].ItemArray);
            Assert.Equal(3, db.DataTable.Rows.Count);
            Assert.Equal(new object[] { "News", "5" }, db.DataTable.Rows[1].ItemArray);
            db.Close();
        }

        [Fact]
        public void EventsModeRaisesOnNewRowPerRowWithoutATable()
        {
            var db = Shows();
            var seen = new List<string>();
            db.OnNewRow += (n, row) => seen.Add(n + ":" + row["title"]);
            // Rows are numbered from 1, and Quiz is filtered out by its null channel. NODATATABLE
            // leaves DataTable null while the handler still sees each row.
            db.Execute("select title from shows where channel is not null", DB_EVENT_MODE.EVENTS, DB_DATA_TABLE_MODE.NODATATABLE);
            Assert.Equal(new[] { "1:News", "2:Movie" }, seen);
            Assert.Null(db.DataTable);
        }

        [Fact]
        public void BadSqlThrowsWithTheErrorCode()
        {
            var db = Shows();
            var e = Assert.Throws<SQLiteException>(() => db.Execute("selec * from shows"));
            // The misspelled keyword makes SQLite report SQLITE_ERROR, and its "syntax error" text
            // is carried in the exception message.
            Assert.Equal((int)SQLITE_RESULTS.SQLITE_ERROR, e.ErrorCode);
            Assert.Contains("syntax error", e.Message);
        }

        [Fact]
        public void LibraryNamesItsVersionAndEncoding()
        {
            // The pattern anchors only the start, so a version with a suffix still matches.
            Assert.Matches(@"^\d+\.\d+\.\d+", DataBase.sqlite_libversion());
            Assert.Equal("UTF-8", DataBase.sqlite_libencoding());
        }
    }
}
