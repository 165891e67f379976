/*
 * Stand-in for Microsoft SQL Server for this project's tests and hosts.
 * Starts the TDS listener on 127.0.0.1: SqlServer.exe <dataFolder> [port]
 * (port defaults to SQLSERVER_STANDIN_PORT, else 14330) and runs until killed or Enter is pressed.
 */
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SqlServer.exe <dataFolder> [port]");
                return 2;
            }
            string port = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
            using (TdsServer server = new TdsServer(args[0], string.IsNullOrEmpty(port) ? 14330 : int.Parse(port)))
            {
                server.Start();
                Console.WriteLine("listening on 127.0.0.1:" + server.Port);
                // Without a console (started in the background) ReadLine returns null at once: keep running then.
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            return 0;
        }
    }
}
