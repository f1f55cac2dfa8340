// A plain stand-in for the game's server: lobby, chat, challenges and games kept in memory,
// served over HTTP on 127.0.0.1 to the message queues of two or more clients.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer {
    public class Server {
        class User {
            public int Id;
            public string Name;
            public List<JsonObject> Out = new List<JsonObject>(); // an envelope's seq is its index
            public int LastIn = -1;
            public bool Closed;
        }

        class Challenge {
            public int Id;
            public User Sender, Receiver;
            public bool Pending = true;
        }

        class Piece {
            public int Id, Side;
            public string Type;
            public (int Col, int Row)? Pos;
        }

        class Game {
            public int Id;
            public User[] Players = new User[2]; // 0: the challenger, not rotated, moves first
            public bool[] Ready = new bool[2];
            public List<Piece> Pieces = new List<Piece>();
            public int Turn;
            public int Winner = -1;
        }

        static readonly string[] Kinds = {
            "orb", "bomb", "bomb", "bomb", "wizard", "bombDefuser", "bombDefuser", "tiger", "hawk",
            "soldier2", "soldier4", "soldier5", "soldier6", "soldier7", "soldier8", "soldier9"
        };
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        const int PollMilliseconds = 5000;

        readonly int port;
        readonly object gate = new object();
        HttpListener listener;
        int lastUser, lastChallenge, lastGame, lastSoldier;
        readonly Dictionary<int, User> users = new Dictionary<int, User>();
        readonly List<User> lobby = new List<User>();
        readonly Dictionary<int, Challenge> challenges = new Dictionary<int, Challenge>();
        readonly Dictionary<int, Game> games = new Dictionary<int, Game>();

        public Server(int port) {
            this.port = port;
        }

        public void Start() {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var accept = new Thread(() => {
                try {
                    while (true) {
                        var context = listener.GetContext();
                        new Thread(() => Serve(context)) { IsBackground = true }.Start();
                    }
                } catch (Exception) {
                    // The listener was stopped.
                }
            }) { IsBackground = true };
            accept.Start();
        }

        public void Stop() {
            listener.Close();
            lock (gate) Monitor.PulseAll(gate);
        }

        // HTTP

        void Serve(HttpListenerContext context) {
            int status = 200;
            string text;
            try {
                var form = ReadForm(context.Request);
                lock (gate) {
                    switch (context.Request.Url.AbsolutePath) {
                        case "/Login": text = Login(form.GetValueOrDefault("name", "")); break;
                        case "/Logout": text = Logout(QueueOf(form)); break;
                        case "/GetMessages": text = GetMessages(QueueOf(form), Int(form.GetValueOrDefault("start"))); break;
                        case "/SendMessages": text = SendMessages(QueueOf(form), form.GetValueOrDefault("envelopes", "[]")); break;
                        default: text = null; break;
                    }
                }
                if (text == null) {
                    status = 404;
                    text = "Not found";
                }
            } catch (Exception e) {
                status = 500;
                text = e.Message;
            }
            try {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            } catch (Exception) {
                // The client has gone away.
            }
        }

        /// <summary>
        /// Reads an application/x-www-form-urlencoded body; pairs without '=' (such as the single zero
        /// byte sent for an empty form) are skipped.
        /// </summary>
        static Dictionary<string, string> ReadForm(HttpListenerRequest request) {
            var form = new Dictionary<string, string>();
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            foreach (string pair in body.Split('&')) {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        User QueueOf(Dictionary<string, string> form) {
            return users.GetValueOrDefault(Int(form.GetValueOrDefault("queue")));
        }

        string Login(string name) {
            var user = new User { Id = ++lastUser, Name = name };
            users[user.Id] = user;
            return user.Id + " " + name;
        }

        string Logout(User user) {
            if (user == null)
                return null;
            if (lobby.Remove(user))
                LobbyNews(user, "exitChatMessage");
            users.Remove(user.Id);
            user.Closed = true;
            Monitor.PulseAll(gate);
            return "true";
        }

        /// <summary>
        /// Waits (releasing the lock) until the queue holds an envelope above start, or the poll time ends.
        /// </summary>
        string GetMessages(User user, int start) {
            if (user == null)
                return null;
            var deadline = DateTime.UtcNow.AddMilliseconds(PollMilliseconds);
            while (user.Out.Count <= start + 1 && !user.Closed) {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !listener.IsListening)
                    break;
                Monitor.Wait(gate, left);
            }
            var envelopes = new JsonArray();
            foreach (var envelope in user.Out.Skip(Math.Max(start + 1, 0)))
                envelopes.Add(envelope.DeepClone());
            return new JsonObject { ["envelopes"] = envelopes }.ToJsonString(Options);
        }

        string SendMessages(User user, string envelopes) {
            if (user == null)
                return null;
            foreach (var envelope in JsonNode.Parse(envelopes).AsArray()) {
                int seq = Int(envelope["seq"]);
                if (seq <= user.LastIn)
                    continue;
                user.LastIn = seq;
                string request = Str(envelope["request"]);
                Action<string> reply = text => {
                    if (request != null)
                        Post(user, text, request);
                };
                Handle(user, JsonNode.Parse(Str(envelope["msg"])).AsObject(), reply);
            }
            return "";
        }

        void Post(User user, string msg, string response = null) {
            var envelope = new JsonObject { ["seq"] = user.Out.Count.ToString(), ["msg"] = msg };
            if (response != null)
                envelope["response"] = response;
            user.Out.Add(envelope);
            Monitor.PulseAll(gate);
        }

        void Send(User user, JsonObject msg) {
            Post(user, msg.ToJsonString(Options));
        }

        void ToLobby(Func<JsonObject> msg) {
            foreach (var user in lobby)
                Send(user, msg());
        }

        void LobbyNews(User user, string chatType) {
            ToLobby(() => new JsonObject {
                ["type"] = "lobbyUpdate",
                ["lobby"] = new JsonArray(lobby.Select(u => (JsonNode)new JsonObject { ["id"] = u.Id.ToString(), ["name"] = u.Name }).ToArray())
            });
            ToLobby(() => new JsonObject { ["type"] = chatType, ["timestamp"] = Now(), ["userName"] = user.Name });
        }

        // Messages

        void Handle(User user, JsonObject msg, Action<string> reply) {
            string type = Str(msg["type"]);
            switch (type) {
                case "enterLobby":
                    if (!lobby.Contains(user)) {
                        lobby.Add(user);
                        LobbyNews(user, "enterChatMessage");
                    }
                    break;

                case "exitLobby":
                    if (lobby.Remove(user))
                        LobbyNews(user, "exitChatMessage");
                    break;

                case "chatMessage":
                    ToLobby(() => new JsonObject {
                        ["type"] = "chatMessage", ["timestamp"] = Now(),
                        ["userName"] = Str(msg["userName"]), ["message"] = Str(msg["message"])
                    });
                    break;

                case "challenge": {
                    var receiver = users.GetValueOrDefault(Int(msg["user"]));
                    if (receiver == null || receiver == user || !lobby.Contains(receiver)) {
                        reply("false");
                        break;
                    }
                    var challenge = new Challenge { Id = ++lastChallenge, Sender = user, Receiver = receiver };
                    challenges[challenge.Id] = challenge;
                    reply(challenge.Id.ToString());
                    Send(receiver, new JsonObject {
                        ["type"] = "receiveChallenge", ["id"] = challenge.Id.ToString(),
                        ["sender"] = new JsonObject { ["id"] = user.Id.ToString(), ["name"] = user.Name }
                    });
                    break;
                }

                case "cancelChallenge":
                case "acceptChallenge":
                case "rejectChallenge": {
                    var challenge = challenges.GetValueOrDefault(Int(msg["challenge"]));
                    bool valid = challenge != null && challenge.Pending
                        && (type == "cancelChallenge" ? challenge.Sender : challenge.Receiver) == user;
                    reply(valid ? "true" : "false");
                    if (!valid)
                        break;
                    challenge.Pending = false;
                    foreach (var u in new[] { challenge.Sender, challenge.Receiver }) {
                        Send(u, new JsonObject {
                            ["type"] = "challengeResolved", ["id"] = challenge.Id.ToString(),
                            ["value"] = type == "cancelChallenge" ? null : JsonValue.Create(type == "acceptChallenge")
                        });
                    }
                    if (type == "acceptChallenge")
                        BeginGame(challenge.Sender, challenge.Receiver);
                    break;
                }

                case "setupBoard":
                case "move":
                case "surrender": {
                    var game = games.GetValueOrDefault(Int(msg["game"]));
                    int side = game == null ? -1 : Array.IndexOf(game.Players, user);
                    if (side < 0)
                        break;
                    if (type == "setupBoard")
                        SetupBoard(game, side, msg["initialPositions"].AsArray());
                    else if (type == "move")
                        Move(game, side, (Int(msg["from_col"]), Int(msg["from_row"])), (Int(msg["to_col"]), Int(msg["to_row"])));
                    else if (game.Winner < 0) {
                        game.Winner = 1 - side;
                        SendUpdate(game, msg => { });
                    }
                    break;
                }
            }
        }

        void BeginGame(User challenger, User challenged) {
            var game = new Game { Id = ++lastGame };
            game.Players[0] = challenger;
            game.Players[1] = challenged;
            for (int side = 0; side < 2; side++)
                foreach (string kind in Kinds)
                    game.Pieces.Add(new Piece { Id = ++lastSoldier, Side = side, Type = kind });
            games[game.Id] = game;
            for (int i = 0; i < 2; i++) {
                Send(game.Players[i], new JsonObject {
                    ["type"] = "gameBegin",
                    ["game"] = new JsonObject {
                        ["id"] = game.Id.ToString(),
                        ["rotated"] = i == 1 ? "true" : "false",
                        ["board"] = new JsonObject { ["size"] = "10" },
                        ["player"] = new JsonObject { ["soldiers"] = SoldierList(game, i, false) },
                        ["opponent"] = new JsonObject { ["soldiers"] = SoldierList(game, 1 - i, true) }
                    }
                });
            }
            ToLobby(() => new JsonObject {
                ["type"] = "gameBeginMessage", ["timestamp"] = Now(),
                ["player1UserName"] = challenger.Name, ["player2UserName"] = challenged.Name
            });
        }

        static JsonArray SoldierList(Game game, int side, bool hidden) {
            return new JsonArray(game.Pieces.Where(p => p.Side == side)
                .Select(p => (JsonNode)new JsonObject { ["id"] = p.Id.ToString(), ["type"] = hidden ? "unknown" : p.Type }).ToArray());
        }

        void SetupBoard(Game game, int side, JsonArray positions) {
            foreach (var entry in positions) {
                var piece = game.Pieces.Find(p => p.Id == Int(entry["soldier"]) && p.Side == side);
                if (piece != null)
                    piece.Pos = (Int(entry["position"]["col"]), Int(entry["position"]["row"]));
            }
            game.Ready[side] = true;
            if (game.Ready[0] && game.Ready[1]) {
                SendUpdate(game, msg => {
                    msg["initialPositions"] = new JsonArray(game.Pieces
                        .Select(p => (JsonNode)new JsonObject { ["id"] = p.Id.ToString(), ["position"] = Square(p.Pos) }).ToArray());
                    msg["moves"] = new JsonArray();
                    msg["lastMove"] = null;
                });
            }
        }

        void Move(Game game, int side, (int, int) from, (int, int) to) {
            if (!game.Ready[0] || !game.Ready[1] || game.Winner >= 0 || game.Turn != side)
                return;
            var soldier = game.Pieces.Find(p => p.Pos == from);
            var foe = game.Pieces.Find(p => p.Pos == to);
            if (soldier == null || soldier.Side != side || (foe != null && foe.Side == side))
                return;
            bool? success = null;
            if (foe == null) {
                soldier.Pos = to;
            } else if (foe.Type == "bomb" && soldier.Type != "bombDefuser") {
                soldier.Pos = null;
                foe.Pos = null;
                success = false;
            } else if (Beats(soldier.Type, foe.Type)) {
                foe.Pos = null;
                soldier.Pos = to;
                success = true;
                if (foe.Type == "orb")
                    game.Winner = side;
            } else {
                soldier.Pos = null;
                success = false;
            }
            game.Turn = 1 - side;
            SendUpdate(game, msg => msg["lastMove"] = new JsonObject {
                ["soldier"] = new JsonObject { ["id"] = soldier.Id.ToString(), ["position"] = Square(soldier.Pos) },
                ["foe"] = foe == null ? null : new JsonObject { ["id"] = foe.Id.ToString(), ["position"] = Square(foe.Pos) },
                ["origin"] = Square(from),
                ["destination"] = Square(to),
                ["attackSuccessful"] = success == null ? null : JsonValue.Create(success.Value)
            });
        }

        /// <summary>
        /// The attacking table: what an attacker of each kind beats. Bombs and the orb never attack.
        /// </summary>
        static bool Beats(string attacker, string defender) {
            switch (attacker) {
                case "wizard":
                    return defender is "orb" or "wizard" or "soldier9";
                case "bombDefuser":
                    return defender is "orb" or "bomb" or "bombDefuser" or "wizard" or "soldier2";
                case "hawk":
                case "tiger":
                    return defender is "orb" or "bombDefuser" or "wizard" or "tiger" or "hawk" or "soldier2";
            }
            if (!attacker.StartsWith("soldier"))
                return false;
            int rank = attacker[7] - '0';
            if (defender.StartsWith("soldier") && defender[7] >= '5')
                return defender[7] - '0' <= rank;
            if (defender is "tiger" or "hawk" or "soldier4")
                return rank >= 4;
            if (defender is "orb" or "bombDefuser" or "wizard" or "soldier2")
                return rank >= 2;
            return false;
        }

        /// <summary>
        /// Sends gameUpdate to both players: the given fields plus game, and playerTurn and playerWinner
        /// from each receiver's side.
        /// </summary>
        void SendUpdate(Game game, Action<JsonObject> addFields) {
            for (int i = 0; i < 2; i++) {
                var msg = new JsonObject { ["type"] = "gameUpdate", ["game"] = game.Id.ToString() };
                addFields(msg);
                msg["playerTurn"] = game.Turn == i;
                msg["playerWinner"] = game.Winner < 0 ? null : JsonValue.Create(game.Winner == i);
                Send(game.Players[i], msg);
            }
        }

        // Helpers

        static JsonNode Square((int Col, int Row)? square) {
            if (square == null)
                return null;
            return new JsonObject { ["col"] = square.Value.Col.ToString(), ["row"] = square.Value.Row.ToString() };
        }

        static string Now() {
            return DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
        }

        static string Str(JsonNode node) {
            return node?.ToString();
        }

        static int Int(JsonNode node) {
            return Int(Str(node));
        }

        static int Int(string text) {
            int value;
            return int.TryParse(text, out value) ? value : -1;
        }
    }
}
