using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using SqlServerStandIn;

namespace SageDigitalArchive.Tests
{
    /// <summary>
    /// One SQL Server stand-in for the test class, on a free port, keeping its databases in a
    /// temporary folder; also the sample documents the tests import.
    /// </summary>
    public sealed class ArchiveFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "archive-tests-" + Guid.NewGuid().ToString("N"));
        readonly TdsServer _server;

        public ArchiveFixture()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "data"));
            _server = new TdsServer(Path.Combine(Folder, "data"), 0);
            _server.Start();
        }

        public string ConnectionString(string database)
        {
            return "Data Source=127.0.0.1," + _server.Port + ";Initial Catalog=" + database + ";User ID=sa;Password=x;";
        }

        /// <summary>Writes a document with the given contents and a fixed last-write time.</summary>
        public string Document(string name, byte[] contents)
        {
            string file = Path.Combine(Folder, name);
            File.WriteAllBytes(file, contents);
            File.SetLastWriteTime(file, new DateTime(2024, 5, 6, 7, 8, 9));
            return file;
        }

        /// <summary>Runs one of the archive's procedures and returns its rows by column name.</summary>
        public List<Dictionary<string, object>> Call(string database, string procedure, params object[] namesAndValues)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var connection = new SqlConnection(ConnectionString(database)))
            using (var command = new SqlCommand(procedure, connection) { CommandType = CommandType.StoredProcedure })
            {
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    command.Parameters.AddWithValue((string)namesAndValues[i], namesAndValues[i + 1]);
                connection.Open();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>();
                        for (int c = 0; c < reader.FieldCount; c++)
                            row[reader.GetName(c)] = reader.GetValue(c);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        public void Dispose()
        {
            _server.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
