// A stand-in for SQL Server, for this project's own statements only: a TDS server on 127.0.0.1 that
// holds the tables of a schema script in memory. It is not SQL Server and runs no other SQL.
using System;
using System.IO;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/SqlServerStandIn -- schema.sql port
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn <schema script> <port>");
                return 2;
            }
            Console.WriteLine("SqlServerStandIn: a stand-in for SQL Server, for this project's own statements only.");
            Console.WriteLine("It keeps its tables in memory; they are gone when it stops.");
            var database = Schema.Load(File.ReadAllText(args[0]));
            var server = TdsServer.Start(database, int.Parse(args[1]));
            Console.WriteLine($"Listening on 127.0.0.1:{server.Port}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
