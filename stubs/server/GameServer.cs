// Stand-in for the game's server and the cross-ad server: a small HTTP server on 127.0.0.1 that
// answers the paths ServerManager and CrossAdsManager call, in the formats their code parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>A workshop stage as stored: answered and saved as `id|WxH/rows/solution|likes|dislikes`.</summary>
public class StoredStage
{
	public long Id;
	public string Layout;
	public string Solution;
	public int Likes;
	public int Dislikes;

	public override string ToString() { return Id + "|" + Layout + "/" + Solution + "|" + Likes + "|" + Dislikes; }

	public StoredStage Copy() { return (StoredStage)MemberwiseClone(); }

	public static StoredStage Parse(string line)
	{
		string[] p = line.Split('|');
		int cut = p[1].LastIndexOf('/');
		return new StoredStage { Id = long.Parse(p[0]), Layout = p[1].Substring(0, cut), Solution = p[1].Substring(cut + 1),
			Likes = int.Parse(p[2]), Dislikes = int.Parse(p[3]) };
	}
}

public class GameServer
{
	public const string DateFormat = "MM/dd/yyyy HH:mm:ss";
	/// <summary>The client saves workshop and chapter stages under the same "Stg&lt;id&gt;" keys, and the
	/// chapters use the small ids, so workshop ids start above them.</summary>
	public const long FirstId = 1000;
	public static readonly DateTime EventEpoch = new DateTime(2024, 1, 1);
	static readonly byte[] BlankPng = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	public int Port;              // 0 picks a free port at Start
	public string StagesFile;     // null keeps stages in memory only
	public int EventHours = 72;
	public bool AdsDisabled;
	public Random Rng = new Random();
	public Func<DateTime> Clock = () => DateTime.Now;
	public int AdViews;
	public int AdClicks;

	readonly Dictionary<long, string> promos = new Dictionary<long, string>();
	readonly List<StoredStage> stages = new List<StoredStage>();
	readonly object gate = new object();
	HttpListener listener;

	public GameServer(int port = 0) { Port = port; }

	public string Url { get { return "http://127.0.0.1:" + Port; } }

	/// <summary>Copies of the stored stages, in id order.</summary>
	public List<StoredStage> Stages { get { lock (gate) return stages.Select(s => s.Copy()).ToList(); } }

	/// <summary>code is base 36 (as typed after '#'); prize is "solutions/coins/events".</summary>
	public void AddPromo(string code, string prize) { promos[Base36(code.Trim().TrimStart('#'))] = prize.Trim(); }

	/// <summary>Reads "CODE=solutions/coins/events"; a line without '=' is skipped.</summary>
	public void AddPromoLine(string line)
	{
		int eq = line.IndexOf('=');
		if (eq > 0) AddPromo(line.Substring(0, eq), line.Substring(eq + 1));
	}

	public static long Base36(string code)
	{
		long value = 0;
		foreach (char c in code.ToUpperInvariant())
		{
			int digit = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(c);
			if (digit < 0) throw new FormatException("not a base-36 code: " + code);
			value = value * 36 + digit;
		}
		return value;
	}

	public void Start()
	{
		if (Port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		if (StagesFile != null && File.Exists(StagesFile))
			stages.AddRange(File.ReadAllLines(StagesFile).Where(l => l.Trim() != "").Select(StoredStage.Parse));
		listener = new HttpListener();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		new Thread(Loop) { IsBackground = true }.Start();
	}

	public void Stop() { if (listener != null) listener.Close(); }

	void Loop()
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch { return; }
			try { Handle(ctx); } catch (Exception e) { Console.Error.WriteLine(e.Message); ctx.Response.Abort(); }
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		HttpListenerRequest req = ctx.Request;
		string path = req.Url.AbsolutePath;
		byte[] body;
		if (path.StartsWith("/ads/") && path.EndsWith(".png"))
		{
			ctx.Response.ContentType = "image/png";
			body = BlankPng;
		}
		else
		{
			string text;
			lock (gate) text = Answer(path, ReadForm(req), req.UserHostName);
			if (text == null) ctx.Response.StatusCode = 404;
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			body = Encoding.UTF8.GetBytes(text ?? "");
		}
		ctx.Response.ContentLength64 = body.Length;
		ctx.Response.OutputStream.Write(body, 0, body.Length);
		ctx.Response.Close();
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest req)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		if (!req.HasEntityBody) return form;
		string data;
		using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8)) data = reader.ReadToEnd();
		foreach (string pair in data.Split('&'))
		{
			string[] kv = pair.Split(new char[] { '=' }, 2);
			if (kv.Length == 2) form[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv[1]);
		}
		return form;
	}

	/// <summary>The answer text for a path, or null for an unknown path (404).</summary>
	string Answer(string path, Dictionary<string, string> form, string host)
	{
		string idText;
		long id;
		form.TryGetValue("idStage", out idText);
		bool hasId = long.TryParse(idText, NumberStyles.None, CultureInfo.InvariantCulture, out id);
		StoredStage stage = hasId ? stages.Find(s => s.Id == id) : null;
		switch (path)
		{
		case "/server_mr/SaveStage.php":
			return Save(form.ContainsKey("stringStage") ? form["stringStage"] : "", form.ContainsKey("solution") ? form["solution"] : "");
		case "/server_mr/GetTop10_v2.php":
			return string.Join(";", stages.OrderByDescending(s => s.Likes).ThenBy(s => s.Id).Take(10));
		case "/server_mr/GetRandomStages_v2.php":
			return string.Join(";", stages.OrderBy(s => Rng.Next()).Take(10));
		case "/server_mr/GetStageByID_v2.php":
			return stage == null ? "" : stage.ToString();
		case "/server_mr/LikeStage_v2.php":
		case "/server_mr/DislikeStage_v2.php":
			if (stage == null) return "error";
			if (path.Contains("Dislike")) stage.Dislikes++; else stage.Likes++;
			Write();
			return "ok";
		case "/server_mr/GetLikesDislikes.php":
			return stage == null ? "" : stage.Likes + "," + stage.Dislikes;
		case "/server_mr/GetPromocode.php":
			string prize;
			return hasId && promos.TryGetValue(id, out prize) ? prize : "";
		case "/server_mr/GetEventInfo.php":
			return EventInfo(Clock());
		case "/server_mr/GetServerTime.php":
			return Clock().ToString(DateFormat, CultureInfo.InvariantCulture);
		case "/ads/CrossAdInfo.php":
			return AdsDisabled ? "disabled" : "1|http://" + host + "/ads/crossad.png|http://www.example.com/";
		case "/ads/CrossAdView.php":
			AdViews++;
			return "ok";
		case "/ads/CrossAdClick.php":
			AdClicks++;
			return "ok";
		}
		return null;
	}

	string Save(string layout, string solution)
	{
		if (!IsLayout(layout) || solution.Any(c => "udlr".IndexOf(c) < 0)) return "error";
		StoredStage stage = new StoredStage { Id = stages.Count == 0 ? FirstId : stages.Max(s => s.Id) + 1, Layout = layout, Solution = solution };
		stages.Add(stage);
		Write();
		return stage.Id.ToString();
	}

	/// <summary>"WxH/row,row,..." with H rows of W cells separated by spaces.</summary>
	static bool IsLayout(string text)
	{
		string[] parts = text.Split('/');
		string[] size = parts[0].Split('x');
		int w, h;
		if (parts.Length != 2 || size.Length != 2 || !int.TryParse(size[0], NumberStyles.None, CultureInfo.InvariantCulture, out w)
			|| !int.TryParse(size[1], NumberStyles.None, CultureInfo.InvariantCulture, out h) || w < 1 || h < 1) return false;
		string[] rows = parts[1].Split(',');
		return rows.Length == h && rows.All(r => r.Split(' ').Length == w && r.Split(' ').All(c => c.Length > 0 && c.All(char.IsLetterOrDigit)));
	}

	/// <summary>"order|start|hours|now": events 1,2,3 take turns every EventHours from EventEpoch.</summary>
	public string EventInfo(DateTime now)
	{
		long turn = (long)Math.Floor((now - EventEpoch).TotalHours / EventHours);
		int current = (int)(((turn % 3) + 3) % 3);
		string order = (current + 1) + "-" + ((current + 1) % 3 + 1) + "-" + ((current + 2) % 3 + 1);
		DateTime start = EventEpoch.AddHours(turn * EventHours);
		return order + "|" + start.ToString(DateFormat, CultureInfo.InvariantCulture) + "|" + EventHours + "|"
			+ now.ToString(DateFormat, CultureInfo.InvariantCulture);
	}

	void Write()
	{
		if (StagesFile != null) File.WriteAllLines(StagesFile, stages.Select(s => s.ToString()));
	}
}

static class ServerProgram
{
	static void Main(string[] args)
	{
		GameServer server = new GameServer(5055);
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
			case "--port": server.Port = int.Parse(args[++i]); break;
			case "--stages": server.StagesFile = args[++i]; break;
			case "--promo": server.AddPromoLine(args[++i]); break;
			case "--promo-file": foreach (string line in File.ReadAllLines(args[++i])) server.AddPromoLine(line); break;
			case "--event-hours": server.EventHours = int.Parse(args[++i]); break;
			case "--ads-disabled": server.AdsDisabled = true; break;
			default:
				Console.Error.WriteLine("usage: Server [--port N] [--stages FILE] [--promo CODE=s/c/e]... [--promo-file FILE] [--event-hours H] [--ads-disabled]");
				Environment.Exit(2);
				break;
			}
		}
		server.Start();
		Console.WriteLine("listening on " + server.Url);
		Thread.Sleep(Timeout.Infinite);
	}
}
