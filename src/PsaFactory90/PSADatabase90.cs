/*
 * Wraps a Plesk database object behind the PsaFactory.IPSADatabase interface. The parameterless
 * constructor builds its connection through reconnectToPsaDatabase and wires that connection's SQL
 * events to this wrapper. query and execute retry once on a fresh connection when a call throws
 * and the reconnect flag is set. Events are forwarded from the connection to this class's own
 * subscribers, with each handler isolated from the others.
 */
using System;

namespace PsaFactory90
{
    public class PSADatabase90 : PsaFactory.IPSADatabase, IDisposable
    {
        private psaobsolete.PSAMySQLDatabase m_db;
        private PsaFactory.OnQueryEvent m_onQuery;
        private PsaFactory.OnQueryEvent m_onExecQuery;
        /// <summary>
        /// Set to true only by the parameterless constructor. Instances built from host and login
        /// keep the default false, so their query and execute errors are rethrown without a
        /// reconnect.
        /// </summary>
        private bool needReconnectToPsaDatabase;

        public PSADatabase90()
        {
            m_db = null;
            needReconnectToPsaDatabase = true;
            // Connects immediately, so a connection failure surfaces from the constructor rather
            // than from the first query.
            reconnectToPsaDatabase();
        }

        public PSADatabase90(string mysqlHost, string mysqlLogin, string mysqlPassword, int mysqlPort)
        {
            // This connection is not subscribed to onSQLExecEvent or onSQLQueryEvent, which are
            // attached only in reconnectToPsaDatabase.
            m_db = new psaobsolete.PSAMySQLDatabase(mysqlHost, mysqlLogin, mysqlPassword, mysqlPort);
        }

        protected psaobsolete.PSAMySQLDatabase db
        {
            get { return m_db; }
        }

        private void reconnectToPsaDatabase()
        {
            psaobsolete.PSAMySQLDatabase newDb = null;
            // The new connection is fully built before m_db is touched. If construction throws,
            // the current connection stays in place.
            try
            {
                newDb = new psaobsolete.PSAMySQLDatabase();
                newDb.OnSQLExecEvent += onSQLExecEvent;
                newDb.OnSQLQueryEvent += onSQLQueryEvent;
            }
            catch (psaobsolete.PSADatabaseConnectionException ex)
            {
                // Only connection exceptions are rewrapped with this message. Any other exception
                // from the constructor propagates unchanged.
                string message = String.Format("Unable to connect to Plesk SQL Server. Make sure the server is up and running and try to transfer again. Error message:\n{0}", ex.ToString());
                throw new psaobsolete.PSADatabaseConnectionException(message);
            }

            // Swaps the new connection in first, then disposes the previous one, so m_db never
            // refers to a disposed connection.
            psaobsolete.PSAMySQLDatabase oldDb = m_db;
            m_db = newDb;
            if (oldDb != null)
            {
                oldDb.Dispose();
            }
        }

        #region IPSADatabase Members

        public PsaFactory.IPSARecordset query(string sql)
        {
            try
            {
                return new PSARecordSet90(db.query(sql));
            }
            catch (Exception)
            {
                // Reconnects only once per call. If the retried query throws, that exception
                // reaches the caller.
                if (!needReconnectToPsaDatabase)
                    throw;
                reconnectToPsaDatabase();
                return new PSARecordSet90(db.query(sql));
            }
        }

        public void execute(string sql)
        {
            try
            {
                db.execute(sql);
            }
            catch (Exception)
            {
                // Same single retry as query. Reissuing the statement after a failure means it may
                // run twice if the first attempt failed after it took effect.
                if (!needReconnectToPsaDatabase)
                    throw;
                reconnectToPsaDatabase();
                db.execute(sql);
            }
        }

        public string getParam(string paramName)
        {
            return db.getParam(paramName);
        }

        public string providerName
        {
            get { return db.providerName(); }
        }

        public bool isMySqlProvider
        {
            // Compares the provider name string against the MySQLProvider constant. The MSSQL and
            // Jet checks below work the same way.
            get { return db.providerName() == psaobsolete.PSAMySQLDatabase.MySQLProvider; }
        }

        public bool isMsSqlProvider
        {
            get { return db.providerName() == psaobsolete.PSAMySQLDatabase.MSSQLProvider; }
        }

        public bool isJetProvider
        {
            get { return db.providerName() == psaobsolete.PSAMySQLDatabase.JetProvider; }
        }

        public string escapeValue(string value)
        {
            return db.escape(value);
        }

        public event PsaFactory.OnQueryEvent OnQuery
        {
            add { m_onQuery += value; }
            remove { m_onQuery -= value; }
        }

        public event PsaFactory.OnQueryEvent OnSqlExec
        {
            add { m_onExecQuery += value; }
            remove { m_onExecQuery -= value; }
        }

        #endregion

        private void onSQLExecEvent(string sql)
        {
            if (m_onExecQuery != null)
            {
                // Each handler runs in its own try block, so one throwing subscriber neither skips
                // the remaining ones nor fails the SQL call that raised the event.
                foreach (PsaFactory.OnQueryEvent handler in m_onExecQuery.GetInvocationList())
                {
                    try
                    {
                        handler(sql);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void onSQLQueryEvent(string sql)
        {
            if (m_onQuery != null)
            {
                foreach (PsaFactory.OnQueryEvent handler in m_onQuery.GetInvocationList())
                {
                    try
                    {
                        handler(sql);
                    }
                    catch
                    {
                    }
                }
            }
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // The null check makes a repeated Dispose a no-op.
            if (m_db != null)
            {
                m_db.Dispose();
                m_db = null;
            }
        }

        #endregion
    }
}
