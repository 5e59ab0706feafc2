using System;
using System.Data.SqlClient;
using System.IO;
using FireFormInterfaces;
using SqlServerStandIn;

namespace FireForm.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free port with the project's own schema script, and hands
    /// out connections to it as the forms program would.
    /// </summary>
    public class StandInDatabase : IDatabaseConnection
    {
        public static readonly string Root = FindRoot();

        public StandInDatabase()
        {
            var server = TdsServer.Start(Schema.Load(File.ReadAllText(Path.Combine(Root, "src/FireFormData/Forms2026/_1098_T.sql"))), 0);
            ConnectionString = $"Data Source=127.0.0.1,{server.Port};Initial Catalog=FireForms;User ID=tests;Password=tests;Encrypt=False";
        }

        public string ConnectionString { get; }
        public SqlConnection Connection => new SqlConnection(ConnectionString);
        public SqlTransaction Transaction => null;

        private static string FindRoot()
        {
            var directory = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(directory, "src")))
            {
                directory = Path.GetDirectoryName(directory);
            }
            return directory;
        }
    }
}
