// Stand-in for the database classes of Plesk's psaobsolete library: the calls are handed on
// to MySqlConnector.
using System;
using MySqlConnector;

namespace psaobsolete
{
    public class PSADatabaseConnectionException : Exception
    {
        public PSADatabaseConnectionException(string message)
            : base(message)
        {
        }
    }

    public class PSAMySQLDatabase : IDisposable
    {
        public const string MySQLProvider = "MySQLProvider";
        public const string MSSQLProvider = "MSSQLProvider";
        public const string JetProvider = "JetProvider";

        private MySqlConnection m_connection;

        public event Action<string> OnSQLQueryEvent;
        public event Action<string> OnSQLExecEvent;

        public PSAMySQLDatabase()
            : this(psa.getInstance()["MYSQL_HOST"], psa.getInstance()["MYSQL_LOGIN"], psa.getInstance()["MYSQL_PASSWORD"],
                int.Parse(psa.getInstance()["MYSQL_PORT"]), "psa")
        {
        }

        public PSAMySQLDatabase(string host, string login, string password, int port)
            : this(host, login, password, port, "")
        {
        }

        private PSAMySQLDatabase(string host, string login, string password, int port, string database)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = host;
            builder.Port = (uint)port;
            builder.UserID = login;
            builder.Password = password;
            builder.Database = database;
            builder.Pooling = false;
            m_connection = new MySqlConnection(builder.ConnectionString);
            try
            {
                m_connection.Open();
            }
            catch (MySqlException ex)
            {
                throw new PSADatabaseConnectionException(ex.Message);
            }
        }

        public PSAMySQLRecordSet query(string sql)
        {
            PSAMySQLRecordSet rs;
            using (MySqlCommand command = new MySqlCommand(sql, m_connection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                rs = new PSAMySQLRecordSet(reader);
            }
            if (OnSQLQueryEvent != null)
                OnSQLQueryEvent(sql);
            return rs;
        }

        public void execute(string sql)
        {
            using (MySqlCommand command = new MySqlCommand(sql, m_connection))
            {
                command.ExecuteNonQuery();
            }
            if (OnSQLExecEvent != null)
                OnSQLExecEvent(sql);
        }

        public string getParam(string name)
        {
            PSAMySQLRecordSet rs = query("SELECT val FROM misc WHERE param = '" + escape(name) + "'");
            return rs.next() ? rs[0] : null;
        }

        public string providerName()
        {
            return MySQLProvider;
        }

        public string escape(string value)
        {
            return MySqlHelper.EscapeString(value);
        }

        public void Dispose()
        {
            m_connection.Dispose();
        }
    }
}
