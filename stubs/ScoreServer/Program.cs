// Stand-in for the online high-score server (OnlineHighScore.php) that HttpHelper talks to
// Usage: ScoreServer PORT [FILE]  - listens on http://127.0.0.1:PORT/ (any path), form data in the body or the query.
// cmd=save&name=..&score=..&token=..&onlid=..[&city=..]: token = uppercase hex MD5 of UTF-8("TOKEN_SALT_PLACEHOLDER" + name + score);
//   answers "OK" (or "ERROR ..."); keeps the entry in memory and, with FILE, appends it there (read back at start).
// cmd=load: the best 16 of the last hour, day, week and ever, one a line: Type|OnlineId|Name|Score|City (Name, City URL-encoded).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

class Entry
{
    public DateTime Time;
    public string OnlineId, Name, City;
    public int Score;

    public string Line(string first)
    {
        return string.Join("|", first, OnlineId, WebUtility.UrlEncode(Name), Score, WebUtility.UrlEncode(City ?? ""));
    }
}

static class Program
{
    static readonly List<Entry> entries = new List<Entry>();
    static string file;

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        file = args.Length > 1 ? args[1] : null;
        if (file != null && File.Exists(file))
        {
            foreach (var p in File.ReadAllLines(file).Select(l => l.Split('|')).Where(p => p.Length == 5))
            {
                entries.Add(new Entry
                {
                    Time = DateTime.Parse(p[0], null, System.Globalization.DateTimeStyles.RoundtripKind),
                    OnlineId = p[1], Name = WebUtility.UrlDecode(p[2]), Score = int.Parse(p[3]), City = WebUtility.UrlDecode(p[4]),
                });
            }
        }
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
        while (true)
        {
            var context = listener.GetContext();
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string answer = Answer(Parse(context.Request.Url.Query.TrimStart('?') + "&" + body));
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    static Dictionary<string, string> Parse(string form)
    {
        var fields = new Dictionary<string, string>();
        foreach (var pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            fields[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return fields;
    }

    static string Field(Dictionary<string, string> fields, string name)
    {
        return fields.TryGetValue(name, out var value) ? value : "";
    }

    static string Answer(Dictionary<string, string> fields)
    {
        string cmd = Field(fields, "cmd");
        if (cmd == "save")
        {
            string name = Field(fields, "name"), score = Field(fields, "score");
            string token = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("TOKEN_SALT_PLACEHOLDER" + name + score)));
            if (Field(fields, "token") != token)
            {
                return "ERROR token";
            }
            if (!int.TryParse(score, out int points))
            {
                return "ERROR score";
            }
            var entry = new Entry { Time = DateTime.UtcNow, OnlineId = Field(fields, "onlid"), Name = name, Score = points, City = Field(fields, "city") };
            entries.Add(entry);
            if (file != null)
            {
                File.AppendAllText(file, entry.Line(entry.Time.ToString("o")) + "\n");
            }
            return "OK";
        }
        if (cmd == "load")
        {
            var now = DateTime.UtcNow;
            var lists = new[]
            {
                ("LastHour", TimeSpan.FromHours(1)), ("LastDay", TimeSpan.FromDays(1)),
                ("LastWeek", TimeSpan.FromDays(7)), ("WorldBest", TimeSpan.MaxValue),
            };
            var lines = lists.SelectMany(l => entries.Where(e => now - e.Time <= l.Item2)
                .OrderByDescending(e => e.Score).ThenBy(e => e.Time).Take(16).Select(e => e.Line(l.Item1)));
            return string.Concat(lines.Select(line => line + "\n"));
        }
        return "ERROR cmd";
    }
}
