// Stand-in for the game's servers (the box API, the config CDN, the user backend, the self-use
// backend, the audio/image CDN, the licence server and the stats server): one HttpListener on
// 127.0.0.1 with a free port, data in memory, seeded from seed/*.json.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace StandIn.Server
{
    /// <summary>One request as the server received it.</summary>
    public record Received(string Method, string Path, string Body, string Authorization);

    public class GameServer
    {
        class User { public string Token; public decimal Balance; public Dictionary<string, int> Bag = new(); }

        HttpListener m_Listener;
        readonly object m_Lock = new();
        JsonObject m_Meta;
        string m_ItemList, m_AudioList;
        readonly Dictionary<string, decimal> m_Prices = new();
        readonly List<User> m_Users = new();
        /// <summary>Saved boxes: BoxID → detail JSON ("" is a box with nothing saved yet).</summary>
        public readonly Dictionary<string, string> Boxes = new();
        /// <summary>Self-use scenes (musicGiftScenes): idx → detail JSON.</summary>
        public readonly Dictionary<string, string> Scenes = new();
        /// <summary>Packaged boxes: BoxID → the boxing form's fields.</summary>
        public readonly Dictionary<string, Dictionary<string, string>> Boxed = new();
        /// <summary>Every request received, in order.</summary>
        public readonly List<Received> Requests = new();
        /// <summary>What the stats server was sent.</summary>
        public readonly List<Received> Stats = new();
        /// <summary>Clips the audio CDN lacks (file names under /sv/, answered 404); a test may add some.</summary>
        public readonly HashSet<string> MissingClips = new();

        public string BaseUrl { get; private set; }

        public GameServer()
        {
            string seedDir = Path.Combine(AppContext.BaseDirectory, "seed");
            string Read(string f) => File.ReadAllText(Path.Combine(seedDir, f));
            m_Meta = JsonNode.Parse(Read("server.json")).AsObject();
            m_ItemList = Read("ItemList.json");
            m_AudioList = Read("AudioList.json");
            foreach (var p in m_Meta["Prices"].AsObject()) m_Prices[p.Key] = p.Value.GetValue<decimal>();
            ResetUsers();
            foreach (var b in JsonNode.Parse(Read("boxes.json")).AsObject())
                Boxes[b.Key] = b.Value.GetValueKind() == JsonValueKind.String ? (string)b.Value : b.Value.ToJsonString(s_Plain);
        }

        /// <summary>Starts listening on a free port and returns the base URL (no trailing slash).</summary>
        public string Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add(BaseUrl + "/");
            m_Listener.Start();
            Task.Run(Loop);
            return BaseUrl;
        }

        /// <summary>Puts every user back as seeded (balance and bag); a test that buys or saves calls it after.</summary>
        public void ResetUsers()
        {
            lock (m_Lock)
            {
                m_Users.Clear();
                foreach (var u in m_Meta["Users"].AsArray())
                {
                    var user = new User { Token = (string)u["Token"], Balance = u["Balance"].GetValue<decimal>() };
                    foreach (var b in u["Bag"].AsArray()) user.Bag[b["itemId"].ToString()] = (int)b["userCount"];
                    m_Users.Add(user);
                }
            }
        }

        public decimal BalanceOf(string token) { lock (m_Lock) return m_Users.First(u => u.Token == token).Balance; }

        /// <summary>Gives a user a balance; users start with none, so only a test's own call lets one pay.</summary>
        public void SetBalance(string token, decimal balance) { lock (m_Lock) m_Users.First(u => u.Token == token).Balance = balance; }

        async Task Loop()
        {
            var listener = m_Listener;
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            var rec = new Received(req.HttpMethod, req.Url.AbsolutePath, body, req.Headers["authorization"]);
            int status = 200;
            byte[] answer;
            lock (m_Lock)
            {
                Requests.Add(rec);
                try { answer = Route(rec, ref status); }
                catch (Exception e) { status = 500; answer = Encoding.UTF8.GetBytes(e.Message); }
            }
            ctx.Response.StatusCode = status;
            ctx.Response.ContentLength64 = answer.Length;
            ctx.Response.OutputStream.Write(answer);
            ctx.Response.Close();
        }

        static readonly JsonSerializerOptions s_Plain = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static byte[] Json(object o) => Encoding.UTF8.GetBytes(JsonSerializer.Serialize(o, s_Plain));

        byte[] Route(Received r, ref int status)
        {
            string path = r.Path;
            var form = HttpUtility.ParseQueryString(r.Body.StartsWith('{') ? "" : r.Body);
            if (path == "/box/ItemList") return Version(form["Version"], "Item");
            if (path == "/box/AudioList") return Version(form["Version"], "Audio");
            if (path.StartsWith("/MusicBoxConfig/Prod/"))
            {
                string file = path.Substring("/MusicBoxConfig/Prod/".Length);
                if (file == (string)m_Meta["ItemFile"]) return Encoding.UTF8.GetBytes(m_ItemList);
                if (file == (string)m_Meta["AudioFile"]) return Encoding.UTF8.GetBytes(m_AudioList);
                status = 404; return Array.Empty<byte>();
            }
            if (path == "/box/BoxDetail")
                return Boxes.TryGetValue(form["BoxID"] ?? "", out var detail)
                    ? Json(new { ErrorCode = "0", Detail = detail })
                    : Json(new { ErrorCode = "1", ErrorDes = "unknown box" });
            if (path.StartsWith("/sv/") && MissingClips.Contains(path.Substring(4))) { status = 404; return Array.Empty<byte>(); }
            if (path.StartsWith("/sv/")) return SilentWav();
            if (path.StartsWith("/image/default/") || path.StartsWith("/video/app/")) return BlankPng();
            if (path.Contains("licen", StringComparison.OrdinalIgnoreCase) || path.Contains("lisence", StringComparison.OrdinalIgnoreCase))
                return Json(new { ErrorCode = 1, ErrorDes = "licence refused" });

            if (path.StartsWith("/baby-app/music/") || path.StartsWith("/backend-app/musicGiftScenes/"))
            {
                string token = r.Authorization != null && r.Authorization.StartsWith("Bearer ") ? r.Authorization.Substring(7) : null;
                var user = m_Users.FirstOrDefault(u => u.Token == token);
                if (user == null) { status = 401; return Json(new { code = "401", msg = "not logged in" }); }
                switch (path)
                {
                    case "/baby-app/music/mySubList":
                        // What the box named by idx already holds is not in the bag.
                        var inBox = Boxes.TryGetValue(form["idx"] ?? "", out var held) && held.Length > 0 ? Used(JsonNode.Parse(held)) : new List<string>();
                        return Json(new { code = "100", list = user.Bag.Select(b => new { itemId = int.Parse(b.Key), userCount = Math.Max(0, b.Value - inBox.Count(id => id == b.Key)) }) });
                    case "/baby-app/music/buySub":
                        return BuySub(user, form["id"], int.Parse(form["number"] ?? "0"));
                    case "/baby-app/music/saveBox":
                        return SaveBox(user, JsonNode.Parse(r.Body));
                    case "/baby-app/music/boxing":
                        if (!Boxes.TryGetValue(form["idx"] ?? "", out var saved) || saved.Length == 0)
                            return Json(new { code = "101", msg = "nothing saved in this box" });
                        if (!Pay(user, BoxingPrice)) return BalanceTooLow();
                        Boxed[form["idx"]] = form.AllKeys.ToDictionary(k => k, k => form[k]);
                        return Json(new { code = "100", msg = "ok" });
                    case "/backend-app/musicGiftScenes/getJson":
                        return Json(new { ErrorCode = "0", Detail = Scenes.GetValueOrDefault(r.Body.Trim(), "") });
                    case "/backend-app/musicGiftScenes/detailInset":
                        var scene = JsonNode.Parse(r.Body);
                        Scenes[scene["idx"].ToString()] = (string)scene["boxjson"];
                        return Json(new { code = "100", msg = "ok" });
                }
                status = 404; return Array.Empty<byte>();
            }
            // The stats server keeps what DataAnalysis posts to it (AppConst.DataAnalysisHttpPre + "SceneEnter").
            if (path == "/SceneEnter") { Stats.Add(r); return Json(new { code = "100" }); }
            status = 404; return Array.Empty<byte>();
        }

        byte[] Version(string version, string kind)
        {
            string current = (string)m_Meta[kind + "Version"];
            return version == current ? Json(new { ErrorCode = 0 })
                : Json(new { ErrorCode = 1, Url = (string)m_Meta[kind + "File"], Version = current });
        }

        byte[] BuySub(User user, string id, int number)
        {
            if (id == null || !m_Prices.TryGetValue(id, out var price) || number < 1)
                return Json(new { code = "101", msg = "no such part" });
            if (!Pay(user, price * number)) return BalanceTooLow();
            user.Bag[id] = user.Bag.GetValueOrDefault(id) + number;
            return Json(new { code = "100", msg = "ok" });
        }

        /// <summary>
        /// Counts the parts the box uses (base, backdrop, objects) against the bag. Parts missing with
        /// saveStatus false answer "171" and the buy list; with saveStatus true they are bought from the
        /// balance. The box is then stored and "100" answers with the boxing price.
        /// </summary>
        byte[] SaveBox(User user, JsonNode body)
        {
            string idx = body["idx"].ToString(), boxjson = (string)body["boxjson"];
            bool buy = (bool)body["saveStatus"];
            var missing = Used(JsonNode.Parse(boxjson)).GroupBy(id => id)
                .Select(g => new { itemId = int.Parse(g.Key), number = g.Count() - user.Bag.GetValueOrDefault(g.Key), uPrice = m_Prices.GetValueOrDefault(g.Key) })
                .Where(m => m.number > 0)
                .Select(m => new { m.itemId, m.uPrice, m.number, price = m.uPrice * m.number }).ToList();
            decimal total = missing.Sum(m => m.price);
            if (missing.Count > 0 && !buy)
                return Json(new { code = "171", balance = user.Balance, totlPrice = total, buyList = missing });
            if (!Pay(user, total)) return BalanceTooLow();
            foreach (var m in missing) user.Bag[m.itemId.ToString()] = user.Bag.GetValueOrDefault(m.itemId.ToString()) + m.number;
            Boxes[idx] = boxjson;
            return Json(new { code = "100", boxingPrice = BoxingPrice });
        }

        decimal BoxingPrice => m_Meta["BoxingPrice"].GetValue<decimal>();

        /// <summary>Takes the amount from the balance; false, taking nothing, when the balance can't cover it.</summary>
        static bool Pay(User user, decimal amount)
        {
            if (user.Balance < amount) return false;
            user.Balance -= amount;
            return true;
        }

        static byte[] BalanceTooLow() => Json(new { code = "172", msg = "balance too low" });

        /// <summary>The parts a box's layout uses: base, backdrop, objects.</summary>
        static List<string> Used(JsonNode box)
        {
            var used = new List<string>();
            if (box["Platform"] != null) used.Add((string)box["Platform"]["ID"]);
            if (!string.IsNullOrEmpty((string)box["Env"])) used.Add((string)box["Env"]);
            foreach (var o in box["Objects"]?.AsArray() ?? new JsonArray()) used.Add((string)o["ID"]);
            return used;
        }

        /// <summary>A tiny valid WAV: 0.1 s of 8 kHz 8-bit mono silence.</summary>
        static byte[] SilentWav()
        {
            const int n = 800;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n);
            for (int i = 0; i < n; i++) w.Write((byte)128);
            return ms.ToArray();
        }

        /// <summary>A 1x1 blank PNG, written as the engine stand-in writes a texture.</summary>
        static byte[] BlankPng() => new UnityEngine.Texture2D(1, 1).EncodeToPNG();
    }
}
