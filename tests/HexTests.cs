/*
 * xUnit tests for the hex game. Open writes a GameProgressHex whose 9×9 matrix cell [q+4, r+4]
 * holds tile (q,r), sets the mode, and launches the game through the menu so that Start restores
 * it. Tests then drag list blocks to axial coordinates and check the filled cells, the score, best
 * scores per mode, rotation, bombs, and that the layout maths round-trips.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class HexTests
{
    static GameControllerHex C => GameControllerHex.sharedGameController;
    static BoardHex B => C.board.GetComponent<BoardHex>();
    static GameData D => GameData.GetSharedGamedata();
    static ArrayList Blocks => C.blockList.GetComponent<BlockListHex>().listBlocks;
    static string Points => C.textPointsScored.text;
    /// <summary>
    /// 4 is the board radius, used as the matrix offset.
    /// </summary>
    static GameObject At(int q, int r) => Utilities.GetHexMatrixValue(B.hexMatrixFill, 4, new Hex(q, r, -q - r));
    /// <summary>
    /// Unity's bool conversion counts non-null tiles.
    /// </summary>
    static int Filled => B.hexMatrixFill.Cast<GameObject>().Count(t => t);
    /// <summary>
    /// Empties the cells where q − r is a multiple of 3. Neighbours differ in q − r by 1 or 2, so
    /// no two holes touch and only a one-tile block fits.
    /// </summary>
    static int Pat(int q, int r) => (q - r) % 3 == 0 ? -1 : 0;
    // isolated holes plus a run of 4 at q = 0, r = -1..2
    static int Run4(int q, int r) => q == 0 && r > -2 && r < 3 ? -1 : Pat(q, r);

    // saved hex game, then the mode; tile(q, r): -1 empty, else its bomb count
    static void Open(string mode, int points, int bombGen, Func<int, int, int> tile, params BlockInfo[] blocks)
    {
        Play.Start();
        GameProgressHex p = new GameProgressHex { pointsScored = points, bombGenerateCount = bombGen, matrix = new TileData[9, 9],
            colorOrder = Enumerable.Range(0, ThemeModeController.tileColors.Length).ToArray(), blockList = blocks };
        for (int q = -4; q <= 4; q++)
            for (int r = Math.Max(-4, -q - 4); r <= Math.Min(4, 4 - q); r++)
                if (tile(q, r) >= 0)
                    p.matrix[q + 4, r + 4] = new TileData { shapeColorName = 1, bombCount = tile(q, r) };
        GameControllerHex.gameMode = Play.Mode(mode);
        ProgressData.SaveGameProgressHex(p);
        Play.Run("tap CanvasMainMenu.ButtonPlayHex", "tap CanvasNewGame.Button" + mode);
    }

    [Fact]
    public void HexDialogOpensEachModeWithItsBestScore()
    {
        Play.Start();
        Assert.Contains("canvas CanvasNewGame", Play.Run("tap CanvasMainMenu.ButtonPlayHex", "show"));
        Assert.Null(GameObject.Find("ButtonHard"));
        D.bestScoredHex = 11; D.bestScoredBombHex = 22; D.bestScoredRotateHex = 33;
        string[] modes = { "Classic", "BombMode", "RotateMode" };
        for (int i = 0; i < 3; i++)
        {
            Play.Run("tap CanvasMainMenu.ButtonPlayHex", "tap CanvasNewGame.Button" + modes[i]);
            // A radius-4 hexagon has 3·4·5 + 1 = 61 cells.
            Assert.Equal(61, B.hexMatrix.Cast<GameObject>().Count(t => t));
            Assert.Equal(3, Blocks.Count);
            Assert.Equal("0", Points);
            // 11·i + 11 gives 11, 22 and 33, in the order of the modes array.
            Assert.Equal((11 * i + 11).ToString(), C.textBestScore.text);
            Play.Run("tap GameControllerHex.PauseGame", "tap CanvasPause.BackToHome");
        }
    }

    [Fact]
    public void MoveCentresBlockClearsLineAndReturnsMisfits()
    {
        // Column q = -2 has every cell filled except (-2,1) and (-2,2), and (1,0) is filled too.
        // The first two drags fail and leave the 6 starting tiles. The T dropped at (-2,2)
        // completes the column, which clears, leaving (-1,2), (-3,3) and (1,0).
        Open("Classic", 0, 0, (q, r) => q == -2 && (r < 1 || r > 2) || q == 1 && r == 0 ? 0 : -1, new BlockT(), new BlockI(), new BlockI());
        Play.Run("drag 0 0 0", "drag 1 3 0");
        Assert.Equal("0", Points);
        Assert.Equal(6, Filled);
        // Failed drops put each block back exactly at its list position.
        Assert.All(Blocks.Cast<GameObject>(), b => Assert.Equal(b.GetComponent<BlockHex>().posInBlockList, b.transform.position));
        Play.Run("drag 0 -2 2");
        Assert.Equal("14", Points);
        Assert.True(At(-1, 2) && At(-3, 3) && At(1, 0));
        Assert.Equal(3, Filled);
    }

    [Fact]
    public void LinesClearInAllThreeDirectionsAndPointsCapAtSixLines()
    {
        // LF at the centre fills (-1,0) (0,0) (1,0) (1,1): lines q -1..1, r 0..1, s -2..1
        Open("Classic", 0, 0, (q, r) => q == -4 && r == 2 || (Math.Abs(q) < 2 || r == 0 || r == 1 || q + r < 3 && q + r > -2)
            && !new BlockLF().points.Any(h => h.q == q && h.r == r) ? 0 : -1, new BlockLF(), new BlockOne(), new BlockOne());
        Play.Run("drag 0 0 0");
        Assert.Equal("214", Points);
        Assert.Equal(1, Filled);
        Assert.True(At(-4, 2));
    }

    [Fact]
    public void EdgeFitChecks()
    {
        Open("Classic", 0, 0, (q, r) => -1, new BlockI(), new BlockOne(), new BlockOne());
        GameObject i = (GameObject)Blocks[0];
        foreach (int[] c in new[] { new[] { 2, 0, 1 }, new[] { -2, 4, 1 }, new[] { 2, -4, 1 }, new[] { 3, 0, 0 }, new[] { -4, 0, 0 }, new[] { 0, 4, 0 }, new[] { 0, -4, 0 } })
            Assert.Equal(c[2] == 1, B.CheckBlockCanFillInBoardWithIndex(i, new Hex(c[0], c[1], -c[0] - c[1])));
    }

    [Fact]
    public void ThirdPlacementRefillsAndPauseStopsTouches()
    {
        Open("Classic", 0, 0, (q, r) => -1, new BlockOne(), new BlockOne(), new BlockOne());
        // Three one-tile drops score 3, and the third empties the list, which deals three new
        // blocks.
        Play.Run("drag 0 -4 0", "drag 1 4 0");
        Assert.Single(Blocks);
        Play.Run("drag 2 0 4");
        Assert.Equal(3, Blocks.Count);
        Assert.Equal("3", Points);
        // While paused, the drag is ignored and (0,0) stays empty.
        Assert.Contains("canvas CanvasPause", Play.Run("tap GameControllerHex.PauseGame", "drag 0 0 0", "show"));
        Assert.Null(At(0, 0));
        Play.Run("tap CanvasPause.RestartGame", "wait 1");
        Assert.Equal(0, Filled);
        Assert.Equal("0", Points);
        Play.Run("drag 0 0 0");
        Assert.True(At(0, 0));
        Assert.Contains("scene MainMenu", Play.Run("tap GameControllerHex.PauseGame", "tap CanvasPause.BackToHome", "show"));
    }

    [Fact]
    public void GameOverWhenUnturnedBlocksFitNowhere()
    {
        Open("Classic", 500, 0, Run4, new BlockOne(), new BlockI(), new BlockI());
        Play.Run("drag 0 3 0");
        Assert.Equal(GameController.GameState.GameOver, GameControllerHex.gameState);
        Assert.Equal(501, D.bestScoredHex);
        Assert.Contains("TextFinalPoints: 501", Play.Run("show"));
        Play.Run("tap CanvasGameOver.RestartGame");
        Assert.Equal(0, Filled);
        Assert.Equal(3, Blocks.Count);
        Assert.Equal("0", Points);
        Assert.Equal("501", C.textBestScore.text);
        Assert.Null(ProgressData.GetGameProgressHex());
    }

    [Fact]
    public void RotateTurnsBlockAndEndsWhenNoTurnFits()
    {
        Open("RotateMode", 500, 0, Run4, new BlockOne(), new BlockI(), new BlockI());
        Play.Run("drag 0 3 0");
        Assert.Equal(GameController.GameState.Playing, GameControllerHex.gameState);
        Assert.Contains("1: 0 (0,-1) (0,0) (0,1) (0,2)", Play.Run("tapblock 1", "show"));
        Play.Run("drag 1 0 0");
        Assert.True(At(0, -1) && At(0, 2));
        Assert.Equal(505, D.bestScoredRotateHex);
        Assert.Equal(0, D.bestScoredHex);
        Assert.Contains("scene MainMenu", Play.Run("tap CanvasGameOver.BackToHome", "show"));
    }

    [Fact]
    public void BombCountsDownScoresOnClearAndComesEveryFifth()
    {
        // Row r = 0 is full except (0,0), and (2,0) holds a bomb at 4. (-4,2) holds a plain tile
        // and (-4,4) a bomb at 4. With bombGen 4, filling (0,0) clears the row and gives the fresh
        // bomb to (-4,2), while the old bomb counts down.
        Open("BombMode", 0, 4, (q, r) => r == 0 && q != 0 ? (q == 2 ? 4 : 0) : q == -4 && (r == 2 || r == 4) ? 2 * r - 4 : -1, new BlockOne(), new BlockOne(), new BlockOne());
        Play.Run("drag 0 0 0");
        Assert.Equal("51", Points);
        TileHex fresh = At(-4, 2).GetComponent<TileHex>(), old = At(-4, 4).GetComponent<TileHex>();
        // A new bomb starts at 9, and the old one drops from 4 to 3, which turns its text red and
        // shows the warning.
        Assert.Equal(9, fresh.bombCount);
        Assert.Equal(3, old.bombCount);
        Bomb bomb = old.GetComponentInChildren<Bomb>();
        Assert.Equal(Color.red, bomb.textBombCount.color);
        Assert.True(bomb.transform.Find("BombWarning").gameObject.activeSelf);
        // Same setup without bombs: the row clears, and the next drop adds just one tile while the
        // game goes on.
        Open("BombMode", 0, 4, (q, r) => r == 0 && q != 0 ? 0 : -1, new BlockOne(), new BlockOne(), new BlockOne());
        Play.Run("drag 0 0 0");
        Assert.Equal((0, "11"), (Filled, Points));
        Play.Run("drag 1 0 0");
        Assert.Equal((1, GameController.GameState.Playing), (Filled, GameControllerHex.gameState));
    }

    [Fact]
    public void BombAtZeroExplodesAndEndsGame()
    {
        // The bomb at (-4,4) counts from 1 to 0 on this drop and explodes, so the game-over screen
        // reports a bomb explosion.
        Open("BombMode", 0, 0, (q, r) => r == 0 && q != 0 ? (q == 2 ? 1 : 0) : q == -4 && r == 4 ? 1 : -1, new BlockOne(), new BlockOne(), new BlockOne());
        Play.Run("drag 0 0 0", "wait 1");
        Assert.Equal("21", Points);
        Assert.True(UnityEngine.Object.FindObjectsOfType<CanvasGameOver>().Single().isBombExplode);
        // Once the game is over, the pause request is refused and no pause canvas appears.
        Assert.DoesNotContain("CanvasPause", Play.Run("tap GameControllerHex.PauseGame", "show"));
    }

    [Fact]
    public void LayoutRoundTripsEachCellAndTurnIsSixtyDegrees()
    {
        Open("Classic", 0, 0, (q, r) => -1, new BlockOne(), new BlockOne(), new BlockOne());
        int cells = 0;
        for (int q = -4; q <= 4; q++)
            for (int r = -4; r <= 4; r++)
            {
                Hex h = new Hex(q, r, -q - r);
                GameObject tile = Utilities.GetHexMatrixValue(B.hexMatrix, 4, h);
                if (!tile) continue;
                cells++;
                // Converting a tile's position back to a hex and rounding must return the same
                // cell.
                Hex back = FractionalHex.HexRound(Layout.PixelToHex(B.hexLayout, tile.transform.localPosition));
                Assert.Equal((q, r, -q - r), (back.q, back.r, back.s));
                Vector3 v = Layout.HexToPixel(B.hexLayout, h), w = Layout.HexToPixel(B.hexLayout, BlockInfo.GetRotate60Points(new[] { h })[0]);
                // Turning a cell's coordinates must equal turning its pixel position 60° about the
                // origin.
                Assert.True((Quaternion.Euler(0, 0, 60) * v - w).magnitude < 1e-4f);
            }
        Assert.Equal(61, cells);
    }
}
