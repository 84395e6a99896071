// Stand-in for the game's backend (save.php under Config.serverURL): an HTTP listener on 127.0.0.1 that takes the form POSTed to save.php, records its fields in forms and answers with a <result> element.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public class GameBackendStub
{
	public readonly List<Dictionary<string, string>> forms = new List<Dictionary<string, string>>();
	readonly HttpListener listener = new HttpListener();
	readonly int port;

	public GameBackendStub(int port = 0)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		this.port = port;
		listener.Prefixes.Add(URL);
	}

	public string URL
	{
		get { return "http://127.0.0.1:" + port + "/"; }
	}

	public void Start()
	{
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop()
	{
		listener.Close();
	}

	async Task Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			HttpListenerResponse response = context.Response;
			string answer = "<error>not found</error>";
			response.StatusCode = 404;
			if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.EndsWith("/save.php"))
			{
				string body;
				using (var reader = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				var fields = HttpUtility.ParseQueryString(body);
				var form = new Dictionary<string, string>();
				foreach (string key in fields.AllKeys)
					form[key] = fields[key];
				lock (forms)
					forms.Add(form);
				answer = "<response><result>saved</result></response>";
				response.StatusCode = 200;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			response.ContentType = "text/xml";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
	}
}
