/*
 * Runs the online side of the game against the real server started by Play.Start(online: true),
 * with Ann driven through the scenes by Play.Do commands and Bob and Carl as separate Client
 * objects built by Play.Login. Lobby is the base setup: Ann logs in and Bob enters. Begin builds
 * on Lobby to reach a running game, and most game tests start from it. Ann's Game comes from
 * Client.Instance.GameBegin into the shared static annGame, and Bob's from his own client's event.
 * Two tests leave the server out and put an HttpListener on GlobalConfig.HOST, where Hold queues
 * each request until the test replies with Answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using CYLERIX;
using FutureExtensions;
using HttpExtensions;
using MessageQueueExtensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs that talk to the server stand-in: Ann plays through the example's scenes, Bob (and Carl)
/// through their own Client, as another copy of the game would.
/// </summary>
public class OnlineTests
{
    /// <summary>
    /// Shared between Begin and the tests. Begin sets it to null before each challenge, so a value
    /// here always comes from the current game's GameBegin.
    /// </summary>
    static Game annGame;

    /// <summary>
    /// A named method rather than a lambda, so Begin can remove it with -= before adding it again.
    /// That keeps at most one subscription on Client.Instance however many times Begin runs.
    /// </summary>
    static void KeepAnnGame(Game game) { annGame = game; }

    /// <summary>
    /// A lobby observer that only records chat messages, so a test can read what Bob's client
    /// received from Ann.
    /// </summary>
    class Chat : Lobby.Observer
    {
        public readonly List<ChatMessage> Messages = new List<ChatMessage>();
        public void LobbyUpdate() { }
        public void MessageReceived(ChatMessage message) { Messages.Add(message); }
    }

    /// <summary>
    /// A line of the users list (chat lines hold the name among other text).
    /// </summary>
    static bool Listed(string name) { return Play.Shows("text: " + name + "\n"); }

    /// <summary>
    /// Returns null when the client's users list has no such name, which tests use to see Ann leave
    /// the lobby.
    /// </summary>
    static User Named(Client client, string name) { return client.Lobby.Users.Find(u => u.Name == name); }

    /// <summary>
    /// Null for a soldier that is not on the board, such as one lost in an attack or not yet
    /// placed. Otherwise its square.
    /// </summary>
    static Square At(Game game, Soldier soldier) { return soldier.IsInBoard(game.Board) ? soldier.Position : null; }

    /// <summary>
    /// Ann logs in through StartScene into the lobby, where Bob (logged in and entered) is listed.
    /// </summary>
    static Client Lobby()
    {
        // online: true gives this test its own server on a free port, so the login that follows
        // can succeed.
        Play.Start("StartScene", online: true);
        Assert.True(Play.Until(() => Play.Shows("Enter your name:")));
        Play.Do("type Ann", "key Return");
        Assert.True(Play.Until(() => Play.Shows("scene: LobbyScene")));
        // Bob has his own Client on the same engine. Play.Login fails the test if his login does
        // not finish within Until's ten seconds.
        var bob = Play.Login("Bob");
        bob.CurrentUser.Enter(bob.Lobby);
        // Waits for Ann's screen to list Bob. Listed matches a whole users-list line, so a chat
        // notice naming Bob does not count.
        Assert.True(Play.Until(() => Listed("Bob")));
        return bob;
    }

    /// <summary>
    /// Ann challenges Bob, who accepts: Ann is on SetupBoardScene with her start formation.
    /// </summary>
    static (Client, Game) Begin()
    {
        var bob = Lobby();
        Game bobGame = null;
        // Bob's Game only arrives through his own client's GameBegin, so it is captured here
        // before the challenge is sent.
        bob.GameBegin += game => bobGame = game;
        annGame = null;
        Client.Instance.GameBegin -= KeepAnnGame;
        Client.Instance.GameBegin += KeepAnnGame;
        Play.Do("pick Bob", "click Challenge");
        // Accepting needs the challenge already in ChallengesReceived. Reading [0] before it
        // arrives would fail, so the test first waits for the pending challenger.
        Assert.True(Play.Until(() => bob.CurrentUser.PendingChallengers.Length > 0));
        bob.CurrentUser.Accept(bob.CurrentUser.ChallengesReceived[0]);
        Assert.True(Play.Until(() => bobGame != null && Play.Shows("scene: SetupBoardScene")));
        // Gives the new SetupBoardScene a few frames before callers read its board.
        Play.Frames(3);
        return (bob, bobGame);
    }

    static void AssertDeployed(Game game)
    {
        // Each soldier's square, or null if it is off the board.
        var squares = game.Player.Soldiers.Select(s => At(game, s)).ToList();
        // Every soldier must be placed, and only in rows 0 to 2.
        Assert.All(squares, square => Assert.True(square != null && square.Row < 3));
        // Sixteen distinct squares means no two soldiers share one. A null from an unplaced
        // soldier would already have failed the check above.
        Assert.Equal(16, squares.Distinct().Count());
        // The formation must also have been written to the log in Board.Print's form.
        Assert.True(Play.Logged(game.Board.Print()));
    }

    [Fact]
    public void LogInAsksAgainOnBlankAndAfterAConnectionErrorAndCancelGoesToTheTitle()
    {
        // online: false starts no server, so the name typed below fails with a connection error.
        Play.Start("StartScene", online: false);
        Assert.True(Play.Until(() => Play.Shows("Enter your name:")));
        // A blank name keeps the prompt and never reaches the server, so nothing is logged.
        Play.Do("key Return");
        Assert.True(Play.Shows("Enter your name:"));
        Assert.False(Play.Logged("Connection error"));

        Play.Do("type Ann", "key Return");
        // The error replaces the prompt for a while, and then the prompt comes back.
        Assert.True(Play.Until(() => Play.Shows("text: Connection error: ")));
        Assert.False(Play.Shows("Enter your name:"));
        Assert.True(Play.Until(() => Play.Shows("Enter your name:")));

        // Escape on the name prompt leaves for the title screen.
        Play.Do("key Escape");
        Assert.True(Play.Until(() => Play.Shows("scene: TitleScreenScene")));
    }

    /// <summary>
    /// Serves host.txt's address in place of the server stand-in, holding each request until the
    /// test answers it.
    /// </summary>
    static List<HttpListenerContext> Hold(HttpListener listener)
    {
        // Filled by the listener thread and read by the test, so every access takes a lock on the
        // list.
        var held = new List<HttpListenerContext>();
        // The test has started no server, so nothing else listens on this address.
        listener.Prefixes.Add(GlobalConfig.HOST + "/");
        listener.Start();
        // A background thread, so it cannot keep the process alive. GetContext blocks until the
        // next request. When the test's using statement disposes the listener, GetContext throws
        // and the empty catch ends the loop.
        new Thread(() => {
            try { while (true) { var context = listener.GetContext(); lock (held) held.Add(context); } }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return held;
    }

    static void Answer(HttpListenerContext context, string text, string cookie = null)
    {
        // Headers have to be set before any body is written, so the cookie goes first.
        if (cookie != null)
            context.Response.AppendHeader("Set-Cookie", cookie);
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        // Closing sends the reply and completes the caller's request.
        context.Response.Close();
    }

    [Fact]
    public void EveryCookieTheServerSetsGoesBackWhole()
    {
        Play.Start("StartScene");
        using var listener = new HttpListener();
        var held = Hold(listener);
        // Three round trips: the first two replies set one cookie each, and the third request must
        // carry both.
        foreach (string cookie in new[] { "sid=YWI=; Path=/", "lang=en", null })
        {
            bool done = false;
            HTTP.GET(GlobalConfig.HOST).OnSuccess(text => done = true).Send();
            // Waits for the request to reach the listener thread while holding the list's lock.
            Assert.True(Play.Until(() => { lock (held) return held.Count > 0; }));
            var context = held[0];
            // Clearing the list makes the next pass wait for a new request.
            held.Clear();
            if (cookie == null)
                Assert.Equal("sid=YWI=; lang=en", context.Request.Headers["Cookie"]);
            Answer(context, "", cookie);
            // The next GET must not go out until this reply has been handled and its cookie
            // stored.
            Assert.True(Play.Until(() => done));
        }
    }

    [Fact]
    public void AQueueStoppedAndStartedDuringAPollKeepsOnePollGoing()
    {
        Play.Start("StartScene");
        using var listener = new HttpListener();
        var held = Hold(listener);
        var queue = new MessageQueue(GlobalConfig.HOST, 1);
        queue.Start();
        // Starting the queue sends exactly one poll, and it stays held here unanswered.
        Assert.True(Play.Until(() => { lock (held) return held.Count == 1; }));
        // Stopping and starting while that poll is still out is the case under test.
        queue.Stop();
        queue.Start();
        Play.Frames(5);
        Answer(held[0], "{\"envelopes\": []}");
        // Until gives up after one second. After the held poll is answered, the queue must not
        // have more than one request outstanding.
        Assert.False(Play.Until(() => { lock (held) return held.Count > 2; }, 1));
        // Exactly two: the first poll and a single follow-up.
        Assert.Equal(2, held.Count);
    }

    [Fact]
    public void QuitAsksThenLogsOutAndQuits()
    {
        var bob = Lobby();
        Play.Do("quit");
        Assert.True(Play.Shows("Are you sure you want to quit?"));
        // No closes the question and leaves the game running.
        Play.Do("click No");
        Assert.False(Play.Shows("Are you sure you want to quit?"));
        Assert.False(EngineHost.HasQuit);

        Play.Do("quit", "click Yes");
        // Yes must both quit the engine and log Ann out, which Bob sees as her disappearing from
        // his users list.
        Assert.True(Play.Until(() => EngineHost.HasQuit && Named(bob, "Ann") == null));
    }

    [Fact]
    public void LobbyListsOpponentsAsTheyEnterAndLeave()
    {
        var bob = Lobby();
        // Ann's own name is not in her users list.
        Assert.False(Listed("Ann"));
        bob.CurrentUser.Exit(bob.Lobby);
        Assert.True(Play.Until(() => !Listed("Bob")));
    }

    [Fact]
    public void ChatSendsTypedLinesButNotEmptyOnesAndShowsEnterAndExit()
    {
        var bob = Lobby();
        var chat = new Chat();
        // Bob's client observes the lobby, so the test can see what Ann's sends actually deliver.
        bob.Lobby.AddObserver(chat);
        Assert.True(Play.Until(() => Play.Shows("text: <color=silver>Bob</color> has entered the conversation.")));
        // The message styles its own line: notices are centred.
        var notice = EngineHost.SceneObjects.Select(go => go.GetComponent<Text>()).First(t => t != null && t.text.Contains("has entered"));
        Assert.Equal(TextAnchor.MiddleCenter, notice.alignment);

        // The second Send has an empty input, so only two regular messages reach Bob.
        Play.Do("click ChatInput", "type hello", "click Send", "click Send", "type bye", "click Send");
        Assert.True(Play.Until(() => chat.Messages.OfType<RegularMessage>().Count() == 2));
        Assert.Equal(new[] { "Ann: hello", "Ann: bye" },
            chat.Messages.OfType<RegularMessage>().Select(m => m.UserName + ": " + m.Message));
        // The doubled backslash is a literal \n inside the shown text, so the name and message sit
        // in a single screen line.
        Assert.True(Play.Until(() => Play.Shows("text: <size=16>Ann</size>:\\nbye")));
        Assert.True(Play.Shows("text: <size=16>Ann</size>:\\nhello"));
        // An empty input line ending the screen line: the field is cleared after each send.
        Assert.True(Play.Shows("input ChatInput: \n"));

        bob.CurrentUser.Exit(bob.Lobby);
        Assert.True(Play.Until(() => Play.Shows("text: <color=silver>Bob</color> has left the conversation.")));
    }

    [Fact]
    public void ChallengeCountsDownOffersCancelAndShowsCanceledOrRejected()
    {
        var bob = Lobby();
        // With no user picked, Challenge does nothing: no sending notice and no error.
        Play.Do("click Challenge");
        Assert.False(Play.Shows("Sending challenge..."));
        Assert.False(Play.Logged("Error:"));
        Play.Do("pick Bob", "click Challenge");
        Assert.True(Play.Until(() => Play.Shows("You have challenged 'Bob'.")));
        // The countdown starts at 10.
        Assert.True(Play.Shows("text: 10\n"));
        // Cancel is not offered at once.
        Assert.False(Play.Shows("button Cancel"));
        // After 700 frames the Cancel button is on screen.
        Play.Frames(700);
        Assert.True(Play.Shows("button Cancel\n"));

        Play.Do("click Cancel");
        Assert.True(Play.Until(() => Play.Shows("The challenge has been canceled")));
        // Bob's copy of the challenge sees the cancel.
        Assert.True(bob.CurrentUser.ChallengesReceived[0].IsCanceled);
        Play.Do("click Yes");
        // Lets the answered message box close before the next challenge.
        Play.Frames(20);

        Play.Do("pick Bob", "click Challenge");
        Assert.True(Play.Until(() => bob.CurrentUser.PendingChallengers.Length > 0));
        // The canceled challenge stays at index 0 in Bob's list, so the new one is at index 1.
        bob.CurrentUser.Reject(bob.CurrentUser.ChallengesReceived[1]);
        Assert.True(Play.Until(() => Play.Shows("The challenge has been rejected")));
    }

    [Fact]
    public void ReceivedChallengesAreAnsweredOneAfterAnother()
    {
        var bob = Lobby();
        var carl = Play.Login("Carl");
        carl.CurrentUser.Enter(carl.Lobby);
        Assert.True(Play.Until(() => Listed("Carl") && Named(carl, "Ann") != null));

        // Bob's challenge is shown to Ann first.
        bob.CurrentUser.Challenge(Named(bob, "Ann"));
        Assert.True(Play.Until(() => Play.Shows("'Bob' has challenged you.")));
        // Carl's challenge arrives while Bob's is still open, so it has to wait its turn.
        carl.CurrentUser.Challenge(Named(carl, "Ann"));
        Play.Frames(20);
        Play.Do("click Reject");
        Assert.True(Play.Until(() => Play.Shows("The challenge has been rejected")));
        Assert.True(bob.CurrentUser.ChallengesSent[0].IsRejected);

        // Only after the rejection result is dismissed does Carl's challenge appear.
        Play.Do("click Yes");
        Assert.True(Play.Until(() => Play.Shows("'Carl' has challenged you.")));
        Play.Do("click Accept");
        Assert.True(Play.Until(() => Play.Shows("scene: SetupBoardScene") && carl.CurrentUser.ChallengesSent[0].IsAccepted));
        // Exactly one such line in the log, although two challenges were received.
        Assert.Single(Play.Printed, "[sound] FX plays challengeReceived once");
    }

    [Fact]
    public void AcceptedChallengeBeginsTheGameOnBothSides()
    {
        var (bob, bobGame) = Begin();
        foreach (var game in new[] { annGame, bobGame })
        {
            // Each side knows all sixteen of its own soldiers and none of the opponent's.
            Assert.Equal(16, game.Player.Soldiers.Count(s => !s.IsUnknown));
            Assert.Equal(16, game.Opponent.Soldiers.Count(s => s.IsUnknown));
        }
        // Ann's start formation places the orb at column 9, row 0.
        Assert.Equal(new Square(9, 0), At(annGame, annGame.Player.Orb));
        // Ann left the lobby with its scene.
        Assert.True(Play.Until(() => Named(bob, "Ann") == null));
    }

    [Fact]
    public void PresetsDeployAllSoldiersInTheFirstThreeRows()
    {
        Begin();
        AssertDeployed(annGame);
        foreach (string preset in new[] { "Random", "Defensive", "Deceiver", "Offensive" })
        {
            Play.Do("click " + preset);
            AssertDeployed(annGame);
        }
    }

    [Fact]
    public void TwoTileClicksSwapSoldiersAndAClickBeyondRowTwoClearsTheSelection()
    {
        Begin();
        var me = annGame.Player;
        // The first click selects the orb at (9,0) and the second swaps it with the wizard at
        // (8,0).
        Play.Do("tile 9 0", "tile 8 0");
        Assert.Equal(new Square(8, 0), At(annGame, me.Orb));
        Assert.Equal(new Square(9, 0), At(annGame, me.Wizard));

        // (9,0) selects the wizard, and (9,5) lies beyond row 2, so it clears the selection. The
        // click on (4,0) then swaps nothing, and the wizard and hawk stay put.
        Play.Do("tile 9 0", "tile 9 5", "tile 4 0");
        Assert.Equal(new Square(9, 0), At(annGame, me.Wizard));
        Assert.Equal(new Square(4, 0), At(annGame, me.Hawk));
    }

    [Fact]
    public void HoveringASoldierDescribesItAndLeavingClearsIt()
    {
        Begin();
        Play.Do("hover 9 0");
        Assert.True(Play.Shows("<i>Orb</i>"));
        Play.Do("hover 9 2");
        Assert.True(Play.Shows("<i>Soldier 9</i>\\n<b>Rank:</b> 9\\nStrongest soldier. If attacking, it defeats soldiers of rank 9 or lower."));
        Assert.False(Play.Shows("<i>Orb</i>"));
        // Column 9, row 5 holds none of Ann's soldiers, so the description goes and the hint text
        // is shown again.
        Play.Do("hover 9 5");
        Assert.False(Play.Shows("<i>Soldier 9</i>"));
        Assert.True(Play.Shows("Early alpha"));
    }

    [Fact]
    public void MinimapSwapsLikeTheBoardAndOptionsHideItAndTheHints()
    {
        Begin();
        Play.Do("minimap 9 0", "minimap 8 0");
        Assert.Equal(new Square(8, 0), At(annGame, annGame.Player.Orb));
        Assert.Equal(new Square(9, 0), At(annGame, annGame.Player.Wizard));

        Play.Do("click Options", "toggle ShowMinimap off", "toggle ShowHints off");
        // Hiding the minimap fades its canvas group out instead of removing it.
        Assert.Equal(0, Play.Find<Minimap>().GetComponentInParent<CanvasGroup>().alpha);
        Assert.False(Play.Shows("Early alpha"));
    }

    [Fact]
    public void SavedFormationsGetFreeNamesAndLoadBack()
    {
        Begin();
        string saved = annGame.Board.Print();
        // The second save under the same name gets " (1)" added rather than overwriting.
        Play.Do("click Save", "type mine", "key Return", "click Save", "type mine", "key Return");
        Assert.True(File.Exists(GlobalConfig.PRESETS_DIR + "/mine.preset"));
        Assert.True(File.Exists(GlobalConfig.PRESETS_DIR + "/mine (1).preset"));

        // Random changes the board first, so loading is seen to restore the saved formation.
        Play.Do("click Random", "click Load");
        Assert.True(Play.Shows("text: mine.preset\n") && Play.Shows("text: mine (1).preset\n"));
        Play.Do("pick mine.preset", "click Accept");
        Assert.Equal(saved, annGame.Board.Print());

        Play.Do("click Random");
        string random = annGame.Board.Print();
        // Cancel in the chooser leaves the board as it was.
        Play.Do("click Load", "click Cancel");
        Assert.Equal(random, annGame.Board.Print());
    }

    [Fact]
    public void ReadySoundsTheHornAndBothBoardsGetTheFormationsFacingEachOther()
    {
        var (_, bobGame) = Begin();
        // An action scheduled from inside another runs on a later frame and breaks nothing.
        bool chained = false;
        // The inner action is scheduled while the outer one is running, so it needs the second
        // frame.
        Future.Schedule(() => Future.Schedule(() => chained = true, 0), 0);
        Play.Frames(2);
        Assert.True(chained && !Play.Logged("Error:"));
        Play.Do("click Ready");
        Assert.True(Play.Logged("[sound] FX plays battleHorn once"));
        // Ready alone does not leave the setup scene. GameScene follows later.
        Assert.True(Play.Shows("scene: SetupBoardScene"));
        Assert.True(Play.Until(() => Play.Shows("scene: GameScene")));

        // Bob's side deploys without any UI and readies directly on his Game.
        Presets.Startup(bobGame);
        bobGame.Ready();
        // Each board gets the opponent's formation only once both sides are ready.
        Assert.True(Play.Until(() => At(annGame, annGame.Opponent.Soldiers[0]) != null && At(bobGame, bobGame.Opponent.Soldiers[0]) != null));
        foreach (var game in new[] { annGame, bobGame })
        {
            // Each side sees its own soldiers in rows 0 to 2 and the opponent's in rows 7 to 9.
            Assert.All(game.Player.Soldiers, s => Assert.True(At(game, s).Row < 3));
            Assert.All(game.Opponent.Soldiers, s => Assert.True(At(game, s).Row > 6));
        }
        // Ann sees a soldier of Bob's at (0,9), but only as unknown.
        Assert.True(annGame.Board.Get(new Square(0, 9)).IsUnknown);
        Assert.True(Play.Until(() => Play.Shows("text: Your turn.")));
    }

    [Fact]
    public void CountdownSubmitsByItselfAndBackSurrendersToTheOpponent()
    {
        Game bobGame = null;
        // GameScene loads once, from the timer or from the time-up message answered at once.
        foreach (bool answered in new[] { true, false })
        {
            (_, bobGame) = Begin();
            // 239 steps of half a second come to 119.5 seconds with no time-up message. The
            // one-second step after that brings it to 120.5 seconds and shows it.
            for (int i = 0; i < 239; i++)
                EngineHost.Step(0.5f);
            Assert.False(Play.Shows("Time is up!"));
            EngineHost.Step(1);
            Assert.True(Play.Shows("Time is up! The game will begin now."));
            if (answered)
                Play.Do("click Yes");
            Assert.True(Play.Until(() => Play.Shows("scene: GameScene")));
            Play.Frames(90);
            // Both the timer and the answer could load GameScene, so one start of its song means
            // it loaded once.
            Assert.Single(Play.Printed, line => line.StartsWith("[sound] Music plays gameSong"));
        }
        // Only the second pass's game on Bob's side is readied and played on.
        Presets.Startup(bobGame);
        bobGame.Ready();
        Assert.True(Play.Until(() => At(bobGame, bobGame.Opponent.Soldiers[0]) != null));

        Play.Do("click Options", "click Back");
        Assert.True(Play.Shows("Are you sure you want to surrender and go back to the lobby?"));
        Play.Do("click Yes");
        // Surrendering returns Ann to the lobby and makes Bob the winner.
        Assert.True(Play.Until(() => Play.Shows("scene: LobbyScene") && bobGame.Winner == bobGame.Player));
    }

    [Fact]
    public void HowToPlayTurnsThePagesOfTheManual()
    {
        Begin();
        Play.Do("click HowToPlay");
        Assert.True(Play.Shows("text: ~ 1 ~") && Play.Shows("Place your sixteen soldiers"));
        // Next goes 1 to 2, and Last jumps to 4. Next on the last page stays at 4. Previous goes
        // to 3 and First to 1.
        foreach (var (button, page) in new[] { ("Next", 2), ("Last", 4), ("Next", 4), ("Previous", 3), ("First", 1) })
        {
            Play.Do("click " + button);
            Assert.True(Play.Shows("text: ~ " + page + " ~"), button);
        }
        Play.Do("click Close");
        Assert.False(Play.Shows("~ 1 ~"));

        // Opened again while it fades out, it ends fully shown.
        Play.Do("click HowToPlay");
        // Program.Run skips Play.Do's twelve-frame waits, so the manual is reopened one frame into
        // its fade-out.
        Program.Run("click Close");
        Play.Frames(1);
        Program.Run("click HowToPlay");
        Play.Frames(20);
        Assert.Equal(1, Play.Find<InstructionsManual>().canvasGroup.alpha);
    }

    [Fact]
    public void MovesAndAttacksReachBothBoardsOnTurnAndASurrenderWins()
    {
        var (_, bobGame) = Begin();
        // The tiger goes to (2,2), below the free column 2 that leads to Bob's soldier 7 at (2,7).
        Play.Do("tile 6 0", "tile 2 2", "click Ready");
        Presets.Startup(bobGame);
        bobGame.Ready();
        Assert.True(Play.Until(() => Play.Shows("text: Your turn.") && At(bobGame, bobGame.Opponent.Soldiers[0]) != null));

        // Bob's board is turned round: column 9, row 3 for Ann is column 0, row 6 for Bob.
        Play.Do("tile 9 2", "tile 9 3");
        Assert.True(Play.Logged("[sound] FX plays moveSound once"));
        Assert.True(Play.Until(() => bobGame.Board.Get(new Square(0, 6)) != null && bobGame.Turn == bobGame.Player));
        // (0,7) on Bob's board is Ann's old square (9,2), now empty.
        Assert.Null(bobGame.Board.Get(new Square(0, 7)));

        Play.Do("tile 8 2", "tile 8 3");
        // It is Bob's turn, so Ann's second move is refused.
        Assert.Null(annGame.Board.Get(new Square(8, 3)));

        bobGame.Move(new Square(9, 2), new Square(9, 3), () => { }, () => { });
        Assert.True(Play.Until(() => annGame.Board.Get(new Square(0, 6)) != null && Play.Shows("text: Your turn.")));
        // Ann's refused target (8,3) would be (1,6) for Bob, and it is empty there too.
        Assert.Null(bobGame.Board.Get(new Square(1, 6)));

        var tiger = annGame.Player.Tiger;
        Play.Do("tile 2 2", "tile 2 7");
        Assert.True(Play.Logged("[sound] FX plays attackSound once"));
        // The tiger loses the attack on Bob's soldier and leaves Ann's board.
        Assert.True(Play.Until(() => At(annGame, tiger) == null));
        Assert.True(annGame.Board.Get(new Square(2, 7)).IsUnknown);
        // Bob's board shows fifteen of Ann's soldiers left.
        Assert.True(Play.Until(() => bobGame.Opponent.Soldiers.Count(s => At(bobGame, s) != null) == 15));
        // Ann's (2,7) is Bob's own (7,2).
        Assert.False(bobGame.Board.Get(new Square(7, 2)).IsUnknown);

        bobGame.Surrender();
        Assert.True(Play.Until(() => Play.Shows("Congratulations!\\nYou won!")));
        Assert.True(Play.Logged("[sound] FX plays winSound once"));
        // The first Yes closes the win message, and a second question asks whether to go back.
        Play.Do("click Yes");
        Assert.True(Play.Shows("Back to the lobby?"));
        Play.Do("click Yes");
        Assert.True(Play.Until(() => Play.Shows("scene: LobbyScene") && Listed("Bob")));
    }
}
