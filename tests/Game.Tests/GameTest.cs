using System;
using System.IO;
using PlayerExample;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game in the Player's scene against the server stand-in, in a fresh data folder.</summary>
    public abstract class GameTest : IDisposable
    {
        protected static readonly string SampleContent = Path.Combine(AppContext.BaseDirectory, "content");
        protected readonly string Data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        protected Driver Game;

        protected PacksBehaviour Packs { get { return Game.Scene.Packs; } }

        /// <summary>Starts the game and runs it until the server's files are in.</summary>
        protected Driver Start(string content = null)
        {
            OnlineOptions.showad1 = OnlineOptions.showad2 = OnlineOptions.showad3 = 1;
            OnlineOptions.interstitialsetup2 = "admob,ironsource";
            Game = new Driver(content ?? SampleContent, Data);
            Game.Start();
            Game.Run(1);
            return Game;
        }

        /// <summary>Quits and starts again on the same data folder.</summary>
        protected void Restart(string content = null)
        {
            Player.Quit();
            Game.Dispose();
            Start(content);
        }

        /// <summary>A copy of the sample content with the given files written over it.</summary>
        protected string Content(params string[] nameThenText)
        {
            string dir = Path.Combine(Data + "-content");
            foreach (string file in Directory.GetFiles(SampleContent, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(dir, Path.GetRelativePath(SampleContent, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            for (int i = 0; i + 1 < nameThenText.Length; i += 2)
                File.WriteAllText(Path.Combine(dir, nameThenText[i]), nameThenText[i + 1]);
            return dir;
        }

        /// <summary>Taps and lets a second of frames run, as the Player does after each command.</summary>
        protected void Tap(string text)
        {
            Assert.True(Game.Tap(text), "nothing to tap reads " + text);
            Game.Run(1);
        }

        public void Dispose()
        {
            if (Game != null)
                Game.Dispose();
            foreach (string dir in new string[] { Data, Data + "-content" })
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }
    }
}
