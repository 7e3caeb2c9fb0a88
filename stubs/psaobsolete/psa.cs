// Stand-in for class psa of Plesk's psaobsolete library: the configuration that Plesk keeps
// in its registry is read from the NAME=value lines of the file that PSA_CONFIG names.
using System;
using System.Collections.Generic;
using System.IO;

namespace psaobsolete
{
    public class psa
    {
        private static psa m_instance;
        private string m_path;
        private Dictionary<string, string> m_values = new Dictionary<string, string>();

        private psa(string path)
        {
            m_path = path;
            foreach (string line in File.ReadAllLines(path))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                    m_values[line.Substring(0, index)] = line.Substring(index + 1);
            }
        }

        public static psa getInstance()
        {
            if (m_instance == null)
                m_instance = new psa(Environment.GetEnvironmentVariable("PSA_CONFIG"));
            return m_instance;
        }

        public string this[string name]
        {
            get
            {
                string value;
                return m_values.TryGetValue(name, out value) ? value : null;
            }
            set
            {
                m_values[name] = value;
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> entry in m_values)
                    lines.Add(entry.Key + "=" + entry.Value);
                File.WriteAllLines(m_path, lines);
            }
        }

        public int get_ConfigDWORD(string name)
        {
            return int.Parse(this[name]);
        }

        public void set_ConfigDWORD(string name, int value)
        {
            this[name] = value.ToString();
        }

        public static bool isVPS
        {
            get { return Path.Exists("/proc/vz"); }
        }

        public static string ComponentInfo(string name, int mode)
        {
            using (PSAMySQLDatabase db = new PSAMySQLDatabase())
            {
                PSAMySQLRecordSet rs = db.query("SELECT version FROM Components WHERE name = '" + db.escape(name) + "'");
                return rs.next() ? rs[0] : "";
            }
        }
    }
}
