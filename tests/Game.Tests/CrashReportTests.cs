using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CrashReportTests : GameTest
    {
        NorvitiaExceptionHandler Handler { get { return Game.Scene.ExceptionHandler; } }

        string[] Reports()
        {
            string file = Path.Combine(Data, "server-errorlog.txt");
            // Before the first report arrives the log file does not exist, so an empty array
            // stands for no reports rather than an exception.
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        [Fact]
        public void ErrorsReachTheServerLogWithTheirFields()
        {
            Start();
            Debug.LogWarning("only a warning");
            Game.Run(1);
            Assert.Empty(Reports()); // the start's plain logs and the warning
            Handler.CrashLog("Interstitial Ad Exception", "at NorvitiaAdSystem.CallNextAdSystem", "slot=admob");
            Game.Run(0);
            Player.Schedule(0, () => { throw new InvalidOperationException("tile broke"); });
            // Frames run until the handler's result reads "Logged! 2", which comes after the
            // second report; the exception thrown in the scheduled callback is the second one.
            Assert.True(Game.RunUntil(() => Handler.result == "Logged! 2"));
            string[] reports = Reports();
            Assert.Equal(2, reports.Length);
            Assert.StartsWith("Error=First -> Interstitial Ad Exception | StackTrace=at NorvitiaAdSystem.CallNextAdSystem | Key=YOUR_ERROR_LOG_KEY | Data=slot=admob |", reports[0]);
            foreach (string field in new[] { "Error=InvalidOperationException: tile broke | StackTrace=   at ", "Key=YOUR_ERROR_LOG_KEY | Data= |",
                "Product=Jigsaw Puzzle - GooglePlay | Version=1.2.9 - 42 | DeviceModel=Stand-in Phone", "LoadedLevelName=Main",
                "OperatingSystem=Android OS 14", "Platform=Android | SystemMemorySize=4096" })
                Assert.Contains(field, reports[1]);
        }

        [Fact]
        public void DuplicatesOfflineAndTheLimitOfFive()
        {
            Start();
            Action<string, string> crash = (error, data) =>
            {
                Handler.CrashLog(error, "at Stack", data);
                Game.Run(0);
            };
            crash("A", "1");
            crash("A", "1");
            crash("A", "2");
            Player.Offline = true;
            crash("B", "");
            Player.Offline = false;
            crash("B", ""); // recorded while offline, so never sent
            crash("C", "");
            crash("D", "");
            crash("E", ""); // the sixth distinct one
            Debug.LogError("F");
            Game.Run(1);
            // Each line is split on " | "; field 0 minus "Error=" (6 characters) and field 3 minus
            // "Data=" (5 characters) give pairs such as "First -> A|1". The repeated A|1 is
            // absent, B is absent, and neither E nor the logged error F appears.
            Assert.Equal(new[] { "First -> A|1", "A|2", "C|", "D|" },
                Reports().Select(r => r.Split(" | ")).Select(f => f[0].Substring(6) + "|" + f[3].Substring(5)));
        }
    }
}
