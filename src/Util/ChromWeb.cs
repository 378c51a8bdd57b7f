using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Chromium.Event;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;

namespace TorreLor.Client.Util
{
    /// <summary>
    /// The page bridge: hosts the browser in a panel, registers the page's C# functions and runs scripts in the page.
    /// </summary>
    public class ChromWeb
    {
        // Scripts sent before the page has loaded wait here and run in order once it has.
        private readonly List<string> pending = new List<string>();
        private bool loaded;

        public ChromWeb(string path, Panel panel_center)
        {
            chrome = new ChromiumWebBrowser(path);
            chrome.Dock = DockStyle.Fill;
            chrome.OnLoadingStateChange += Chrome_OnLoadingStateChange;
            panel_center.Controls.Add(chrome);
            Common.ConstOperation.cwb = chrome; // watched by the reload check (ToolUtils.canReloadChrome)
        }

        public ChromiumWebBrowser chrome { get; private set; }

        public ChromiumWebBrowser getWebBrowser()
        {
            return chrome;
        }

        private void Chrome_OnLoadingStateChange(object sender, CfxOnLoadingStateChangeEventArgs e)
        {
            lock (pending)
            {
                loaded = !e.IsLoading;
                if (!loaded) return;
                foreach (string script in pending) chrome.ExecuteJavascript(script);
                pending.Clear();
            }
        }

        /// <summary>
        /// Registers a function the page calls: frameName "" is the main page, otherwise the frame of that name.
        /// </summary>
        public void addJsEventHandler(string frameName, string functionName, CfrV8HandlerExecuteEventHandler handler)
        {
            JSObject obj = string.IsNullOrEmpty(frameName) ? chrome.GlobalObject : chrome.GlobalObjectForFrame(frameName);
            obj.AddFunction(functionName).Execute += handler;
        }

        public void setReturnValue(object value, CfrV8HandlerExecuteEventArgs e)
        {
            e.SetReturnValue(value is bool ? CfrV8Value.CreateBool((bool)value) : CfrV8Value.CreateString(value == null ? null : value.ToString()));
        }

        /// <summary>
        /// Calls the page's function with the arguments as JavaScript values; any thread, also before the page has loaded.
        /// </summary>
        public void addCSharpToJsEventHandler(string funcName, params object[] args)
        {
            ExecuteJavascript(funcName + "(" + (args == null ? "" : string.Join(", ", Array.ConvertAll(args, a => JsonConvert.SerializeObject(a)))) + ")");
        }

        public void ExecuteJavascript(string code)
        {
            lock (pending)
            {
                if (loaded) chrome.ExecuteJavascript(code); else pending.Add(code);
            }
        }

        public void ExecuteScriptAsync(string name, string script)
        {
            ExecuteJavascript(script);
        }
    }
}
