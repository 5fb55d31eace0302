// Stand-in for the game's player-data web server: a small HTTP server on 127.0.0.1 that keeps each player's
// data per store path and player id, with a version number.
//   POST /<store>/pull   id                 -> OK<version>|<data>   (an unknown player: OK0|)
//   POST /<store>/push   id, data, version  -> OK when version is the stored one + 1 (then stored), else VM
//   POST /reset          id                 -> OK, the player is forgotten in every store
// Data is kept in memory and, when a file is given, in that JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace GameServer
{
    public sealed class PlayerDataServer : IDisposable
    {
        public class Entry { public int Version; public string Data = ""; }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Entry> entries;
        readonly string dataFile;
        readonly object sync = new object();
        readonly Thread thread;

        public string Url { get; }

        public PlayerDataServer(int port, string dataFile = null)
        {
            this.dataFile = dataFile;
            entries = dataFile != null && File.Exists(dataFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(dataFile))
                : new Dictionary<string, Entry>();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        /// <summary>A free port on this machine, for tests.</summary>
        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string answer;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    answer = Answer(context.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(reader.ReadToEnd()));
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>Answers one request: path and form fields.</summary>
        public string Answer(string path, System.Collections.Specialized.NameValueCollection form)
        {
            string id = form["id"] ?? "";
            string[] parts = path.Trim('/').Split('/');
            string action = parts[parts.Length - 1].ToLowerInvariant();
            string store = string.Join("/", parts.Take(parts.Length - 1));
            lock (sync)
            {
                switch (action)
                {
                    case "pull":
                        entries.TryGetValue(store + "|" + id, out Entry e);
                        return "OK" + (e?.Version ?? 0) + "|" + (e?.Data ?? "");
                    case "push":
                        entries.TryGetValue(store + "|" + id, out Entry current);
                        if (!int.TryParse(form["version"], out int version) || version != (current?.Version ?? 0) + 1)
                            return "VM";
                        entries[store + "|" + id] = new Entry { Version = version, Data = form["data"] ?? "" };
                        Save();
                        return "OK";
                    case "reset":
                        foreach (string key in entries.Keys.Where(k => k.EndsWith("|" + id)).ToList())
                            entries.Remove(key);
                        Save();
                        return "OK";
                }
            }
            return "ERROR unknown request " + path;
        }

        void Save()
        {
            if (dataFile != null) File.WriteAllText(dataFile, JsonConvert.SerializeObject(entries));
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }

        /// <summary>Runs the server until stopped: GameServer [port] [data file].</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
            using (var server = new PlayerDataServer(port, args.Length > 1 ? args[1] : null))
            {
                Console.WriteLine("Player-data server stand-in listening on " + server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
