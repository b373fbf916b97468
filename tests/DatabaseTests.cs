/*
 * Runs SqlHelper, DbHelperTransHelper and SqlCommandGenerator against a TdsServer that
 * StubServerFixture starts once for the whole test class, on a loopback port with a fresh
 * temporary database file. The tests share that server and file but each creates its own tables
 * (People, Log, Goods, GoodsCopy), so they do not depend on each other's order. The assertions fix
 * how the helpers own, open and close connections, how scopes commit or roll back, and how table
 * changes and generated ids are written back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using LANBERIO;
using SqlServerStub;
using Xunit;

/// <summary>
/// The stand-in SQL Server on a free loopback port and a new database file.
/// </summary>
public sealed class StubServerFixture : IDisposable
{
    private readonly TdsServer m_server;
    /// <summary>
    /// A GUID-named file in the temp folder keeps each fixture's database apart from any other run.
    /// </summary>
    private readonly string m_strDatabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

    public readonly string ConnectionString;

    public StubServerFixture()
    {
        m_server = new TdsServer(m_strDatabase);
        // Start(0) returns the port it listens on, which goes after a comma, the SqlClient form
        // for host and port.
        ConnectionString = "Server=127.0.0.1," + m_server.Start(0) + ";User Id=sa;Password=x";
    }

    public void Dispose()
    {
        // SqlClient keeps pooled connections open after they are disposed, so pools are cleared
        // before the server stops and its file is deleted.
        SqlConnection.ClearAllPools();
        m_server.Dispose();
        File.Delete(m_strDatabase);
    }
}

public class DatabaseTests : IClassFixture<StubServerFixture>
{
    private readonly string m_strLinkStr;

    public DatabaseTests(StubServerFixture fixture)
    {
        m_strLinkStr = fixture.ConnectionString;
    }

    [Fact]
    public void SqlHelperRunsCommandsAndClosesOnlyItsOwnConnection()
    {
        // Built from a connection string, this helper owns its connection; later Dispose is
        // expected to close it.
        SqlHelper db = new SqlHelper(m_strLinkStr);
        db.ExecuteNonQuery("CREATE TABLE People (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(50), Born DATETIME)");
        // One multi-row INSERT reports three affected rows; the third row is all NULL for the
        // DBNull checks below.
        Assert.Equal(3, db.ExecuteNonQuery("INSERT INTO People (Name, Born) VALUES ('甲', '2001-02-03 04:05:06'), ('乙', NULL), (NULL, NULL)"));
        Assert.Equal(3, Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM People")));

        DataTable dt = db.GetDataTable("SELECT * FROM People ORDER BY ID");
        Assert.Equal(3, dt.Rows.Count);
        // The text inserted into Born must come back as a DateTime value, not a string.
        Assert.Equal(new DateTime(2001, 2, 3, 4, 5, 6), dt.Rows[0]["Born"]);
        Assert.Equal(DBNull.Value, dt.Rows[2]["Name"]);

        List<object> aNames = new List<object>();
        // The caller disposes the reader; a NULL Name arrives as DBNull.Value.
        using (DbDataReader dr = db.ExecuteReader("SELECT Name FROM People ORDER BY ID"))
        {
            while (dr.Read())
            {
                aNames.Add(dr[0]);
            }
        }
        Assert.Equal(new object[] { "甲", "乙", DBNull.Value }, aNames);

        // A server error surfaces as SqlException carrying the server's message text.
        SqlException ex = Assert.Throws<SqlException>(() => db.ExecuteNonQuery("INSERT INTO Nowhere VALUES (1)"));
        Assert.Contains("no such table", ex.Message);

        // The connection is kept before Dispose so its state can be read after; a helper given an
        // already open connection must leave it open, as it does not own it.
        SqlConnection con = db.Connection;
        db.Dispose();
        Assert.Equal(ConnectionState.Closed, con.State);

        using (SqlConnection conGiven = new SqlConnection(m_strLinkStr))
        {
            conGiven.Open();
            new SqlHelper(conGiven).Dispose();
            Assert.Equal(ConnectionState.Open, conGiven.State);
        }
    }

    [Fact]
    public void TransHelperRollsBackUnlessUseCommit()
    {
        using (SqlHelper db = new SqlHelper(m_strLinkStr))
        {
            db.ExecuteNonQuery("CREATE TABLE Log (Name NVARCHAR(50))");
            // Leaving a scope without UseCommit rolls back, so 'gone' never stays in Log.
            using (new DbHelperTransHelper(db))
            {
                db.ExecuteNonQuery("INSERT INTO Log VALUES ('gone')");
                Assert.True(db.IsHasTrans);
            }
            using (DbHelperTransHelper trans = new DbHelperTransHelper(db))
            {
                // UseCommit set before the scope ends makes disposal commit 'kept'.
                trans.UseCommit = true;
                db.ExecuteNonQuery("INSERT INTO Log VALUES ('kept')");
            }

            // With both scopes ended no transaction remains, and Log holds only the committed row.
            Assert.False(db.IsHasTrans);
            Assert.Equal("kept", db.ExecuteScalar("SELECT group_concat(Name) FROM Log"));
        }
    }

    [Fact]
    public void CommandGeneratorWritesTableChangesBack()
    {
        using (SqlHelper db = new SqlHelper(m_strLinkStr))
        {
            db.ExecuteNonQuery("CREATE TABLE Goods (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(50), Price DECIMAL(18,4), Note NVARCHAR(50), Stamp NVARCHAR(50))");
            db.ExecuteNonQuery("INSERT INTO Goods (Name, Price, Note, Stamp) VALUES ('a', 1.5, 'n', 's'), ('b', 2, 'n', 's'), ('c', 3, 'n', 's')");
            DataTable dt = db.GetDataTable("SELECT * FROM Goods ORDER BY Id");

            // Row 0 is modified, row 1 deleted, and a new row added with a null Id for the server
            // to fill.
            dt.Rows[0]["Price"] = 9.25m;
            dt.Rows[0]["Note"] = "x";
            dt.Rows[0]["Stamp"] = "y";
            dt.Rows[1].Delete();
            DataRow drNew = dt.Rows.Add(null, "d", -0.125m, "z", "w");

            using (SqlCommandGenerator gen = new SqlCommandGenerator(dt, "Goods"))
            using (SqlConnection con = new SqlConnection(m_strLinkStr))
            {
                // 'id' and later 'stamp' differ in case from the columns yet take effect, so field
                // names match without regard to case.
                gen.AutoIncField = "id";
                gen.SetAutoIncFieldAsPKField();
                // Note and Stamp are ignored but Stamp is forced into updates: row 1 keeps Note
                // 'n' and takes Stamp 'y', while the new row gets NULL in both.
                gen.AddIgnoreFields("Note", "Stamp");
                gen.AddForceUpdateFields("stamp");
                // Execute is handed a closed connection and must leave it closed again.
                gen.Execute(con, null, true);
                Assert.Equal(ConnectionState.Closed, con.State);
            }

            // Ids 1 to 3 existed, so the insert gets 4, read back as a long; GetChanges returning
            // null shows every row is left unchanged.
            Assert.Equal(4L, drNew["Id"]);
            Assert.Null(dt.GetChanges());
            Assert.Equal("1 a 9.25 n y|3 c 3 n s|4 d -0.125 NULL NULL",
                db.ExecuteScalar("SELECT group_concat(Id || ' ' || Name || ' ' || Price || ' ' || IFNULL(Note, 'NULL') || ' ' || IFNULL(Stamp, 'NULL'), '|') FROM (SELECT * FROM Goods ORDER BY Id)"));

            // Step mode inside a committed scope: "d" is deleted before "c" takes its name and a new row takes "c".
            dt.Rows[1]["Name"] = "d";
            // After the first write dt.Rows holds a(1), c(3), d(4), so row 1 is c being renamed
            // and row 2 is d being deleted.
            dt.Rows[2].Delete();
            dt.Rows.Add(null, "c", 1m);
            // The unique index on Name makes statement order matter; the new row gets 5 because 4
            // is not reused.
            db.ExecuteNonQuery("CREATE UNIQUE INDEX GoodsName ON Goods (Name)");
            using (SqlCommandGenerator gen = new SqlCommandGenerator(dt, "Goods"))
            using (new DbHelperTransHelper(db, true))
            {
                // The key is named 'ID' here instead of coming from an autoincrement field.
                gen.AddPKFields("ID");
                // StepExecute runs on the scope's transaction, and the rows are visible
                // afterwards.
                gen.StepExecute(db.Transaction, false);
            }
            Assert.Equal("1 a|3 d|5 c", db.ExecuteScalar("SELECT group_concat(Id || ' ' || Name, '|') FROM (SELECT * FROM Goods ORDER BY Id)"));
            db.ExecuteNonQuery("CREATE TABLE GoodsCopy (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name NVARCHAR(50), Price DECIMAL(18,4), Note NVARCHAR(50), Stamp NVARCHAR(50))");

            // Every row, whatever its state, goes in as an insert.
            using (SqlCommandGenerator gen = new SqlCommandGenerator(dt, "GoodsCopy"))
            {
                gen.AutoIncField = "Id";
                // The helper's open connection is used; three rows go in, and the last row's Id
                // becomes the largest Id in GoodsCopy, so generated ids are written back.
                gen.ForceInsertExecute(db.Connection, null, true, true);
            }
            Assert.Equal(3, Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM GoodsCopy")));
            Assert.Equal(Convert.ToInt64(db.ExecuteScalar("SELECT MAX(Id) FROM GoodsCopy")), dt.Rows[dt.Rows.Count - 1]["Id"]);
        }
    }
}
