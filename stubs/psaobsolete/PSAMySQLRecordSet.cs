// Stand-in for PSAMySQLRecordSet of Plesk's psaobsolete library: a query's rows, held in memory.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace psaobsolete
{
    public class PSAMySQLRecordSet
    {
        private string[] m_columns;
        private List<string[]> m_rows = new List<string[]>();
        private int m_current = -1;

        internal PSAMySQLRecordSet(DbDataReader reader)
        {
            m_columns = new string[reader.FieldCount];
            for (int i = 0; i < m_columns.Length; i++)
                m_columns[i] = reader.GetName(i);
            while (reader.Read())
            {
                string[] row = new string[m_columns.Length];
                for (int i = 0; i < row.Length; i++)
                    row[i] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                m_rows.Add(row);
            }
        }

        public bool next()
        {
            if (m_current < m_rows.Count)
                m_current++;
            return m_current < m_rows.Count;
        }

        public int Count
        {
            get { return m_rows.Count; }
        }

        public int columnCount
        {
            get { return m_columns.Length; }
        }

        public string getColumnName(int index)
        {
            return m_columns[index];
        }

        public string this[int index]
        {
            get { return m_rows[m_current][index]; }
        }

        public string getItemByName(string name)
        {
            return this[Array.IndexOf(m_columns, name)];
        }

        public bool isNull(int index)
        {
            return this[index] == null;
        }

        public bool isEmpty(int index)
        {
            return String.IsNullOrEmpty(this[index]);
        }

        public void close()
        {
            m_rows.Clear();
        }
    }
}
