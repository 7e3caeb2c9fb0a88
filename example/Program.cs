/*
 * Prints three facts from the plug-in factory, then runs each command-line argument as an SQL
 * query against the factory's database and prints every row it returns as space-separated
 * column=value pairs.
 */
using System;

namespace Example
{
    // Does the host's part: creates the plug-in as a Plesk transfer tool would and uses it.
    public class Program
    {
        public static void Main(string[] args)
        {
            PsaFactory.Psafactory factory = new PsaFactory90.PsaFactory90();
            Console.WriteLine("BuildVersion: " + factory.BuildVersion);
            Console.WriteLine("isVps: " + factory.isVps);
            Console.WriteLine("IsSpamAssassinInstalled: " + factory.IsSpamAssassinInstalled);
            foreach (string sql in args)
            {
                PsaFactory.IPSARecordset rs = factory.db.query(sql);
                while (rs.next())
                {
                    string[] pairs = new string[rs.columnCount];
                    for (int i = 0; i < pairs.Length; i++)
                        pairs[i] = rs.getColumnName(i) + "=" + rs[i];
                    Console.WriteLine(String.Join(" ", pairs));
                }
                rs.close();
            }
        }
    }
}
