// Stand-in for the browser engine that Mono's WebBrowser control lacks (assembly mono-webkit,
// loaded when MONO_BROWSER_ENGINE=webkit). It loads the navigated file, raises LoadFinished
// before Navigate returns so that WinForms fires DocumentCompleted, keeps the elements that have
// an id with their attributes (GetElementById, GetAttribute, SetAttribute) and accepts
// InvokeScript without running script, keeping each call in Scripts. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser
    {
        /// <summary>Every script handed to InvokeScript, in order.</summary>
        public static readonly List<string> Scripts = new List<string>();

        private Dictionary<string, Dictionary<string, string>> elements = new Dictionary<string, Dictionary<string, string>>();
        private string url = "about:blank";

        public WebBrowser()
        {
            Navigation = Dom.Create<INavigation>((name, args) =>
            {
                if (name == "Go" && args.Length > 0 && args[0] is string) Go((string)args[0]);
                if (name == "Reload") Go(url);
                return null;
            });
            Window = Dom.Create<IWindow>((name, args) => name == "get_Document" ? Document : null);
        }

        private void Go(string address)
        {
            url = address;
            string file = address.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(address).LocalPath : address;
            string html = File.Exists(file) ? File.ReadAllText(file) : "";
            elements = new Dictionary<string, Dictionary<string, string>>();
            foreach (Match tag in Regex.Matches(html, @"<(\w+)\b([^>]*)>"))
            {
                Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (Match a in Regex.Matches(tag.Groups[2].Value, @"([\w-]+)\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))"))
                {
                    attributes[a.Groups[1].Value] = System.Net.WebUtility.HtmlDecode(a.Groups[3].Value + a.Groups[4].Value + a.Groups[5].Value);
                }
                if (attributes.ContainsKey("id") && !elements.ContainsKey(attributes["id"])) elements[attributes["id"]] = attributes;
            }
            Document = Dom.Create<IDocument>(DocumentCall);
            // The control opens about:blank when it is created; Internet Explorer raises no
            // DocumentCompleted for that.
            if (address == "about:blank") return;
            // Raised before Navigate returns: the control has no document until LoadFinished,
            // and Internet Explorer keeps one while it navigates, so no timer of the program may
            // find it missing.
            if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(url));
        }

        private object DocumentCall(string name, object[] args)
        {
            switch (name)
            {
                case "get_Url":
                    return url;
                case "InvokeScript":
                    Scripts.Add((string)args[0]);
                    return "";
                case "GetElementById":
                    Dictionary<string, string> attributes;
                    if (!elements.TryGetValue((string)args[0], out attributes)) return null;
                    return Dom.Create<IElement>((member, values) =>
                    {
                        string value;
                        if (member == "GetAttribute") return attributes.TryGetValue((string)values[0], out value) ? value : "";
                        if (member == "SetAttribute") attributes[(string)values[0]] = (string)values[1];
                        return null;
                    });
                default:
                    return null;
            }
        }

        public bool Load(IntPtr handle, int width, int height)
        {
            Initialized = true;
            return true;
        }

        public void Shutdown() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void Render(byte[] data) { }
        public void Render(string html) { }
        public void Render(string html, string uri, string contentType) { }
        public void ExecuteScript(string script) { Scripts.Add(script); }

        public bool Initialized { get; private set; }
        public IWindow Window { get; private set; }
        public IDocument Document { get; private set; }
        public bool Offline { get; set; }
        public INavigation Navigation { get; private set; }

        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;
    }

    /// <summary>
    /// A DOM interface answered by one function of the member's name and arguments; members it
    /// does not answer give null, or the default of a value type.
    /// </summary>
    internal class Dom : RealProxy
    {
        private readonly Func<string, object[], object> call;

        private Dom(Type type, Func<string, object[], object> call) : base(type) { this.call = call; }

        public static T Create<T>(Func<string, object[], object> call)
        {
            return (T)new Dom(typeof(T), call).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage message = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)message.MethodBase;
            object result = message.MethodName == "GetHashCode" ? GetHashCode() : call(message.MethodName, message.Args);
            if (message.MethodName == "Equals") result = ReferenceEquals(message.Args[0], GetTransparentProxy());
            if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void)) result = Activator.CreateInstance(method.ReturnType);
            return new ReturnMessage(result, null, 0, message.LogicalCallContext, message);
        }
    }
}
