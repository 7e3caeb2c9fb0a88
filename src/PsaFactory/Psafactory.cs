/*
 * Declares the contract a host codes against: an abstract factory whose db property and
 * newMySqlDatabase method hand out IPSADatabase connections, whose query calls return
 * IPSARecordset cursors read row by row. Callers call next before reading any column, as Program
 * and the tests do. Config getters and setters, version and platform checks, and password
 * encryption sit on the factory itself.
 */
using System;

namespace PsaFactory
{
    /// <summary>
    /// Carries the statement text. The tests expect OnQuery to fire for query calls and OnSqlExec
    /// for execute calls, each with the SQL passed in.
    /// </summary>
    public delegate void OnQueryEvent(string sql);

    public interface IPSARecordset : IDisposable
    {
        void close();
        bool next();
        int Count { get; }
        int columnCount { get; }
        string getColumnName(int index);
        string getItemByName(string Name);
        bool isNull(int index);
        bool isEmpty(int index);
        string getItem(int Index);
        string this[int Index] { get; }
    }

    public interface IPSADatabase
    {
        IPSARecordset query(string sql);
        void execute(string sql);
        string getParam(string paramName);
        string providerName { get; }
        bool isMySqlProvider { get; }
        bool isMsSqlProvider { get; }
        bool isJetProvider { get; }
        string escapeValue(string value);
        event OnQueryEvent OnQuery;
        event OnQueryEvent OnSqlExec;
    }

    public abstract class Psafactory
    {
        public abstract IPSADatabase db { get; }
        public abstract IPSADatabase newMySqlDatabase(string mysqlHost, string mysqlLogin, string mysqlPassword, int mysqlPort);
        public abstract string getConfig(string paramName);
        /// <summary>
        /// The tests expect the value that was stored back as the result, and getConfig to return
        /// it afterwards.
        /// </summary>
        public abstract string setConfig(string paramName, string value);
        public abstract int get_ConfigDWORD(string paramName);
        public abstract void set_ConfigDWORD(string paramName, int value);
        public abstract string BuildVersion { get; }
        public abstract bool isVps { get; }
        public abstract string ComponentVersionInfo(string compName);
        public abstract bool IsSpamAssassinInstalled { get; }
        public abstract string DecryptPassword(string value);
        public abstract string EncryptPassword(string value);
    }
}
