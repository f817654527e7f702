// Replacement for the UDTools server: the console program, `UDToolsServer.exe [port] [dataDir]`.
using System;
using System.IO;
using System.Threading;

namespace UDToolsServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4650;
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            new Server(port, dataDir).Start();
            Console.WriteLine("UDTools server listening on http://localhost:{0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
