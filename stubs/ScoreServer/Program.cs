// Stand-in for the game's online score server: a small plain-text HTTP server on loopback that
// hands out new ids, keeps each id's latest name and highest level, and lists the scores.
//   GET  /id      -> a new id
//   POST /score   <- "uid level name"
//   GET  /scores  -> one "uid level name" line each, highest level first
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ScoreServer
{
    public static class Program
    {
        private static int lastId = 0;
        private static Dictionary<int, (int level, string name)> scores = new Dictionary<int, (int, string)>();

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CONQUERINGONESELF_SCORE_SERVER") ?? "http://localhost:8765/";
            Start(prefix);
            Console.WriteLine("Score server listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Serves the prefix (ending with "/") on a background thread until Stop.</summary>
        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string answer = "";
                context.Response.StatusCode = 200;
                switch (context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
                {
                    case "GET /id":
                        answer = (++lastId).ToString();
                        break;
                    case "POST /score":
                        string[] split = new StreamReader(context.Request.InputStream).ReadToEnd().Split(' ', 3);
                        if (split.Length == 3 && int.TryParse(split[0], out int uid) && int.TryParse(split[1], out int level))
                        {
                            int best = scores.TryGetValue(uid, out var old) ? Math.Max(old.level, level) : level;
                            scores[uid] = (best, split[2]);
                        }
                        else context.Response.StatusCode = 400;
                        break;
                    case "GET /scores":
                        answer = string.Concat(scores.OrderByDescending(s => s.Value.level).Select(s => s.Key + " " + s.Value.level + " " + s.Value.name + "\n"));
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        break;
                }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
