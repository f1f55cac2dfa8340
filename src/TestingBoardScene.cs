/*
 * Test scene for the board view. It builds a game on a Board created with 10 and a fixed army,
 * creates views for the local player's soldiers, places them with the startup preset and redraws
 * the board whenever the game updates. A click selects an occupied tile, and a second click
 * exchanges the contents of the two squares directly on the board. Hovering highlights tiles that
 * are not selected and shows the diamond marker over them.
 */
using UnityEngine;
using CYLERIX;
using System.Collections.Generic;
using FutureExtensions;
using NLTExtensions;

public class TestingBoardScene : MonoBehaviour
{

	public BoardView boardView;
	private Diamond diamond;

	private TileView selected;
	private List <SoldierView> soldiers;
	private Game currentGame;

	void Awake() {
		InitializeGame ();
		boardView.OnClick += HandleClickAt;
		boardView.OnHighlight += HandleHighlightAt;
		boardView.OnRestore += HandleRestoreAt;
	}

	private void InitializeGame() {
		Board board = new Board (10);
		// Sixteen soldiers: an orb, three bombs, a wizard, two defusers, a tiger, a hawk and
		// generic ranks 2 and 4 to 9.
		Soldier[] soldiersP1 = new Soldier [] {
			new Orb (), new Bomb (), new Bomb (), new Bomb (), new Wizard (), new BombDefuser (),
			new BombDefuser (), new Tiger (), new Hawk (), new GenericSoldier (2), new GenericSoldier (4), new GenericSoldier (5),
			new GenericSoldier (6), new GenericSoldier (7), new GenericSoldier (8), new GenericSoldier (9)
		};
		Player player1 = new Player (new List <Soldier> (soldiersP1));
		Player player2 = Player.CreateOpponentFor (player1);
		currentGame = new Game(false, player1, player2, board, null);
	}
	
	void Start ()
	{
		diamond = GetComponent <Diamond> ();
		currentGame.Updated += GameUpdate;
		// Tinting, view creation and the preset run in a Future.Schedule callback rather than
		// directly in Start; the views must exist before StartupFormation redraws, because
		// UpdateBoardView walks the soldiers list.
		Future.Schedule (() => {
			boardView.ForEachTile (tile => tile.Color = new Color (0.42f, 0.86f, 0.97f, 0.25f));
			CreateSoldierViews ();
			StartupFormation ();
		}, 0);
	}

	private void CreateSoldierViews() {
		SoldierViewCreator viewCreator = GetComponent <SoldierViewCreator> ();
		soldiers = new List <SoldierView> ();
		// Views are made only for currentGame.Player's soldiers.
		foreach (Soldier soldier in currentGame.Player.Soldiers) {
			soldiers.Add (viewCreator.SoldierViewFor (soldier));
		}
	}

	private void StartupFormation ()
	{
		Presets.Startup  (currentGame);
		UpdateBoardView ();
	}

	public void GameUpdate ()
	{
		UpdateBoardView ();
	}

	private void UpdateBoardView ()
	{
		Debug.Log (currentGame.Board.Print ());
		// Every tile is cleared first, then each view places itself again through UpdateOn, and
		// finally the last changed squares are marked selected.
		boardView.ForEachTile (tile => {
			tile.Selected = false;
			tile.SoldierView = null;
		});
		foreach (SoldierView soldierView in soldiers) {
			soldierView.UpdateOn (boardView);
		}
		foreach (var square in currentGame.LastChangedSquares) {
			boardView.GetTile(square).Selected = true;
		}
		// Once there is a winner the scene stops listening, so later game updates are not drawn.
		if (currentGame.Winner != null) {
			currentGame.Updated -= GameUpdate;
		}
	}

	private void HandleClickAt (Square square)
	{
		if (currentGame.IsOver) {
			return;
		}
		TileView tileView = boardView.GetTile (square);
		// The first click has to land on an occupied tile; clicks on empty tiles do nothing until
		// something is picked.
		if (selected == null) {
			if (tileView.IsOccupied) {
				Select (tileView);
			}
		} else {
			MoveFromTo (selected, tileView);
			Select (null);
			diamond.Hide ();
		}
	}

	private void MoveFromTo (TileView from, TileView to)
	{
		var board = currentGame.Board;
		// Both squares are emptied before either Put, then to's soldier goes onto from's square
		// and from's soldier onto to's square; a null side is skipped, so a move onto an empty
		// tile leaves the source square empty.
		board.RemoveAt (from.Square);
		board.RemoveAt (to.Square);
		if (to.Soldier != null) {
			board.Put (to.Soldier, from.Square);
		}
		if (from.Soldier != null) {
			board.Put (from.Soldier, to.Square);
		}
		UpdateBoardView ();
	}

	private void HandleHighlightAt (Square square)
	{
		TileView tileView = boardView.GetTile (square);
		// A selected tile keeps its selected look and is neither highlighted nor restored.
		if (!tileView.Selected) {
			tileView.Highlight ();
			// The marker sits 1.9 units along negative z from the tile.
			diamond.ShowAt (tileView.transform.position + Vector3.back * 1.9f);
		}
	}
	
	private void HandleRestoreAt (Square square)
	{
		TileView tileView = boardView.GetTile (square);
		if (!tileView.Selected) {
			tileView.Restore ();
			diamond.Hide ();
		}
	}

	private void Select (TileView tile) {
		if (selected != null) {
			selected.Selected = false;
		}
		selected = tile;
		if (selected != null) {
			selected.Selected = true;
		} else {
			diamond.Hide ();
		}
	}
	
}
