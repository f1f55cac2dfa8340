/*
 * Plays the offline scenes through Play: Start loads a scene in fresh data folders, Do runs
 * commands with fade time around them, and the checks read the screen text, the Printed log and
 * scene objects. Line, Tile, Board and LoadSetupBoard are small helpers for those checks. Most
 * tests end with NoErrors, which fails on any logged "Error:" line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CYLERIX;
using NLTExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs that run without the server, played through the example's scenes and commands.
/// </summary>
public class SceneTests
{
    /// <summary>
    /// Splitting on this gives the separate lines of Program.ScreenText.
    /// </summary>
    static readonly string NL = Environment.NewLine;

    // A whole line of the screen (Play.Shows matches parts of lines).
    static bool Line(string line)
    {
        // Array Contains compares whole lines, so "text: 0" does not match "text: 99".
        return Program.ScreenText().Split(NL).Contains(line);
    }

    static void NoErrors()
    {
        Assert.False(Play.Logged("Error:"));
    }

    static TileView Tile(int column, int row)
    {
        // First throws if the scene has no tile at that column and row.
        return EngineHost.SceneObjects.Select(go => go.GetComponent<TileView>())
            .First(t => t != null && t.column == column && t.row == row);
    }

    // Board.Print of rows 9 down to 0 when only rows 2 and 0 are given (row 1 empty).
    static string Board(string row2, string row0)
    {
        // Seven empty rows for rows 9 to 3, then row 2, an empty row 1 and row 0: ten lines, each
        // ending in NL.
        return string.Concat(Enumerable.Repeat("----------" + NL, 7)) + row2 + NL + "----------" + NL + row0 + NL;
    }

    // A game built as TestingBoardScene builds its own, for SetupBoardScene without the server.
    static void LoadSetupBoard()
    {
        SetupBoardScene.Load(ModelTests.NewGame());
        // Opens the options panel, so its toggles appear in the screen text.
        Play.Do("click Options");
    }

    [Fact]
    public void TitlePlaysTheIntroSongAndAKeyAfterOneSecondStarts()
    {
        Play.Start("TitleScreenScene");
        Assert.True(Play.Logged("[sound] Music plays introSong (loop)"));
        // A key pressed at once is ignored. After the sixty frames that follow, the same key moves
        // on to StartScene.
        Play.Do("key Space");
        Assert.True(Play.Shows("scene: TitleScreenScene"));
        Play.Frames(60);
        Play.Do("key Space");
        Assert.True(Play.Shows("scene: StartScene"));
        Assert.True(Play.Shows("text: Enter your name:"));
        NoErrors();
    }

    [Fact]
    public void TestingBoardScenePrintsTheFormationAndSwapsTwoSoldiersByTwoClicks()
    {
        Play.Start("TestingBoardScene");
        Play.Frames(2);
        // Two frames after start, the scene has logged its formation.
        Assert.True(Play.Logged(Board("DD-2456789", "BBB-H-T-WO")));
        Play.Do("tile 4 0", "tile 4 2");
        // The soldiers at columns 4 of rows 0 and 2 have swapped places.
        Assert.True(Play.Logged(Board("DD-2H56789", "BBB-4-T-WO")));
        Assert.IsType<Hawk>(Tile(4, 2).Soldier);
        Assert.Equal(4, ((GenericSoldier)Tile(4, 0).Soldier).Rank);
        // The soldier view moves with the soldier to its new tile.
        Assert.Equal(new Vector3(4, 2, -0.1f), Tile(4, 2).SoldierView.transform.position);
        NoErrors();
    }

    [Fact]
    public void LanguageChangesTextsAtOnceAndIsRestoredAtTheNextStart()
    {
        Play.Start("TitleScreenScene");
        Play.Do("click Language");
        Assert.True(Play.Shows("toggle English: on"));
        Play.Do("toggle Spanish on");
        Assert.True(Play.Shows("button Cancel (Cancelar)"));
        Assert.True(Play.Shows("toggle English: off"));

        // The next start: a new translation service reads the saved language.
        typeof(NLT).GetField("defaultInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EngineHost.Reset();
        EngineHost.Start("TitleScreenScene");
        // The new instance reads back Spanish, chosen before the restart.
        Assert.Equal("es", NLT.Default.CurrentLanguage);
        Play.Do("click Language");
        Assert.True(Play.Shows("toggle Spanish: on"));
        Assert.True(Play.Shows("button Cancel (Cancelar)"));
        Play.Do("toggle English on");
        // Back in English, the button has no bracketed translation.
        Assert.True(Play.Shows("button Cancel" + NL));
        NoErrors();
    }

    [Fact]
    public void CreditsShowTheProductOpenTheWebsiteAndHide()
    {
        Play.Start("TitleScreenScene");
        Assert.False(Play.Shows("button Website"));
        Play.Do("click Credits");
        // Line matches a whole line, so the product name must be the entire text.
        Assert.True(Line("text: " + Application.productName));
        Play.Do("click Website", "click WandCursor", "click DefaultCursor");
        Assert.True(Play.Logged("[url] https://example.com/credits"));
        Play.Do("click Close");
        Assert.False(Play.Shows("button Website"));
        // Closing fades the dialog's canvas group out to zero.
        Assert.Equal(0, Play.Find<CreditsDialog>().GetComponent<CanvasGroup>().alpha);
        NoErrors();
    }

    [Fact]
    public void MusicPlaysStopsAndFadesOutRestoringTheVolumeAndFxPlaysOnce()
    {
        Play.Start("TestingAudioManager");
        Play.Do("click PlayMusic1", "click StopMusic", "click PlayMusic2", "click PlayFX1");
        // Play plays a clip once; the title's PlayLoop repeats its song.
        Assert.Contains("[sound] Music plays music1", Play.Printed);
        Assert.True(Play.Logged("[sound] Music stops music1"));
        Assert.Contains("[sound] Music plays music2", Play.Printed);
        Assert.True(Play.Logged("[sound] FX plays fx1 once"));
        AudioManager.Player music = AudioManager.Current.Music;
        Play.Do("click FadeOutMusic");
        // One Do's worth of frames into the fade, the music still plays at a lowered volume.
        Assert.True(music.IsPlaying);
        Assert.InRange(music.Volume, 0.5f, 0.95f);
        Play.Frames(100);
        Assert.True(Play.Logged("[sound] Music stops music2"));
        Assert.False(music.IsPlaying);
        // After the fade stops the music, the volume is back at 1.
        Assert.Equal(1, music.Volume);
        NoErrors();
    }

    [Fact]
    public void CameraPansByKeysAndEdgesZoomsWithinLimitsAndStaysInsideItsBounds()
    {
        Play.Start("TestingBoardScene");
        Play.Do("mouse 640 360");
        Camera camera = Camera.main;
        Vector3 start = camera.transform.position;

        // Not while an input field has focus.
        var field = new GameObject("Field").AddComponent<InputField>();
        // While the field has focus, held keys neither pan nor zoom.
        Play.Do("click Field", "hold RightArrow", "hold Plus");
        Assert.Equal(start, camera.transform.position);
        Assert.Equal(5, camera.orthographicSize);
        UnityEngine.Object.Destroy(field.gameObject);
        // With the field gone, the same held keys pan right and zoom in to the limit of 2.
        Play.Frames(60);
        Assert.True(camera.transform.position.x > start.x + 4);
        Assert.Equal(start.y, camera.transform.position.y);
        Assert.Equal(2, camera.orthographicSize);

        Play.Do("release RightArrow", "release Plus");
        float x = camera.transform.position.x;
        // Moving the mouse to the right edge and back pans further right.
        Play.Do("mouse 1279 360", "mouse 640 360");
        Assert.True(camera.transform.position.x > x + 0.9f);

        // Scrolling in beyond the limit keeps the size at 2.
        Play.Do("scroll 5");
        Assert.Equal(2, camera.orthographicSize);
        Play.Do("scroll -1");
        Assert.InRange(camera.orthographicSize, 2.1f, 2.2f);
        Play.Do("hold Minus");
        Play.Frames(60);
        // Holding Minus zooms out to the upper limit of 7.
        Assert.Equal(7, camera.orthographicSize);

        // At 7 the view is 24.9 wide, so its right edge is pulled back to the bounds' 17.5.
        Play.Do("release Minus", "hold RightArrow");
        Assert.Equal(17.5f, camera.ViewportToWorldPoint(Vector3.one).x, 3);
        NoErrors();
    }

    [Fact]
    public void DiamondMarksTheHoveredTileWhichIsHighlightedAndRestored()
    {
        Play.Start("TestingBoardScene");
        // Hovering hides a cursor that was visible.
        Cursor.visible = true;
        Play.Do("hover 3 1");
        SpriteRenderer tile = Tile(3, 1).GetComponent<SpriteRenderer>();
        Assert.Equal("highlight", tile.material.name);
        var diamond = Play.Find<ConstantRotation>().transform;
        Assert.Equal(new Vector3(3, 1, -1.9f), diamond.position);
        SpriteRenderer beam = Play.Find<Pulse>().GetComponent<SpriteRenderer>();
        Assert.True(beam.enabled);
        float angle = diamond.eulerAngles.z, alpha = beam.color.a;
        Play.Frames(5);
        // Five frames turn the diamond 10 degrees and raise the beam's alpha by 0.1, that is 2
        // degrees and 0.02 per frame.
        Assert.Equal(angle + 10, diamond.eulerAngles.z, 3);
        Assert.Equal(alpha + 0.1f, beam.color.a, 3);
        Assert.False(Cursor.visible);

        Play.Do("hover 5 1");
        // Moving to another tile takes the highlight off the old one.
        Assert.Null(tile.material);
        Assert.Equal(new Vector3(5, 1, -1.9f), diamond.position);

        // A soldier clicked twice is selected, then let go: the diamond hides.
        Play.Do("tile 4 0", "tile 4 0");
        // Selecting and then letting go removes the diamond object altogether.
        Assert.Null(Play.Find<ConstantRotation>());
        Assert.False(beam.enabled);
        NoErrors();
    }

    [Fact]
    public void PlayerPrefsTogglesAreKeptAcrossScenesUntilClearPlayerPrefs()
    {
        Play.Start("ClearPlayerPrefs");
        LoadSetupBoard();
        Assert.True(Play.Shows("toggle ShowHints: on"));
        Play.Do("toggle ShowHints off");
        // The toggle is stored in PlayerPrefs straight away.
        Assert.Equal(0, PlayerPrefs.GetInt("ShowHints"));
        LoadSetupBoard();
        Assert.True(Play.Shows("toggle ShowHints: off"));
        Assert.True(Play.Shows("toggle ShowMinimap: on"));

        // The ClearPlayerPrefs scene deletes the stored key, so the toggle is back to its default
        // of on.
        SceneManager.LoadScene("ClearPlayerPrefs");
        Play.Frames(2);
        Assert.False(PlayerPrefs.HasKey("ShowHints"));
        LoadSetupBoard();
        Assert.True(Play.Shows("toggle ShowHints: on"));
        NoErrors();
    }

    [Fact]
    public void CountdownSceneFreezesWithTimeAndItsEndChangesTheCameraColour()
    {
        Play.Start("TestingCountdownTimer");
        Color colour = Camera.main.backgroundColor;
        Play.Frames(60);
        Assert.True(Play.Shows("text: 00:08"));
        Play.Do("click PauseTime");
        // Five seconds of frames while paused leave the display unchanged.
        Play.Frames(5 * 60);
        Assert.True(Play.Shows("text: 00:08"));
        Play.Do("click ResumeTime");
        Play.Frames(7 * 60);
        Assert.True(Play.Shows("text: 00:01"));
        // With one second left, the colour has not changed yet.
        Assert.Equal(colour, Camera.main.backgroundColor);
        Play.Frames(2 * 60);
        Assert.True(Play.Shows("text: 00:00"));
        Assert.NotEqual(colour, Camera.main.backgroundColor);
        NoErrors();
    }

    [Fact]
    public void MessageBoxesAnswerByKeysAndButtonsAndTakeTurns()
    {
        // Inform, then Confirm once it is closed, then Inform of the answer.
        Play.Start("TestingModalDialogs");
        // Lets the first box fade in before its text is read.
        Play.Frames(12);
        Assert.True(Line("text: Prueba"));
        Assert.True(Play.Shows("button Yes (Ok)"));
        Assert.False(Play.Shows("Prueba?"));
        Play.Do("key Return");
        Assert.True(Line("text: Prueba?"));
        Assert.True(Play.Shows("button No"));
        Assert.False(Play.Shows("button Cancel"));
        Play.Do("key Escape");
        // Escape answers the Confirm with false, and the scene then shows that answer.
        Assert.True(Line("text: False"));

        // Starts as false, so a null after Escape shows the callback ran.
        bool? answer = false;
        MessageBox.ConfirmOrCancel("Save?", v => answer = v);
        Play.Do("key Return");
        Assert.True(Play.Shows("button Cancel"));
        Play.Do("key Escape");
        Assert.Null(answer);
        MessageBox.ConfirmOrCancel("Save?", v => answer = v);
        Play.Do("key Return");
        Assert.True(answer);
        MessageBox.ConfirmOrCancel("Save?", v => answer = v);
        Play.Do("click No");
        Assert.False(answer);
        Assert.False(Play.Shows("Save?"));

        Notification.Show("Saved", 2);
        Assert.True(Line("text: Saved"));
        // Two seconds of frames plus five, after which the notification is gone.
        Play.Frames(2 * 60 + 5);
        Assert.False(Play.Shows("Saved"));
        NoErrors();

        // InputBox: Escape answers null, and StartScene goes back to the title.
        Play.Start("StartScene");
        Play.Frames(12);
        Assert.True(Play.Shows("text: Enter your name:"));
        // With the InputBox open, Escape answers null, and StartScene goes back to the title.
        Play.Do("key Escape");
        Assert.True(Play.Shows("scene: TitleScreenScene"));
        NoErrors();
    }

    [Fact]
    public void FileChooserListsPresetsAnswersTheChosenOneAndDeletesOnlyAfterYes()
    {
        Play.Start("TestingFileSystem");
        string dir = Application.persistentDataPath + "/presets";
        foreach (string name in new[] { "a.preset", "b.preset", "notes.txt" })
            File.WriteAllText(dir + "/" + name, "");
        Play.Do("click OpenDialog");
        Assert.True(Line("text: a.preset"));
        Assert.True(Line("text: b.preset"));
        // Only .preset files are listed.
        Assert.False(Play.Shows("notes.txt"));
        Play.Do("pick a.preset", "click Accept");
        // The chooser answers the chosen file's full path.
        Assert.True(Line("text: " + new FileInfo(dir + "/a.preset").FullName));
        Play.Do("key Return", "click OpenDialog", "click Cancel");
        Assert.True(Line("text: User chose 'Cancel'"));

        // The question waits until the chooser has closed.
        Play.Do("key Return", "click OpenDialog", "pick b.preset", "click Delete");
        Assert.False(Play.Shows("Are you sure"));
        // The delete question appears only after the chooser is closed and the result message is
        // dismissed.
        Play.Do("click Cancel", "key Return");
        Assert.True(Line("text: Are you sure you want to delete b.preset"));
        Play.Do("click No");
        // No keeps the file.
        Assert.True(File.Exists(dir + "/b.preset"));
        Play.Do("click OpenDialog", "pick b.preset", "click Delete", "click Cancel", "key Return", "click Yes");
        Assert.False(File.Exists(dir + "/b.preset"));
        // Deleting b.preset leaves a.preset in place.
        Assert.True(File.Exists(dir + "/a.preset"));
        NoErrors();
    }

    [Fact]
    public void SelectableListAddsRemovesThePickedItemAndClears()
    {
        Play.Start("TestingSelectableList");
        Assert.True(Line("text: Johann Sebastian Bach"));
        Assert.True(Line("text: María Elena Soto Vidal"));
        Play.Do("click Add");
        // Add fills in the numbers 0 to 99.
        Assert.True(Line("text: 0"));
        Assert.True(Line("text: 99"));
        Assert.False(Line("text: 100"));
        Play.Do("pick Carlos Alberto Ruiz", "click Remove");
        Assert.False(Line("text: Carlos Alberto Ruiz"));
        Assert.True(Line("text: Johann Sebastian Bach"));
        var list = Play.Find<SelectableList>();
        // Removing the picked item also clears the selection.
        Assert.Null(list.SelectedItem);
        list.SelectedItem = "Johann Sebastian Bach";
        // Setting SelectedItem in code turns on that item's toggle.
        Assert.True(list.list.ButtonFor("Johann Sebastian Bach").GetComponentInChildren<Toggle>().isOn);
        Play.Do("click Clear", "click Remove");
        // After Clear the screen shows only the buttons, and Remove with nothing picked does
        // nothing.
        Assert.Equal(new[] { "scene: TestingSelectableList", "button Add", "button Remove", "button Clear", "" },
            Program.ScreenText().Split(NL));
        NoErrors();
    }

    [Fact]
    public void TestingScenesDoWhatTheirScriptsSay()
    {
        Play.Start("TestingCultureInfoScene");
        Assert.Contains(CultureInfo.CurrentCulture.LCID.ToString(), Play.Printed);
        // One printed line must parse as a date within a minute of now.
        Assert.Contains(Play.Printed, line => DateTime.TryParse(line, out DateTime date) && (DateTime.UtcNow - date).Duration().TotalMinutes < 1);
        NoErrors();

        Play.Start("TestingNLT");
        Assert.True(Line("text: El desafío ha sido cancelado por TU VIEJA"));
        Play.Do("click English");
        Assert.True(Line("text: The challenge has been canceled by TU VIEJA"));
        // With Italian chosen, the button shows its English text.
        Play.Do("click Italian", "click Button3");
        Assert.True(Play.Shows("button Button3 (Cancel)"));
        Play.Do("click Spanish");
        Assert.True(Play.Shows("button Button3 (Cancelar)"));
        Assert.True(Line("text: El desafío ha sido cancelado por TU VIEJA"));
        NoErrors();

        Play.Start("TestingResourcesLoad");
        // The scene shows the data path and host.txt's contents, separated by literal \n.
        Assert.True(Play.Shows("text: \\n" + Application.dataPath + "\\n" + File.ReadAllText(Application.dataPath + "/host.txt")));
        NoErrors();

        Play.Start("TestingSystemInfo");
        foreach (string value in new[] { SystemInfo.deviceModel, SystemInfo.deviceName, "Desktop", SystemInfo.deviceUniqueIdentifier })
            Assert.Contains(value, Play.Printed);
        NoErrors();
    }
}
