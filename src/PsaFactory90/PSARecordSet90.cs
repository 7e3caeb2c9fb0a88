/*
 * Adapts a Plesk recordset to the PsaFactory.IPSARecordset interface by forwarding each member to
 * it. After close or Dispose, the wrapped recordset is released. Any further read through the rs
 * property then throws InvalidOperationException.
 */
using System;

namespace PsaFactory90
{
    public class PSARecordSet90 : PsaFactory.IPSARecordset
    {
        private psaobsolete.PSAMySQLRecordSet m_rs;

        internal PSARecordSet90(psaobsolete.PSAMySQLRecordSet rs)
        {
            this.m_rs = rs;
        }

        protected psaobsolete.PSAMySQLRecordSet rs
        {
            get
            {
                // A null here means close has already run, since PSADatabase90 builds instances
                // from a query result.
                if (m_rs == null) 
                    throw new InvalidOperationException("rs==null");
                return this.m_rs;
            }
        }

        #region IPSARecordset Members

        public void close()
        {
            // Safe to call repeatedly: the first call closes the recordset and clears it, and
            // later calls find null and do nothing.
            if (m_rs != null)
            {
                m_rs.close();
                m_rs = null;
            }
        }

        public bool next()
        {
            return rs.next();
        }

        public int Count
        {
            get { return rs.Count; }
        }

        public int columnCount
        {
            get
            {
                return rs.columnCount;
            }
        }

        public string getColumnName(int index)
        {
            return rs.getColumnName(index);
        }
        
        public string getItemByName(string Name)
        {
            return rs.getItemByName(Name);
        }

        public bool isNull(int index)
        {
            return rs.isNull(index);
        }

        public bool isEmpty(int index)
        {
            return rs.isEmpty(index);
        }

        public string getItem(int Index)
        {
            // Same lookup as the indexer below. Both return the column value at Index of the
            // current row.
            return this.rs[Index];
        }

        public string this[int Index]
        {
            get { return rs[Index]; }
        }

        #endregion

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Lets a using block close the recordset.
            close();
        }

        #endregion
    }
}
