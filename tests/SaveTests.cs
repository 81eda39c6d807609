/*
 * Checks what the game keeps between sessions: resumable games per mode and board size, best
 * scores, hats and the ads flag, cloud copies, the older binary save file and the GameData byte
 * format. Tests build states with Play.SaveSquareGame, open them through the menu, and compare
 * screen text after going home or after Play.Start(keepData: true), a relaunch with the same saved
 * data. Lose sets up a board that one move finishes, so game-over handling is reached in a single
 * drag.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class SaveTests
{
    static GameData D => GameData.GetSharedGamedata();
    static GameObject[,] Fill => GameController.sharedGameController.board.GetComponent<Board>().matrixFill;
    /// <summary>
    /// Pads the given top rows to n rows of n cells, '.' for empty; Rows(8, "", "", "", "...2....")
    /// gives three empty rows, the given row, then four empty rows made from the nulls that Concat
    /// adds.
    /// </summary>
    static string[] Rows(int n, params string[] top) => top.Concat(new string[n - top.Length]).Select(r => (r ?? "").PadRight(n, '.')).ToArray();
    /// <summary>
    /// Drops everything before the TextPointsScored line so that screens compare from the score on.
    /// </summary>
    static string Screen() { string s = Play.Run("show"); return s.Substring(s.IndexOf("TextPointsScored")); }
    /// <summary>
    /// Opens the new-game screen at the chosen size, 8 by default, then taps the mode's button.
    /// </summary>
    static void Open(string mode, int size = 8) => Play.Run("tap CanvasMainMenu.ButtonPlay1010WithSize " + size, "tap CanvasNewGame.Button" + mode);
    static void Home(string game) => Play.Run("tap " + game + ".PauseGame", "tap CanvasPause.BackToHome");

    // one move ends the game at 31 points
    static void Lose(string mode)
    {
        string f = "33333333";
        // The tile at (0,0) fills row 0 and column 0, the only lines with a gap there. That gives
        // 1 point for the tile plus 30 for two lines, 31 in all. The two 3x3 blocks then fit
        // nowhere, since apart from row 0 and column 0 only (2,2) is empty.
        Play.SaveSquareGame(mode, 0, new[] { ".3333333", f, "33.33333", f, f, f, f, f }, "0", "000/000/000", "000/000/000");
        Open(mode);
        Play.Run("drag 0 0 0");
    }

    /// <summary>
    /// BindToName writes Assembly-CSharp and the bare type name into the stream; serializing does
    /// not call BindToType.
    /// </summary>
    class OldGameBinder : SerializationBinder
    {
        public override Type BindToType(string a, string t) => null;
        public override void BindToName(Type t, out string a, out string n) { a = "Assembly-CSharp"; n = t.Name; }
    }

    [Fact]
    public void GameResumesInItsOwnModeAndSizeAfterHomeAndRestart()
    {
        Play.Start();
        // 7 points and one colour-2 tile at (3,3); with bombGenerateCount 4 the next placement is
        // the fifth, which adds a bomb at 9.
        Play.SaveSquareGame("BombMode", 7, Rows(8, "", "", "", "...2...."), "0", "0", "0");
        GameProgress1010 p = ProgressData.GetGameProgress1010();
        p.bombGenerateCount = 4;
        ProgressData.SaveGameProgress1010(p);
        Open("BombMode");
        // The second drag counts that bomb down once, so b8 shows.
        Play.Run("drag 0 0 0", "drag 1 5 5");
        string square = Screen();
        Assert.Contains("b8", square);
        Home("GameController");
        Open("BombMode");
        // Going home and reopening the same mode and size resumes the identical screen.
        Assert.Equal(square, Screen());
        Home("GameController");
        Play.Run("tap CanvasMainMenu.ButtonPlayHex", "tap CanvasNewGame.ButtonClassic", "drag 0 0 0");
        string hex = Screen();
        Home("GameControllerHex");
        Play.Start(keepData: true);
        Play.Run("tap CanvasMainMenu.ButtonPlayHex", "tap CanvasNewGame.ButtonBombMode");
        // After the relaunch, hex BombMode starts at 0 points while hex Classic still resumes, so
        // each mode keeps its own game.
        Assert.Contains("TextPointsScored: 0\n", Screen());
        Home("GameControllerHex");
        Play.Run("tap CanvasMainMenu.ButtonPlayHex", "tap CanvasNewGame.ButtonClassic");
        Assert.Equal(hex, Screen());
        Home("GameControllerHex");
        Open("Classic", 10);
        Play.Run("drag 0 0 0");
        string classic = Screen();
        Home("GameController");
        Open("HardMode");
        // HardMode does not pick up the size-10 Classic game and opens with no tiles.
        Assert.Contains("TextPointsScored: 0\n", Screen());
        Assert.All(Fill.Cast<GameObject>(), t => Assert.Null(t));
        Home("GameController");
        Open("Classic", 10);
        Assert.Equal(classic, Screen());
        Play.Run("tap GameController.PauseGame", "tap CanvasPause.RestartGame");
        // Restarting empties Classic's progress, yet the BombMode game opened next still matches
        // its earlier screen.
        Assert.Null(ProgressData.GetGameProgress1010());
        Home("GameController");
        Open("BombMode");
        Assert.Equal(square, Screen());
        Home("GameController");
        Play.SaveSquareGame("DoubleCross", 0, Rows(7, "00000..", "0000..."), "0", "1", "2");
        // Nine colour-0 tiles plus the dropped one make a group of ten, each tile with one dot.
        Play.Run("tap CanvasMainMenu.ButtonPlayDoubleCross", "drag 0 6 6");
        Home("GameController");
        Open("Classic", 10);
        Home("GameController");
        Play.Run("tap CanvasMainMenu.ButtonPlayDoubleCross");
        // With a size-10 game opened in between, resuming DoubleCross still restores all ten dots.
        Assert.Equal(10, Fill.Cast<GameObject>().Count(t => t && t.GetComponent<Tile>().myNumDots == 1));
    }

    [Fact]
    public void ScoresHatsAndAdsKeptAcrossStarts()
    {
        Play.Start();
        Open("Classic");
        // Uses one magic hat; a fresh start holds 3, as the junk-file case shows, so 2 remain.
        Play.Run("drag 0 hat");
        Home("GameController");
        Lose("HardMode");
        Play.Run("tap CanvasGameOver.BackToHome");
        // The next purchase succeeds, so the no-ads button turns ads off.
        Store.PayNextPurchase();
        Play.Run("tap CanvasMainMenu.ButtonNoAds");
        Play.Start(keepData: true);
        Open("HardMode");
        Assert.Equal("31", GameController.sharedGameController.textBestScore.text);
        // The hard best score, hats and ads flag all come back after the relaunch, and the
        // best-score text matches.
        Assert.Equal((31, 2, false), (D.bestScoredHard, D.numMagicHat, D.isAdmobEnable));
    }

    [Fact]
    public void GameOverReportsModeKeyWhenSignedIn()
    {
        Play.Start();
        Social.reportedScores.Clear();
        Lose("HardMode");
        // A finished game leaves no progress to resume.
        Assert.Null(ProgressData.GetGameProgress1010());
        Play.Run("tap CanvasGameOver.BackToHome");
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        // The leaderboard tap writes to the console, so its output is captured here; finally
        // restores the real writer even if the tap throws.
        try { Play.Run("tap CanvasMainMenu.ButtonLeader"); } finally { Console.SetOut(console); }
        // The report names the mode's key with board size 8, and the score 31.
        Assert.Contains("leaderboard_hard_8: 31", printed.ToString());
        Social.localUser.authenticated = false;
        Lose("Classic");
        // While signed out, the second loss adds no report, so only the signed-in one remains.
        Assert.Single(Social.reportedScores);
    }

    [Fact]
    public void CloudKeepsDataAndRestoresOnlyWithoutLocal()
    {
        Play.Start();
        D.numMagicHat = 5;
        D.bestScoredHard = 31;
        GPG_CloudSaveSystem.Instance.SaveToCloud();
        // The cloud copy holds exactly the bytes from ToBytes.
        Assert.Equal(D.ToBytes(), CloudSave.Read());
        PlayerPrefs.DeleteAll();
        Play.Start(keepData: true);
        // With the local prefs cleared, the relaunch loads the cloud copy and writes it back into
        // the prefs, numMagicHat among them.
        Assert.Equal((5, 31, 5), (D.numMagicHat, D.bestScoredHard, PlayerPrefs.GetInt("numMagicHat")));
        Social.localUser.authenticated = false;
        D.numMagicHat = 1;
        GPG_CloudSaveSystem.Instance.SaveToCloud();
        // While signed out, SaveToCloud leaves the cloud copy at 5.
        Assert.Equal(5, new GameData(CloudSave.Read()).numMagicHat);
        Play.Start(keepData: true);
        // Local data exists, so the relaunch keeps 1 rather than the cloud's 5.
        Assert.Equal(1, D.numMagicHat);
    }

    [Fact]
    public void OldSaveFileReadOnlyWithoutPrefs()
    {
        Play.Start();
        string file = Path.Combine(Application.persistentDataPath, "savedGames.gd");
        using (FileStream f = File.Create(file))
        {
            new BinaryFormatter { Binder = new OldGameBinder() }.Serialize(f, new GameData { bestScored = 120, numMagicHat = 6 });
        }
        Play.Start(keepData: true);
        // A fresh data path has no prefs, so the first start reads the old file.
        Assert.Equal((120, 6), (D.bestScored, D.numMagicHat));
        D.numMagicHat = 2;
        SaveLoad.SaveGame();
        Play.Start(keepData: true);
        // Once SaveGame has written prefs, they win over the file, which still holds 6.
        Assert.Equal(2, D.numMagicHat);
        PlayerPrefs.DeleteAll();
        File.WriteAllText(file, "junk");
        Play.Start(keepData: true);
        // With no prefs and an unreadable file, the defaults load: best 0 and 3 hats.
        Assert.Equal((0, 3), (D.bestScored, D.numMagicHat));
    }

    [Fact]
    public void BytesRoundTripAndWrongHeaderLeftUnread()
    {
        Play.Start();
        GameData g = new GameData { bestScoredRotateHex = 7, bestScoredDoubleCross = 8, numMagicHat = 9, isAdmobEnable = false, isMusicOff = true };
        GameData back = new GameData(g.ToBytes());
        Assert.Equal((7, 8, 9, false, true), (back.bestScoredRotateHex, back.bestScoredDoubleCross, back.numMagicHat, back.isAdmobEnable, back.isMusicOff));
        byte[] bad = g.ToBytes();
        // Changing the first byte spoils the header.
        bad[0]++;
        back = new GameData(bad);
        // A wrong header leaves the bytes unread, so the defaults come back: 0, 3 hats and ads on.
        Assert.Equal((0, 3, true), (back.bestScoredRotateHex, back.numMagicHat, back.isAdmobEnable));
    }}
