// Stand-in for the update web service AppUpdaterWS.asmx on the program's maker's server.
// Usage: UpdateService.exe <URL prefix> <latest version> <folder>
// POST <prefix>AppUpdaterWS.asmx answers SOAP 1.1 CheckForUpdate (namespace http://tempuri.org/):
// true and <prefix><latest>/ when the given version is lower than the latest, else false.
// GET <prefix><latest>/<file> serves that file from the folder; anything else is 404.
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

class Program
{
	const string Envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";

	static void Main(string[] args)
	{
		string prefix = args[0];
		Version latest = new Version(args[1]);
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Console.WriteLine("Update service offers " + latest + " at " + prefix);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			string path = context.Request.Url.AbsolutePath.Substring(new Uri(prefix).AbsolutePath.Length);
			string body = null;
			int status = 200;
			if (context.Request.HttpMethod == "POST" && path == "AppUpdaterWS.asmx")
			{
				try
				{
					XmlDocument request = new XmlDocument();
					request.Load(context.Request.InputStream);
					XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
					names.AddNamespace("t", "http://tempuri.org/");
					bool newer = new Version(request.SelectSingleNode("//t:CheckForUpdate/t:version", names).InnerText) < latest;
					string url = newer ? prefix + latest + "/" : string.Empty;
					body = "<CheckForUpdateResponse xmlns=\"http://tempuri.org/\"><CheckForUpdateResult>" + (newer ? "true" : "false")
						+ "</CheckForUpdateResult><updateUrl>" + SecurityElement.Escape(url) + "</updateUrl></CheckForUpdateResponse>";
				}
				catch (Exception ex)
				{
					status = 500;
					body = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>";
				}
				context.Response.ContentType = "text/xml; charset=utf-8";
				body = string.Format(Envelope, body);
			}
			string file = Path.Combine(args[2], Path.GetFileName(path));
			byte[] content;
			if (body != null)
				content = Encoding.UTF8.GetBytes(body);
			else if (context.Request.HttpMethod == "GET" && path == latest + "/" + Path.GetFileName(path) && File.Exists(file))
				content = File.ReadAllBytes(file);
			else
			{
				status = 404;
				content = new byte[0];
			}
			Console.WriteLine(context.Request.HttpMethod + " " + path + ": " + status);
			context.Response.StatusCode = status;
			context.Response.OutputStream.Write(content, 0, content.Length);
			context.Response.Close();
		}
	}
}
