// Stand-in for Microsoft SQL Server: the head-office server that EksportPOSNet talks to.
// It speaks TDS 7.4 on 127.0.0.1 to System.Data.SqlClient and runs the SQL on an SQLite file.
using System;
using System.IO;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        /// <summary>
        /// SqlServer.exe port database-file [seed.sql]: with a seed the database file is made anew.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("użycie: SqlServer.exe <port> <plik bazy> [<skrypt .sql>]");
                return 2;
            }
            if (args.Length > 2)
                SerwerTds.UtworzBaze(args[1], File.ReadAllText(args[2]));

            SerwerTds serwer = new SerwerTds(int.Parse(args[0]), args[1]);
            serwer.Start();
            Console.WriteLine("SqlServer: nasłuch na 127.0.0.1:" + serwer.Port + ", baza " + args[1]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
