/*
 * Runs PsaFactory90 against a MySQL server on localhost port 3306, with login and password admin,
 * using a config file written to a new temporary directory and named through PSA_CONFIG. All tests
 * share one static factory, and so one Plesk database connection and one config file.
 * withClosedPort changes MYSQL_PORT and restores it, and tests that change tables first set up the
 * rows they check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using psaobsolete;
using Xunit;

namespace Tests
{
    public class PsaFactory90Tests
    {
        private static PsaFactory.Psafactory factory = new PsaFactory90.PsaFactory90();

        /// <summary>
        /// C# runs the factory field's initializer before this body, so the temporary config is in
        /// place only for calls made after the factory is built.
        /// </summary>
        static PsaFactory90Tests()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(root, "version"), "9.0.0");
            File.WriteAllText(Path.Combine(root, "psa.conf"), "PRODUCT_ROOT_D=" + root +
                "\nMYSQL_HOST=localhost\nMYSQL_PORT=3306\nMYSQL_LOGIN=admin\nMYSQL_PASSWORD=admin\n");
            Environment.SetEnvironmentVariable("PSA_CONFIG", Path.Combine(root, "psa.conf"));
        }

        private static PsaFactory.IPSADatabase newDatabase(string password)
        {
            return factory.newMySqlDatabase("localhost", "admin", password, factory.get_ConfigDWORD("MYSQL_PORT"));
        }

        private static void withClosedPort(Action action)
        {
            // Nothing is expected to listen on port 1, so connections fail. The finally restores
            // 3306 even when the action's assertion throws, which keeps later tests able to
            // connect.
            factory.setConfig("MYSQL_PORT", "1");
            try
            {
                action();
            }
            finally
            {
                factory.set_ConfigDWORD("MYSQL_PORT", 3306);
            }
        }

        [Fact]
        public void ConfigIsSetAndReadBack()
        {
            Assert.Equal("b", factory.setConfig("TEST_A", "b"));
            Assert.Equal("b", factory.getConfig("TEST_A"));
            factory.set_ConfigDWORD("TEST_N", 42);
            Assert.Equal(42, factory.get_ConfigDWORD("TEST_N"));
        }

        [Fact]
        public void BuildVersionIsReadFromProductRoot()
        {
            Assert.Equal("9.0.0", factory.BuildVersion);
        }

        [Fact]
        public void SpamAssassinIsFoundInComponents()
        {
            // Each check builds a new factory, so the answer comes from the current Components
            // table. With the port closed, the check is expected to give false rather than throw.
            factory.db.execute("DELETE FROM Components WHERE name = 'spamassassin'");
            Assert.False(new PsaFactory90.PsaFactory90().IsSpamAssassinInstalled);
            factory.db.execute("INSERT INTO Components VALUES ('spamassassin', '3.2.5')");
            Assert.Equal("3.2.5", factory.ComponentVersionInfo("spamassassin"));
            Assert.True(new PsaFactory90.PsaFactory90().IsSpamAssassinInstalled);
            withClosedPort(() => Assert.False(new PsaFactory90.PsaFactory90().IsSpamAssassinInstalled));
        }

        [Fact]
        public void DatabaseRunsStatementsAndRaisesEvents()
        {
            PsaFactory.IPSADatabase db = factory.db;
            List<string> events = new List<string>();
            db.OnQuery += sql => { throw new InvalidOperationException(); };
            db.OnQuery += events.Add;
            db.OnSqlExec += events.Add;
            db.execute("DROP TABLE IF EXISTS plugin_test");
            db.execute("CREATE TABLE plugin_test (id INT, name TEXT)");
            db.execute("INSERT INTO plugin_test VALUES (1, NULL), (2, '')");
            PsaFactory.IPSARecordset rs = db.query("SELECT id, name FROM plugin_test ORDER BY id");
            // Indexes 0 to 2 hold the three execute statements from OnSqlExec, and index 3 holds
            // the query. It is recorded despite the throwing handler added first, so a handler's
            // exception is expected neither to reach the caller nor to stop the next handler.
            Assert.Equal("SELECT id, name FROM plugin_test ORDER BY id", events[3]);
            Assert.Equal(2, rs.Count);
            Assert.Equal(2, rs.columnCount);
            Assert.Equal("name", rs.getColumnName(1));
            Assert.True(rs.next());
            Assert.Equal("1", rs.getItem(0));
            Assert.Null(rs.getItemByName("name"));
            // A NULL column counts as empty as well, while the empty string in row 2 is empty but
            // not null.
            Assert.True(rs.isNull(1) && rs.isEmpty(1));
            Assert.True(rs.next());
            Assert.Equal("2", rs[0]);
            Assert.True(!rs.isNull(1) && rs.isEmpty(1));
            Assert.False(rs.next());
        }

        [Fact]
        public void ParamsAreReadAndValuesEscaped()
        {
            // The quote and the backslash both need escaping in a MySQL string literal, so the
            // read-back checks escapeValue.
            string value = "it's a \\ value";
            factory.db.execute("REPLACE INTO misc VALUES ('test_param', '" + factory.db.escapeValue(value) + "')");
            Assert.Equal(value, factory.db.getParam("test_param"));
            Assert.True(factory.db.isMySqlProvider);
            Assert.False(factory.db.isMsSqlProvider || factory.db.isJetProvider);
        }

        [Fact]
        public void MySqlDatabaseIsOpenedByItsParts()
        {
            PsaFactory.IPSADatabase db = newDatabase("admin");
            PsaFactory.IPSARecordset rs = db.query("SELECT 1 + 1");
            Assert.True(rs.next());
            Assert.Equal("2", rs[0]);
            // no default database, and no reconnect to psa
            Assert.ThrowsAny<Exception>(() => db.query("SELECT * FROM misc"));
            Assert.Throws<PSADatabaseConnectionException>(() => newDatabase("wrong"));
        }

        [Fact]
        public void PleskDatabaseReconnectsAfterKill()
        {
            PsaFactory.IPSARecordset rs = factory.db.query("SELECT CONNECTION_ID()");
            rs.next();
            // A second connection kills the shared connection's server thread. The following query
            // on factory.db is expected to reconnect rather than fail.
            newDatabase("admin").execute("KILL " + rs[0]);
            rs = factory.db.query("SELECT 1");
            Assert.True(rs.next());
        }

        [Fact]
        public void UnreachablePleskDatabaseThrows()
        {
            withClosedPort(() => Assert.StartsWith("Unable to connect to Plesk SQL Server",
                Assert.Throws<PSADatabaseConnectionException>(() => new PsaFactory90.PsaFactory90().db).Message));
        }
    }
}
