/*
 * Builds every scene in code and registers each builder by name with the host. A builder creates
 * GameObjects, adds components, sets the public fields the scripts read, and hooks handlers to
 * buttons, toggles and event triggers. Helpers build the parts several scenes share and return the
 * component they make, which the caller stores in the scene script's fields. Fill uses reflection
 * to give each public field of a type a value made from that field's name, which is how clip,
 * sprite, image and prefab fields are supplied. Panels start hidden through CanvasGroups with
 * alpha 0 that are neither interactable nor block raycasts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using HttpExtensions;
using NLTExtensions;

/// <summary>
/// The scenes in build order, each built as the scene file would hold it: objects, the public fields
/// that the scripts read, and the handlers that buttons, toggles and events call. Art and sound are
/// blank placeholders with a name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The registration order is the build order, so TitleScreenScene comes first.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("TitleScreenScene", TitleScreen);
        EngineHost.RegisterScene("StartScene", Start);
        EngineHost.RegisterScene("LobbyScene", Lobby);
        EngineHost.RegisterScene("SetupBoardScene", SetupBoard);
        EngineHost.RegisterScene("GameScene", Game);
        EngineHost.RegisterScene("TestingAudioManager", TestingAudioManager);
        EngineHost.RegisterScene("TestingBoardScene", TestingBoardScene);
        EngineHost.RegisterScene("TestingCountdownTimer", TestingCountdownTimer);
        // Scenes whose script needs no fields are just the services plus the script's object.
        EngineHost.RegisterScene("TestingCultureInfoScene", () => Testing<TestingCultureInfoScene>());
        EngineHost.RegisterScene("TestingFileSystem", TestingFileSystem);
        EngineHost.RegisterScene("TestingModalDialogs", () => Dialogs(Testing<TestingModalDialogs>().transform));
        EngineHost.RegisterScene("TestingNLT", TestingNLT);
        EngineHost.RegisterScene("TestingPromises", () => Testing<TestingPromises>());
        // The lambda's body is an assignment: it sets the script's log field to a root-level Text
        // named Log.
        EngineHost.RegisterScene("TestingResourcesLoad", () => Testing<TestingResourcesLoad>().log = Label("Log", null, ""));
        EngineHost.RegisterScene("TestingSelectableList", TestingSelectableList);
        EngineHost.RegisterScene("TestingSystemInfo", () => Testing<TestingSystemInfo>());
        EngineHost.RegisterScene("ClearPlayerPrefs", () => Testing<ClearPlayerPrefs>());
    }

    // ---- the game's scenes ----

    static void TitleScreen()
    {
        Services();
        // Sounds runs after Add and fills the script's AudioClip fields with clips named after
        // those fields.
        Sounds(Add<TitleScreenScene>("TitleScreenScene", null));
        // The dialogs answer the quit question of StartScene's handler after Cancel comes back here.
        Transform ui = Dialogs(null);
        // Dialogs(null) made a new Canvas, and the rest of this scene's UI goes under it.
        Label("PressAnyKey", ui, "Press any key");

        // Built hidden; the Language button below is wired to its Show.
        CanvasGroup languageGroup = Group("ChangeLanguageMenu", ui, false);
        var language = languageGroup.gameObject.AddComponent<ChangeLanguageMenu>();
        language.canvasGroup = languageGroup;
        language.englishToggle = Toggle("English", languageGroup.transform, false, language.EnglishRadioButton_ValueChanged);
        language.spanishToggle = Toggle("Spanish", languageGroup.transform, false, language.SpanishRadioButton_ValueChanged);
        // The two toggles are one radio group: turning one on turns the other off.
        language.englishToggle.onValueChanged.AddListener(on => language.spanishToggle.isOn &= !on);
        // Because of &= !on, a toggle turning off leaves the other unchanged, so turning one off
        // never turns the other on. When the other is set off, its own listener receives false and
        // changes nothing, so the two listeners do not loop.
        language.spanishToggle.onValueChanged.AddListener(on => language.englishToggle.isOn &= !on);
        // The button's child Text is passed to TranslatableText with the key Cancel.
        Button("Cancel", languageGroup.transform, language.CancelButton_Click).GetComponentInChildren<Text>().TranslatableText("Cancel");

        var credits = Add<CreditsDialog>("CreditsDialog", ui);
        // Hidden right after creation, through the CanvasGroup on the dialog's own object.
        Hide(credits.GetComponent<CanvasGroup>());
        credits.titleText = Label("Title", credits.transform, "");
        Button("Website", credits.transform, () => credits.OpenURL("https://example.com/credits"));
        // Each of these buttons calls one dialog method, some with a fixed argument.
        Button("WandCursor", credits.transform, () => credits.SetCursor(new Texture2D("wandCursor")));
        Button("DefaultCursor", credits.transform, credits.SetDefaultCursor);
        Button("Close", credits.transform, credits.Hide);

        Button("Language", ui, language.Show);
        Button("Credits", ui, credits.Show);
    }

    static void Start()
    {
        Services();
        // The disclaimer sits hidden under the dialogs' canvas, and StartScene reaches it through
        // disclaimerPanel.
        CanvasGroup disclaimer = Group("Disclaimer", Dialogs(null), false);
        Label("Text", disclaimer.transform, "This is an early alpha.");
        Add<StartScene>("StartScene", null).disclaimerPanel = disclaimer;
    }

    static void Lobby()
    {
        Services();
        Transform ui = Dialogs(null);
        var lobby = Add<LobbyScene>("LobbyScene", null);
        // The users list is selectable, so its items carry Toggles; the chat list's items do not.
        lobby.usersList = List("Users", ui, true).GetComponent<SelectableList>();
        lobby.chatList = List("Chat", ui, false);
        lobby.chatInput = Add<InputField>("ChatInput", ui);
        Button("Send", ui, lobby.SendButton_Click);
        Button("Challenge", ui, lobby.ChallengeButton_Click);

        // Both challenge dialogs are built hidden, each with its own group, text and sound, and
        // handed to the lobby script.
        CanvasGroup sentGroup = Group("ChallengeSentDialog", ui, false);
        var sent = sentGroup.gameObject.AddComponent<ChallengeSentDialog>();
        sent.canvasGroup = sentGroup;
        sent.messageText = Label("Message", sent.transform, "");
        sent.secondsText = Label("Seconds", sent.transform, "");
        sent.cancelButton = Button("Cancel", sent.transform, sent.CancelButton_Click);
        sent.soundEffect = new AudioClip("challengeSent");
        lobby.challengeSentDialog = sent;

        CanvasGroup receivedGroup = Group("ChallengeReceivedDialog", ui, false);
        var received = receivedGroup.gameObject.AddComponent<ChallengeReceivedDialog>();
        received.canvasGroup = receivedGroup;
        received.messageText = Label("Message", received.transform, "");
        Button("Accept", received.transform, received.AcceptButton_Click);
        Button("Reject", received.transform, received.RejectButton_Click);
        received.soundEffect = new AudioClip("challengeReceived");
        lobby.challengeReceivedDialog = received;
    }

    static void SetupBoard()
    {
        // ui is returned through the out parameter as the canvas that BoardScene's Dialogs call
        // made.
        var scene = BoardScene<SetupBoardScene>(out Transform ui);
        scene.boardView = Board();
        scene.colorCorrection = MainCamera();
        scene.soldierInfo = SoldierInfo(ui);
        scene.minimap = Minimap(ui, true);
        scene.optionsMenu = OptionsMenu(ui);
        scene.guiInfo = Label("Info", ui, "");
        scene.countdown = Add<CountdownText>("Countdown", ui);
        // A 120-second setup limit. OnCountdownEnd is given a new event before the listener is
        // added, and calls ForceSubmit when the countdown ends.
        scene.countdown.seconds = 120;
        scene.countdown.OnCountdownEnd = new UnityEvent();
        scene.countdown.OnCountdownEnd.AddListener(scene.ForceSubmit);
        scene.instructionsManual = InstructionsManual(ui);
        scene.blockUIPanel = Group("BlockUI", ui, false);

        // Each tuple holds the button name, its click handler and its pointer-enter handler.
        var buttons = new (string, UnityAction, UnityAction)[] {
            ("Random", scene.RandomPosition, scene.RandomButton_PointerEnter),
            ("Defensive", scene.DefensivePosition, scene.DefensiveButton_PointerEnter),
            ("Deceiver", scene.DeceiverPosition, scene.DeceiverButton_PointerEnter),
            ("Offensive", scene.OffensivePosition, scene.OffensiveButton_PointerEnter),
            ("Save", scene.SaveButton_Click, scene.SaveButton_PointerEnter),
            ("Load", scene.LoadButton_Click, scene.LoadButton_PointerEnter),
            ("HowToPlay", scene.HowToPlayButton_Click, scene.HowToPlayButton_PointerEnter),
            ("Ready", scene.ReadyButton, scene.ReadyButton_PointerEnter) };
        foreach (var (name, click, enter) in buttons)
        {
            // Every button gets its own EventTrigger: enter calls its own handler, and exit calls
            // the shared Button_PointerExit.
            var trigger = Button(name, ui, click).gameObject.AddComponent<EventTrigger>();
            On(trigger, EventTriggerType.PointerEnter, enter);
            On(trigger, EventTriggerType.PointerExit, scene.Button_PointerExit);
        }
    }

    static void Game()
    {
        var scene = BoardScene<GameScene>(out Transform ui);
        scene.boardView = Board();
        scene.colorCorrection = MainCamera();
        scene.soldierInfo = SoldierInfo(ui);
        // false means the game scene's minimap does not mark invalid tiles, which the setup
        // scene's does.
        scene.minimap = Minimap(ui, false);
        scene.optionsMenu = OptionsMenu(ui);
        scene.turnText = Label("Turn", ui, "");
    }

    /// <summary>
    /// What the two board scenes share: the services, the dialogs, and the scene's script with its
    /// diamond, soldier views and sounds.
    /// </summary>
    static T BoardScene<T>(out Transform ui) where T : MonoBehaviour
    {
        Services();
        ui = Dialogs(null);
        // The script's object is named after its type, and the Diamond and SoldierViewCreator are
        // read from that same object.
        var scene = Add<T>(typeof(T).Name, null);
        Sounds(scene);
        Diamond(scene.GetComponent<Diamond>());
        SoldierViews(scene.GetComponent<SoldierViewCreator>());
        return scene;
    }

    // ---- the Testing scenes ----

    static void TestingAudioManager()
    {
        var test = Testing<TestingAudioManager>();
        Sounds(test);
        // These buttons sit at the root with no canvas, each calling one test method.
        foreach (var (name, click) in new (string, UnityAction)[] {
            ("PlayMusic1", test.PlayMusic1), ("PlayMusic2", test.PlayMusic2), ("StopMusic", test.StopMusic),
            ("FadeOutMusic", test.FadeOutMusic), ("PlayFX1", test.PlayFX1), ("PlayFX2", test.PlayFX2) })
            Button(name, null, click);
    }

    static void TestingBoardScene()
    {
        Services();
        var test = Add<TestingBoardScene>("TestingBoardScene", null);
        // Unlike BoardScene, this scene adds Diamond and SoldierViewCreator itself before filling
        // them.
        Diamond(test.gameObject.AddComponent<Diamond>());
        SoldierViews(test.gameObject.AddComponent<SoldierViewCreator>());
        test.boardView = Board();
        MainCamera();
    }

    static void TestingCountdownTimer()
    {
        var test = Testing<TestingCountdownTimer>();
        // This test gets a camera of its own, since MainCamera is not used.
        Add<Camera>("Main Camera", null);
        var countdown = test.countdown = Add<CountdownText>("Countdown", null);
        countdown.seconds = 10;
        // A ten-second countdown that starts by itself.
        countdown.autoStart = true;
        countdown.OnCountdownEnd = new UnityEvent();
        countdown.OnCountdownEnd.AddListener(test.CountdownEnd);
        foreach (var (name, click) in new (string, UnityAction)[] {
            ("PauseTime", test.PauseTime), ("ResumeTime", test.ResumeTime), ("SlowdownTime", () => test.SlowdownTime(0.5f)),
            ("Start", countdown.StartCountdown), ("Stop", countdown.StopCountdown),
            ("Pause", countdown.PauseCountdown), ("Resume", countdown.ResumeCountdown) })
            Button(name, null, click);
    }

    static void TestingFileSystem()
    {
        var test = Testing<TestingFileSystem>();
        test.text = Label("Files", null, "");
        // The dialogs go under the test's own transform instead of a new Canvas, and the
        // OpenDialog button goes with them.
        Button("OpenDialog", Dialogs(test.transform), test.OpenDialog);
    }

    static void TestingNLT()
    {
        var test = Testing<TestingNLT>();
        test.tuvieja = Label("Message", null, "");
        Button("English", null, test.TranslateEnglish);
        Button("Spanish", null, test.TranslateSpanish);
        Button("Italian", null, test.TranslateItalian);
        // button3 holds the button's child Text, not the Button.
        test.button3 = Button("Button3", null, test.TranslatableText).GetComponentInChildren<Text>();
    }

    static void TestingSelectableList()
    {
        var test = Testing<TestingSelectableList>();
        test.selectableList = List("List", null, true).GetComponent<SelectableList>();
        Button("Add", null, test.Add);
        Button("Remove", null, test.Remove);
        Button("Clear", null, test.Clear);
    }

    static T Testing<T>() where T : MonoBehaviour
    {
        // Every testing scene also gets the services.
        Services();
        return Add<T>(typeof(T).Name, null);
    }

    // ---- parts that several scenes hold ----

    /// <summary>
    /// The services of the title scene, which keep themselves across scenes and destroy their
    /// duplicates; built in every scene so that a game started at any scene has them.
    /// </summary>
    static void Services()
    {
        // The AudioManager object has two child AudioSources, named Music and FX.
        GameObject audio = Obj("AudioManager", null);
        Add<AudioSource>("Music", audio.transform);
        Add<AudioSource>("FX", audio.transform);
        audio.AddComponent<AudioManager>();
        Add<FutureScheduler>("FutureScheduler", null);
        Add<HTTP>("HTTP", null);
        Add<QuitHandler>("QuitHandler", null);
        // CursorHack keeps every copy, so only one is made.
        if (UnityEngine.Object.FindObjectOfType<CursorHack>() == null)
        {
            var cursor = Add<CursorHack>("CursorHack", null);
            cursor.cursor = new Texture2D("cursor");
            // The cursor texture is 32 by 32.
            cursor.cursorSizeX = cursor.cursorSizeY = 32;
        }
    }

    /// <summary>
    /// MessageBox, InputBox, FileChooser and Notification, sharing one ModalDialog, under the given
    /// parent or a new canvas; returns that parent.
    /// </summary>
    static Transform Dialogs(Transform ui)
    {
        // A null parent means a new root Canvas, which is returned so callers can add more UI to
        // it.
        ui = ui ?? Obj("Canvas", null).transform;
        // One hidden backdrop group holds the ModalDialog, which the message box, input box and
        // file chooser share through their modalDialog fields.
        CanvasGroup backdrop = Group("ModalDialog", ui, false);
        var modal = backdrop.gameObject.AddComponent<ModalDialog>();
        modal.canvasGroup = backdrop;
        modal.defaultIcon = new Sprite("infoIcon");
        modal.errorIcon = new Sprite("errorIcon");

        var box = Add<MessageBox>("MessageBox", ui);
        box.modalDialog = modal;
        box.icon = Add<Image>("Icon", box.transform);
        box.title = Label("Title", box.transform, "");
        box.yes = Button("Yes", box.transform, box.Yes);
        box.no = Button("No", box.transform, box.No);
        box.cancel = Button("Cancel", box.transform, box.Cancel);

        var input = Add<InputBox>("InputBox", ui);
        input.modalDialog = modal;
        input.icon = Add<Image>("Icon", input.transform);
        input.title = Label("Title", input.transform, "");
        input.input = Add<InputField>("Input", input.transform);
        input.accept = Button("Accept", input.transform, input.Accept);
        input.cancel = Button("Cancel", input.transform, input.Cancel);

        var chooser = Add<FileChooser>("FileChooser", ui);
        chooser.modalDialog = modal;
        chooser.list = List("Files", chooser.transform, true).GetComponent<SelectableList>();
        Button("Accept", chooser.transform, chooser.Accept);
        Button("Cancel", chooser.transform, chooser.Cancel);
        Button("Delete", chooser.transform, chooser.Delete);

        var notification = Add<Notification>("Notification", ui);
        // The notification gets its own hidden CanvasGroup rather than the shared modal.
        notification.canvasGroup = Hide(notification.gameObject.AddComponent<CanvasGroup>());
        notification.text = Label("Text", notification.transform, "");
        return ui;
    }

    /// <summary>
    /// A ScrollableList whose items are an Image with a child Text; a selectable list's items also
    /// hold a Toggle, and the list a SelectableList.
    /// </summary>
    static ScrollableList List(string name, Transform parent, bool selectable)
    {
        var list = Add<ScrollableList>(name, parent);
        list.content = Obj("Content", list.transform).transform;
        // The prefab's name is the list's name plus "Item", such as "UsersItem". Its Text child
        // named "Text" and, for selectable lists, its Toggle named "Selected" are siblings, which
        // is what the pick command relies on.
        list.itemPrefab = EngineHost.Prefab(name + "Item");
        list.itemPrefab.AddComponent<Image>();
        Label("Text", list.itemPrefab.transform, "");
        if (selectable)
        {
            Add<Toggle>("Selected", list.itemPrefab.transform);
            list.gameObject.AddComponent<SelectableList>().list = list;
        }
        return list;
    }

    static BoardView Board()
    {
        // A single Tile prefab with a sprite, a highlighter and a TileView; tilePrefab holds the
        // TileView component, not the GameObject.
        GameObject tile = EngineHost.Prefab("Tile");
        tile.AddComponent<SpriteRenderer>().sprite = new Sprite("tile");
        tile.AddComponent<Highlighter>().highlightMaterial = new Material("highlight");
        var board = Add<BoardView>("Board", null);
        board.tilePrefab = tile.AddComponent<TileView>();
        return board;
    }

    static ColorCorrectionCurves MainCamera()
    {
        var camera = Add<Camera>("Main Camera", null);
        // The camera and the bounds below share the centre (4.5, 4.5); zoom runs from 2 to 7 at
        // speed 5.
        camera.transform.position = new Vector3(4.5f, 4.5f, -10);
        camera.gameObject.AddComponent<CameraMovement>().speed = new Vector2(5, 5);
        var zoom = camera.gameObject.AddComponent<Zoom>();
        zoom.speed = 5;
        zoom.min = 2;
        zoom.max = 7;
        // A size of 26 by 15 gives half-extents of 13 and 7.5, so x ranges from -8.5 to 17.5 and y
        // from -3 to 12.
        camera.gameObject.AddComponent<KeepInsideBounds>().bounds = new Bounds(new Vector3(4.5f, 4.5f, 0), new Vector3(26, 15, 0));
        return camera.gameObject.AddComponent<ColorCorrectionCurves>();
    }

    static void Diamond(Diamond diamond)
    {
        // Two prefabs, a rotating diamond and a pulsing light beam, each with a named placeholder
        // sprite.
        diamond.diamondProto = EngineHost.Prefab("Diamond");
        diamond.diamondProto.AddComponent<SpriteRenderer>().sprite = new Sprite("diamond");
        diamond.diamondProto.AddComponent<ConstantRotation>().speed = 2;
        diamond.lightbeamProto = EngineHost.Prefab("Lightbeam");
        diamond.lightbeamProto.AddComponent<SpriteRenderer>().sprite = new Sprite("lightbeam");
        diamond.lightbeamProto.AddComponent<Pulse>().speed = 0.02f;
    }

    static void SoldierViews(SoldierViewCreator creator)
    {
        // Each public SoldierView field on the creator gets a prefab named after the field, with a
        // sprite of the same name and a shared select sound.
        Fill(creator, name => {
            GameObject prefab = EngineHost.Prefab(name);
            prefab.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
            var view = prefab.AddComponent<SoldierView>();
            view.selectSound = new AudioClip("select");
            return view;
        });
    }

    /// <summary>
    /// Under a CanvasGroup of its own, which the options menu's hints toggle fades.
    /// </summary>
    static SoldierInfo SoldierInfo(Transform ui)
    {
        // The Hints group is created shown.
        var info = Add<SoldierInfo>("SoldierInfo", Group("Hints", ui, true).transform);
        info.pic = Add<Image>("Picture", info.transform);
        info.symbol = Obj("Symbol", info.transform);
        Label("Text", info.symbol.transform, "");
        info.description = Label("Description", info.transform, "");
        // Each public Sprite field gets a sprite named after the field.
        Fill(info, name => new Sprite(name));
        info.attackingMap = FightMap("AttackingMap", info.transform, true);
        info.defendingMap = FightMap("DefendingMap", info.transform, false);
        return info;
    }

    static FightMap FightMap(string name, Transform parent, bool attacking)
    {
        var map = Add<FightMap>(name, parent);
        map.attacking = attacking;
        map.winColor = Color.green;
        map.loseColor = Color.red;
        map.disableColor = Color.gray;
        // Each public Image field on the map gets a child Image named after the field.
        Fill(map, soldier => Add<Image>(soldier, map.transform));
        return map;
    }

    /// <summary>
    /// Under a CanvasGroup of its own, which the options menu's minimap toggle fades. Its tiles are
    /// copies of an asset: an Image with an EventTrigger, a first child with the unit's Image and a
    /// Text for the unit's symbol.
    /// </summary>
    static Minimap Minimap(Transform ui, bool markInvalidTiles)
    {
        // The MinimapPanel group is created shown; even and odd tiles get two greys.
        var map = Add<Minimap>("Minimap", Group("MinimapPanel", ui, true).transform);
        map.evenTileColor = new Color(0.8f, 0.8f, 0.8f);
        map.oddTileColor = new Color(0.6f, 0.6f, 0.6f);
        map.selectedTileColor = Color.yellow;
        map.highlightedTileColor = Color.cyan;
        map.markInvalidTiles = markInvalidTiles;
        map.tileProto = EngineHost.Prefab("MinimapTile");
        map.tileProto.AddComponent<Image>();
        map.tileProto.AddComponent<EventTrigger>();
        Add<Image>("Unit", map.tileProto.transform);
        Label("Symbol", map.tileProto.transform, "");
        return map;
    }

    static OptionsMenu OptionsMenu(Transform ui)
    {
        CanvasGroup group = Group("OptionsMenu", ui, false);
        var menu = group.gameObject.AddComponent<OptionsMenu>();
        menu.canvasGroup = group;
        // Back gets no click handler here.
        menu.backButton = Button("Back", group.transform, null);
        menu.showMinimapToggle = PlayerPrefsToggle("ShowMinimap", group.transform);
        menu.showHintsToggle = PlayerPrefsToggle("ShowHints", group.transform);
        Button("Resume", group.transform, menu.Hide);
        Button("Options", ui, menu.Show);
        return menu;
    }

    static Toggle PlayerPrefsToggle(string pref, Transform parent)
    {
        // The toggle starts on. Its PlayerPrefsToggle uses the same name as the pref key, with a
        // default of true.
        Toggle toggle = Toggle(pref, parent, true, null);
        var prefsToggle = toggle.gameObject.AddComponent<PlayerPrefsToggle>();
        prefsToggle.pref = pref;
        prefsToggle.defaultValue = true;
        return toggle;
    }

    static InstructionsManual InstructionsManual(Transform ui)
    {
        CanvasGroup group = Group("InstructionsManual", ui, false);
        var manual = group.gameObject.AddComponent<InstructionsManual>();
        manual.canvasGroup = group;
        // Four pages, each a Text named Page1 to Page4, because Select's index starts at 0. They
        // are stored as GameObjects.
        manual.pages = new[] {
            "Place your sixteen soldiers on the first three rows, then press Ready.",
            "On your turn move one soldier one square, or attack the enemy soldier there. Bombs and the orb never move.",
            "The higher rank wins an attack. A bomb destroys its attacker unless it is a defuser; the wizard beats soldier 9 when it attacks.",
            "Attack the enemy orb to win the game." }
            .Select((text, i) => Label("Page" + (i + 1), group.transform, text).gameObject).ToArray();
        manual.currentPageText = Label("PageCounter", group.transform, "");
        manual.first = Button("First", group.transform, manual.First);
        manual.previous = Button("Previous", group.transform, manual.Previous);
        manual.next = Button("Next", group.transform, manual.Next);
        manual.last = Button("Last", group.transform, manual.Last);
        Button("Close", group.transform, manual.Close);
        return manual;
    }

    // ---- small helpers ----

    static GameObject Obj(string name, Transform parent)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root.
        if (parent != null)
            go.transform.SetParent(parent);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static Text Label(string name, Transform parent, string text)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button named after what it does, with a child Text showing that name.
    /// </summary>
    static Button Button(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        // The child Text named "Text" shows the button's name, so Program's Label adds nothing for
        // it unless the text is later changed. A null onClick leaves the button with no listener.
        Label("Text", button.transform, name);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle Toggle(string name, Transform parent, bool isOn, UnityAction<bool> onValueChanged)
    {
        var toggle = Add<Toggle>(name, parent);
        // A toggle's label child is named "Label". isOn is set before the listener is added, so
        // the listener is not called for the initial value.
        Label("Label", toggle.transform, name);
        toggle.isOn = isOn;
        if (onValueChanged != null)
            toggle.onValueChanged.AddListener(onValueChanged);
        return toggle;
    }

    static CanvasGroup Group(string name, Transform parent, bool shown)
    {
        var group = Add<CanvasGroup>(name, parent);
        // A shown group keeps the defaults that Add gave it.
        return shown ? group : Hide(group);
    }

    static CanvasGroup Hide(CanvasGroup group)
    {
        // Alpha 0 fails Program's Visible check, non-interactable fails its Blocked check, and
        // raycasts pass through.
        group.alpha = 0;
        group.interactable = group.blocksRaycasts = false;
        return group;
    }

    static void On(EventTrigger trigger, EventTriggerType type, UnityAction action)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        // Wraps the parameterless action, and the event data is discarded.
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Sets every public field of type T on the target to make(the field's name).
    /// </summary>
    static void Fill<T>(object target, Func<string, T> make)
    {
        // GetFields without flags returns public fields only, and the type must match exactly, so
        // fields of a subclass or base type are skipped.
        foreach (var field in target.GetType().GetFields().Where(f => f.FieldType == typeof(T)))
            field.SetValue(target, make(field.Name));
    }

    static void Sounds(object target)
    {
        // Each public AudioClip field gets a clip named after the field.
        Fill(target, name => new AudioClip(name));
    }
}
