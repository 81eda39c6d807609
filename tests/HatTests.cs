/*
 * xUnit tests that drive both the square game and the hex game through Play command scripts and
 * check magic-hat behaviour. They cover turning a dragged block into a one-tile block, opening the
 * shop when no hats are left, earning a hat per 1000 points, store answers for hats and ad
 * removal, and the interstitial shown at game over. Helpers pick the hex controller whenever one
 * is live, otherwise the square one, so most tests loop over both games.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HatTests
{
    static GameData D => GameData.GetSharedGamedata();
    /// <summary>
    /// Unity's bool conversion is true only while a hex controller exists.
    /// </summary>
    static bool IsHex => GameControllerHex.sharedGameController;
    static string Hats => (IsHex ? GameControllerHex.sharedGameController.textNumMagicHat : GameController.sharedGameController.textNumMagicHat).text;
    static ArrayList Blocks => IsHex ? GameControllerHex.sharedGameController.blockList.GetComponent<BlockListHex>().listBlocks
        : GameController.sharedGameController.blockList.GetComponent<BlockList>().listBlocks;
    static string[] Games = { "tap CanvasMainMenu.ButtonPlay1010WithSize 8", "tap CanvasMainMenu.ButtonPlayHex" };
    static void Open(string game) => Play.Run(game, "tap CanvasNewGame.ButtonClassic");
    static int Count<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;
    /// <summary>
    /// Takes the line for list slot 1 from the "show" output.
    /// </summary>
    static string Slot1() => Play.Run("show").Split('\n').First(l => l.StartsWith("  1: "));

    /// <summary>
    /// Captures everything written to standard error while the commands run; the original writer is
    /// restored even if a command throws.
    /// </summary>
    static string Log(params string[] commands)
    {
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try { Play.Run(commands); } finally { Console.SetError(error); }
        return log.ToString();
    }

    // shop open with no hats
    static void Shop(string game)
    {
        Play.Start();
        D.numMagicHat = 0;
        Open(game);
        // Dropping block 0 on the hat with zero hats opens the shop.
        Play.Run("drag 0 hat");
    }

    [Fact]
    public void HatMakesOneTileBlockAndIsSaved()
    {
        foreach (string game in Games)
        {
            Play.Start();
            Open(game);
            Play.Run("drag 1 hat");
            string slot = Slot1();
            // The slot must hold a single-digit entry with at most the cell (0,0), which means a
            // one-tile block.
            Assert.Matches(@"^  1: \d( \(0,0\))?$", slot);
            Assert.Equal("2", Hats);
            // Restarts with the data kept and reopens the game, to check that both the block and
            // the hat count were saved.
            Play.Start(keepData: true);
            Open(game);
            Assert.Equal((slot, "2"), (Slot1(), Hats));
        }
    }

    [Fact]
    public void NoHatReturnsBlockAndOpensShop()
    {
        foreach (string game in Games)
        {
            Play.Start();
            D.numMagicHat = 0;
            Open(game);
            Vector3[] spots = Blocks.Cast<GameObject>().Select(b => b.transform.position).ToArray();
            Play.Run("drag 0 hat");
            // The block is back at its list position, so no block moved.
            Assert.Equal(spots, Blocks.Cast<GameObject>().Select(b => b.transform.position));
            Assert.Equal((1, "0", 0), (Count<CanvasBuyMagicHat>(), Hats, D.numMagicHat));
        }
    }

    [Fact]
    public void Each1000PointsFliesOneHatIn()
    {
        Play.Start();
        Play.SaveSquareGame("Classic", 995, new[] { "3333333.", "", "", "", "", "", "", "" }.Select(r => r.PadRight(8, '.')).ToArray(), "0", "0", "0");
        GameProgressHex p = new GameProgressHex { pointsScored = 995, matrix = new TileData[9, 9], colorOrder = new int[ThemeModeController.tileColors.Length],
            blockList = new BlockInfo[] { new BlockOne(), new BlockOne(), new BlockOne() } };
        // The hex board fills row r = 0 from q = -4 to 3, leaving (4,0) for "drag 0 4 0" to
        // complete, which pushes 995 past 1000.
        for (int q = 0; q < 8; q++) p.matrix[q, 4] = new TileData();
        ProgressData.SaveGameProgressHex(p);
        foreach (string game in Games)
        {
            Open(game);
            Play.Run(IsHex ? "drag 0 4 0" : "drag 0 7 0");
            Assert.NotNull(GameObject.Find("PanelNumHatAdd(Clone)"));
            // The label still shows 3 while the data already holds 4, because the text changes
            // only when the animation ends.
            Assert.Equal(("3", 4), (Hats, D.numMagicHat));
            // After 2 s the award animation has ended, the panel is gone, and the label shows 4.
            Play.Run("wait 2", "drag 1 0 3");
            Assert.Null(GameObject.Find("PanelNumHatAdd(Clone)"));
            Assert.Equal("4", Hats);
            Play.Run("tap " + (IsHex ? "GameControllerHex" : "GameController") + ".PauseGame", "tap CanvasPause.BackToHome");
            // Puts the count back to 3 for the next game in the loop.
            D.numMagicHat = 3;
        }
    }

    [Fact]
    public void ShopAsksStoreAndOpensTutorial()
    {
        Shop(Games[0]);
        // Without a prior PayNextPurchase, the store answers "not paid" to both products.
        string log = Log("tap CanvasBuyMagicHat.ButtonBuyMagicHat", "tap CanvasBuyMagicHat.ButtonNoAds");
        Assert.Contains("Purchase magic_hats_3: not paid", log);
        Assert.Contains("Purchase remove_ads: not paid", log);
        Assert.Equal(("0", true), (Hats, D.isAdmobEnable));
        Play.Run("tap GameController.BuyMagicHat", "tap GameController.DidRunAnimationAddMagicHat");
        Assert.Equal(("0", 0), (Hats, PlayerPrefs.GetInt("numMagicHat")));
        D.isAdmobEnable = false;
        // With ads already off, the No Ads button opens CanvasDidRemoveAds instead of asking the
        // store.
        Assert.Contains("canvas CanvasDidRemoveAds", Play.Run("tap CanvasBuyMagicHat.ButtonNoAds", "show"));
        Assert.Contains("TextPage: 1/2", Play.Run("tap CanvasBuyMagicHat.ButtonQuestion", "show"));
        Assert.Contains("TextPage: 2/2", Play.Run("tap CanvasMagicHatTutorial.ButtonNextPage", "show"));
        Play.Run("tap CanvasMagicHatTutorial.ButtonNextPage", "tap CanvasBuyMagicHat.ButtonBack");
        Assert.Equal((0, 0), (Count<CanvasMagicHatTutorial>(), Count<CanvasBuyMagicHat>()));
    }

    [Fact]
    public void MenuNoAdsBuysAdRemoval()
    {
        Play.Start();
        Assert.Contains("Purchase remove_ads: not paid", Log("tap CanvasMainMenu.ButtonNoAds"));
        Assert.True(D.isAdmobEnable);
        // Only the next purchase is paid; the flag resets after one answer.
        Store.PayNextPurchase();
        Play.Run("tap CanvasMainMenu.ButtonNoAds");
        Assert.Equal((false, 0), (D.isAdmobEnable, PlayerPrefs.GetInt("isAdmobEnable")));
    }

    [Fact]
    public void PaidAnswerGrantsExactlyThreeHats()
    {
        foreach (string game in Games)
        {
            Shop(game);
            Store.PayNextPurchase();
            // Two taps but one payment, so exactly three hats arrive and are saved.
            Play.Run("tap CanvasBuyMagicHat.ButtonBuyMagicHat", "tap CanvasBuyMagicHat.ButtonBuyMagicHat");
            Assert.Equal(("3", 3), (Hats, PlayerPrefs.GetInt("numMagicHat")));
        }
    }

    [Fact]
    public void GameOverShowsInterstitialOnlyWithAds()
    {
        foreach (bool ads in new[] { true, false })
        {
            Play.Start();
            // The ads flag alone decides whether the game over caused by the next drop shows an
            // interstitial.
            D.isAdmobEnable = ads;
            string f = "33333333";
            Play.SaveSquareGame("Classic", 0, new[] { ".3333333", f, "33.33333", f, f, f, f, f }, "0", "000/000/000", "000/000/000");
            Open(Games[0]);
            Play.Run("drag 0 0 0");
            Assert.Equal(ads ? 1 : 0, GoogleMobileAdsDemoScript.interstitialsShown);
        }
    }
}
