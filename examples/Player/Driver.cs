// The engine's part: runs the built scene and carries out a user's commands on it.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Server;
using UnityEngine;

namespace PlayerExample
{
    /// <summary>
    /// Owns the content server and the built scene for one session. The constructor sets the static
    /// Player paths and host map, Start loads the scene, and Run, RunUntil and Execute advance it.
    /// Dispose resets the static Player and AdStandIn state before stopping the server, so a later
    /// Driver starts from scratch.
    /// </summary>
    public class Driver : IDisposable
    {
        /// <summary>
        /// Built once in the constructor. Its Panels list, in the order SceneBuilder added them, is
        /// what Screen prints and Tap searches.
        /// </summary>
        public Scene Scene;
        public ContentServer Server;

        /// <summary>Starts the server stand-in on contentDir, maps the game's hosts to it and builds the scene.</summary>
        public Driver(string contentDir, string dataDir)
        {
            // Created first, because both Player.DataPath and the server's error log point into
            // it. An existing folder is kept as it is.
            Directory.CreateDirectory(dataDir);
            Player.DataPath = dataDir;
            Server = new ContentServer(contentDir, Path.Combine(dataDir, "server-errorlog.txt"));
            // Started before the host lines below, which read Server.Port.
            Server.Start();
            // Both game hosts map to the same local port, so content fetches and error reports
            // reach this one server.
            Player.Hosts["content.example"] = "127.0.0.1:" + Server.Port;
            Player.Hosts["errorlog.example"] = "127.0.0.1:" + Server.Port;
            Scene = SceneBuilder.Build();
        }

        public void Start()
        {
            Player.LoadScene();
        }

        /// <summary>Runs frames for the given seconds of game time, at real speed when realTime is set.</summary>
        public void Run(float seconds, bool realTime = false)
        {
            // Runs at least one frame, even for zero seconds. The count truncates: with a step of
            // 0.02, 1.5 seconds gives 75 frames and 0.05 seconds gives 2.
            int frames = Math.Max(1, (int)(seconds / Player.FrameStep));
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; i < frames; i++)
            {
                Player.Frame();
                // In real time each frame ends at its due time on the clock, and the last one no
                // sooner than the seconds given.
                double due = i + 1 < frames ? (i + 1) * Player.FrameStep : seconds;
                // Sleeps the remaining milliseconds, never less than 1 so the loop does not spin,
                // and rechecks the clock after each sleep. The download wait that follows is
                // capped at 5000 one-millisecond sleeps, so a request that never ends cannot stall
                // the run.
                while (realTime && clock.Elapsed.TotalSeconds < due)
                    Thread.Sleep(Math.Max(1, (int)((due - clock.Elapsed.TotalSeconds) * 1000)));
                // Off real time, a frame waits for the web requests it started.
                for (int wait = 0; !realTime && Player.Downloads > 0 && wait < 5000; wait++)
                    Thread.Sleep(1);
            }
        }

        /// <summary>Runs frames until the condition holds or maxSeconds of game time pass.</summary>
        public bool RunUntil(Func<bool> condition, float maxSeconds = 10)
        {
            // The condition is checked before each frame and once more after the last one, so a
            // state reached on the final frame still returns true. About maxSeconds / FrameStep
            // frames run, and the 2 ms sleeps give background work real time between frames.
            for (float t = 0; t < maxSeconds; t += Player.FrameStep)
            {
                if (condition())
                    return true;
                Player.Frame();
                Thread.Sleep(2);
            }
            return condition();
        }

        /// <summary>The active objects of the visible panels and the ads, one line each.</summary>
        public string Screen()
        {
            StringBuilder sb = new StringBuilder();
            // A panel that is inactive in the hierarchy is skipped together with all its objects.
            foreach (Transform panel in Scene.Panels)
            {
                if (panel.gameObject.activeInHierarchy)
                    Print(panel, 0, sb);
            }
            // Always the last line, even when no panel is visible.
            sb.Append("ads: interstitial=" + (AdStandIn.Showing ?? "none") + " banner=" + (AdStandIn.BannerVisible ? "shown" : "hidden") + "\n");
            return sb.ToString();
        }

        /// <summary>
        /// Walks depth-first, parent before children, indenting two spaces per level. An object
        /// with activeSelf false ends the walk for its whole subtree. As built, the Play button in
        /// the options under the packs panel prints as "    Play [tap]", followed by its child "
        /// PlayLabel "Play"".
        /// </summary>
        static void Print(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf)
                return;
            string line = "";
            tk2dTextMesh label = t.GetComponent<tk2dTextMesh>();
            if (label != null && !string.IsNullOrEmpty(label.text))
                line += " \"" + label.text.Replace("\n", "\\n") + "\"";
            tk2dSprite sprite = t.GetComponent<tk2dSprite>();
            if (sprite != null && !string.IsNullOrEmpty(sprite.CurrentSpriteName))
                line += " sprite=" + sprite.CurrentSpriteName;
            Renderer renderer = t.GetComponent<Renderer>();
            if (renderer != null && renderer.sharedMaterial != null && renderer.sharedMaterial.mainTexture != null)
                line += " picture=" + renderer.sharedMaterial.mainTexture.width + "x" + renderer.sharedMaterial.mainTexture.height;
            tk2dUIScrollbar bar = t.GetComponent<tk2dUIScrollbar>();
            // Prints two decimals with a point in any culture, so 0.5 prints as 0.50.
            if (bar != null)
                line += " value=" + bar.Value.ToString("0.00", CultureInfo.InvariantCulture);
            tk2dUIToggleControl toggle = t.GetComponent<tk2dUIToggleControl>();
            if (toggle != null)
                line += toggle.IsOn ? " on" : " off";
            if (t.GetComponent<tk2dUIItem>() != null)
                line += " [tap]";
            sb.Append(new string(' ', depth * 2) + t.name + line + "\n");
            for (int i = 0; i < t.childCount; i++)
                Print(t.GetChild(i), depth + 1, sb);
        }

        /// <summary>Taps the first visible button or tile whose name or own label reads text.</summary>
        public bool Tap(string text)
        {
            // Panels are tried from last to first, so the message box, added last by SceneBuilder,
            // wins over a matching button on a panel beneath it. Only the first match is clicked.
            for (int i = Scene.Panels.Count - 1; i >= 0; i--)
            {
                if (!Scene.Panels[i].gameObject.activeInHierarchy)
                    continue;
                tk2dUIItem item = FindTap(Scene.Panels[i], text.Trim());
                if (item != null)
                {
                    item.SimulateClick();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pre-order search: an object is tested before its children, and an inactive object hides
        /// its whole subtree. A match needs a tk2dUIItem plus either the object's name or one of
        /// its own labels equal to text, ignoring case.
        /// </summary>
        static tk2dUIItem FindTap(Transform t, string text)
        {
            if (!t.gameObject.activeSelf)
                return null;
            tk2dUIItem item = t.GetComponent<tk2dUIItem>();
            if (item != null && (string.Equals(t.name, text, StringComparison.OrdinalIgnoreCase) || HasLabel(t, text)))
                return item;
            for (int i = 0; i < t.childCount; i++)
            {
                tk2dUIItem found = FindTap(t.GetChild(i), text);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Only direct children count. A child that is itself tappable is left out, so a nested
        /// button's label cannot make its parent match.
        /// </summary>
        static bool HasLabel(Transform t, string text)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                tk2dTextMesh label = c.GetComponent<tk2dTextMesh>();
                if (c.gameObject.activeSelf && c.GetComponent<tk2dUIItem>() == null && label != null && string.Equals(label.text, text, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when no object has the name or the object lacks a T.
        /// </summary>
        static T Named<T>(string name) where T : Component
        {
            GameObject go = GameObject.Find(name);
            return go == null ? null : go.GetComponent<T>();
        }

        /// <summary>Carries out one command line; false for quit.</summary>
        public bool Execute(string line, TextWriter output)
        {
            // Splits into at most two parts: "slide SizeSlider 0.25" becomes "slide" and
            // "SizeSlider 0.25". An empty or blank line does nothing and keeps the session going.
            string[] parts = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            // Command names are matched exactly, so case counts.
            switch (parts[0])
            {
                case "screen":
                    output.Write(Screen());
                    break;
                case "tap":
                    if (!Tap(arg))
                        output.WriteLine("nothing to tap reads " + arg);
                    break;
                case "slide":
                    // The rest splits at spaces into the slider's object name and its value. A
                    // missing value is reported the same way as a missing slider.
                    string[] slide = arg.Split(' ');
                    tk2dUIScrollbar bar = Named<tk2dUIScrollbar>(slide[0]);
                    if (bar == null || slide.Length < 2)
                    {
                        output.WriteLine("no slider " + arg);
                        break;
                    }
                    bar.Value = float.Parse(slide[1], CultureInfo.InvariantCulture);
                    bar.Release();
                    break;
                case "toggle":
                    tk2dUIToggleControl toggle = Named<tk2dUIToggleControl>(arg);
                    if (toggle == null)
                        output.WriteLine("no toggle " + arg);
                    else
                        toggle.IsOn = !toggle.IsOn;
                    break;
                case "scroll":
                    // Needs no name, because it always moves the main packs list's scrollbar.
                    Scene.Packs.Scrollbar.Value = float.Parse(arg, CultureInfo.InvariantCulture);
                    break;
                case "key":
                    KeyCode key;
                    // Key names ignore case, so "key escape" presses KeyCode.Escape. An unknown
                    // name is ignored without a message.
                    if (Enum.TryParse(arg, true, out key))
                        Player.PressKey(key);
                    break;
                case "wait":
                    // Waits in real time, so background downloads get real time to finish.
                    Run(float.Parse(arg, CultureInfo.InvariantCulture), true);
                    break;
                case "pause":
                    Player.Pause();
                    break;
                case "resume":
                    Player.Resume();
                    break;
                case "close-ad":
                    AdStandIn.CloseAd();
                    break;
                case "offline":
                    Player.Offline = true;
                    break;
                case "online":
                    Player.Offline = false;
                    break;
                // The only command that ends the session. An unknown command is reported and the
                // session goes on.
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command " + parts[0]);
                    break;
            }
            return true;
        }

        /// <summary>
        /// The static Player and AdStandIn state is reset before the server is disposed.
        /// </summary>
        public void Dispose()
        {
            Player.Reset();
            AdStandIn.Reset();
            Server.Dispose();
        }
    }
}
