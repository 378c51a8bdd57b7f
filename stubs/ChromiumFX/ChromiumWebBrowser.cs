// Stand-in for the ChromiumFX browser: a plain Control that renders nothing; its console (stdin/stdout) plays the page.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Chromium.WebBrowser
{
    public class ChromiumWebBrowser : Control
    {
        private static ChromiumWebBrowser current;
        private static Thread console;
        private bool loadPending;

        public ChromiumWebBrowser(string initialUrl) { Browser = new CfxBrowser(); LoadUrl(initialUrl); }

        public CfxBrowser Browser { get; private set; }
        public event CfxOnLoadingStateChangeEventHandler OnLoadingStateChange;

        public JSObject GlobalObject { get { return GlobalObjectForFrame(""); } }

        public JSObject GlobalObjectForFrame(string frameName)
        {
            lock (Browser.frames)
            {
                JSObject o;
                if (!Browser.frames.TryGetValue(frameName, out o)) Browser.frames[frameName] = o = new JSObject();
                return o;
            }
        }

        // The page is "loaded" once the control has a window: the loading-state events come on the UI thread.
        public void LoadUrl(string url)
        {
            // The url is never fetched. Only the loading-state pair (IsLoading true, then false)
            // is raised once the control has a window, whereas ChromiumFX navigates the browser to
            // the url.
            current = this;
            if (IsHandleCreated) BeginInvoke((MethodInvoker)RaiseLoad); else loadPending = true;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (loadPending) { loadPending = false; BeginInvoke((MethodInvoker)RaiseLoad); }
        }

        private void RaiseLoad()
        {
            Browser.HasDocument = false;
            OnLoadingStateChange?.Invoke(this, new CfxOnLoadingStateChangeEventArgs(Browser, true));
            Browser.HasDocument = true;
            OnLoadingStateChange?.Invoke(this, new CfxOnLoadingStateChangeEventArgs(Browser, false));
            lock (typeof(ChromiumWebBrowser))
                if (console == null || !console.IsAlive) { console = new Thread(ReadConsole) { IsBackground = true }; console.Start(); }
        }

        /// <summary>
        /// The code never runs: it is only echoed to standard output, and true is returned.
        /// ChromiumFX sends it to the browser's main frame to be executed there.
        /// </summary>
        public bool ExecuteJavascript(string code)
        {
            Console.Out.WriteLine("js: " + code);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (current == this) current = null;
            base.Dispose(disposing);
        }

        private JSFunction Find(string frame, string name)
        {
            JSObject o; JSFunction f = null;
            lock (Browser.frames) Browser.frames.TryGetValue(frame, out o);
            if (o != null) lock (o.functions) o.functions.TryGetValue(name, out f);
            return f;
        }

        // Each line: ["<frame or empty>", "<function>", "arg0", ...]; the function's handler runs on the UI thread.
        private static void ReadConsole()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                try
                {
                    JArray a = JArray.Parse(line);
                    string name = (string)a[1];
                    var args = new List<CfrV8Value>();
                    for (int i = 2; i < a.Count; i++)
                        args.Add(CfrV8Value.CreateString(a[i].Type == JTokenType.String ? (string)a[i] : a[i].ToString(Formatting.None)));
                    ChromiumWebBrowser b = current;
                    JSFunction f = b == null ? null : b.Find((string)a[0] ?? "", name);
                    if (f == null) { Console.Out.WriteLine("error: no function " + name + " in frame '" + a[0] + "'"); continue; }
                    var e = new CfrV8HandlerExecuteEventArgs(name, args.ToArray());
                    b.Invoke((MethodInvoker)(() => f.RaiseExecute(e)));
                    Console.Out.WriteLine(e.ReturnValue == null ? "return:" : "return: " + e.ReturnValue);
                }
                catch (Exception ex)
                {
                    Console.Out.WriteLine("error: " + ex.Message);
                }
            }
        }
    }

    public class JSObject
    {
        internal readonly Dictionary<string, JSFunction> functions = new Dictionary<string, JSFunction>();

        public JSFunction AddFunction(string functionName)
        {
            var f = new JSFunction();
            lock (functions) functions[functionName] = f;
            return f;
        }
    }

    public class JSFunction
    {
        public event CfrV8HandlerExecuteEventHandler Execute;
        internal void RaiseExecute(CfrV8HandlerExecuteEventArgs e) { Execute?.Invoke(this, e); }
    }
}
