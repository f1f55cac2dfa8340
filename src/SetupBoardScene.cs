/*
 * Runs the deployment phase, where the player arranges soldiers in the first three rows before
 * battle. Load stores the game in a static field and opens the scene. Awake routes board, minimap
 * and options events to the handlers, and Start plays music, follows game updates, starts the
 * countdown and sets up tints, soldier views and a startup formation. A first click selects a
 * soldier and a second click moves it; presets, file loads and game updates rewrite the board, and
 * each ends in UpdateBoardView. ReadyButton or ForceSubmit submits once and opens GameScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using System;
using System.IO;
using System.Collections.Generic;
using CYLERIX;
using NLTExtensions;
using ObjectExtensions;
using FutureExtensions;

#pragma warning disable 0168
#pragma warning disable 0219

[RequireComponent(typeof(Diamond))]
[RequireComponent(typeof(SoldierViewCreator))]
public class SetupBoardScene : MonoBehaviour
{ 
	/// <summary>
	/// Set by Load before the scene opens; Start and every handler read it, so the scene is entered
	/// through Load.
	/// </summary>
	private static Game currentGame;
	
	public BoardView boardView;
	public SoldierInfo soldierInfo;
	public Text guiInfo;
	public Minimap minimap;
	public OptionsMenu optionsMenu;
	public ColorCorrectionCurves colorCorrection;
	public CountdownText countdown;
	public InstructionsManual instructionsManual;
	public CanvasGroup blockUIPanel;
	public AudioClip battleHorn,presetSound,clickSound,winSound,loseSound,deploySong;
	
	/// <summary>
	/// Set by whichever of ReadyButton or ForceSubmit submits first, so any later submit returns
	/// early.
	/// </summary>
	private bool deployReady;
	private Diamond diamond;
	/// <summary>
	/// The tile chosen by the first click; null while no move is pending.
	/// </summary>
	private TileView selected;
	/// <summary>
	/// Filled once by CreateSoldierViews; UpdateBoardView asks each view to place itself.
	/// </summary>
	private List<SoldierView> soldiers;
	
	public static void Load(Game game)
	{
		currentGame = game;
		SceneManager.LoadScene("SetupBoardScene");
	}
	
	void Awake()
	{        
		// Board and minimap share the same handlers, so acting on a square in either one has the
		// same effect.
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
		AudioManager.Current.Music.Play(deploySong);
		currentGame.Updated += GameUpdate;
		countdown.StartCountdown();
		diamond = GetComponent<Diamond>();
		
		Future.Schedule(() => {
            boardView.ForEachTile((tile) => {
                if (tile.row < 3)
                    tile.Color = new Color(0.42f,0.86f,0.97f,0.25f);
            });
            
            CreateSoldierViews();
            StartupFormation();
        }, 0);
	}
	
	private void CreateSoldierViews()
	{
        var creator = GetComponent<SoldierViewCreator>();    
        soldiers = new List<SoldierView>();
        foreach (var soldier in currentGame.Player.Soldiers)
            soldiers.Add(creator.SoldierViewFor(soldier));   
    }
    
	private void StartupFormation()
    {        
        Presets.Startup(currentGame);
        AudioManager.Current.FX.PlayOneShot(presetSound);
        UpdateBoardView();
    }
    
    /// <summary>
    /// Each preset button follows the same pattern: skip when the game is over, rewrite the board
    /// through Presets, play the sound, drop any selection and redraw.
    /// </summary>
    public void RandomPosition()
    {
        if (currentGame.IsOver)
            return;
            
        Presets.Random(currentGame);
        AudioManager.Current.FX.PlayOneShot(presetSound);
        Select(null);
        UpdateBoardView();
    }
    
    public void DefensivePosition()
	{
		if (currentGame.IsOver)
            return;
            
        Presets.Defensive(currentGame);
        AudioManager.Current.FX.PlayOneShot(presetSound);
        Select(null);
        UpdateBoardView();
	}
	
	public void DeceiverPosition()
	{
		if (currentGame.IsOver)
            return;
            
        Presets.Deceiver(currentGame);
        AudioManager.Current.FX.PlayOneShot(presetSound);
        Select(null);
        UpdateBoardView();
	}
	
	public void OffensivePosition()
	{
		if (currentGame.IsOver)
            return;
        
        Presets.Offensive(currentGame);
        AudioManager.Current.FX.PlayOneShot(presetSound);
        Select(null);
        UpdateBoardView();
	}
    
    private void HandleClickAt(Square square)
    {
        if (currentGame.IsOver)
            return;
            
        var tile = boardView.GetTile(square);
        
        // The soldier's select sound plays for any clicked tile with a soldier, even outside the
        // deploy rows.
        tile.SoldierView.IfNotNull((soldierView) => {
            soldierView.PlaySelectSound();
        });
        
        // Outside rows 0 to 2 the selection is dropped and the click sound is skipped. An empty
        // tile clicked with nothing selected only plays the click.
        if (!IsInteractableTile(tile))
        {
            Select(null);
            return;
        }
        else if (selected == null)
        {
            if (tile.IsOccupied)
                Select(tile);
        }
        else
        {
            // With a tile already selected, the second click moves or swaps, whatever the target
            // holds.
            this.MoveFromTo(selected,tile);
            Select(null);
            diamond.Hide();
        }
        
        AudioManager.Current.FX.PlayOneShot(clickSound);
    }
    
    /// <summary>
    /// Both squares are emptied before anything is put back, and the soldiers are read from the
    /// tile views, which must still show the state before the move. Example: with A on the first
    /// square and B on the second, B ends on the first and A on the second; with an empty target
    /// only A moves.
    /// </summary>
    private void MoveFromTo(TileView from, TileView to)
    {
        Board board = currentGame.Board;
        board.RemoveAt(from.Square);
        board.RemoveAt(to.Square);
		if (to.Soldier != null)
			board.Put(to.Soldier, from.Square);
		if (from.Soldier != null)
			board.Put(from.Soldier, to.Square);
        UpdateBoardView();
    }

    private void HandleHighlightAt(Square square)
    {
        if (currentGame.IsOver)
            return;
            
        var tile = boardView.GetTile(square);

        if (!IsInteractableTile(tile))
            return;

        // A selected tile keeps its selected look, but the info panel still shows its soldier.
        if (!tile.Selected)
        {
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

        if (!IsInteractableTile(tile))
            return;

        if (!tile.Selected)
        {
            tile.Restore();
            diamond.Hide();
            minimap.Restore(tile.Square);
        }

        soldierInfo.CurrentSoldier = null;
    }

    /// <summary>
    /// The old tile's flag is cleared before the new one is marked; passing null also hides the
    /// diamond.
    /// </summary>
    private void Select(TileView tile)
    {
        if (selected != null)
            selected.Selected = false;

        selected = tile;

        if (selected != null)
            selected.Selected = true;
        else
            diamond.Hide();
    }
    
    public void ReadyButton()
	{
		if (deployReady)
			return;
		
		// The handler is detached in both branches, before the game-over check.
		currentGame.Updated -= GameUpdate;

		if (currentGame.IsOver)
		{
			var question = "The game is over. Back to the lobby?".Translated();
			MessageBox.Confirm(question, (back) => {
				if (back)
					LobbyScene.Load();
			});
		}
		else
		{
			// Marks the player ready, tells the game, fades the music, sounds the horn and shows
			// the blocking panel so nothing else can be clicked during the one-second wait before
			// GameScene loads.
			deployReady = true;
			currentGame.Ready();

			AudioManager.Current.Music.FadeOut();
			AudioManager.Current.FX.PlayOneShot(battleHorn);

            blockUIPanel.interactable = blockUIPanel.blocksRaycasts = true;
            blockUIPanel.alpha = 1;

            Future.Schedule(() => {
				GameScene.Load(currentGame);
			}, 1);
		}

	}
	
	public void ForceSubmit()
	{       
		if (deployReady)
			return;

		// Same submit steps as ReadyButton, without the blocking panel and with a message saying
		// time ran out.
		deployReady = true;
		currentGame.Updated -= GameUpdate;
		currentGame.Ready();

		AudioManager.Current.Music.FadeOut();
		AudioManager.Current.FX.PlayOneShot(battleHorn);
		
		var message = "Time is up! The game will begin now.".Translated();
		// The scene loads from either the dialog callback or the one-second timer, whichever
		// comes first; the timer does nothing once this scene has gone.
		MessageBox.Inform(message, () => {
			GameScene.Load(currentGame);
		});

		Future.Schedule(() => {
			if (this) GameScene.Load(currentGame);
		}, 1);
	}
    
    private bool IsInteractableTile(TileView tile)
    {
        // Only rows 0 to 2 accept input; these are the rows Start tints.
        return tile.row <= 2;
    }
    
    public void GameUpdate()
    {   
        UpdateBoardView();
	}
    
	private void UpdateBoardView()
	{
		Debug.Log(currentGame.Board.Print());
		
        minimap.Game = currentGame;

		// Every tile is cleared first, then each soldier view places itself, then the squares of
		// the last change are marked selected, so stale views and marks disappear.
		boardView.ForEachTile((tile) => {
			tile.Selected = false;
			tile.SoldierView = null;
		});

		foreach (var soldier in soldiers)
			soldier.UpdateOn(boardView);

		foreach (var square in currentGame.LastChangedSquares)
			boardView.GetTile(square).Selected = true;

		// Once there is a winner, the scene stops following updates, desaturates the picture,
		// pauses the countdown and chains a result message into a back-to-lobby question.
		if (currentGame.Winner != null)
		{
			currentGame.Updated -= GameUpdate;
			colorCorrection.saturation = 0.35f;
			countdown.PauseCountdown();
			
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
	    
	/// <summary>
	/// Clears the info line that each PointerEnter handler below fills.
	/// </summary>
	public void Button_PointerExit()
	{
		guiInfo.text = string.Empty;
	}

	public void DefensiveButton_PointerEnter()
	{
		guiInfo.TranslatableText("<i>Info:</i>\nPositions your units in a formation especially designed to protect the orb.");
	}
	
	public void DeceiverButton_PointerEnter()
	{
		guiInfo.TranslatableText("<i>Info:</i>\nPositions your units in a formation designed to deceive the opponent.");
	}
	
	public void OffensiveButton_PointerEnter()
	{
		guiInfo.TranslatableText("<i>Info:</i>\nPositions your units in a formation specially designed to attack the opponent as fast as possible.");
	}
	
	public void RandomButton_PointerEnter()
	{
		guiInfo.TranslatableText("<i>Info:</i>\nPositions your units in a completely random formation.");
	}
    
    public void LoadButton_PointerEnter()
    {
        guiInfo.TranslatableText("<i>Info:</i>\nLoads a formation previously saved on the computer.");
    }
    
    public void SaveButton_PointerEnter()
    {
        guiInfo.TranslatableText("<i>Info:</i>\nStores the current formation on the computer.");
    }

    public void HowToPlayButton_PointerEnter()
    {
        guiInfo.TranslatableText("<i>Info:</i>\nOpens a help window with the game instructions.");
    }

    public void ReadyButton_PointerEnter()
    {
        guiInfo.TranslatableText("<i>Info:</i>\nSubmits the current formation and starts the game.");
    }
    
    private void ShowMinimap(bool value)
    {
        // GetComponentInParent also checks the minimap's own object; if no CanvasGroup is found,
        // nothing changes. A hidden group also stops taking clicks.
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
        // A finished game leaves at once; otherwise leaving counts as a surrender and needs
        // confirmation.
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
    
    public void LoadButton_Click()
    {
        if (currentGame.IsOver)
            return;
            
		FileChooser.Show(GlobalConfig.PRESETS_DIR, "*.preset", (file) => {
            // A null file leaves the board as it is.
            if (file != null)
            {
                Presets.Load(currentGame, file.FullName);
                AudioManager.Current.FX.PlayOneShot(presetSound);
                UpdateBoardView();
            }
        });
    }

    public void SaveButton_Click()
    {
        if (currentGame.IsOver)
            return;
            
        string notice = "Please enter a name for the current formation:".Translated();
        InputBox.Ask(notice, (presetName) => {
            if (!string.IsNullOrEmpty(presetName))
            {
                var name = presetName;
                // The lambda captures name, so each call sees the latest suffix. Example: if
                // "Attack" exists, "Attack (1)" is tried, then "Attack (2)"; each suffix is built
                // from the entered name, not added onto the last one.
                Func<string> file = () => string.Format("{0}/{1}.preset",GlobalConfig.PRESETS_DIR,name);
                for (int i = 1; File.Exists(file()); name = string.Format("{0} ({1})",presetName,i++));
                
                Presets.Save(currentGame, file());
            }
        });
    }

	public void HowToPlayButton_Click()
	{
		instructionsManual.Show();
	}

}
