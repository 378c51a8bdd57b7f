// Stand-in for the ChromiumFX browser: the browser and V8 types the client uses; ChromiumWebBrowser.cs plays the page.
using System;
using System.Collections.Generic;

namespace Chromium
{
    public class CfxBrowser
    {
        internal readonly Dictionary<string, WebBrowser.JSObject> frames = new Dictionary<string, WebBrowser.JSObject>();
        public bool HasDocument { get; internal set; }
        public List<string> GetFrameNames() { lock (frames) return new List<string>(frames.Keys); }
    }
}

namespace Chromium.Event
{
    public delegate void CfxOnLoadingStateChangeEventHandler(object sender, CfxOnLoadingStateChangeEventArgs e);

    public class CfxOnLoadingStateChangeEventArgs : EventArgs
    {
        internal CfxOnLoadingStateChangeEventArgs(CfxBrowser browser, bool isLoading) { Browser = browser; IsLoading = isLoading; }
        public CfxBrowser Browser { get; private set; }
        public bool IsLoading { get; private set; }
    }
}

namespace Chromium.Remote
{
    /// <summary>
    /// Every value is kept only as its text, so CreateBool(true) cannot be told apart from the
    /// string "true". A ChromiumFX V8 value keeps its JavaScript type.
    /// </summary>
    public class CfrV8Value
    {
        private readonly string value;
        private CfrV8Value(string value) { this.value = value ?? ""; }
        public static CfrV8Value CreateString(string value) { return new CfrV8Value(value); }
        public static CfrV8Value CreateBool(bool value) { return new CfrV8Value(value ? "true" : "false"); }
        public override string ToString() { return value; }
    }
}

namespace Chromium.Remote.Event
{
    public delegate void CfrV8HandlerExecuteEventHandler(object sender, CfrV8HandlerExecuteEventArgs e);

    public class CfrV8HandlerExecuteEventArgs : EventArgs
    {
        internal CfrV8Value ReturnValue;
        internal CfrV8HandlerExecuteEventArgs(string name, CfrV8Value[] arguments) { Name = name; Arguments = arguments; }
        public string Name { get; private set; }
        public CfrV8Value[] Arguments { get; private set; }
        public void SetReturnValue(CfrV8Value value) { ReturnValue = value; }
    }
}
