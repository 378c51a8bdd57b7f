using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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

        [DllImport("libc")] private static extern int unlink(string path);
        [DllImport("libc")] private static extern int symlink(string target, string path);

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
            // The wait picture is read (by libgdiplus, past MONO_IOMAP) by the literal name "<exe dir>\image\\loading.gif".
            string gif = dir + "\\image\\\\loading.gif";
            unlink(gif);
            symlink(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "image", "loading.gif"), gif);
            // Mono's file dialog opens in the folder it was last in (~/.mono/mwf_config): start from none, not a crowded temp folder.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mono", "mwf_config"));
            var host = TestServer.Host;
            Console.SetIn(new QueueReader());
            Console.SetOut(new Capture());
            var ui = new Thread(() => typeof(FrmMain).Assembly.GetType("TorreLor.Client.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new[] { UserId, "alice", "token-u1001" } }));
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            WaitFor(0, "js: cstojs_SetMainIsLoadDone", 180);
        }

        /// <summary>The program's main window, started (on its own UI thread) before anything else creates it.</summary>
        public static FrmMain Main { get { Start(); return FrmMain.GetInstance(); } }

        /// <summary>
        /// Lets a test put its own databases into the running program (FrmMain's and Cache's); Dispose puts the
        /// program's back.
        /// </summary>
        public static IDisposable OwnDbs()
        {
            var main = Main;
            var fields = typeof(FrmMain).GetFields().Where(f => f.FieldType == typeof(TorreLor.Dapper.DbBase)).ToArray();
            var props = typeof(TorreLor.Client.Common.Cache).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(TorreLor.Dapper.DbBase)).ToArray();
            var saved = fields.Select(f => f.GetValue(main)).ToArray();
            var savedCache = props.Select(p => p.GetValue(null)).ToArray();
            return new Restore(() =>
            {
                for (int i = 0; i < fields.Length; i++) fields[i].SetValue(main, saved[i]);
                for (int i = 0; i < props.Length; i++) props[i].SetValue(null, savedCache[i]);
            });
        }

        private class Restore : IDisposable
        {
            private readonly Action undo;
            public Restore(Action undo) { this.undo = undo; }
            public void Dispose() { undo(); }
        }

        /// <summary>Waits for the toast (ExAlert) with that text, which opens on the program's UI thread, and closes it.</summary>
        public static bool Toast(string text)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(50))
            {
                System.Windows.Forms.Form toast;
                try
                {
                    toast = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
                        .FirstOrDefault(f => f.Controls.Count == 1 && f.Controls[0] is System.Windows.Forms.Label && f.Controls[0].Text == text);
                }
                catch (InvalidOperationException) { continue; } // another toast opened or closed meanwhile on the UI thread
                if (toast != null) { toast.Invoke((System.Windows.Forms.MethodInvoker)toast.Close); return true; }
            }
            return false;
        }

        /// <summary>The lines printed from mark on.</summary>
        public static string[] Lines(int mark) { lock (output) return output.GetRange(mark, output.Count - mark).ToArray(); }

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
            lock (output) throw new TimeoutException("no " + (prefix ?? "return") + " line after: " + string.Join(" | ", output.Skip(Math.Max(from, output.Count - 5))));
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

            // One printed line (a return value may hold line breaks) is one entry.
            public override void WriteLine(string value) { lock (output) { output.Add(line + value); line.Clear(); } }
        }
    }
}
