// Stand-in for the service's server: console start. Usage: mono Server.exe <port> [users.json]
using System;
using System.Threading;

namespace TorreLor.Server
{
    static class Program
    {
        static void Main(string[] args)
        {
            var host = new ServerHost(args.Length > 1 ? args[1] : null);
            host.Start(int.Parse(args[0]));
            Console.WriteLine("server on 127.0.0.1:" + host.Port + " (queue " + host.QueuePort + ", online " + host.OnlinePort + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
