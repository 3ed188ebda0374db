// Stand-in for the game's league and top-score server: an HttpListener on a loopback address that keeps
// in memory the stars each player sends per day, and answers in the reply formats the game parses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace GameServer
{
    public sealed class LeagueServer : IDisposable
    {
        sealed class Entry { public string Name; public int League; public int Stars; }

        readonly HttpListener listener = new HttpListener();
        readonly Func<DateTime> clock;
        readonly Dictionary<int, Dictionary<string, Entry>> days = new Dictionary<int, Dictionary<string, Entry>>();

        /// <summary>Serves at prefix (e.g. "http://127.0.0.1:8765/"); clock gives the server's UTC time.</summary>
        public LeagueServer(string prefix, Func<DateTime> clock = null)
        {
            this.clock = clock ?? (() => DateTime.UtcNow);
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = listener.EndGetContext(ar); listener.BeginGetContext(OnContext, null); }
            catch (Exception) { return; }
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            string path = ctx.Request.Url.AbsolutePath, reply = null;
            lock (days)
            {
                if (path.EndsWith("/api/StarLeague/starleague.php")) reply = League(form["aid"] ?? "", form["name"] ?? "", form["league"], form["delta"]);
                else if (path.EndsWith("/api/TopScore/topscore4.php")) reply = TopScore();
            }
            ctx.Response.StatusCode = reply == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "not found");
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        int Today => (int)(clock().Date - DateTime.UnixEpoch).TotalDays;
        Dictionary<string, Entry> Day(int day) => days.TryGetValue(day, out var d) ? d : days[day] = new Dictionary<string, Entry>();

        string League(string aid, string name, string league, string delta)
        {
            int today = Today;
            Dictionary<string, Entry> day = Day(today);
            if (!day.TryGetValue(aid, out Entry me)) day[aid] = me = new Entry();
            me.Name = name;
            me.League = int.TryParse(league, out int l) ? l : 1;
            me.Stars += int.TryParse(delta, out int d) ? d : 0;

            long now = (long)(clock() - DateTime.UnixEpoch).TotalSeconds;
            long dayStart = (long)today * 86400;
            StringBuilder sb = new StringBuilder($"T^{now}|E^{dayStart}|C^{today}|I^{aid}");
            foreach (int past in days.Keys.Where(k => k <= today && k > today - 7).OrderByDescending(k => k))
                if (days[past].TryGetValue(aid, out Entry mine))
                    sb.Append('|').Append(past).Append('^').Append(Chart(days[past], mine.League));
            return sb.ToString();
        }

        static string Chart(Dictionary<string, Entry> day, int league) => JsonSerializer.Serialize(
            day.Where(p => p.Value.League == league)
               .Select(p => new Dictionary<string, string> { ["PID"] = p.Key, ["NM"] = p.Value.Name, ["COUNT"] = p.Value.Stars.ToString() }));

        /// <summary>Today's five best star counts hold the five slots; yesterday's five best are its winners.</summary>
        string TopScore()
        {
            int today = Today;
            var rows = new List<Dictionary<string, string>> { Row(0, today, "") };
            var best = Best(today);
            for (int i = 0; i < 5; i++) rows.Add(Row(i + 1, i < best.Count ? best[i].Value.Stars : 0, i < best.Count ? best[i].Key : ""));
            var winners = Best(today - 1);
            for (int i = 0; i < 5; i++) rows.Add(Row(i + 6, 0, i < winners.Count ? winners[i].Key : ""));
            return today + "^" + JsonSerializer.Serialize(rows);
        }

        List<KeyValuePair<string, Entry>> Best(int day) =>
            Day(day).OrderByDescending(p => p.Value.Stars).Take(5).ToList();

        static Dictionary<string, string> Row(int idx, int score, string aid) =>
            new Dictionary<string, string> { ["IDX"] = idx.ToString(), ["SCORE"] = score.ToString(), ["AID"] = aid };
    }
}
