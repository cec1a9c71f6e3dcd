// Stand-in for the service the client reaches over REST, which cannot be had here. It keeps
// subscribers, their children, machines, restricted sites and error logs in memory, answers the
// calls of the client's DataAccess under /api, and plays the challenge game with one link that
// grants the child its minutes and leads to /cashout. It listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AftermathApi
{
	public class ApiServer : IDisposable
	{
		// the minutes one won challenge grants
		public const string ChallengeMinutes = "15";

		private readonly HttpListener _listener = new HttpListener();
		private readonly List<JObject> _subscribers = new List<JObject>();
		private readonly List<JObject> _children = new List<JObject>();
		private readonly List<JObject> _machines = new List<JObject>();
		private readonly List<JObject> _blacklists = new List<JObject>();
		private readonly List<JObject> _errors = new List<JObject>();
		private int _lastId;

		public ApiServer(int port)
		{
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		public static void Main(string[] args)
		{
			int port = int.Parse(args[0]);
			using (new ApiServer(port))
			{
				Console.WriteLine("Service stand-in on http://127.0.0.1:" + port + "/api");
				Thread.Sleep(Timeout.Infinite);
			}
		}

		/// <summary>
		/// The error logs posted so far.
		/// </summary>
		public List<JObject> Errors
		{
			get { lock (_subscribers) { return _errors.ToList(); } }
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private void Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private void Answer(HttpListenerContext context)
		{
			int status;
			string body;
			string contentType = "application/json";
			try
			{
				string text = new StreamReader(context.Request.InputStream).ReadToEnd();
				lock (_subscribers)
				{
					status = Route(context.Request, text, out body, ref contentType);
				}
			}
			catch (JsonException)
			{
				status = 400;
				body = "Bad request";
			}

			if (status == 302)
			{
				context.Response.RedirectLocation = body;
				body = string.Empty;
			}
			if (status != 200)
			{
				contentType = "text/plain";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		private int Route(HttpListenerRequest request, string text, out string body, ref string contentType)
		{
			string method = request.HttpMethod;
			string[] path = request.Url.AbsolutePath.Trim('/').Split('/');

			if (path[0] == "challenge" || path[0] == "cashout")
			{
				contentType = "text/html";
				return Challenge(path, request.QueryString["id"], request.QueryString["token"], out body);
			}
			if (path[0] != "api" || path.Length < 2)
			{
				return NotFound(out body);
			}

			if (method == "POST" && path[1] == "login")
			{
				JObject login = JObject.Parse(text);
				JObject found = _subscribers.FirstOrDefault(s => string.Equals((string)s["Email"], (string)login["Email"], StringComparison.OrdinalIgnoreCase) && (string)s["Password"] == (string)login["Password"]);
				if (found == null)
				{
					body = "Invalid email or password";
					return 401;
				}
				return Ok(SubscriberInfo(found), out body);
			}
			if (method == "POST" && path[1] == "subscribers")
			{
				JObject subscriber = JObject.Parse(text);
				if (string.IsNullOrEmpty((string)subscriber["Email"]) || _subscribers.Any(s => string.Equals((string)s["Email"], (string)subscriber["Email"], StringComparison.OrdinalIgnoreCase)))
				{
					body = "This email is already registered";
					return 409;
				}
				subscriber["id"] = NewId();
				subscriber["Token"] = Guid.NewGuid().ToString("N");
				_subscribers.Add(subscriber);
				return Ok(SubscriberInfo(subscriber), out body);
			}
			if (method == "POST" && path[1] == "errors")
			{
				_errors.Add(JObject.Parse(text));
				return Ok(new JObject(), out body);
			}

			JObject owner = _subscribers.FirstOrDefault(s => (string)s["Token"] == request.Headers["token"]);
			if (owner == null)
			{
				body = "Invalid token";
				return 401;
			}
			string ownerId = (string)owner["id"];
			string id = path.Length > 2 ? path[2] : null;
			JObject child = _children.FirstOrDefault(c => (string)c["id"] == id && (string)c["Subscriber"] == ownerId);

			switch (method + " " + path[1] + (path.Length > 3 ? "/" + path[3] : string.Empty))
			{
				case "GET subscriber":
					JObject root = new JObject();
					root["subscriber"] = new JObject { ["id"] = ownerId, ["Name"] = owner["FirstName"] + " " + owner["Surname"], ["Email"] = owner["Email"], ["Tel"] = owner["Tel"] };
					root["users"] = new JArray(_children.Where(c => (string)c["Subscriber"] == ownerId).Select(c => new JObject
					{
						["user"] = c,
						["blacklist"] = new JArray(_blacklists.Where(b => (string)b["user"] == (string)c["id"])),
						["machines"] = new JArray(_machines.Where(m => (string)m["UserID"] == (string)c["id"]))
					}));
					root["version"] = "1";
					return Ok(root, out body);

				case "POST users":
					child = JObject.Parse(text);
					child["id"] = NewId();
					child["Subscriber"] = ownerId;
					_children.Add(child);
					return Ok(child, out body);

				case "GET users":
					return child == null ? NotFound(out body) : Ok(child, out body);

				case "PUT users":
					if (child == null)
					{
						return NotFound(out body);
					}
					foreach (JProperty property in JObject.Parse(text).Properties().Where(p => p.Name != "id" && p.Name != "Subscriber"))
					{
						child[property.Name] = property.Value;
					}
					return Ok(child, out body);

				case "POST users/blacklist":
					if (child == null)
					{
						return NotFound(out body);
					}
					_blacklists.RemoveAll(b => (string)b["user"] == id);
					foreach (JObject site in JArray.Parse(text))
					{
						_blacklists.Add(new JObject { ["id"] = NewId(), ["user"] = id, ["url"] = site["url"] });
					}
					return Ok(new JObject(), out body);

				case "POST machines":
					JObject machine = JObject.Parse(text);
					if (!IsChildOf((string)machine["UserID"], ownerId))
					{
						return NotFound(out body);
					}
					machine["id"] = NewId();
					_machines.Add(machine);
					return Ok(machine, out body);

				case "PUT machines":
				case "DELETE machines":
					JObject stored = _machines.FirstOrDefault(m => (string)m["id"] == id && IsChildOf((string)m["UserID"], ownerId));
					if (stored == null)
					{
						return NotFound(out body);
					}
					if (method == "DELETE")
					{
						_machines.Remove(stored);
						return Ok(new JObject(), out body);
					}
					string newUserId = (string)JObject.Parse(text)["UserID"];
					if (!IsChildOf(newUserId, ownerId))
					{
						return NotFound(out body);
					}
					stored["UserID"] = newUserId;
					return Ok(stored, out body);
			}
			return NotFound(out body);
		}

		/// <summary>
		/// The challenge game: its page has one link, which grants the child its minutes and leads to
		/// the cashout address that the client catches.
		/// </summary>
		private int Challenge(string[] path, string id, string token, out string body)
		{
			JObject owner = _subscribers.FirstOrDefault(s => (string)s["Token"] == token);
			JObject child = owner == null ? null : _children.FirstOrDefault(c => (string)c["id"] == id && (string)c["Subscriber"] == (string)owner["id"]);
			if (child == null)
			{
				return NotFound(out body);
			}
			string query = "?id=" + Uri.EscapeDataString(id) + "&token=" + Uri.EscapeDataString(token);

			if (path[0] == "cashout")
			{
				body = "<html><body><p>" + child["TimeAvail"] + " minutes granted to " + WebUtility.HtmlEncode((string)child["FirstName"]) + ".</p></body></html>";
				return 200;
			}
			if (path.Length > 1 && path[1] == "win")
			{
				child["TimeAvail"] = ChallengeMinutes;
				body = "/cashout" + query;
				return 302;
			}
			body = "<html><body><p>Time is up. Win the challenge to earn more.</p><a href=\"/challenge/win" + query + "\">Win the challenge</a></body></html>";
			return 200;
		}

		private bool IsChildOf(string childId, string ownerId)
		{
			return _children.Any(c => (string)c["id"] == childId && (string)c["Subscriber"] == ownerId);
		}

		private static JObject SubscriberInfo(JObject subscriber)
		{
			return new JObject { ["Token"] = subscriber["Token"], ["SubsrciberId"] = subscriber["id"] };
		}

		private string NewId()
		{
			return (++_lastId).ToString();
		}

		private static int Ok(JToken answer, out string body)
		{
			body = answer.ToString(Formatting.None);
			return 200;
		}

		private static int NotFound(out string body)
		{
			body = "Not found";
			return 404;
		}
	}
}
