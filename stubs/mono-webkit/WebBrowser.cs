// Stand-in for the web browser engine behind Mono's System.Windows.Forms.WebBrowser, which has none
// that works here. Mono loads it from the assembly mono-webkit when MONO_BROWSER_ENGINE=webkit. It
// keeps a DOM (Dom.cs), reads res://<file>.dll/<name> pages from a resource assembly's manifest
// resources, fetches and submits forms over HTTP (through http_proxy, as every WebRequest here does),
// keeps a history, and raises LoadFinished after the navigating call has returned. It draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

#pragma warning disable 67 // events that this engine never raises

namespace Mono.WebKit
{
	public class WebBrowser : IWebBrowser, INavigation
	{
		private Control _owner;
		// One document object for the engine's life, as Mono's HtmlDocument keeps the one it was
		// given; each page replaces its contents.
		private Document _document;
		private List<KeyValuePair<string, Element>> _history = new List<KeyValuePair<string, Element>>();
		private int _current = -1;

		public WebBrowser()
		{
			_document = new Document(this);
		}

		public bool Load(IntPtr handle, int width, int height)
		{
			_owner = Control.FromHandle(handle);
			return true;
		}

		public IDocument Document { get { return _document; } }
		public INavigation Navigation { get { return this; } }
		public IWindow Window { get { return null; } }
		public bool Initialized { get { return true; } }
		public bool Offline { get; set; }

		public void Go(string url)
		{
			Show(url, Fetch(url, null));
		}

		public void Go(string url, LoadFlags flags)
		{
			Go(url);
		}

		/// <summary>
		/// Posts the form's fields, url-encoded, to its action and shows the answer.
		/// </summary>
		internal void Submit(Element form)
		{
			StringBuilder body = new StringBuilder();
			foreach (Element field in form.Descendants()) {
				string name = field.RawAttribute("name");
				string type = field.RawAttribute("type").ToLowerInvariant();
				if (name == "" || (field.TagName != "INPUT" && field.TagName != "TEXTAREA" && field.TagName != "SELECT"))
					continue;
				if ((type == "checkbox" || type == "radio") && field.GetAttribute("checked") != "True")
					continue;
				if (body.Length > 0)
					body.Append('&');
				body.Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(field.GetAttribute("value")));
			}
			string action = form.RawAttribute("action");
			Show(action, Fetch(action, body.ToString()));
		}

		/// <summary>
		/// The page at url as HTML.
		/// </summary>
		private string Fetch(string url, string postData)
		{
			try {
				if (url.StartsWith("res://", StringComparison.OrdinalIgnoreCase))
					return ReadResource(url);
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				if (postData != null) {
					byte[] bytes = Encoding.UTF8.GetBytes(postData);
					request.Method = "POST";
					request.ContentType = "application/x-www-form-urlencoded";
					request.ContentLength = bytes.Length;
					using (Stream stream = request.GetRequestStream())
						stream.Write(bytes, 0, bytes.Length);
				}
				using (WebResponse response = request.GetResponse())
					return ReadPage(response);
			} catch (WebException e) {
				if (e.Response != null)
					return ReadPage(e.Response);
				return "<html><head><title>Cannot find server</title></head><body>" + WebUtility.HtmlEncode(e.Message) + "</body></html>";
			}
		}

		private static string ReadPage(WebResponse response)
		{
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// res://<path of an assembly>/<name>: the assembly's manifest resource of that name.
		/// </summary>
		private static string ReadResource(string url)
		{
			string location = url.Substring("res://".Length).Replace('\\', Path.DirectorySeparatorChar);
			int split = location.LastIndexOf('/');
			Stream stream = Assembly.LoadFrom(location.Substring(0, split)).GetManifestResourceStream(location.Substring(split + 1));
			if (stream == null)
				return "<html><head><title>The page cannot be displayed</title></head><body></body></html>";
			using (StreamReader reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}

		private void Show(string url, string html)
		{
			_history.RemoveRange(_current + 1, _history.Count - _current - 1);
			_history.Add(new KeyValuePair<string, Element>(url, _document.Parse(html)));
			_current = _history.Count - 1;
			Show();
		}

		/// <summary>
		/// Shows the current history entry and raises LoadFinished once the navigating call has
		/// returned, as a real engine does.
		/// </summary>
		private void Show()
		{
			string uri = _history[_current].Key.Replace('\\', '/');
			_document.Show(uri, _history[_current].Value);
			_owner.BeginInvoke((MethodInvoker)delegate {
				if (LoadFinished != null)
					LoadFinished(this, new LoadFinishedEventArgs(uri));
			});
		}

		public bool Back()
		{
			if (!CanGoBack)
				return false;
			_current--;
			Show();
			return true;
		}

		public bool CanGoBack { get { return _current > 0; } }
		public bool CanGoForward { get { return _current < _history.Count - 1; } }
		public int HistoryCount { get { return _history.Count; } }

		public bool Forward()
		{
			if (!CanGoForward)
				return false;
			_current++;
			Show();
			return true;
		}

		public void Go(int index) { Go(index, true); }
		public void Go(int index, bool relative) { throw new NotSupportedException(); }
		public void Home() { throw new NotSupportedException(); }
		// Mono's WebBrowser refreshes whenever its form is enabled or disabled, and drops its
		// document until the load finishes. The page is shown again from memory, with what was typed.
		public void Reload() { Show(); }
		public void Reload(ReloadOption option) { Show(); }
		public void Stop() { }

		public void Render(string html)
		{
			Show("about:blank", html);
		}

		public void Render(string html, string uri, string contentType)
		{
			Show(uri, html);
		}

		public void Render(byte[] data)
		{
			Render(Encoding.UTF8.GetString(data));
		}

		public void ExecuteScript(string script)
		{
			_document.InvokeScript(script);
		}

		// Focus, size and visibility change nothing in an engine that draws nothing.
		public void Activate() { }
		public void Deactivate() { }
		public void FocusIn(FocusOption focus) { }
		public void FocusOut() { }
		public void Resize(int width, int height) { }
		public void Shutdown() { }

		public event AlertEventHandler Alert;
		public event ContextMenuEventHandler ContextMenuShown;
		public event CreateNewWindowEventHandler CreateNewWindow;
		public event EventHandler Focus;
		public event NodeEventHandler KeyDown;
		public event NodeEventHandler KeyPress;
		public event NodeEventHandler KeyUp;
		public event LoadCommitedEventHandler LoadCommited;
		public event LoadFinishedEventHandler LoadFinished;
		public event LoadStartedEventHandler LoadStarted;
		public event NodeEventHandler MouseClick;
		public event NodeEventHandler MouseDoubleClick;
		public event NodeEventHandler MouseDown;
		public event NodeEventHandler MouseEnter;
		public event NodeEventHandler MouseLeave;
		public event NodeEventHandler MouseMove;
		public event NodeEventHandler MouseUp;
		public event NavigationRequestedEventHandler NavigationRequested;
		public event ProgressChangedEventHandler ProgressChanged;
		public event SecurityChangedEventHandler SecurityChanged;
		public event StatusChangedEventHandler StatusChanged;
	}
}
