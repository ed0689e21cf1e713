// Stand-in for the dealer's web service: serves the files of a data folder on 127.0.0.1 (the car
// list with $BASE replaced by its own address) and takes the information requests of
// Draralin_RichiediInfo, appending each accepted one to a file.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using GallaLor;
using Newtonsoft.Json;

namespace GallaLor.WebService
{
	public class WebService : IDisposable
	{
		static readonly string[] RequiredFields = { "n", "c", "e", "t" };
		readonly HttpListener listener = new HttpListener();
		readonly string dataDir;

		public WebService(int port, string dataDir, string requestsFile)
		{
			this.dataDir = dataDir;
			RequestsFile = requestsFile;
			BaseUrl = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(BaseUrl + "/");
			listener.Start();
			Task.Run(Serve);
		}

		public static int DefaultPort => new Uri(ConfigProperties.URL_PROD_SITE).Port;

		public string BaseUrl { get; }

		public string RequestsFile { get; }

		async Task Serve()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				try {
					Answer(context);
				} catch (Exception ex) {
					Console.Error.WriteLine(ex);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		void Answer(HttpListenerContext context)
		{
			var path = context.Request.Url.AbsolutePath.Trim('/');
			if (context.Request.HttpMethod == "POST" && path == ConfigProperties.Draralin_RichiediInfo) {
				Write(context.Response, RichiediInfo(context.Request), "application/json");
				return;
			}
			var file = Path.GetFullPath(Path.Combine(dataDir, path));
			if (Directory.Exists(file) || File.Exists(file + ".json")) {
				file += ".json";
			}
			if (!file.StartsWith(Path.GetFullPath(dataDir)) || !File.Exists(file)) {
				context.Response.StatusCode = 404;
				return;
			}
			var type = Path.GetExtension(file) switch { ".html" => "text/html", ".json" => "application/json", ".xml" => "text/xml", _ => "application/octet-stream" };
			if (type == "application/octet-stream") {
				var bytes = File.ReadAllBytes(file);
				context.Response.ContentType = type;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			} else {
				Write(context.Response, File.ReadAllText(file).Replace("$BASE", BaseUrl), type);
			}
		}

		string RichiediInfo(HttpListenerRequest request)
		{
			var fields = ReadMultipart(request);
			if (RequiredFields.Any(f => !fields.TryGetValue(f, out var v) || string.IsNullOrWhiteSpace(v))) {
				return JsonConvert.SerializeObject(new VetrinaRichiediResponseModel { ErrCode = "ERR001", Status = Models.BaseResponseModel.StatusCode.NO_DATA });
			}
			lock (listener) {
				File.AppendAllText(RequestsFile, JsonConvert.SerializeObject(fields) + Environment.NewLine);
			}
			return JsonConvert.SerializeObject(new VetrinaRichiediResponseModel { ErrCode = string.Empty, Status = Models.BaseResponseModel.StatusCode.OK });
		}

		static Dictionary<string, string> ReadMultipart(HttpListenerRequest request)
		{
			var fields = new Dictionary<string, string>();
			var boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)\"?").Groups[1].Value;
			if (boundary.Length == 0) {
				return fields;
			}
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			foreach (var part in body.Split("--" + boundary)) {
				var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				var name = Regex.Match(part, "name=\"?([^\";\r\n]+)\"?");
				if (split < 0 || !name.Success) {
					continue;
				}
				var value = part.Substring(split + 4);
				fields[name.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
			}
			return fields;
		}

		static void Write(HttpListenerResponse response, string text, string type)
		{
			var bytes = Encoding.UTF8.GetBytes(text);
			response.ContentType = type + "; charset=utf-8";
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
