// Stand-in for the game's leaderboard server (outside code; the game's own server is not rebuilt): plain HTTP on
// loopback, the scores kept in memory. It answers the three actions that Leaderboard.cs posts to controller.php:
// insert_score (the hash checked as Leaderboard computes it, with the game's salt), fetch_scores (a level's board
// ranked by score; platformSpecificUserID "id1,id2,..." keeps only those players' rows, weather_id only that
// weather's) and fetch_player_score (the device's rows, its save slot's when sessionID is sent), each reply row as
// Leaderboard.ParseFetchData reads it: playername|uniqueID|rank|score|time|weather|societyrank, one a line. Each
// device and save slot keeps its best score per level. A request without a field its action reads is answered
// "400 Bad Request", a wrong hash "403 Forbidden".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public class LeaderboardServer : IDisposable
{
    public const string SecureSalt = "SECURE_SALT_PLACEHOLDER";

    static readonly string[] s_Weathers = { "Clear Day", "Clear Night", "Rainy Day", "Rainy Night" };

    class Entry
    {
        public string PlatformID, UserID, UniqueID, SessionID, Name, Time;
        public int GameMode, Level, Score, Weather, SocietyRank;
        public long Order;
    }

    readonly HttpListener m_Listener;
    readonly List<Entry> m_Entries = new List<Entry>();
    long m_NextOrder;

    // Where each request is logged, one line each (none if null).
    public TextWriter Log;

    public int Port { get; private set; }

    // The address to point the game at (its LEADERBOARD_URL).
    public string Url
    {
        get { return "http://127.0.0.1:" + Port + "/controller.php"; }
    }

    LeaderboardServer(HttpListener listener, int port)
    {
        m_Listener = listener;
        Port = port;
    }

    // Starts serving on 127.0.0.1 at the port given, or at a free one if 0.
    public static LeaderboardServer Start(int port = 0)
    {
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException)
            {
                listener.Close();
                if (port != 0 || attempt == 4)
                {
                    throw;
                }
                continue;
            }
            var server = new LeaderboardServer(listener, p);
            Task.Run(server.Serve);
            return server;
        }
    }

    public void Dispose()
    {
        m_Listener.Close();
    }

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    async Task Serve()
    {
        while (m_Listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await m_Listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                return;
            }
            int status = 200;
            string reply;
            try
            {
                reply = Answer(context.Request);
            }
            catch (BadRequest e)
            {
                status = e.Status;
                reply = "ERROR " + e.Message;
            }
            if (Log != null)
            {
                Log.WriteLine("leaderboard: " + context.Request.Url.Query + " -> " + status + " " + reply.Replace("\n", " / "));
            }
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    class BadRequest : Exception
    {
        public readonly int Status;

        public BadRequest(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    string Answer(HttpListenerRequest request)
    {
        if (!request.Url.AbsolutePath.EndsWith("/controller.php"))
        {
            throw new BadRequest(404, "no such page");
        }
        Dictionary<string, string> form = ReadForm(request);
        lock (m_Entries)
        {
            switch (request.QueryString["action"])
            {
                case "insert_score":
                    return InsertScore(form);
                case "fetch_scores":
                    return FetchScores(form);
                case "fetch_player_score":
                    return FetchPlayerScore(form);
                default:
                    throw new BadRequest(400, "unknown action");
            }
        }
    }

    string InsertScore(Dictionary<string, string> form)
    {
        string name = Field(form, "playername"), uniqueID = Field(form, "uniqueID"), time = Field(form, "time");
        string hash = Sha1(name + uniqueID + Field(form, "deviceModel") + Field(form, "numBugsEaten") + Field(form, "score")
            + time + Field(form, "level_id") + Field(form, "weather_id") + SecureSalt);
        if (Field(form, "hash") != hash)
        {
            throw new BadRequest(403, "bad hash");
        }
        var entry = new Entry
        {
            PlatformID = Field(form, "platformID"),
            UserID = Field(form, "platformSpecificUserID"),
            UniqueID = uniqueID,
            SessionID = Field(form, "sessionID"),
            Name = name,
            Time = time,
            GameMode = Number(form, "gamemode_id"),
            Level = Number(form, "level_id"),
            Score = Number(form, "score"),
            Weather = Number(form, "weather_id"),
            SocietyRank = Number(form, "societyrank"),
            Order = m_NextOrder++,
        };
        Entry old = m_Entries.Find(e => e.PlatformID == entry.PlatformID && e.UniqueID == entry.UniqueID && e.SessionID == entry.SessionID
            && e.GameMode == entry.GameMode && e.Level == entry.Level);
        if (old == null)
        {
            m_Entries.Add(entry);
        }
        else if (entry.Score > old.Score)
        {
            m_Entries[m_Entries.IndexOf(old)] = entry;
        }
        return "OK";
    }

    string FetchScores(Dictionary<string, string> form)
    {
        int offset = Number(form, "offset"), maxRows = Number(form, "max_rows");
        List<Entry> board = Board(form);
        if (form.ContainsKey("weather_id"))
        {
            int weather = Number(form, "weather_id");
            board = board.FindAll(e => e.Weather == weather);
        }
        IEnumerable<int> ranks = Enumerable.Range(0, board.Count);
        if (form.ContainsKey("platformSpecificUserID"))
        {
            var users = new HashSet<string>(form["platformSpecificUserID"].Split(','));
            ranks = ranks.Where(i => users.Contains(board[i].UserID));
        }
        return Rows(board, ranks.Skip(offset).Take(maxRows));
    }

    string FetchPlayerScore(Dictionary<string, string> form)
    {
        string uniqueID = Field(form, "uniqueID");
        int maxRows = Number(form, "max_rows");
        string session;
        form.TryGetValue("sessionID", out session);
        List<Entry> board = Board(form);
        IEnumerable<int> ranks = Enumerable.Range(0, board.Count)
            .Where(i => board[i].UniqueID == uniqueID && (session == null || board[i].SessionID == session));
        return Rows(board, ranks.Take(maxRows));
    }

    // The rows of the request's platform, game mode and level, best score first (the earlier of two equal ones).
    List<Entry> Board(Dictionary<string, string> form)
    {
        string platform = Field(form, "platformID");
        int gameMode = Number(form, "gamemode_id"), level = Number(form, "level_id");
        return m_Entries.Where(e => e.PlatformID == platform && e.GameMode == gameMode && e.Level == level)
            .OrderByDescending(e => e.Score).ThenBy(e => e.Order).ToList();
    }

    static string Rows(List<Entry> board, IEnumerable<int> indices)
    {
        return string.Join("\n", indices.Select(i => string.Join("|", board[i].Name, board[i].UniqueID, i + 1, board[i].Score,
            board[i].Time, s_Weathers[board[i].Weather], board[i].SocietyRank)));
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        var form = new Dictionary<string, string>();
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
            form[key] = equals < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equals + 1));
        }
        return form;
    }

    static string Field(Dictionary<string, string> form, string name)
    {
        string value;
        if (!form.TryGetValue(name, out value))
        {
            throw new BadRequest(400, "missing " + name);
        }
        return value;
    }

    static int Number(Dictionary<string, string> form, string name)
    {
        int value;
        if (!int.TryParse(Field(form, name), out value))
        {
            throw new BadRequest(400, "bad " + name);
        }
        return value;
    }

    static string Sha1(string input)
    {
        return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(input)));
    }
}
