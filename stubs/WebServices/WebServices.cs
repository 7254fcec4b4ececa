// Stand-in for the IxneFen web services (the activation server at WebInterfaceURL, the bug report
// page at WebBugReportingURL and the support-log page that Licensing.PushSupportLog posts to). It is
// one small HTTP server on 127.0.0.1 that the code reaches as its proxy
// (http_proxy=http://127.0.0.1:<port>). It serves http, and https through the proxy's tunnel
// (CONNECT): there it speaks TLS as the named server with the self-signed certificate in cert.pem
// (WebServices.pfx holds it with its key), which the client trusts after `cert-sync --user cert.pem`.
// As a licence server it always refuses: the wizard's activation, trial, deactivation and renewal
// posts get a refusal page with an empty ActivationKey field, and a silent activation gets BADPK.
// Bug reports and pushed support logs are appended to a file.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;

namespace IxneFen.WebServices
{
	public class WebServices
	{
		private TcpListener _listener;
		private string _file;
		private X509Certificate2 _certificate;

		/// <summary>
		/// Starts listening on 127.0.0.1:port; bug reports and support logs go to file.
		/// </summary>
		public static WebServices Start(int port, string file)
		{
			WebServices server = new WebServices();
			server._file = file;
			server._certificate = new X509Certificate2(Path.Combine(Path.GetDirectoryName(typeof(WebServices).Assembly.Location), "WebServices.pfx"), "");
			server._listener = new TcpListener(IPAddress.Loopback, port);
			server._listener.Start();
			Thread thread = new Thread(server.Accept);
			thread.IsBackground = true;
			thread.Start();
			return server;
		}

		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
			string file = args.Length > 1 ? args[1] : "web-services.txt";
			Start(port, file);
			Console.WriteLine("IxneFen web services stand-in on 127.0.0.1:" + port + ", bug reports and support logs in " + file);
			Thread.Sleep(Timeout.Infinite);
		}

		private void Accept()
		{
			while (true) {
				TcpClient client = _listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(delegate {
					// A client that drops the connection or refuses the certificate ends only its own.
					try {
						Serve(client);
					}
					catch (IOException) {
					}
					catch (AuthenticationException) {
					}
				});
			}
		}

		private void Serve(TcpClient client)
		{
			using (client) {
				Stream stream = client.GetStream();
				string head;
				byte[] body;
				if (!ReadRequest(stream, out head, out body))
					return;
				string origin = "http://localhost";
				if (head.StartsWith("CONNECT ")) {
					// An https request: the tunnel ends here, and the stand-in is the server it names.
					byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
					stream.Write(established, 0, established.Length);
					SslStream tls = new SslStream(stream);
					tls.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
					stream = tls;
					origin = "https://" + head.Split(' ')[1];
					if (!ReadRequest(stream, out head, out body))
						return;
				}
				string[] requestLine = head.Split('\n')[0].Trim().Split(' ');
				string method = requestLine[0];
				Uri url = new Uri(requestLine[1].StartsWith("/") ? origin + requestLine[1] : requestLine[1]);
				NameValueCollection query = HttpUtility.ParseQueryString(url.Query);
				NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
				if (url.AbsolutePath.EndsWith("/liciface3.php") && query["SA"] == "T")
					Reply(stream, "200 OK", "text/plain", "BADPK");
				else if (url.AbsolutePath.EndsWith("/liciface3.php") && method == "POST")
					Reply(stream, "200 OK", "text/html", RefusalPage(url, form));
				else if (url.AbsolutePath.EndsWith("/bugreport.php") && method == "POST") {
					Record("AppName: " + form["AppName"] + "\nVersion: " + form["Version"] + "\n" + form["BugTrace"]);
					Reply(stream, "200 OK", "text/plain", "OK");
				}
				else if (url.AbsolutePath.EndsWith("/ceiface.php") && method == "POST" && form["cmd"] == "push") {
					Record("Support log of " + form["pkey"] + ":\n" + form["log"]);
					Reply(stream, "200 OK", "text/plain", "success");
				}
				else
					Reply(stream, "404 Not Found", "text/plain", "Not found.");
			}
		}

		private void Record(string text)
		{
			lock (this)
				File.AppendAllText(_file, text + "\n----\n");
		}

		private static string RefusalPage(Uri url, NameValueCollection form)
		{
			string what = form["DeactivateRequest"] != null ? "Deactivation" : form["RenewalRequest"] != null ? "Renewal" : "Activation";
			string request = form["ProductKey"] == "REQUESTRIAL" ? "trial" : "request";
			string extra = what == "Renewal" ? "<input type=hidden name=Step value=\"15\"><input type=hidden name=cmd2Caption value=\"&Finish\">" : "";
			return "<html><head><title>Product " + what + " Refused</title></head><body><div id=\"versiontext\"></div><div id=\"maintext\">"
				+ "<p><b>The IxneFen licensing server refused this " + request + ".</b></p><p>The module continues in Demo Mode.</p>"
				+ "<form name=PAForm method=post action=\"" + url.GetLeftPart(UriPartial.Path) + "\"><input type=hidden name=ActivationKey value=\"\">" + extra + "</form></div></body></html>";
		}

		private static bool ReadRequest(Stream stream, out string head, out byte[] body)
		{
			MemoryStream received = new MemoryStream();
			byte[] buffer = new byte[4096];
			int end = -1;
			head = null;
			body = null;
			while (end < 0) {
				int count = stream.Read(buffer, 0, buffer.Length);
				if (count == 0)
					return false;
				received.Write(buffer, 0, count);
				end = Encoding.ASCII.GetString(received.ToArray()).IndexOf("\r\n\r\n", StringComparison.Ordinal);
			}
			byte[] all = received.ToArray();
			head = Encoding.ASCII.GetString(all, 0, end);
			int length = 0;
			foreach (string line in head.Split('\n'))
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					length = int.Parse(line.Substring(15).Trim());
			if (head.IndexOf("Expect: 100-continue", StringComparison.OrdinalIgnoreCase) >= 0) {
				byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
				stream.Write(proceed, 0, proceed.Length);
			}
			body = new byte[length];
			int have = Math.Min(length, all.Length - end - 4);
			Array.Copy(all, end + 4, body, 0, have);
			while (have < length) {
				int count = stream.Read(body, have, length - have);
				if (count == 0)
					return false;
				have += count;
			}
			return true;
		}

		private static void Reply(Stream stream, string status, string contentType, string content)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(content);
			byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType + "; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(header, 0, header.Length);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
