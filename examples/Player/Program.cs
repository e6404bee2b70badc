// The engine's part: starts the game in the engine stand-in and reads a user's commands from standard input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using com.norvitia.android.plugins.photohelper;
using UnityEngine;

namespace PlayerExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string content = Path.Combine(AppContext.BaseDirectory, "content");
            // Each run gets its own temporary folder. The "N" format gives 32 hex digits with no
            // hyphens.
            string data = Path.Combine(Path.GetTempPath(), "puzzle-player-" + Guid.NewGuid().ToString("N"));
            // An option that takes a value reads the next argument and skips over it; if that
            // option comes last, its value is null. Any unrecognised argument prints the usage
            // line and ends with exit code 2.
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--content": content = next; i++; break;
                    case "--data": data = next; i++; break;
                    case "--photos": PhotoHelper.PhotosFolder = next; i++; break;
                    case "--os": Player.OperatingSystem = next; i++; break;
                    case "--tablet":
                        // 2048 by 1536 at 264 dpi is a 2560-pixel diagonal, about 9.7 inches, so
                        // Globals.IsTablet and Globals.Is2x both hold.
                        Player.ScreenWidth = 2048;
                        Player.ScreenHeight = 1536;
                        Player.ScreenDpi = 264;
                        break;
                    case "--offline": Player.Offline = true; break;
                    case "--admob-nofill": AdStandIn.AdmobFill = false; break;
                    case "--ironsource-nofill": AdStandIn.IronsourceFill = false; break;
                    default:
                        Console.Error.WriteLine("usage: Player [--content DIR] [--data DIR] [--photos DIR] [--tablet] [--offline] [--admob-nofill] [--ironsource-nofill] [--os TEXT]");
                        return 2;
                }
            }
            Console.WriteLine("[player] data folder " + data);

            BlockingCollection<string> lines = new BlockingCollection<string>();
            // Lines are read on their own thread and queued. At end of input, CompleteAdding lets
            // the loop below see IsCompleted and stop.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            });
            // A background thread, so a ReadLine that is still waiting does not keep the process
            // alive.
            reader.IsBackground = true;

            using (Driver driver = new Driver(content, data))
            {
                driver.Start();
                driver.Run(1.5f, true);
                // The reader starts only after 1.5 seconds of real-time frames have run.
                reader.Start();
                bool running = true;
                while (running)
                {
                    string line;
                    // Waits at most one frame step for a command; when none arrives, a single
                    // frame keeps the game running. Each command is echoed, carried out, and then
                    // followed by one second of real-time frames.
                    if (lines.TryTake(out line, (int)(Player.FrameStep * 1000)))
                    {
                        Console.WriteLine("> " + line);
                        running = driver.Execute(line, Console.Out);
                        if (running)
                            driver.Run(1f, true);
                    }
                    else if (lines.IsCompleted)
                        running = false;
                    else
                        Player.Frame();
                }
                // Quit runs before the using block disposes the driver.
                Player.Quit();
            }
            return 0;
        }
    }
}
