// Stand-in for the game's web service (jam_game calls) and content host (chapters, level manifests, levels, news), reached through HTTP_PROXY.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

public class ServerProgram
{
    const string WebAppPrefix = "/jam_game/";
    const string CdnFolder = "examplestudio/jam";
    // The salt the game adds to a number before hashing it (Settings "SKey").
    const int SKey = 403477;

    record Score(string Gamer, string DeviceId, int Value, DateTime Date);

    readonly string contentRoot = Path.Combine(AppContext.BaseDirectory, "content");
    readonly object gate = new();
    readonly List<Score> scores = new();
    readonly List<(int LevelId, int Moves, string Data)> solutions = new();
    readonly Dictionary<int, List<int>> moveCounts = new();
    readonly List<(string Subject, string Text)> feedback = new();
    readonly Dictionary<int, string> uploadedLevels = new();
    int nextLevelId = 1000;

    public static void Main(string[] args)
    {
        string url = "http://127.0.0.1:8080";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
            else if (int.TryParse(args[i], out int port)) url = "http://127.0.0.1:" + port;
        }
        var app = Start(url);
        Console.WriteLine("stand-in server listening on " + string.Join(", ", app.Urls) + " (use it as HTTP_PROXY)");
        app.WaitForShutdown();
    }

    public static WebApplication Start(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var server = new ServerProgram();
        app.Run(context => server.Handle(context));
        app.Start();
        return app;
    }

    // Requests come in proxy form (GET http://host/path); only the path is used.
    async Task Handle(HttpContext c)
    {
        string path = c.Request.Path.Value ?? "/";
        string body = await new StreamReader(c.Request.Body, Encoding.UTF8).ReadToEndAsync();
        if (path.StartsWith(WebAppPrefix))
        {
            var (status, xml) = Call(path.Substring(WebAppPrefix.Length), c.Request.Query, body);
            c.Response.StatusCode = status;
            c.Response.ContentType = "text/xml; charset=utf-8";
            await c.Response.WriteAsync(xml);
            return;
        }
        string webRoot = Path.Combine(contentRoot, "web");
        string file = Path.GetFullPath(Path.Combine(webRoot, path.TrimStart('/')));
        if (!file.StartsWith(webRoot + Path.DirectorySeparatorChar) || !File.Exists(file))
        {
            c.Response.StatusCode = 404;
            return;
        }
        c.Response.ContentType = file.EndsWith(".html") ? "text/html" : "text/xml";
        await c.Response.Body.WriteAsync(await File.ReadAllBytesAsync(file));
    }

    (int, string) Call(string call, IQueryCollection q, string body)
    {
        lock (gate)
        {
            switch (call)
            {
                case "startup":
                    return (200, StartupManifest());
                case "new_score":
                {
                    int score = Int(q["score"]);
                    if (q["hash"] != Hash(score)) return Error("bad hash");
                    scores.Add(new Score(q["gamer"].ToString(), q["device_id"].ToString(), score, DateTime.UtcNow));
                    return Ok();
                }
                case "get_leaderboard":
                    return (200, Leaderboard(Int(q["start_date"]), Int(q["limit"])));
                case "report_solution":
                {
                    int moves = Int(q["num_moves"]);
                    if (q["hash"] != Hash(moves)) return Error("bad hash");
                    // The moves come encoded by the game; they are kept as received.
                    solutions.Add((Int(q["level_id"]), moves, body));
                    Console.WriteLine($"solution for level {q["level_id"]} in {moves} moves: {body}");
                    return Ok();
                }
                case "save_move_counts":
                    // "levelId:count" entries joined by "|".
                    foreach (var entry in body.Split('|', StringSplitOptions.RemoveEmptyEntries))
                    {
                        var parts = entry.Split(':');
                        if (parts.Length != 2 || !int.TryParse(parts[0], out int id) || !int.TryParse(parts[1], out int count))
                            return Error("bad move counts");
                        if (!moveCounts.ContainsKey(id)) moveCounts[id] = new List<int>();
                        moveCounts[id].Add(count);
                    }
                    return Ok();
                case "user_feedback":
                    if (body.Length == 0) return Error("empty feedback");
                    feedback.Add((q["subj"].ToString(), body));
                    Console.WriteLine($"feedback ({q["subj"]}): {body}");
                    return Ok();
                case "upload_level":
                    try
                    {
                        if (XDocument.Parse(body).Root!.Name != "level") return Error("not a level");
                    }
                    catch (System.Xml.XmlException)
                    {
                        return Error("not a level");
                    }
                    int levelId = nextLevelId++;
                    uploadedLevels[levelId] = body;
                    Console.WriteLine($"level uploaded as {levelId}: {body}");
                    return (200, new XElement("result", new XAttribute("level_id", levelId)).ToString());
                default:
                    return (404, "<error>unknown call</error>");
            }
        }
    }

    // The settings manifest: the messages of content/startup.xml, then each chapter's current
    // level manifest version, read from the levels_<chapter>.xml files served.
    string StartupManifest()
    {
        var doc = XDocument.Load(Path.Combine(contentRoot, "startup.xml"));
        foreach (var file in Directory.GetFiles(Path.Combine(contentRoot, "web", CdnFolder), "levels_*.xml").Order())
        {
            string chapter = Path.GetFileNameWithoutExtension(file).Substring("levels_".Length);
            doc.Root!.Add(new XElement("setting",
                new XAttribute("key", "latestLevelsManifestVersionForChapter_" + chapter),
                new XAttribute("val", XDocument.Load(file).Root!.Attribute("version")!.Value),
                new XAttribute("type", "string")));
        }
        return doc.ToString();
    }

    // Each gamer's best score posted in the last `days` days, highest first.
    string Leaderboard(int days, int limit)
    {
        DateTime since = DateTime.UtcNow.AddDays(-days);
        var best = scores.Where(s => s.Date >= since)
            .GroupBy(s => s.Gamer)
            .Select(g => g.MaxBy(s => s.Value)!)
            .OrderByDescending(s => s.Value)
            .Take(limit);
        return new XElement("lb", best.Select(s =>
            new XElement("entry", new XAttribute("name", s.Gamer), new XAttribute("score", s.Value)))).ToString();
    }

    static string Hash(int value)
    {
        byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes((SKey + value).ToString(CultureInfo.InvariantCulture)));
        return Convert.ToHexStringLower(hash);
    }

    static int Int(string? s) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;

    static (int, string) Ok() => (200, "<ok />");

    static (int, string) Error(string message) => (400, new XElement("error", message).ToString());
}
