using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using System.Collections.Generic;
using CYLERIX;
using NLTExtensions;
using ObjectExtensions;
using FutureExtensions;

/// <summary>
/// Plays the game after deployment. Both required components are fetched with GetComponent, as in
/// SetupBoardScene.
/// </summary>
[RequireComponent(typeof(Diamond))]
[RequireComponent(typeof(SoldierViewCreator))]
public class GameScene : MonoBehaviour
{
	/// <summary>
	/// Static so the Game passed to Load survives the scene change.
	/// </summary>
	private static Game currentGame;

	public BoardView boardView;
	public SoldierInfo soldierInfo;
	public Minimap minimap;
	public OptionsMenu optionsMenu;
	public Text turnText;
	public ColorCorrectionCurves colorCorrection;
	public AudioClip gameSong, moveSound, attackSound, clickSound, winSound, loseSound;

	private Diamond diamond;
	private TileView selected;
	private List<Square> validMoves = new List<Square>();
	private List<SoldierView> soldiers;

	public static void Load(Game game)
	{
		currentGame = game;
		SceneManager.LoadScene("GameScene");
	}

	void Awake()
	{
		boardView.OnClick += HandleClickAt;
		boardView.OnHighlight += HandleHighlightAt;
		boardView.OnRestore += HandleRestoreAt;

		minimap.OnClick += HandleClickAt;
		minimap.OnHighlight += HandleHighlightAt;
		minimap.OnRestore += HandleRestoreAt;

		optionsMenu.OnBackButtonClicked += BackToLobby;
		optionsMenu.OnShowMinimapValueChanged += ShowMinimap;
		optionsMenu.OnShowHintsValueChanged += ShowHints;
	}

	void Start()
	{
		AudioManager.Current.Music.Play(gameSong);
		// Removed once a winner is known and when the scene is left.
		currentGame.Updated += GameUpdate;
		diamond = GetComponent<Diamond>();

		// Deferred with a zero delay so the board view has built its tiles first.
		Future.Schedule(() => {
			CreateSoldierViews();
			UpdateBoardView();
		}, 0);
	}

	void OnDestroy()
	{
		currentGame.Updated -= GameUpdate;
	}

	/// <summary>
	/// The opponent's soldiers are unknown ones, so the creator gives them the foe view.
	/// </summary>
	private void CreateSoldierViews()
	{
		var creator = GetComponent<SoldierViewCreator>();
		soldiers = new List<SoldierView>();
		foreach (var soldier in currentGame.Player.Soldiers)
			soldiers.Add(creator.SoldierViewFor(soldier));
		foreach (var soldier in currentGame.Opponent.Soldiers)
			soldiers.Add(creator.SoldierViewFor(soldier));
	}

	private void HandleClickAt(Square square)
	{
		// Only the player's own turn takes clicks.
		if (currentGame.IsOver || currentGame.Turn != currentGame.Player)
			return;

		var tile = boardView.GetTile(square);

		if (selected != null && validMoves.Contains(square))
		{
			var from = selected.Square;
			Select(null);
			currentGame.Move(from, square, () => {
				AudioManager.Current.FX.PlayOneShot(moveSound);
			}, () => {
				AudioManager.Current.FX.PlayOneShot(attackSound);
			});
		}
		else if (currentGame.Player.Soldiers.Contains(tile.Soldier))
		{
			tile.SoldierView.PlaySelectSound();
			Select(tile);
		}
		else
		{
			Select(null);
		}

		AudioManager.Current.FX.PlayOneShot(clickSound);
	}

	private void HandleHighlightAt(Square square)
	{
		if (currentGame.IsOver)
			return;

		var tile = boardView.GetTile(square);

		// A selected tile keeps its selection look, and a valid move keeps its highlight.
		if (!tile.Selected)
		{
			if (!validMoves.Contains(square))
				tile.Highlight();
			diamond.ShowAt(tile.transform.position + Vector3.back*1.9f);
			minimap.Highlight(tile.Square);
		}

		soldierInfo.CurrentSoldier = tile.Soldier;
	}

	private void HandleRestoreAt(Square square)
	{
		if (currentGame.IsOver)
			return;

		var tile = boardView.GetTile(square);

		if (!tile.Selected)
		{
			if (!validMoves.Contains(square))
				tile.Restore();
			diamond.Hide();
			minimap.Restore(tile.Square);
		}

		soldierInfo.CurrentSoldier = null;
	}

	/// <summary>
	/// Pass null to clear. Selecting a soldier highlights the squares it can move to; clearing
	/// restores them.
	/// </summary>
	private void Select(TileView tile)
	{
		if (selected != null)
			selected.Selected = false;
		foreach (var square in validMoves)
			boardView.GetTile(square).Restore();
		validMoves.Clear();

		selected = tile;

		if (selected != null)
		{
			selected.Selected = true;
			validMoves.AddRange(selected.Soldier.ValidMovesFrom(selected.Square, currentGame.Board));
			foreach (var square in validMoves)
				boardView.GetTile(square).Highlight();
		}
		else
			diamond.Hide();
	}

	public void GameUpdate()
	{
		UpdateBoardView();
	}

	/// <summary>
	/// Rebuilds the view from the model each time, as SetupBoardScene does, and says whose turn it
	/// is.
	/// </summary>
	private void UpdateBoardView()
	{
		Debug.Log(currentGame.Board.Print());

		minimap.Game = currentGame;

		boardView.ForEachTile((tile) => {
			tile.Selected = false;
			tile.SoldierView = null;
		});

		foreach (var soldier in soldiers)
			soldier.UpdateOn(boardView);

		foreach (var square in currentGame.LastChangedSquares)
			boardView.GetTile(square).Selected = true;

		turnText.TranslatableText(currentGame.Turn == currentGame.Player ? "Your turn." : "Your opponent's turn.");

		if (currentGame.Winner != null)
		{
			// Unsubscribed so the win or lose dialog and sound are shown only once.
			currentGame.Updated -= GameUpdate;
			colorCorrection.saturation = 0.35f;

			bool playerIsWinner = currentGame.Winner == currentGame.Player;
			string message = playerIsWinner ? "Congratulations!\nYou won!"
			                 : "You've lost.\nBetter luck next time!";
			MessageBox.Inform(message.Translated(), () => {
				var goToLobbyMsg = "Back to the lobby?".Translated();
				MessageBox.Confirm(goToLobbyMsg, (value) => {
					if (value)
						LobbyScene.Load();
				});
			});

			AudioManager.Current.Music.FadeOut();
			AudioManager.Current.FX.PlayOneShot(playerIsWinner ? winSound : loseSound);
		}
	}

	private void ShowMinimap(bool value)
	{
		minimap.GetComponentInParent<CanvasGroup>()
			.IfNotNull(cg => {
				cg.alpha = value ? 1 : 0;
				cg.interactable = cg.blocksRaycasts = value;
			});
	}

	private void ShowHints(bool value)
	{
		soldierInfo.GetComponentInParent<CanvasGroup>()
			.IfNotNull(cg => {
				cg.alpha = value ? 1 : 0;
				cg.interactable = cg.blocksRaycasts = value;
			});
	}

	public void BackToLobby()
	{
		// Once the game is over leaving costs nothing, so no surrender prompt is shown.
		if (currentGame.IsOver)
		{
			LobbyScene.Load();
		}
		else
		{
			string question = "Are you sure you want to surrender and go back to the lobby?".Translated();

			MessageBox.Confirm(question, (v) => {
				if (v)
				{
					currentGame.Surrender();
					LobbyScene.Load();
				}
			});
		}
	}
}
