// Stand-in for the game's content and error-log server: the standalone runner (--content DIR --log FILE --port N).
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string content = Path.Combine(AppContext.BaseDirectory, "content"), log = "errorlog.txt";
            int port = 0;
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--content" && value != null) content = value;
                else if (args[i] == "--log" && value != null) log = value;
                else if (args[i] != "--port" || !int.TryParse(value, out port))
                {
                    Console.Error.WriteLine("usage: Server [--content DIR] [--log FILE] [--port N]");
                    return 2;
                }
            }
            if (!Directory.Exists(content)) { Console.Error.WriteLine("No content folder: " + content); return 1; }
            using (var server = new ContentServer(content, log) { Port = port })
            {
                server.Start();
                Console.WriteLine("Serving " + Path.GetFullPath(content) + " at " + server.Url + ", error log " + Path.GetFullPath(log));
                Console.WriteLine("Press Enter or Ctrl+C to stop.");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                // With no console input (end of input at once) only Ctrl+C stops it.
                new Thread(() => { if (Console.In.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
                stop.Wait();
            }
            return 0;
        }
    }
}
