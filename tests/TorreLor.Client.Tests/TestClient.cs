using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace TorreLor.Client.Tests
{
    /// <summary>
    /// The program started once as README starts it (Program.Main on a UI thread) against TestServer, with the
    /// browser stand-in's console (standard input and output) played by the tests.
    /// </summary>
    internal static class TestClient
    {
        public const string UserId = "u1001";
        private static readonly BlockingCollection<string> input = new BlockingCollection<string>();
        private static readonly List<string> output = new List<string>();
        private static bool started;

        /// <summary>Starts the program and waits until the page load has run to its end.</summary>
        public static void Start()
        {
            lock (output)
            {
                if (started) return;
                started = true;
            }
            // The program keeps its files beside the executable (here the shared test host): start from none of this user's.
            string dir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            foreach (var f in Directory.GetFiles(dir, "DmsDataBase.db*")) File.Delete(f);
            if (Directory.Exists(Path.Combine(dir, "config", "userInfos"))) Directory.Delete(Path.Combine(dir, "config", "userInfos"), true);
            var host = TestServer.Host;
            Console.SetIn(new QueueReader());
            Console.SetOut(new Capture());
            var ui = new Thread(() => typeof(FrmMain).Assembly.GetType("TorreLor.Client.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new[] { UserId, "alice", "token-u1001" } }));
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            WaitFor(0, "js: cstojs_SetMainIsLoadDone", 90);
        }

        /// <summary>Plays one console line and returns what the stand-in printed after "return:" (null on "error:").</summary>
        public static string Call(string frame, string function, params string[] args)
        {
            Start();
            int from = Mark();
            var line = new JArray(frame, function);
            foreach (var a in args) line.Add(a);
            input.Add(line.ToString(Newtonsoft.Json.Formatting.None));
            string got = WaitFor(from, null, 30);
            return got.StartsWith("return:") ? got.Substring(7).TrimStart() : null;
        }

        /// <summary>The number of lines printed so far; pass it to Js to look only at what came after.</summary>
        public static int Mark() { lock (output) return output.Count; }

        /// <summary>Waits for a "js:" line after mark that contains the given text, and returns it.</summary>
        public static string Js(int mark, string text, int seconds = 30) { return WaitFor(mark, "js: " + text, seconds); }

        private static string WaitFor(int from, string prefix, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                lock (output)
                {
                    for (int i = from; i < output.Count; i++)
                    {
                        string l = output[i];
                        if (prefix == null ? (l.StartsWith("return:") || l.StartsWith("error:")) : l.StartsWith("js: ") && l.Contains(prefix.Substring(4)))
                            return l;
                    }
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no " + (prefix ?? "return") + " line");
        }

        private class QueueReader : TextReader
        {
            public override string ReadLine() { return input.Take(); }
        }

        private class Capture : TextWriter
        {
            private readonly StringBuilder line = new StringBuilder();
            public override Encoding Encoding { get { return Encoding.UTF8; } }

            public override void Write(char value)
            {
                lock (output)
                {
                    if (value == '\n') { output.Add(line.ToString().TrimEnd('\r')); line.Clear(); }
                    else line.Append(value);
                }
            }

            public override void WriteLine(string value) { lock (output) { Write(value); Write('\n'); } }
        }
    }
}
