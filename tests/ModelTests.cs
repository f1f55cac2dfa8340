/*
 * Tests the game model and a few scenes with xUnit. Model tests build a Game directly through
 * NewGame, or a bare Board, and place soldiers with On, then check squares, moves, turns and
 * winners. Scene tests start a named scene with Play.Start before using Play.Find, Play.Do,
 * Play.Frames or the output checks, and step it by frames. The preset and chat tests also start
 * TestingBoardScene before building their games and messages. Each test makes its own board or
 * game, so no model state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CYLERIX;
using NLTExtensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ModelTests
{
    // The set that TestingBoardScene builds.
    static List<Soldier> Set()
    {
        // Sixteen soldiers: one Orb, three Bombs, one Wizard, two BombDefusers, a Tiger, a Hawk
        // and seven GenericSoldiers, which is the 16 the preset tests count on the board.
        return new List<Soldier> {
            new Orb(), new Bomb(), new Bomb(), new Bomb(), new Wizard(), new BombDefuser(), new BombDefuser(),
            new Tiger(), new Hawk(), new GenericSoldier(2), new GenericSoldier(4), new GenericSoldier(5),
            new GenericSoldier(6), new GenericSoldier(7), new GenericSoldier(8), new GenericSoldier(9) };
    }

    internal static Game NewGame(bool rotated = false)
    {
        var player = new Player(Set());
        // The opponent is derived from the player's set, and the board is 10 wide, the size that
        // the rotated-update test mirrors against; the last argument is passed as null.
        return new Game(rotated, player, Player.CreateOpponentFor(player), new Board(10), null);
    }

    /// <summary>
    /// Put can leave the soldier off the board (see the first test), so callers that read Position
    /// expect a free square that is on the board.
    /// </summary>
    static T On<T>(Board board, T soldier, int column, int row) where T : Soldier
    {
        board.Put(soldier, new Square(column, row));
        return soldier;
    }

    /// <summary>
    /// Sorts the formatted squares ordinally, so the expected string does not depend on the order
    /// ValidMovesFrom yields them; with single-digit coordinates this also orders them by column,
    /// then row.
    /// </summary>
    static string Moves(Soldier soldier)
    {
        return string.Join(" ", soldier.ValidMovesFrom(soldier.Position, soldier.Board)
            .Select(s => "(" + s.Column + "," + s.Row + ")").OrderBy(s => s, StringComparer.Ordinal));
    }

    [Fact]
    public void BoardPutIgnoresOccupiedAndOffBoardSquares()
    {
        var board = new Board(3);
        var bomb = On(board, new Bomb(), 1, 1);
        var orb = On(board, new Orb(), 1, 1);
        Assert.Same(bomb, board.Get(new Square(1, 1)));
        Assert.Null(orb.Position);
        Assert.False(orb.IsInBoard(board));
        // Column 3 is just past a 3-wide board and row -1 is below it, so neither call moves the
        // bomb or places the orb.
        board.Put(bomb, new Square(3, 0));
        board.Put(orb, new Square(0, -1));
        Assert.Equal(new Square(1, 1), bomb.Position);
        Assert.Null(orb.Position);
        Assert.Single(board.Soldiers);
    }

    [Fact]
    public void BoardAppliesAttacksWithAndWithoutSurvivor()
    {
        var board = new Board(4);
        var hawk = On(board, new Hawk(), 0, 0);
        var foe = On(board, new UnknownSoldier(), 0, 1);
        // With the square (0,1) in the second slot and true last, the hawk ends on the foe's
        // square and the foe leaves the board.
        board.Apply(new Move(hawk, new Square(0, 1), foe, null, new Square(0, 0), new Square(0, 1), true));
        Assert.Same(hawk, board.Get(new Square(0, 1)));
        Assert.Null(board.Get(new Square(0, 0)));
        Assert.False(foe.IsInBoard(board));

        var bomb = On(board, new Bomb(), 0, 2);
        // With null in the second slot and false last, both the attacker and the target leave the
        // board.
        board.Apply(new Move(hawk, null, bomb, null, new Square(0, 1), new Square(0, 2), false));
        Assert.Empty(board.Soldiers);
        Assert.False(hawk.IsInBoard(board));
        Assert.False(bomb.IsInBoard(board));
    }

    [Fact]
    public void BoardPrintsTopRowFirst()
    {
        var board = new Board(3);
        On(board, new Orb(), 0, 0);
        On(board, new GenericSoldier(7), 1, 0);
        On(board, new UnknownSoldier(), 1, 1);
        On(board, new Tiger(), 2, 2);
        On(board, new Bomb(), 0, 2);
        // Print writes the highest row first: row 2 holds the Bomb at column 0 and the Tiger at
        // column 2, giving B-T; the unknown soldier shows as ?, the generic soldier as its number
        // and an empty square as -.
        Assert.Equal("B-T\n-?-\nO7-\n".Replace("\n", Environment.NewLine), board.Print());
    }

    [Fact]
    public void EachKindMovesByItsRule()
    {
        // The base rule (the Wizard's): one step, an own soldier blocks, an unknown one is a target.
        var board = new Board(5);
        var wizard = On(board, new Wizard(), 2, 2);
        On(board, new Bomb(), 3, 2);
        On(board, new UnknownSoldier(), 2, 3);
        // Of the four neighbours of (2,2), (3,2) holds an own Bomb and drops out, while (2,3) with
        // the unknown soldier stays.
        Assert.Equal("(1,2) (2,1) (2,3)", Moves(wizard));
        Assert.True(wizard.CanMoveTo(new Square(2, 3)));
        Assert.False(wizard.CanMoveTo(new Square(3, 2)));
        Assert.False(wizard.CanMoveTo(new Square(2, 0)));
        var corner = On(new Board(5), new GenericSoldier(3), 0, 0);
        // In the corner only two of the four neighbours are on the board.
        Assert.Equal("(0,1) (1,0)", Moves(corner));

        // The Hawk: steps and L-jumps, on the board, not onto its own.
        board = new Board(5);
        var hawk = On(board, new Hawk(), 1, 1);
        On(board, new Bomb(), 2, 3);
        On(board, new UnknownSoldier(), 3, 2);
        // From (1,1) the steps give (0,1) (1,0) (1,2) (2,1); the L-jumps that stay on the board
        // are (0,3) (2,3) (3,0) (3,2), and (2,3) drops out because it holds an own Bomb.
        Assert.Equal("(0,1) (0,3) (1,0) (1,2) (2,1) (3,0) (3,2)", Moves(hawk));
        Assert.True(hawk.CanMoveTo(new Square(3, 0)));

        // The Tiger: straight lines, stopped by a known soldier, taking an unknown one.
        board = new Board(5);
        var tiger = On(board, new Tiger(), 1, 1);
        On(board, new Bomb(), 1, 3);
        On(board, new UnknownSoldier(), 3, 1);
        // Going up, the line stops at (1,2) before the Bomb at (1,3); going right, it takes the
        // unknown soldier at (3,1) and goes no further, so (4,1) is left out.
        Assert.Equal("(0,1) (1,0) (1,2) (2,1) (3,1)", Moves(tiger));
        Assert.False(tiger.CanMoveTo(new Square(4, 1)));

        // Bombs, Orbs and unknown soldiers have no moves even with free neighbours.
        foreach (var still in new Soldier[] { new Bomb(), new Orb(), new UnknownSoldier() })
        {
            On(new Board(5), still, 2, 2);
            Assert.Empty(still.ValidMovesFrom(still.Position, still.Board));
            Assert.False(still.CanMoveTo(new Square(2, 3)));
        }
    }

    [Fact]
    public void GameMoveRefusesUnreachableSquaresAndSendsNothing()
    {
        var game = NewGame();
        var bomb = On(game.Board, game.Player.Bombs[0], 0, 0);
        var wizard = On(game.Board, game.Player.Wizard, 2, 2);
        int updates = 0, calls = 0;
        game.Updated += () => updates++;
        // A null client would throw if the move were sent.
        game.Move(new Square(0, 0), new Square(0, 1), () => calls++, () => calls++);
        game.Move(new Square(2, 2), new Square(2, 4), () => calls++, () => calls++);
        game.Move(new Square(5, 5), new Square(5, 6), () => calls++, () => calls++);
        game.Move(new Square(2, 2), new Square(2, 10), () => calls++, () => calls++);
        Assert.Equal(0, calls + updates);
        Assert.Equal(new Square(0, 0), bomb.Position);
        Assert.Equal(new Square(2, 2), wizard.Position);
        // No Update has run, so no side has the turn yet.
        Assert.Null(game.Turn);
    }

    [Fact]
    public void GameUpdatePutsServerSquaresOnPlayersSideWhenRotated()
    {
        var game = NewGame(rotated: true);
        var orb = game.Player.Orb;
        var wizard = game.Player.Wizard;
        var foe = game.Opponent.Soldiers[0];
        int updates = 0;
        game.Updated += () => updates++;
        var positions = new Dictionary<Soldier, Square> {
            { orb, new Square(4, 9) }, { wizard, new Square(3, 8) }, { foe, new Square(3, 7) } };
        // In the rotated game each server square (c,r) lands on (9-c,9-r): (4,9) becomes (5,0),
        // (3,8) becomes (6,1) and (3,7) becomes (6,2); true in the fourth slot gives the player
        // the turn and null in the fifth leaves the game running.
        game.Update(positions, new List<Move>(), null, true, null);
        Assert.Equal(new Square(5, 0), orb.Position);
        Assert.Same(wizard, game.Board.Get(new Square(6, 1)));
        Assert.Same(foe, game.Board.Get(new Square(6, 2)));
        Assert.Same(game.Player, game.Turn);
        Assert.False(game.IsOver);

        // The attack is given in server squares and lands rotated, from (6,1) to (6,2); false then
        // passes the turn to the opponent and true makes the player the winner.
        var attack = new Move(wizard, new Square(3, 7), foe, null, new Square(3, 8), new Square(3, 7), true);
        game.Update(new Dictionary<Soldier, Square>(), new List<Move>(), attack, false, true);
        Assert.Same(wizard, game.Board.Get(new Square(6, 2)));
        Assert.Null(game.Board.Get(new Square(6, 1)));
        Assert.False(foe.IsInBoard(game.Board));
        Assert.Equal(new[] { new Square(6, 1), new Square(6, 2) }, game.LastChangedSquares);
        Assert.Same(game.Opponent, game.Turn);
        Assert.Same(game.Player, game.Winner);
        // Updated fired once for each Update call.
        Assert.Equal(2, updates);

        var plain = NewGame();
        // Without rotation the server square is kept as sent.
        plain.Update(new Dictionary<Soldier, Square> { { plain.Player.Orb, new Square(4, 9) } }, new List<Move>(), null, null, null);
        Assert.Equal(new Square(4, 9), plain.Player.Orb.Position);
    }

    [Fact]
    public void PresetsPlaceTheWholeSetInTheFirstThreeRows()
    {
        Play.Start("TestingBoardScene");
        var presets = new Action<Game>[] { Presets.Startup, Presets.Random, Presets.Defensive, Presets.Deceiver, Presets.Offensive };
        foreach (var preset in presets)
        {
            // Each preset runs twenty times on a fresh game, so a placement that varies between
            // runs is checked on several draws.
            for (int i = 0; i < 20; i++)
            {
                var game = NewGame();
                preset(game);
                var squares = game.Player.Soldiers.Select(s => s.Position).ToList();
                Assert.All(game.Player.Soldiers, s => Assert.True(s.IsInBoard(game.Board)));
                Assert.All(squares, s => Assert.InRange(s.Row, 0, 2));
                // Rows 0 to 2 of a 10-wide board hold 30 squares; 16 distinct squares means no two
                // soldiers share one.
                Assert.Equal(16, squares.Distinct().Count());
                Assert.Equal(16, game.Board.Soldiers.Count);
            }
        }
    }

    [Fact]
    public void PresetSavedAndLoadedGivesTheSameSquares()
    {
        Play.Start("TestingBoardScene");
        var saved = NewGame();
        Presets.Random(saved);
        string path = Path.Combine(Directory.CreateTempSubdirectory("presets").FullName, "mine.preset");
        Presets.Save(saved, path);
        var loaded = NewGame();
        // Startup places the soldiers first, so Load has to move soldiers already on the board;
        // the count of 16 shows none is left on the board twice.
        Presets.Startup(loaded);
        Presets.Load(loaded, path);
        Assert.Equal(saved.Player.Soldiers.Select(s => s.Position), loaded.Player.Soldiers.Select(s => s.Position));
        Assert.Equal(16, loaded.Board.Soldiers.Count);
    }

    [Fact]
    public void ChatMessagesFollowTheLanguage()
    {
        Play.Start("TestingBoardScene");
        try
        {
            // The finally block resets the language to English even when an assert fails, so later
            // tests do not see Spanish.
            NLT.Default.CurrentLanguage = "es";
            var texts = new ChatMessage[] {
                new EnterChatMessage(null, "Ann"), new ExitChatMessage(null, "Bob"),
                new GameBeginMessage(null, "Ann", "Bob"), new RegularMessage(null, "Ann", "hola")
            }.Select(message => {
                var item = new GameObject("Item");
                item.AddComponent<Image>();
                var label = new GameObject("Text");
                label.transform.SetParent(item.transform);
                label.AddComponent<Text>();
                // DisplayOn writes the message into the Text on the item's child, which is the one
                // read back.
                message.DisplayOn(item);
                return item.GetComponentInChildren<Text>();
            }).ToList();
            Assert.Equal(new[] {
                "<color=silver>Ann</color> ha entrado en la conversación.",
                "<color=silver>Bob</color> ha dejado la conversación.",
                "<color=silver>Ann</color> comenzó una partida con <color=silver>Bob</color>.",
                "<size=16>Ann</size>:\nhola" }, texts.Select(t => t.text));
            // The same Text objects are read again after the switch, so their text follows the
            // language without calling DisplayOn again; the regular message is the same in both
            // languages.
            NLT.Default.CurrentLanguage = "en";
            Assert.Equal(new[] {
                "<color=silver>Ann</color> has entered the conversation.",
                "<color=silver>Bob</color> has left the conversation.",
                "<color=silver>Ann</color> started a game with <color=silver>Bob</color>.",
                "<size=16>Ann</size>:\nhola" }, texts.Select(t => t.text));
        }
        finally
        {
            NLT.Default.CurrentLanguage = "en";
        }
    }

    [Fact]
    public void CountdownTextCountsDownPausesResumesAndEndsOnce()
    {
        // The scene's countdown starts at 10 seconds by itself.
        Play.Start("TestingCountdownTimer");
        int ends = 0;
        Play.Find<CountdownText>().OnCountdownEnd.AddListener(() => ends++);
        Play.Frames(4 * 60);
        Assert.True(Play.Shows("text: 00:05"));
        // While paused, twenty seconds' worth of frames leave the shown time at 00:05 and fire no
        // end.
        Play.Do("click Pause");
        Play.Frames(20 * 60);
        Assert.True(Play.Shows("text: 00:05"));
        Assert.Equal(0, ends);
        Play.Do("click Resume");
        Play.Frames(3 * 60 + 30);
        Assert.True(Play.Shows("text: 00:02"));
        Assert.Equal(0, ends);
        // The countdown reaches 00:00 and fires OnCountdownEnd once; the further 60 frames after
        // it fire nothing more.
        Play.Frames(3 * 60);
        Assert.True(Play.Shows("text: 00:00"));
        Assert.Equal(1, ends);
        Play.Frames(60);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void ThenChainRunsInOrderWhenThePromiseResolves()
    {
        Play.Start("TestingPromises");
        Play.Frames(2 * 60);
        // The message is not logged before the second batch of frames.
        Assert.False(Play.Logged("TITO CAPO!"));
        Play.Frames(2 * 60);
        string[] chain = { "TITO CAPO!", "tito capo?", "FIN" };
        // Filtering the printed lines to the three expected ones checks their order while ignoring
        // any other output.
        Assert.Equal(chain, Play.Printed.Where(chain.Contains));
    }
}
