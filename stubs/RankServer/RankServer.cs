// Stand-in of the game's leaderboard server (a game's server is not rebuilt here): a small HTTP
// server on a loopback port that keeps the players in memory per rank type and answers the
// requests that the game's ServerData sends. Each request is printed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class RankServer
{
    class Player
    {
        public string uid;
        public string name;
        public string icon;
        public int score;
    }

    readonly Dictionary<string, List<Player>> boards = new Dictionary<string, List<Player>>();
    readonly HttpListener listener = new HttpListener();
    public int wakeUps;

    public static void Main(string[] args)
    {
        int port = args.Length == 2 && args[0] == "--port" ? int.Parse(args[1]) : 5080;
        new RankServer().Start(port);
        Console.WriteLine($"Rank server on http://127.0.0.1:{port}/ (Ctrl+C stops it)");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start(int port)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() => listener.Close();

    async Task Serve()
    {
        while (listener.IsListening)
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
            lock (boards)
            {
                Answer(context);
            }
        }
    }

    void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string body = request.HttpMethod == "POST" ? new StreamReader(request.InputStream).ReadToEnd() : request.Url.Query.TrimStart('?');
        Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {body}");
        NameValueCollection query = HttpUtility.ParseQueryString(body);
        if (!boards.TryGetValue(query["type"] ?? "", out var board))
        {
            boards[query["type"] ?? ""] = board = new List<Player>();
        }
        var player = board.Find(p => p.uid == query["uid"]);
        var sorted = board.OrderByDescending(p => p.score).ToList();
        object answer = new { code = 0 };
        switch (request.Url.AbsolutePath)
        {
            case "/submit":
                if (player == null)
                {
                    board.Add(player = new Player { uid = query["uid"] });
                }
                // The best score is kept.
                player.score = Math.Max(player.score, int.Parse(query["score"]));
                player.name = query["name"];
                player.icon = query["icon"];
                break;
            case "/name" when player != null:
                player.name = query["name"];
                player.icon = query["icon"];
                break;
            case "/wakeup":
                Console.WriteLine("wake-ups: " + ++wakeUps);
                break;
            case "/rank":
                int offset = int.Parse(query["offset"] ?? "0");
                int limit = int.Parse(query["limit"] ?? "100");
                answer = new { data = sorted.Skip(offset).Take(limit).Select(Entry) };
                break;
            case "/self" when player != null:
                int index = sorted.IndexOf(player);
                answer = new { rank = (index + 1).ToString(), user = Entry(player), preUser = index > 0 ? Entry(sorted[index - 1]) : null };
                break;
            default:
                answer = null;
                break;
        }
        context.Response.StatusCode = answer == null ? 404 : 200;
        var bytes = Encoding.UTF8.GetBytes(answer == null ? "{\"error\":\"unknown player or path\"}" : JsonSerializer.Serialize(answer));
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    static object Entry(Player p) => new { uid = p.uid, name = p.name, icon = p.icon, score1 = p.score };
}
