// Stand-in for SQL Server written for this project: starts the TDS listener by hand.
using System;
using System.IO;
using System.Threading;

namespace SqlServerStub
{
    internal static class Program
    {
        /// <summary>
        /// SqlServerStub.exe [port, 0 for a free one] [SQLite database file]
        /// </summary>
        private static void Main(string[] args)
        {
            int nPort = args.Length > 0 ? int.Parse(args[0]) : 0;
            string strDatabase = Path.GetFullPath(args.Length > 1 ? args[1] : "stub.db");
            TdsServer server = new TdsServer(strDatabase);
            Console.WriteLine("SQL Server stand-in on Server=127.0.0.1,{0};User Id=sa;Password=x (database {1})", server.Start(nPort), strDatabase);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
