/*
 * Keeps a client-side copy of the server's state (users, games, soldiers and challenges, each
 * keyed by the server's integer id) and turns it into the objects the rest of the game uses. Login
 * must succeed first, because it creates the message queue, the current user and the users map
 * that every later call relies on. Incoming queue messages go through HandleMessageReceived, which
 * dispatches on their "type" field to build or update Lobby, Challenge and Game objects. Outgoing
 * calls do the reverse: they look up the server id of a Game, Soldier, User or Challenge in the
 * same maps and send it as JSON through the queue. The challenge calls return promises that are
 * resolved when the queue delivers the reply.
 */
using System;
using System.Collections.Generic;


using SimpleJSON;

using Promises;


using HttpExtensions;
using ObjectExtensions;
using CollectionExtensions;
using MessageQueueExtensions;
using NumberExtensions;
using FutureExtensions;

namespace CYLERIX {
    public class Client {
        // Use singleton
        static Client instance;
        /// <summary>
        /// Created by a successful Login; every outgoing message, Logout and the reconnect in
        /// ConnectionError go through it.
        /// </summary>
        MessageQueue queue;
        /// <summary>
        /// Set on Login; EnterLobby, ExitLobby and Challenge compare against it to decide which
        /// user is local.
        /// </summary>
        User currentUser;
        Lobby lobby;
        /// <summary>
        /// Server game id to Game, filled by CreateGameFromJSON; outgoing calls recover the id from
        /// a Game with KeyAtValue.
        /// </summary>
        Dictionary<int, Game> games;
        /// <summary>
        /// Only created in Login, not in the constructor, so CreateUser and Challenge need a
        /// completed login.
        /// </summary>
        Dictionary<int, User> users;
        Dictionary<int, Challenge> challenges;
        /// <summary>
        /// Soldiers of all games share this map by server soldier id; moves and positions refer to
        /// soldiers only through these ids.
        /// </summary>
        Dictionary<int, Soldier> soldiers;
        /// <summary>
        /// Starts with an empty handler, so raising the event with no subscribers does not throw.
        /// </summary>
        public event Action<Game> GameBegin = (Game game) => { };

        /// <summary>
        /// The queue, current user and users map depend on the login response, so they are not
        /// created here.
        /// </summary>
        public Client() {
            this.lobby = new Lobby(this);
            this.games = new Dictionary<int, Game>();
            this.challenges = new Dictionary<int, Challenge>();
            this.soldiers = new Dictionary<int, Soldier>();
        }

        /// <summary>
        /// The client is created the first time this is read, and later reads return that same
        /// client.
        /// </summary>
        public static Client Instance {
            get {
                if (instance == null)
                    instance = new Client();
                return instance;
            }
        }

        public User CurrentUser { get { return currentUser; } }
        public Lobby Lobby { get { return lobby; } }

        /// <summary>
        /// Each queued message is one JSON object whose "type" picks the branch; a type with no
        /// branch throws NotImplementedException carrying the type name.
        /// </summary>
        void HandleMessageReceived(string str) {
            var json = JSON.Parse(str).AsObject;
            switch (json["type"].Value) {
                case "lobbyUpdate":
                    List<User> lobbyUsers = new List<User>();
                    // CreateUser hands back the existing User for a known id, so objects already
                    // held by the lobby or challenges stay the same instances.
                    foreach (var userNode in json["lobby"].AsArray) {
                        var userJson = userNode.AsObject;
                        int userId = userJson["id"].AsInt;
                        string name = userJson["name"].Value;
                        lobbyUsers.Add(CreateUser(userId, name));
                    }
                    this.lobby.Update(lobbyUsers);
                    break;

                case "challengeResolved":
                    // The id must already be registered by receiveChallenge or Challenge,
                    // otherwise the indexer throws KeyNotFoundException.
                    var challenge = challenges[json["id"].AsInt];
                    bool? resolution = null;
                    // No default branch here, so any value other than the three strings leaves
                    // resolution null, the same as "null".
                    switch (json["value"].Value) {
                        case "true":
                            resolution = true;
                            break;
                        case "false":
                            resolution = false;
                            break;
                        case "null":
                            resolution = null;
                            break;
                    }
                    challenge.Resolve(resolution);
                    break;

                case "receiveChallenge":
                    int challengeId = json["id"].AsInt;
                    // The sender must already be known from a lobbyUpdate or login, otherwise the
                    // lookup throws.
                    User challenger = users[json["sender"]["id"].AsInt];
                    User receiver = this.currentUser;
                    var newChallenge = new Challenge(challenger, receiver);
                    // Stored under the server id so that challengeResolved and the Accept, Reject
                    // and Cancel calls can map between id and object.
                    challenges[challengeId] = newChallenge;
                    this.currentUser.ChallengeReceived(newChallenge);
                    break;

                case "gameBegin":
                    // The game is registered in games before the handlers run, so a handler can
                    // call SetupBoard or Move straight away.
                    Game game = CreateGameFromJSON(json["game"].AsObject);
                    GameBegin(game);
                    break;

                case "gameUpdate":
                    UpdateGame(json);
                    break;

                // The braces give each chat case its own scope, which lets timestamp and userName
                // be declared again in the following cases.
                case "chatMessage": {
                    DateTime? timestamp = ParseTimestamp(json["timestamp"].Value);
                    string userName = json["userName"].Value;
                    string message = json["message"].Value;

                    this.lobby.MessageReceived(new RegularMessage(timestamp, userName, message));
                    break;
                }

                case "enterChatMessage": {
                    DateTime? timestamp = ParseTimestamp(json["timestamp"].Value);
                    string userName = json["userName"].Value;
                    this.lobby.MessageReceived(new EnterChatMessage(timestamp, userName));
                    break;
                }

                case "exitChatMessage": {
                    DateTime? timestamp = ParseTimestamp(json["timestamp"].Value);
                    string userName = json["userName"].Value;
                    this.lobby.MessageReceived(new ExitChatMessage(timestamp, userName));
                    break;
                }

                case "gameBeginMessage": {
                    DateTime? timestamp = ParseTimestamp(json["timestamp"].Value);
                    string player1UserName = json["player1UserName"].Value;
                    string player2UserName = json["player2UserName"].Value;
                    this.lobby.MessageReceived(new GameBeginMessage(timestamp, player1UserName, player2UserName));
                    break;
                }

                default:
                    throw new NotImplementedException(json["type"].Value);
            }
        }

        /// <summary>
        /// Expects an object shaped like
        /// {"id":7,"rotated":...,"board":{"size":...},"player":{"soldiers":[...]},"opponent":{"soldiers":[...]}};
        /// soldiers of both sides are registered in the shared soldiers map while the lists are
        /// built.
        /// </summary>
        Game CreateGameFromJSON(JSONClass json) {
            int gameId = json["id"].AsInt;
            bool rotated = json["rotated"].AsBool;
            Board board = new Board(json["board"].AsObject["size"].AsInt);
            Player player = new Player(CreateSoldiersFromJSON(json["player"].AsObject["soldiers"].AsArray));
            Player foe = new Player(CreateSoldiersFromJSON(json["opponent"].AsObject["soldiers"].AsArray));
            Game g = new Game(rotated, player, foe, board, this);
            games[gameId] = g;
            return g;
        }

        List<Soldier> CreateSoldiersFromJSON(JSONArray json) {
            List<Soldier> res = new List<Soldier>();
            foreach (var soldierNode in json) {
                int id = soldierNode.AsObject["id"].AsInt;
                string type = soldierNode.AsObject["type"].Value;
                var soldier = Soldier.WithType(type);
                // A soldier id already present is overwritten by the new instance.
                soldiers[id] = soldier;
                res.Add(soldier);
            }
            return res;
        }

        /// <summary>
        /// A string DateTime.TryParse cannot read gives null instead of an exception, so the chat
        /// message still reaches the lobby.
        /// </summary>
        DateTime? ParseTimestamp(string timestamp) {
            DateTime date;
            if (DateTime.TryParse(timestamp, out date))
                return date;
            return null;
        }

        /// <summary>
        /// A known id returns the stored User unchanged: after CreateUser(5, "Bob"), CreateUser(5,
        /// "Rob") still returns the user named Bob.
        /// </summary>
        User CreateUser(int id, string name) {
            if (!users.ContainsKey(id))
                users[id] = new User(name);
            return users[id];
        }

        /// <summary>
        /// GetGame throws for an unknown game id before anything else is read; each optional
        /// section below stays empty or null when its callback fills nothing.
        /// </summary>
        void UpdateGame(JSONClass json) {
            Game game = GetGame(json["game"].AsInt);
            var initialPositions = new Dictionary<Soldier, Square>();
            json["initialPositions"].IfNotNull(posArray => {
                foreach (var posElem in posArray.AsArray) {
                    var posElemJSON = posElem.AsObject;
                    // The soldier id must already be registered by CreateGameFromJSON.
                    var soldier = soldiers[posElemJSON["id"].AsInt];
                    Square position = null;
                    posElemJSON["position"].AsObject.IfNotNull(o => {
                        position = Square.FromJSON(o);
                    });
                    // A soldier without a position object is still entered, mapped to null.
                    initialPositions[soldier] = position;
                }
            });

            var moves = new List<Move>();
            json["moves"].IfNotNull(moveArray => {
                foreach (var moveElem in moveArray.AsArray)
                    moves.Add(CreateMoveFromJSON(moveElem.AsObject));
            });

            Move lastMove = null;
            // lastMove stays null unless the field holds an object.
            json["lastMove"].IfNotNull(move => {
                if (move.AsObject != null)
                    lastMove = CreateMoveFromJSON(move.AsObject);
            });

            bool? playerTurn = null;
            // A three-state value: "true" and "false" map to booleans, while "null" and any other
            // text give null.
            switch (json["playerTurn"].Value) {
                case "true":
                    playerTurn = true;
                    break;
                case "false":
                    playerTurn = false;
                    break;
                case "null":
                default:
                    playerTurn = null;
                    break;
            }

            bool? playerWinner = null;
            switch (json["playerWinner"].Value) {
                case "true":
                    playerWinner = true;
                    break;
                case "false":
                    playerWinner = false;
                    break;
                case "null":
                default:
                    playerWinner = null;
                    break;
            }

            game.Update(initialPositions, moves, lastMove, playerTurn, playerWinner);
        }

        /// <summary>
        /// The moving soldier is required, the foe block is optional, and origin and destination
        /// are always parsed; soldier ids must be registered in soldiers.
        /// </summary>
        Move CreateMoveFromJSON(JSONClass json) {
            JSONClass soldier = json["soldier"].AsObject;
            JSONClass foe = json["foe"].AsObject;
            var taker = soldiers[soldier["id"].AsInt];
            Square soldierPosition = null;
            soldier["position"].IfNotNull(pos => {
                if (pos.AsObject != null)
                    soldierPosition = Square.FromJSON(pos.AsObject);
            });

            Soldier foeModel = null;
            Square foePosition = null;
            // Without a foe object, foeModel and foePosition stay null.
            if (foe != null) {
                foeModel = soldiers[foe["id"].AsInt];
                foe["position"].IfNotNull(pos => {
                    if (pos.AsObject != null)
                        foePosition = Square.FromJSON(pos.AsObject);
                });
            }

            Square from = Square.FromJSON(json["origin"].AsObject);
            Square to = Square.FromJSON(json["destination"].AsObject);
            bool? attackSuccessful = null;
            // Same three-state mapping as playerTurn; any text other than "true" or "false" gives
            // null.
            switch (json["attackSuccessful"].Value) {
                case "true":
                    attackSuccessful = true;
                    break;
                case "false":
                    attackSuccessful = false;
                    break;
                case "null":
                default:
                    attackSuccessful = null;
                    break;
            }

            return new Move(taker, soldierPosition, foeModel, foePosition, from, to, attackSuccessful);
        }

        // RPC

        public void Login(string name, Action success, Action<string> error) {
            // The device fields identify this device to the server; a successful reply is the user
            // id followed by the user name.
            HTTP.POST(GlobalConfig.HOST + "/Login")
                .AddParameter("name", name)
                .AddParameter("deviceModel", ClientInfo.DeviceModel)
                .AddParameter("deviceName", ClientInfo.DeviceName)
                .AddParameter("deviceUID", ClientInfo.DeviceUniqueIdentifier)
                .OnSuccess(response => {
                    // For the reply "42 Ana Maria" this gives id 42 and, after joining the
                    // remaining tokens with spaces, the name "Ana Maria".
                    var tokens = response.Split(new[] { ' ' });
                    int userId = int.Parse(tokens[0]);
                    string userName = String.Join(" ", tokens, 1, tokens.Length - 1);
                    queue = new MessageQueue(GlobalConfig.HOST, userId);
                    currentUser = new User(userName, this);

                    // Each login replaces the users map, so users from an earlier session are
                    // dropped and the current user is its first entry.
                    users = new Dictionary<int, User>();
                    users[userId] = currentUser;

                    queue.RetryLimit = 10;
                    // Handlers are attached before Start so the first delivered messages and
                    // errors already have a handler.
                    queue.MessageReceived += HandleMessageReceived;
                    queue.ConnectionError += ConnectionError;

                    queue.Start();
                    success();
                })
                .OnError(err => {
                    error(err.Message);
                })
                .Send();
        }

        /// <summary>
        /// The queue is stopped only on success; if the request fails it keeps running.
        /// </summary>
        public void Logout(Action success, Action<string> error) {
            HTTP.POST(GlobalConfig.HOST + "/Logout")
                .AddParameter("queue", queue.Id)
                .OnSuccess(ign => {
                    queue.Stop();
                    success();
                })
                .OnError(err => {
                    error(err.Message);
                })
                .Send();
        }

        /// <summary>
        /// Only the logged-in user may enter; any other User throws before a message is sent.
        /// </summary>
        public void EnterLobby(User user) {
            if (this.currentUser != user)
                throw new Exception("Invalid user");
            JSONClass body = new JSONClass();
            body["type"] = "enterLobby";
            queue.SendMessage(body.ToString());
        }

        public void ExitLobby(User user) {
            if (this.currentUser != user)
                throw new Exception("Invalid user");
            JSONClass body = new JSONClass();
            body["type"] = "exitLobby";
            queue.SendMessage(body.ToString());
        }

        /// <summary>
        /// Each soldier's server id is recovered from the soldiers map, and its square is sent as a
        /// nested {"col","row"} object, with all numbers sent as strings.
        /// </summary>
        public void SetupBoard(Game game, Dictionary<Soldier, Square> initialPositions) {
            JSONClass body = new JSONClass();
            body["type"] = "setupBoard";
            body["game"] = games.KeyAtValue(game).ToString();
            JSONArray positions = new JSONArray();
            foreach (var kvp in initialPositions) {
                JSONClass positionJSON = new JSONClass();
                positionJSON["soldier"] = soldiers.KeyAtValue(kvp.Key).ToString();
                JSONClass posJSON = new JSONClass();
                posJSON["col"] = kvp.Value.Column.ToString();
                posJSON["row"] = kvp.Value.Row.ToString();
                positionJSON["position"] = posJSON;
                positions.Add(positionJSON);
            }
            body["initialPositions"] = positions;
            queue.SendMessage(body.ToString());
        }

        /// <summary>
        /// Unlike SetupBoard, the squares are sent as four flat fields.
        /// </summary>
        public void Move(Game game, Square from, Square to) {
            JSONClass body = new JSONClass();
            body["type"] = "move";
            body["game"] = games.KeyAtValue(game).ToString();
            body["from_col"] = from.Column.ToString();
            body["from_row"] = from.Row.ToString();
            body["to_col"] = to.Column.ToString();
            body["to_row"] = to.Row.ToString();
            queue.SendMessage(body.ToString());
        }

        public void Surrender(Game game) {
            JSONClass body = new JSONClass();
            body["type"] = "surrender";
            body["game"] = games.KeyAtValue(game).ToString();
            queue.SendMessage(body.ToString());
        }

        public void SendChatMessage(string userName, string message) {
            JSONClass body = new JSONClass();
            body["type"] = "chatMessage";
            body["userName"] = userName;
            body["message"] = message;
            queue.SendMessage(body.ToString());
        }

        /// <summary>
        /// Raised by the queue; it shows a five-second notice and restarts the same queue after
        /// five seconds.
        /// </summary>
        public void ConnectionError() {
            Notification.Show("Connection error. Retrying in 5 seconds", 5.0f);
            Future.Schedule(queue.Start, 5.0f);
        }

        /// <summary>
        /// Unknown ids raise an exception that carries the id, for example "Invalid game id: 7".
        /// </summary>
        Game GetGame(int gameId) {
            if (games.ContainsKey(gameId))
                return games[gameId];
            throw new Exception(string.Format("Invalid game id: {0}", gameId));
        }
        // RPC async
        // On error msg returns null

        public Promise<Challenge> Challenge(User anUser) {
            if (currentUser == anUser)
                throw new Exception("Invalid user. You can't challenge yourself");

            var req = new JSONClass();
            req["type"] = "challenge";
            req["user"] = users.KeyAtValue(anUser).ToString();

            var promise = new Promise<Challenge>();
            queue.SendRequest(req.ToString(), (res) => {
                var response = NumberExtensions.Integer.TryParse(res);
                if (response.HasValue) {
                    // The local user is recorded as the challenger and the chosen user as the
                    // receiver.
                    var newChallenge = new Challenge(currentUser, anUser);
                    challenges[response.Value] = newChallenge;
                    promise.Resolve(newChallenge);
                } else {
                    promise.Resolve(null);
                }
            });

            return promise;
        }

        /// <summary>
        /// Resolves true only when the reply is exactly "true"; any other reply resolves false.
        /// </summary>
        public Promise<bool> CancelChallenge(Challenge challenge) {
            var req = new JSONClass();
            req["type"] = "cancelChallenge";
            req["challenge"] = challenges.KeyAtValue(challenge).ToString();

            var promise = new Promise<bool>();
            queue.SendRequest(req.ToString(), (response) => {
                promise.Resolve(response.Equals("true"));
            });

            return promise;
        }

        /// <summary>
        /// Same reply rule as CancelChallenge: only "true" counts as success.
        /// </summary>
        public Promise<bool> AcceptChallenge(Challenge challenge) {
            var req = new JSONClass();
            req["type"] = "acceptChallenge";
            req["challenge"] = challenges.KeyAtValue(challenge).ToString();

            var promise = new Promise<bool>();
            queue.SendRequest(req.ToString(), (response) => {
                promise.Resolve(response.Equals("true"));
            });
            return promise;
        }

        /// <summary>
        /// Same reply rule as CancelChallenge; the challenge must be known in challenges for its id
        /// to be found.
        /// </summary>
        public Promise<bool> RejectChallenge(Challenge challenge) {
            var req = new JSONClass();
            req["type"] = "rejectChallenge";
            req["challenge"] = challenges.KeyAtValue(challenge).ToString();

            var promise = new Promise<bool>();
            queue.SendRequest(req.ToString(), (response) => {
                promise.Resolve(response.Equals("true"));
            });
            return promise;
        }
    }
}
