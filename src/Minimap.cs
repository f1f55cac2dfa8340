/*
 * Builds a square grid of tiles from tileProto and paints a Game on it. Each soldier shows a
 * symbol from a visitor, player units are white and opponent units grey, and the game's last
 * changed squares are highlighted. Assigning Game rebuilds the tiles only on the first assignment
 * or when the board size changes, and repaints every time. Each tile's EventTrigger raises
 * OnClick, OnHighlight or OnRestore with its square. Callers then recolour through Select,
 * Highlight, Restore and RestoreAll.
 */
using System;
using CYLERIX;
using ColorExtensions;
using JetBrains.Annotations;
using ObjectExtensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityExtensions;

[RequireComponent(typeof(GridLayoutGroup))]
public class Minimap : MonoBehaviour {

    // -------------------- TILE PARAMS --------------------

    [UsedImplicitly]
    public Color evenTileColor;
    
    [UsedImplicitly]
    public Color oddTileColor;
    
    [UsedImplicitly]
    public Color selectedTileColor;
    
    [UsedImplicitly]
    public Color highlightedTileColor;

    [UsedImplicitly]
    public bool markInvalidTiles;

    // -------------------- ONCLICK EVENT --------------------

    public event Action<Square> OnClick = square => { };
    
    /// <summary>
    /// The three events start with empty handlers, so tile callbacks can raise them with no
    /// subscriber attached.
    /// </summary>
    public event Action<Square> OnHighlight  = square => { };
    
    public event Action<Square> OnRestore = square => { };

    // -------------------- TILE MODEL --------------------

    private class Tile {
        
        public Text text;
        
        public Image backgroundImage;
        
        public Image unitImage;
        
        public Square position;

        /// <summary>
        /// Background colour from before the latest SetBackgroundColor call, used by Restore. Clear
        /// resets it to the checkerboard colour.
        /// </summary>
        public Color last;
        
    }

    // -------------------- OTHERS PROPERTIES --------------------

    public GameObject tileProto;
    
    private Tile[] tiles;
    
    private SoldierVisitor<string> symbolVisitor;

    private Game game;
    
    [CanBeNull]
    public Game Game {
        get => game;
        set {
            Game last = game;
            game = value;
            if (last == null || last.Board.Size != game.Board.Size) {
                InitializeTiles();
            }
            UpdateMap();
        }
    }

    private GridLayoutGroup gridLayoutGroup;

    private Transform transform;

    // Use this for initialization
    [UsedImplicitly]
    private void Start() {
        gridLayoutGroup = GetComponent<GridLayoutGroup>();
        transform = GetComponent<Transform>();
        // Gives each soldier kind a one-letter symbol and generic soldiers their rank number (rank
        // 7 shows "7"), with "?" given as Default.
        symbolVisitor = SoldierVisitor<string>.Default("?")
                .Orb("O")
                .Bomb("B")
                .BombDefuser("D")
                .Hawk("H")
                .Tiger("T")
                .Wizard("W")
                .GenericSoldier(soldier => soldier.Rank.ToString());
    }

    private void InitializeTiles() {
        Board map = game.Board;
        transform.DestroyChildren();
        tiles = new Tile[map.Size * map.Size];
        int index = 0;
        for (int row = 0; row < map.Size; row++) {
            for (int col = 0; col < map.Size; col++) {
                GameObject tileGameObject = Instantiate(tileProto);
                tileGameObject.transform.SetParent(transform);
                // One Square per tile is built here and shared by its three pointer listeners.
                tileGameObject.GetComponent<EventTrigger>().IfNotNull(eventTrigger => {
                    Square position = new Square(col, row);
                    
                    EventTrigger.Entry entry1 = new EventTrigger.Entry();
                    entry1.eventID = EventTriggerType.PointerDown;
                    entry1.callback.AddListener(ign => OnClick(position));
                    eventTrigger.triggers.Add(entry1);
                    
                    EventTrigger.Entry entry2 = new EventTrigger.Entry();
                    entry2.eventID = EventTriggerType.PointerEnter;
                    entry2.callback.AddListener(ign => OnHighlight(position));
                    eventTrigger.triggers.Add(entry2);
                    
                    EventTrigger.Entry entry3 = new EventTrigger.Entry();
                    entry3.eventID = EventTriggerType.PointerExit;
                    entry3.callback.AddListener(ign => OnRestore(position));
                    eventTrigger.triggers.Add(entry3);
                });
                // Activated explicitly, so an inactive tileProto still produces active tiles.
                tileGameObject.SetActive(true);
                Tile tile = new Tile();
                // The unit Image must sit on the tile's first child. The root Image is the
                // background, and the first Text on or below the tile holds the symbol.
                tile.unitImage = tileGameObject.transform.GetChild(0).GetComponent<Image>();
                tile.text = tileGameObject.GetComponentInChildren<Text>();
                tile.backgroundImage = tileGameObject.GetComponent<Image>();
                tile.position = new Square(col, row);
                tiles[index++] = tile;
            }
        }
    }

    private void UpdateMap() {
        Clear();
        // Player soldiers are painted before opponents, so a square listed in both shows the
        // opponent's symbol in grey. Soldiers off the board are skipped.
        game.Player.Soldiers.ForEach(s => {
            if (s.IsInBoard(game.Board)) {
                Tile tile = GetTile(s.Position);
                tile.text.IfNotNull(t => t.text = symbolVisitor.Visit(s));
                tile.unitImage.IfNotNull(img => img.color = Color.white);
            }
        });
        game.Opponent.Soldiers.ForEach(s => {
            if (s.IsInBoard(game.Board)) {
                Tile tile = GetTile(s.Position);
                tile.text.IfNotNull(t => t.text = symbolVisitor.Visit(s));
                tile.unitImage.IfNotNull(img => img.color = Color.gray);
            }
        });
        // This runs after Clear, so each highlight records the checkerboard colour in last and
        // Restore returns these squares to it.
        foreach (Square square in game.LastChangedSquares) {
            Highlight(square);
        }
    }

    public void Select(Square square) {
        SetBackgroundColor(GetTile(square), selectedTileColor);
    }
    
    public void Highlight(Square square) {
        SetBackgroundColor(GetTile(square), highlightedTileColor);
    }

    /// <summary>
    /// Undoes only the latest change. Because SetBackgroundColor records the colour it replaces,
    /// calling Restore twice on a highlighted tile flips it back to the highlight.
    /// </summary>
    public void Restore(Square square) {
        Tile tile = GetTile(square);
        SetBackgroundColor(tile, tile.last);
    }

    public void RestoreAll() {
        foreach (Tile tile in tiles) {
            SetBackgroundColor(tile, ColorFor(tile.position));
        }
    }

    private void SetBackgroundColor(Tile tile, Color color) {
        tile.backgroundImage.IfNotNull(img => {
            tile.last = img.color;
            // Keeps the background's current alpha; only the RGB values come from color.
            img.color = color.WithAlpha(img.color.a);
        });
    }

    private void Clear() {
        foreach (Tile tile in tiles) {
            tile.text.IfNotNull(t => t.text = string.Empty);
            tile.last = ColorFor(tile.position);
            tile.backgroundImage.IfNotNull(img => img.color = tile.last);
            // Stays fully transparent until UpdateMap colours the tiles that hold soldiers.
            tile.unitImage.IfNotNull(img => img.color = new Color(0.0f, 0.0f, 0.0f, 0.0f));
        }
    }

    private Tile GetTile(Square square) {
        // Tiles are stored row by row, so on an 8-wide board column 3 of row 2 is index 3 + 2 * 8
        // = 19.
        return tiles[square.Column + square.Row * game.Board.Size];
    }

    private Color ColorFor(Square square) {
        int col = square.Column;
        int row = square.Row;
        Color color;
        if ((row + col) % 2 == 0) {
            color = evenTileColor;
        } else {
            color = oddTileColor;
        }
        // With markInvalidTiles set, every row from 3 upward is mixed with black through
        // AlphaMixedWith at 0.6.
        if (markInvalidTiles && row > 2) {
            color = color.AlphaMixedWith(0.6f, Color.black);
        }
        return color;
    }

}
