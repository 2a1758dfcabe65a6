// Stands in for the game's web service (the calls in src/WebserviceUtil.cs): a small local HTTP
// server that checks the app key and basic auth from the game's environment file and keeps
// what it receives (statistics, card reports, shared card images) under a data folder.
// Usage: dotnet WebService.dll --environment PATH [--data DIR]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WebService
{
	public class Program
	{
		static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static string host;
		static string basePath;
		static string appKey;
		static string expectedAuth;
		static string dataDir;
		static int nextShare = 1;

		public static int Main(string[] args)
		{
			string envPath = null;
			dataDir = Path.Combine(Directory.GetCurrentDirectory(), "webservice-data");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--environment") envPath = args[i + 1];
				else if (args[i] == "--data") dataDir = Path.GetFullPath(args[i + 1]);
				else return Fail("unknown option " + args[i]);
			}
			if (envPath == null || args.Length % 2 != 0)
				return Fail("usage: dotnet WebService.dll --environment PATH [--data DIR]");

			JsonNode env = null;
			try
			{
				foreach (JsonNode node in JsonNode.Parse(File.ReadAllText(envPath))["environments"].AsArray())
				{
					if (node != null && (string)node["name"] == "prod")
					{
						env = node;
						break;
					}
				}
			}
			catch (Exception e)
			{
				return Fail("cannot read " + envPath + ": " + e.Message);
			}
			if (env == null)
				return Fail("no \"prod\" entry in " + envPath);
			host = (string)env["webservice_host"];
			appKey = (string)env["webservice_app_key"];
			string user = (string)env["webservice_user"];
			string password = (string)env["webservice_password"];
			if (host == null || appKey == null || user == null || password == null)
				return Fail("the prod entry needs webservice_host, webservice_app_key, webservice_user and webservice_password");

			Uri uri;
			if (!Uri.TryCreate(host, UriKind.Absolute, out uri) || uri.Scheme != "http" || !host.EndsWith("/")
				|| (uri.Host != "127.0.0.1" && uri.Host != "localhost"))
				return Fail("webservice_host must be http://127.0.0.1:PORT/ or http://localhost:PORT/ (ending in /), not " + host);
			basePath = uri.AbsolutePath;
			expectedAuth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));

			Directory.CreateDirectory(Path.Combine(dataDir, "shared"));
			foreach (string file in Directory.GetFiles(Path.Combine(dataDir, "shared"), "*.png"))
				nextShare = Math.Max(nextShare, ShareNumber(file) + 1);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(host);
			try
			{
				listener.Start();
			}
			catch (Exception e)
			{
				return Fail("cannot listen on " + host + ": " + e.Message);
			}
			bool stopping = false;
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stopping = true;
				listener.Stop();
			};
			Log("data in " + dataDir);
			Log("listening on " + host);

			while (!stopping)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					if (stopping) break;
					throw;
				}
				string result;
				try
				{
					result = Handle(context);
				}
				catch (Exception e)
				{
					result = "500 " + e.GetType().Name;
					try
					{
						Respond(context, 500, Error("internal error"), "");
					}
					catch (Exception)
					{
					}
				}
				Log(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + result);
			}
			listener.Close();
			Log("stopped");
			return 0;
		}

		static string Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			path = path.StartsWith(basePath) ? path.Substring(basePath.Length) : null;
			string method = request.HttpMethod;

			// Share pages are public: no key or auth.
			if (path != null && path.StartsWith("v1/site/shared/") && path.EndsWith(".png") && method == "GET")
			{
				int n;
				string name = path.Substring("v1/site/shared/".Length, path.Length - "v1/site/shared/".Length - 4);
				string file = Path.Combine(dataDir, "shared", name + ".png");
				if (!int.TryParse(name, out n) || n.ToString() != name || !File.Exists(file))
					return Respond(context, 404, Error("not found"), "not found");
				byte[] image = File.ReadAllBytes(file);
				Send(context, 200, "image/png", image);
				return "200 image " + image.Length + " bytes";
			}

			if (request.QueryString["appKey"] != appKey || request.Headers["Authorization"] != expectedAuth)
			{
				context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"webservice\"");
				return Respond(context, 401, Error("unauthorized"), "unauthorized");
			}

			string expected = path == "v1/site/sharecard" ? "POST" : "GET";
			if (path != "v1/site/cards" && path != "v1/site/sendstats" && path != "v1/site/reportcard" && path != "v1/site/sharecard")
				return Respond(context, 404, Error("not found"), "not found");
			if (method != expected)
				return Respond(context, 405, Error("use " + expected), "method not allowed");

			JsonObject results = new JsonObject { ["status"] = "success" };
			if (path == "v1/site/cards")
			{
				JsonArray cards = new JsonArray();
				List<string> records = new List<string>(Directory.GetFiles(Path.Combine(dataDir, "shared"), "*.json"));
				records.Sort((a, b) => ShareNumber(a).CompareTo(ShareNumber(b)));
				foreach (string file in records)
				{
					JsonNode record = JsonNode.Parse(File.ReadAllText(file));
					cards.Add(new JsonObject { ["cardId"] = record["cardId"]?.DeepClone(), ["cardType"] = record["cardType"]?.DeepClone(), ["shareUrl"] = record["shareUrl"]?.DeepClone() });
				}
				results["cards"] = cards;
				return Respond(context, 200, new JsonObject { ["results"] = results }, cards.Count + " cards");
			}
			if (path == "v1/site/sendstats")
			{
				JsonNode stats = null;
				try
				{
					stats = JsonNode.Parse(request.QueryString["statdata"] ?? "");
				}
				catch (JsonException)
				{
				}
				if (!(stats is JsonObject))
					return Respond(context, 400, Error("statdata must be a JSON object"), "bad statdata");
				Append("stats.jsonl", new JsonObject { ["time"] = Now(), ["statdata"] = stats });
				return Respond(context, 200, new JsonObject { ["results"] = results }, "stats kept");
			}
			int cardId;
			if (!int.TryParse(request.QueryString["cardId"], out cardId))
				return Respond(context, 400, Error("cardId must be an integer"), "bad cardId");
			if (path == "v1/site/reportcard")
			{
				Append("reports.jsonl", new JsonObject { ["cardId"] = cardId, ["time"] = Now() });
				return Respond(context, 200, new JsonObject { ["results"] = results }, "card " + cardId + " reported");
			}

			// v1/site/sharecard
			int pts;
			if (!int.TryParse(request.QueryString["pts"], out pts))
				return Respond(context, 400, Error("pts must be an integer"), "bad pts");
			MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			byte[] png = FindFilePart(request.ContentType, body.ToArray(), "image");
			if (png == null || png.Length < PngSignature.Length || !new ReadOnlySpan<byte>(png, 0, PngSignature.Length).SequenceEqual(PngSignature))
				return Respond(context, 400, Error("a PNG file field \"image\" is required"), "no PNG image");
			int share = nextShare++;
			string shareUrl = host + "v1/site/shared/" + share + ".png";
			File.WriteAllBytes(Path.Combine(dataDir, "shared", share + ".png"), png);
			JsonObject info = new JsonObject { ["cardId"] = cardId, ["cardType"] = request.QueryString["cardType"], ["teamName"] = request.QueryString["teamName"], ["pts"] = pts, ["shareUrl"] = shareUrl, ["time"] = Now() };
			File.WriteAllText(Path.Combine(dataDir, "shared", share + ".json"), info.ToJsonString(JsonOptions));
			results["shareUrl"] = shareUrl;
			return Respond(context, 200, new JsonObject { ["results"] = results }, "card " + cardId + " shared as " + share + ".png");
		}

		/// <summary>
		/// Returns the content of the multipart/form-data part whose name is fieldName, or null.
		/// </summary>
		static byte[] FindFilePart(string contentType, byte[] body, string fieldName)
		{
			string boundary = null;
			foreach (string param in (contentType ?? "").Split(';'))
			{
				if (param.Trim().StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
					boundary = param.Trim().Substring("boundary=".Length).Trim('"');
			}
			if (!(contentType ?? "").StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(boundary))
				return null;
			byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
			int pos = IndexOf(body, Encoding.ASCII.GetBytes("--" + boundary), 0);
			while (pos >= 0)
			{
				int headerStart = IndexOf(body, Encoding.ASCII.GetBytes("\r\n"), pos) + 2;
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
				int next = headerEnd < 0 ? -1 : IndexOf(body, delimiter, headerEnd + 4);
				if (headerStart < 2 || next < 0)
					return null;
				foreach (string line in Encoding.UTF8.GetString(body, headerStart, headerEnd - headerStart).Split("\r\n"))
				{
					if (!line.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
						continue;
					foreach (string param in line.Split(';'))
					{
						if (param.Trim() == "name=\"" + fieldName + "\"" || param.Trim() == "name=" + fieldName)
							return body.AsSpan(headerEnd + 4, next - headerEnd - 4).ToArray();
					}
				}
				pos = next + 2;
			}
			return null;
		}

		static int IndexOf(byte[] haystack, byte[] needle, int start)
		{
			int found = haystack.AsSpan(start).IndexOf(needle);
			return found < 0 ? -1 : start + found;
		}

		static int ShareNumber(string file)
		{
			int n;
			return int.TryParse(Path.GetFileNameWithoutExtension(file), out n) && n > 0 ? n : 0;
		}

		static void Append(string name, JsonObject record)
		{
			File.AppendAllText(Path.Combine(dataDir, name), record.ToJsonString(JsonOptions) + "\n");
		}

		static string Now()
		{
			return DateTime.UtcNow.ToString("o");
		}

		static JsonObject Error(string message)
		{
			return new JsonObject { ["results"] = new JsonObject { ["status"] = "error", ["message"] = message } };
		}

		static string Respond(HttpListenerContext context, int status, JsonNode json, string result)
		{
			Send(context, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToJsonString(JsonOptions)));
			return status + " " + result;
		}

		static void Send(HttpListenerContext context, int status, string contentType, byte[] bytes)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static void Log(string line)
		{
			Console.Out.WriteLine(line);
			Console.Out.Flush();
		}

		static int Fail(string message)
		{
			Console.Error.WriteLine("WebService: " + message);
			return 1;
		}
	}
}
