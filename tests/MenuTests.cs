/*
 * Drives the main menu through Play's commands, each test from a new start, and checks scenes,
 * canvases, kept settings and store or quit requests. The static helpers read game state back.
 * Count finds live objects of a type. Home pauses a game and returns to the menu. Grid, Cell and
 * Fill reach the square board's background and tile matrices through the shared game controller.
 * Play.Start(keepData: true) stands for a relaunch with the same saved data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Counts live objects of type T; the services test expects 1 for each, which shows that no
    /// copies were added.
    /// </summary>
    static int Count<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().Length; }
    static Color Rgb(string hex) { return Utilities.hexToColor(hex); }
    /// <summary>
    /// Pauses the named controller's game and goes back home; returns the show text of the screen
    /// reached.
    /// </summary>
    static string Home(string game) { return Play.Run("tap " + game + ".PauseGame", "tap CanvasPause.BackToHome", "show"); }
    static Board Grid() { return GameController.sharedGameController.board.GetComponent<Board>(); }
    static GameObject Cell(int i, int j) { return Grid().matrix[i, j]; }
    /// <summary>
    /// matrixFill holds placed tiles, null where a cell is empty; matrix holds the background cell
    /// at the same column i and row j.
    /// </summary>
    static GameObject Fill(int i, int j) { return Grid().matrixFill[i, j]; }

    [Fact]
    public void MainMenuStartsAtItsCanvas()
    {
        Play.Start();
        string screen = Play.Run("show");
        Assert.Contains("scene MainMenu", screen);
        Assert.Contains("canvas CanvasMainMenu", screen);
        Assert.Null(GameObject.Find("background"));
    }

    [Fact]
    public void RateOpensStorePage()
    {
        Play.Start();
        Play.Run("tap CanvasMainMenu.ButtonRate");
        // The last opened URL must be the store link built from the app identifier.
        Assert.Equal("market://details?id=" + Application.identifier, Application.openedURLs.Last());
    }

    [Fact]
    public void MenuToGamesAndBackKeepsServicesOnce()
    {
        Play.Start();
        Play.Run("tap CanvasMainMenu.ButtonPlay1010WithSize 8", "tap CanvasNewGame.ButtonClassic");
        Assert.Contains("scene Game1010", Play.Run("show"));
        Assert.Contains("scene MainMenu", Home("GameController"));
        Play.Run("tap CanvasMainMenu.ButtonPlayHex", "tap CanvasNewGame.ButtonClassic");
        Assert.Contains("scene GameHex", Play.Run("show"));
        Assert.Contains("canvas CanvasMainMenu", Home("GameControllerHex"));
        // Both shared controllers convert to false, so returning home from each game leaves
        // neither behind.
        Assert.False(GameController.sharedGameController || GameControllerHex.sharedGameController);
        // After two round trips, each of the six menu services must still exist exactly once.
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { Count<GlobalServices>(), Count<Purchaser>(), Count<AudioManager>(),
            Count<GoogleMobileAdsDemoScript>(), Count<CanvasDebug>(), Count<CanvasMainMenu>() });
    }

    [Fact]
    public void SkinIsChosenKeptAndCycledInGame()
    {
        Play.Start();
        Play.Run("tap CanvasMainMenu.ButtonSettings");
        Button[] buttons = UnityEngine.Object.FindObjectsOfType<CanvasSelectSkin>()[0].buttons;
        // Each skin button shows its skin's colour in its second child Image; slot 1 matches
        // shapeColors[1].
        Assert.Equal(BlockRandomData.getSharedInstance().shapeColors[1], buttons[1].GetComponentsInChildren<Image>()[1].color);
        // Selecting skin 2 marks its button at RGB 100 and leaves the others, such as 0, at 160.
        Play.Run("tap CanvasSelectSkin.ButtonSelect 2");
        Assert.Equal(Utilities.getColorFromRGB(100, 100, 100), buttons[2].GetComponent<Image>().color);
        Assert.Equal(Utilities.getColorFromRGB(160, 160, 160), buttons[0].GetComponent<Image>().color);
        Play.Run("tap CanvasSelectSkin.ButtonBack");
        Assert.Equal(0, Count<CanvasSelectSkin>());
        Play.Start(keepData: true);
        // The drag puts a tile on the board so a filled cell exists to check; one tap moves the
        // kept skin 2 on to 3.
        Play.Run("tap CanvasMainMenu.ButtonPlay1010WithSize 8", "tap CanvasNewGame.ButtonClassic", "drag 0 0 0", "tap GameController.ChangeToNextSkin");
        Assert.Equal(3, GameData.GetSharedGamedata().currentSkinIndex);
        // Cell (7,7) is a background cell; skin 3 draws it with the wood background sprite at
        // white tint.
        SpriteRenderer bgr = Cell(7, 7).GetComponent<SpriteRenderer>();
        Assert.Equal("tile_wood_bgr", bgr.sprite.name);
        Assert.Equal(Color.white, bgr.color);
        // First(t => t) skips empty cells, since null converts to false; placed tiles and the
        // block in slot 1 take the wood sprite as well.
        Assert.Equal("tile_wood", Grid().matrixFill.Cast<GameObject>().First(t => t).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("tile_wood", ((GameObject)GameController.sharedGameController.blockList.GetComponent<BlockList>().listBlocks[1])
            .GetComponentsInChildren<SpriteRenderer>()[0].sprite.name);
        // The next skin switches the same renderer to tile_flat tinted #444444.
        Play.Run("tap GameController.ChangeToNextSkin");
        Assert.Equal("tile_flat", bgr.sprite.name);
        Assert.Equal(Rgb("#444444"), bgr.color);
    }

    [Fact]
    public void DayModeIsKeptAndColoursTheGame()
    {
        Play.Start();
        Play.Run("tap CanvasMainMenu.ButtonToogleDayNight");
        Assert.Equal(Rgb("#F2F2F2"), Camera.main.backgroundColor);
        Play.Start(keepData: true);
        Assert.Equal(Rgb("#F2F2F2"), Camera.main.backgroundColor);
        // Nine colour-0 tiles; dropping block 0, of colour 0, at column 6, row 6 makes the tenth,
        // a group that gets dots.
        Play.SaveSquareGame("DoubleCross", 0, new[] { "000000.", "000....", ".......", ".......", ".......", ".......", "......." }, "0", "1", "1");
        Play.Run("tap CanvasMainMenu.ButtonPlayDoubleCross", "drag 0 6 6");
        Assert.Equal(Rgb("#DADADA"), Cell(5, 5).GetComponent<SpriteRenderer>().color);
        // The last SpriteRenderer under the tile is its dot, drawn white in day mode.
        SpriteRenderer dot = Fill(0, 0).GetComponentsInChildren<SpriteRenderer>().Last();
        Assert.Equal(Color.white, dot.color);
        Home("GameController");
        Play.Run("tap CanvasMainMenu.ButtonToogleDayNight");
        Assert.Equal(Rgb("#222222"), Camera.main.backgroundColor);
    }

    [Fact]
    public void TutorialShowsOnceInModesThatHaveOne()
    {
        Play.Start();
        Play.Run("tap CanvasMainMenu.ButtonShowTutorial");
        // The button only sets this pref and stays in the menu.
        Assert.Equal(1, PlayerPrefs.GetInt("ShowTutorial2False"));
        Assert.Contains("scene MainMenu", Play.Run("show"));
        string[] bomb = { "tap CanvasMainMenu.ButtonPlay1010WithSize 8", "tap CanvasNewGame.ButtonBombMode", "show" };
        // The trailing newline keeps CanvasTutorialDoubleCross from matching; bomb mode shows its
        // tutorial the first time.
        Assert.Contains("canvas CanvasTutorial\n", Play.Run(bomb));
        Home("GameController");
        // Later bomb-mode and classic games show no tutorial, while DoubleCross shows its own.
        Assert.DoesNotContain("CanvasTutorial", Play.Run(bomb));
        Home("GameController");
        Assert.DoesNotContain("CanvasTutorial", Play.Run("tap CanvasMainMenu.ButtonPlay1010", "tap CanvasNewGame.ButtonClassic", "show"));
        Home("GameController");
        Assert.Contains("canvas CanvasTutorialDoubleCross", Play.Run("tap CanvasMainMenu.ButtonPlayDoubleCross", "show"));
    }

    [Fact]
    public void BackKeyOpensOneExitDialog()
    {
        Play.Start();
        // Two escape presses still leave a single exit dialog.
        Play.Run("key escape", "key escape");
        Assert.Equal(1, Count<CanvasExitGame>());
        Play.Run("tap CanvasExitGame.ButtonNo");
        Assert.Equal(0, Count<CanvasExitGame>());
        // Yes on a new dialog asks the application to quit.
        Play.Run("key escape", "tap CanvasExitGame.ButtonYes");
        Assert.True(Application.isQuitRequested);
    }

    [Fact]
    public void DebugCanvasLogsUntilClosed()
    {
        Play.Start();
        CanvasDebug.LogMessage("hello");
        // A new message is appended after the earlier log text on the debug canvas.
        Assert.Contains("TextDebug: GetSharedGamedata | needLoadFromCloud true | hello", Play.Run("show"));
        Play.Run("tap CanvasDebug.CloseCanvas");
        CanvasDebug.LogMessage("after");
        // Once the canvas is closed, a later log call does not bring it back.
        Assert.DoesNotContain("canvas CanvasDebug", Play.Run("show"));
    }
}
