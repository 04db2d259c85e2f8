/*
 * Exercises DBConnection against a live database through ODBC. Each test drops and recreates
 * throwaway tables, so it starts from an empty, known state. Reads come back either as a DataSet
 * or as the first field of the first row as text. Writes go through ExecuteSql as a plain
 * statement, with a command type, or as a list of statements in one transaction. Failures surface
 * as plain Exceptions with fixed message prefixes. Tables use InnoDB, whose transaction support
 * the rollback test depends on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Calnelia.CommonMethod;
using Xunit;

namespace Calnelia.CommonMethod.Tests
{
    /// <summary>
    /// Against the local MariaDB through ODBC, with the settings of the test project's App.config.
    /// </summary>
    [Collection("App.config")]
    public class DBConnectionTests
    {
        /// <summary>
        /// Each test gets a new DBConnection built from the configured settings. Changes to
        /// ConnectionType or ConnectionString made in one test stay within it.
        /// </summary>
        private readonly DBConnection m_db = new DBConnection();

        private void CreateTable(string name)
        {
            // Dropping first lets a table left over from an earlier failed run be rebuilt empty.
            m_db.ExecuteSql("DROP TABLE IF EXISTS " + name);
            m_db.ExecuteSql("CREATE TABLE " + name + " (id INT, name VARCHAR(20)) ENGINE=InnoDB");
        }

        private int Count(string table)
        {
            // GetValueOfField returns text, so the count is parsed back to an int.
            return Convert.ToInt32(m_db.GetValueOfField("SELECT COUNT(*) FROM " + table));
        }

        [Fact]
        public void DataSetReturnsTheRowsAndGetValueOfFieldTheFirstField()
        {
            CreateTable("t_read");
            m_db.ExecuteSql("INSERT INTO t_read VALUES (1, 'north'), (2, 'south'), (3, NULL)");

            DataTable table = m_db.DataSet("SELECT id, name FROM t_read ORDER BY id").Tables[0];
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal("south", table.Rows[1]["name"]);

            Assert.Equal("north", m_db.GetValueOfField("SELECT name FROM t_read ORDER BY id"));
            // A query with no row and a NULL field both give an empty string, not null.
            Assert.Equal("", m_db.GetValueOfField("SELECT name FROM t_read WHERE id = 9"));
            Assert.Equal("", m_db.GetValueOfField("SELECT name FROM t_read WHERE id = 3"));
        }

        [Fact]
        public void ExecuteSqlChangesDataAndABadStatementThrows()
        {
            CreateTable("t_write");
            Assert.True(m_db.ExecuteSql("INSERT INTO t_write VALUES (1, 'a')"));
            Assert.True(m_db.ExecuteSql("UPDATE t_write SET name = 'b'", CommandType.Text));
            Assert.Equal("b", m_db.GetValueOfField("SELECT name FROM t_write"));

            // Both overloads wrap the driver's error in a plain Exception whose message starts
            // with the same fixed text.
            Assert.StartsWith("Fail to update data into database.", Assert.Throws<Exception>(() => m_db.ExecuteSql("INSERT INTO t_nowhere VALUES (1)")).Message);
            Assert.StartsWith("Fail to update data into database.", Assert.Throws<Exception>(() => m_db.ExecuteSql("INSERT INTO t_nowhere VALUES (1)", CommandType.Text)).Message);
        }

        [Fact]
        public void AListOfStatementsRunsInOneTransaction()
        {
            CreateTable("t_batch");
            // Empty strings in a list are skipped. An ArrayList and a List<string> are both
            // accepted, and all of their statements run in one transaction.
            Assert.True(m_db.ExecuteSql(new ArrayList { "INSERT INTO t_batch VALUES (1, 'a')", "", "INSERT INTO t_batch VALUES (2, 'b')" }));
            Assert.True(m_db.ExecuteSql(new List<string> { "", "INSERT INTO t_batch VALUES (3, 'c')" }));
            Assert.Equal(3, Count("t_batch"));

            // The failing second statement rolls back the first one, including the DELETE, so the
            // table still holds 3 rows.
            Assert.Throws<Exception>(() => m_db.ExecuteSql(new ArrayList { "INSERT INTO t_batch VALUES (4, 'd')", "INSERT INTO t_nowhere VALUES (1)" }));
            Assert.Throws<Exception>(() => m_db.ExecuteSql(new List<string> { "DELETE FROM t_batch", "INSERT INTO t_nowhere VALUES (1)" }));
            Assert.Equal(3, Count("t_batch"));
        }

        [Fact]
        public void GetDBServerTimeAsksTheServerOfTheGivenOrConfiguredType()
        {
            // With type MYSQL the server's clock comes back as text that DateTime.Parse reads. A
            // minute either side allows for the round trip and clock drift.
            DateTime now = DateTime.Parse(m_db.GetDBServerTime("MYSQL"));
            Assert.InRange(now, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            // The configured type ODBC names no server, so no query is made for it.
            Assert.Throws<Exception>(() => m_db.GetDBServerTime(""));
            // ActivateConnection(type) keeps its provider while ConnectionType names the server.
            m_db.ConnectionType = "MYSQL";
            // Opening with "ODBC" and closing again leaves ConnectionType at MYSQL. An empty type
            // then falls back to it, and this time the query is made.
            m_db.CloseConnection(m_db.ActivateConnection("ODBC"));
            Assert.InRange(DateTime.Parse(m_db.GetDBServerTime("")), now.AddMinutes(-1), now.AddMinutes(1));
        }

        [Fact]
        public void ActivateConnectionOpensTheProvidersConnectionOrThrows()
        {
            // The returned connection is an OdbcConnection that is already open. CloseConnection
            // shuts that same object.
            IDbConnection connection = m_db.ActivateConnection("ODBC");
            Assert.IsType<System.Data.Odbc.OdbcConnection>(connection);
            Assert.Equal(ConnectionState.Open, connection.State);
            m_db.CloseConnection(connection);
            Assert.Equal(ConnectionState.Closed, connection.State);

            // Wrong credentials make the open fail. The parameterless overload below uses this
            // string.
            m_db.ConnectionString = "Driver={MariaDB Unicode};Server=localhost;Database=calnelia;Uid=nobody;Pwd=wrong;";
            string message = Assert.Throws<Exception>(() => m_db.ActivateConnection()).Message;
            Assert.StartsWith("Could not open database connection.", message);
            // The error message starts with a fixed text and leaves out the password part of the
            // connection string.
            Assert.DoesNotContain("Pwd=wrong", message);
        }
    }
}
