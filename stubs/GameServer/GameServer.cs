// Plain stand-in for the game's backend server: HTTP POST of the form field `data`, in DataTransfer's 3DES framing, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;
using Krypto;

/// <summary>
/// Serves DataTransfer's actions on one address: players found or created by device, kept scores,
/// the leaderboard, and every other action kept as an event. Every request is answered with
/// encrypted JSON.
/// </summary>
public class GameServer : IDisposable
{
    /// <summary>The key DataTransfer encrypts with.</summary>
    public const string Key = "KEY_PLACEHOLDER1";

    /// <summary>The fields of every UPDSCORE request.</summary>
    public readonly List<Dictionary<string, string>> Scores = new List<Dictionary<string, string>>();
    /// <summary>The fields of every request with another action (NEWEVENT, INSRTITM, STATSCHK...).</summary>
    public readonly List<Dictionary<string, string>> Events = new List<Dictionary<string, string>>();

    readonly Dictionary<string, string> _idsByDevice = new Dictionary<string, string>();
    readonly Dictionary<string, string> _namesById = new Dictionary<string, string>();
    readonly DESforDummies _crypto = new DESforDummies();
    readonly HttpListener _listener = new HttpListener();

    /// <summary>"host:port" served; port 0 picks a free port.</summary>
    public string Address { get; private set; }

    public GameServer(string address)
    {
        string host = address.Substring(0, address.LastIndexOf(':'));
        int port = int.Parse(address.Substring(host.Length + 1));
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Parse(host), 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Address = host + ":" + port;
        _listener.Prefixes.Add("http://" + Address + "/");
        _listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch (Exception)
            {
                return; // stopped
            }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string answer = Answer(Fields(HttpUtility.ParseQueryString(body)["data"]));
            byte[] bytes = Encoding.UTF8.GetBytes(_crypto.Encrypt(answer, Key));
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    /// <summary>The request's JSON fields as text (numbers as written); none when it does not decrypt.</summary>
    Dictionary<string, string> Fields(string data)
    {
        var fields = new Dictionary<string, string>();
        string json;
        if (!_crypto.TryDecrypt(data, Key, out json))
            return fields;
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                fields[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
        }
        return fields;
    }

    string Answer(Dictionary<string, string> fields)
    {
        string action = Field(fields, "gameaction");
        string device = Field(fields, "device_id");
        string answer;
        string id;
        switch (action)
        {
            case "CREATEPL":
                if (!_idsByDevice.TryGetValue(device, out id))
                {
                    id = (_idsByDevice.Count + 1).ToString();
                    _idsByDevice[device] = id;
                }
                _namesById[id] = Field(fields, "playername");
                answer = Code(id);
                break;
            case "GETPLRID":
                answer = Code(_idsByDevice.TryGetValue(device, out id) ? id : "-1");
                break;
            case "UPDSCORE":
                Scores.Add(fields);
                answer = Code("OK");
                break;
            case "LEADBORD":
                answer = Leaderboard(Field(fields, "gametype"));
                break;
            default:
                Events.Add(fields);
                answer = Code("OK");
                break;
        }
        Console.WriteLine(action + " " + answer);
        return answer;
    }

    /// <summary>The best kept scores of the game type, best first, at most 10, as PLACE1, PLACE2...</summary>
    string Leaderboard(string gametype)
    {
        var board = new JsonObject();
        var best = Scores.Where(s => Field(s, "gametype") == gametype).OrderByDescending(s => Score(s)).Take(10);
        foreach (Dictionary<string, string> s in best)
        {
            string name;
            _namesById.TryGetValue(Field(s, "playerid"), out name);
            board["PLACE" + (board.Count + 1)] = new JsonObject
            {
                ["PLAYER"] = name ?? "",
                ["SCORE"] = Score(s),
                ["CHARACTER"] = Field(s, "charid")
            };
        }
        return board.ToJsonString();
    }

    static int Score(Dictionary<string, string> fields)
    {
        int score;
        int.TryParse(Field(fields, "score"), out score);
        return score;
    }

    static string Field(Dictionary<string, string> fields, string key)
    {
        string value;
        return fields.TryGetValue(key, out value) ? value : "";
    }

    static string Code(string code)
    {
        return new JsonObject { ["CODE"] = code }.ToJsonString();
    }

    public void Dispose()
    {
        _listener.Close();
    }

    /// <summary>dotnet run --project stubs/GameServer -- 127.0.0.1:8080</summary>
    static void Main(string[] args)
    {
        using (var server = new GameServer(args.Length > 0 ? args[0] : "127.0.0.1:8080"))
        {
            Console.WriteLine("Serving http://" + server.Address + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
