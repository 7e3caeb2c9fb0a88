/*
 * Implements the PsaFactory.Psafactory base on top of the Plesk helper types. It supplies one
 * shared database wrapper plus independent connections on request. Configuration reads and writes
 * go through the psa singleton. It also reports version and component details, and caches the
 * SpamAssassin check after the first lookup.
 */
using System;

namespace PsaFactory90
{
    public class PsaFactory90 : PsaFactory.Psafactory
    {
        private PSADatabase90 m_db;
        private bool? m_isSpamassassinInstalled;

        #region Psafactory Members

        public override PsaFactory.IPSADatabase db
        {
            get
            {
                // Created on first access and then reused for the factory's lifetime, so every
                // caller shares one connection with reconnect enabled.
                if (m_db == null)
                {
                    m_db = new PSADatabase90();
                }
                return m_db;
            }
        }

        public override PsaFactory.IPSADatabase newMySqlDatabase(string mysqlHost, string mysqlLogin, string mysqlPassword, int mysqlPort)
        {
            // Returns a new, uncached instance on each call, without the reconnect-and-retry
            // behaviour. The caller is responsible for disposing it.
            return new PSADatabase90(mysqlHost, mysqlLogin, mysqlPassword, mysqlPort);
        }

        public override string getConfig(string paramName)
        {
            return psaobsolete.psa.getInstance()[paramName];
        }

        public override string setConfig(string paramName, string value)
        {
            // Returns the value it was given, not a value read back from the configuration.
            psaobsolete.psa.getInstance()[paramName] = value;
            return value;
        }

        public override int get_ConfigDWORD(string paramName)
        {
            return psaobsolete.psa.getInstance().get_ConfigDWORD(paramName);
        }

        public override void set_ConfigDWORD(string paramName, int value)
        {
            psaobsolete.psa.getInstance().set_ConfigDWORD(paramName, value);
        }

        public override string BuildVersion
        {
            get
            {
                // Reads the version file under PRODUCT_ROOT_D on every access, with no caching. A
                // missing file makes this getter throw.
                return System.IO.File.ReadAllText(
                    System.IO.Path.Combine(getConfig("PRODUCT_ROOT_D"), "version"));
            }
        }

        public override bool isVps
        {
            get { return psaobsolete.psa.isVPS; }
        }

        public override string ComponentVersionInfo(string compName)
        {
            return psaobsolete.psa.ComponentInfo(compName, 1);
        }

        public override bool IsSpamAssassinInstalled
        {
            get
            {
                // The component lookup runs only on the first access. Its result, including false,
                // is kept for later calls.
                if (!m_isSpamassassinInstalled.HasValue)
                {
                    m_isSpamassassinInstalled = isComponentInstalled("spamassassin");
                }
                return m_isSpamassassinInstalled.Value;
            }
        }

        private bool isComponentInstalled(string componentName)
        {
            try
            {
                // A component counts as installed only when its version info is non-empty. Any
                // exception from the lookup is treated as not installed.
                return !String.IsNullOrEmpty(ComponentVersionInfo(componentName));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string DecryptPassword(string value)
        {
            return value;
        }

        public override string EncryptPassword(string value)
        {
            return value;
        }

        #endregion
    }
}
