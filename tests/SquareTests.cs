/*
 * Plays the square-board modes: Classic, HardMode, BombMode, RotateMode and the 7x7 DoubleCross.
 * Most tests store a game with Save, which starts afresh with 50 points plus the given board and
 * blocks. The game is then resumed through the menu and played with commands such as "drag slot
 * column row". Cells turns show text back into Save's '/'-joined row format, so boards compare as
 * strings. Touch drives single frames for drags that must stop between positions. Scores build on
 * the saved 50: one point per placed tile, then line, bomb and group bonuses.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SquareTests
{
    /// <summary>
    /// An empty 8x8 board; each row is 8 characters plus '/', so E.Substring(9) drops the first row
    /// and E.Substring(36) the first four.
    /// </summary>
    const string E = "......../......../......../......../......../......../......../........";
    /// <summary>
    /// Every empty cell has filled cells on all four sides, and each row and column has two gaps.
    /// Only one-tile blocks fit, and no single tile completes a line.
    /// </summary>
    const string Iso = ".111.111/1.111.11/11.111.1/111.111./.111.111/1.111.11/11.111.1/111.111.";

    static GameController G => GameController.sharedGameController;
    static Board B => G.board.GetComponent<Board>();
    static GameData D => GameData.GetSharedGamedata();

    /// <summary>
    /// Takes the lines between "board\n" and "blocks" in the show text, removes spaces and joins
    /// them with '/'.
    /// </summary>
    static string Cells(string s) => string.Join("/", s.Split("board\n")[1].Split("blocks")[0]
        .Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Replace(" ", "")));

    static GameObject Block(int slot) => (GameObject)G.blockList.GetComponent<BlockList>().listBlocks[slot];

    static void Save(string mode, string rows, params string[] blocks)
    {
        Play.Start();
        // Play.Start clears earlier data first, so each Save begins a new session at 50 points.
        Play.SaveSquareGame(mode, 50, rows.Split('/'), blocks);
    }

    static string Open(string mode) =>
        Play.Run("tap CanvasMainMenu.ButtonPlay1010WithSize 8", "tap CanvasNewGame.Button" + mode, "show");

    static string Show() => Play.Run("show");

    /// <summary>
    /// Sets one touch at the screen point of a world position and runs one frame of 1/30 s.
    /// </summary>
    static void Touch(TouchPhase phase, Vector3 world)
    {
        Input.SetTouches(new Touch { phase = phase, position = Camera.main.WorldToScreenPoint(world) });
        PlayerLoop.RunFrame(1 / 30f);
    }

    [Fact]
    public void NewGameOpensEmptyBoardWithModeBest()
    {
        Play.Start();
        D.bestScoredHard = 77;
        // A size-10 HardMode game opens empty and shows HardMode's best, 77; no slot shows '-', so
        // all three blocks are dealt.
        string s = Play.Run("tap CanvasMainMenu.ButtonPlay1010WithSize 10", "tap CanvasNewGame.ButtonHardMode", "show");
        Assert.Equal(string.Join("/", Enumerable.Repeat("..........", 10)), Cells(s));
        Assert.Contains("TextPointsScored: 0\n  TextBestScore: 77\n", s);
        Assert.DoesNotContain(": -", s);
        // Rotate buttons stay hidden outside RotateMode.
        Assert.All(G.buttonRotates, b => Assert.False(b.gameObject.activeSelf));
        s = Play.Run("tap GameController.PauseGame", "tap CanvasPause.BackToHome", "tap CanvasMainMenu.ButtonPlay1010",
            "tap CanvasNewGame.ButtonClassic", "show");
        // ButtonPlay1010 without a size keeps the size 10 chosen before; Classic's own best is
        // still 0.
        Assert.Equal(10, B.matrixFill.GetLength(0));
        Assert.Contains("TextBestScore: 0\n", s);
    }

    [Fact]
    public void MovePlacesTilesAndBadDropsReturnBlock()
    {
        // One tile at (0,0); the blocks are a horizontal three, a 2x2 and a vertical three.
        Save("Classic", "1......./" + E.Substring(9), "000", "00/00", "0/0/0");
        Open("Classic");
        string s = Play.Run("drag 0 2 3", "show");
        Assert.Equal("1......./......../......../..000.../" + E.Substring(36), Cells(s));
        // Three tiles add 3 to the saved 50.
        Assert.Contains("TextPointsScored: 53\n", s);
        Assert.Equal("+3", G.textPointsAdd.text);
        // The 2x2 at (0,0) would cover the filled tile, and the vertical three from row 6 would
        // reach row 8, past the board. Both drops are refused, so the board, score and slots stay
        // as they were.
        s = Play.Run("drag 1 0 0", "drag 2 7 6", "show");
        Assert.Equal("1......./......../......../..000.../" + E.Substring(36), Cells(s));
        Assert.Contains("TextPointsScored: 53\n", s);
        Assert.Contains("1: 00/00\n  2: 0/0/0\n", s);
        // The refused block goes back to its slot position.
        Assert.Equal(Block(2).GetComponent<Block>().posInBlockList, Block(2).transform.position);

        // let go out of the hat while it grows back over a filled cell: returned, the cell kept
        string board = E.Substring(0, 54) + "...1..../........";
        // Rows 0 to 5 are empty and the only tile is at (3,6); block 0 is a horizontal four.
        Save("Classic", board, "0000", "0", "0");
        Open("Classic");
        Vector3 start = Block(0).transform.position;
        Touch(TouchPhase.Began, start);
        // Offset from block 0 to the hat collider's centre; the eight moved frames hold the block
        // over the hat.
        Vector3 hat = G.hatBounds.GetComponent<BoxCollider2D>().bounds.center - Block(0).transform.position;
        for (int k = 0; k < 8; k++)
        {
            Touch(TouchPhase.Moved, start + hat);
        }
        Vector3 cell = B.matrix[4, 6].transform.position - new Vector3(0.3f * Board.tileWidth, 0);
        // Puts the block's top-left tile 0.3 of a tile width left of the centre of cell (4,6).
        Vector3 drop = start + hat + cell - (Vector3)Block(0).GetComponent<Block>().getTopLeftTileRect().center;
        Touch(TouchPhase.Moved, drop);
        Play.Run("wait 0.5");
        Touch(TouchPhase.Ended, drop);
        s = Show();
        // The release is refused: the board keeps its one tile and slot 0 keeps the four.
        Assert.Equal(board, Cells(s));
        Assert.Contains("0: 0000\n", s);
    }

    [Fact]
    public void FullLinesClearInBothDirectionsAndScoreByTable()
    {
        int[] table = { 10, 30, 60, 100, 150 };
        // k rows each miss only column 0, and a vertical block of k tiles at (0,0) fills them. So
        // k rows clear, scoring 50 + k + table[k-1]; for k = 3 that is 50 + 3 + 60 = 113.
        for (int k = 1; k <= 5; k++)
        {
            Save("Classic", string.Join("/", Enumerable.Range(0, 8).Select(j => j < k ? ".1111111" : "........")),
                string.Join("/", Enumerable.Repeat("0", k)), null, null);
            Open("Classic");
            Assert.Equal(E, Cells(Play.Run("drag 0 0 0", "show")));
            Assert.Equal(50 + k + table[k - 1], G.pointsScored);
        }
        // The 3x3 at (0,0) completes rows 0 to 2 and columns 0 to 2, six lines at once: 9 tile
        // points and 210 on top of 50.
        Save("Classic", "...11111/...11111/...11111/111...../111...../111...../111...../111.....", "000/000/000", null, null);
        Open("Classic");
        Assert.Equal(E, Cells(Play.Run("drag 0 0 0", "show")));
        Assert.Equal(50 + 9 + 210, G.pointsScored);
    }

    [Fact]
    public void ThirdPlacementDealsThreeNewBlocks()
    {
        Save("Classic", E, "0", "0", "0");
        Open("Classic");
        // Placed slots show '-' until the third placement.
        Assert.Contains("0: -\n  1: -\n  2: 0\n", Play.Run("drag 0 0 0", "drag 1 1 0", "show"));
        string s = Play.Run("drag 2 2 0", "show");
        Assert.DoesNotContain(": -", s);
        // The third placement deals three new blocks and leaves only the three placed tiles on the
        // board.
        Assert.Equal("000...../" + E.Substring(9), Cells(s));
    }

    static float MaxScale(int slot)
    {
        // Samples the block's scale over 14 steps of 0.1 s and keeps the largest, so a pulse shows
        // as a peak above the resting 0.4.
        float max = 0;
        for (int i = 0; i < 14; i++)
        {
            Play.Run("wait 0.1");
            max = Math.Max(max, Block(slot).transform.localScale.x);
        }
        return max;
    }

    [Fact]
    public void HintPulsesFittingBlockUntilTouched()
    {
        // Column 4 is filled in every row, so no row has five free cells side by side. The
        // horizontal five fits nowhere, while the single tile fits.
        Save("Classic", "....1.../....1.../....1.../....1.../....1.../....1.../....1.../....1...", "00000", "0", null);
        Open("Classic");
        // After 11 s idle, the fitting block pulses and the blocked one stays at 0.4.
        Play.Run("wait 11");
        Assert.Equal(0.4f, MaxScale(0), 3);
        Assert.True(MaxScale(1) > 0.44f);
        // Touching the pulsing block stops its pulse.
        Play.Run("tapblock 1");
        Assert.Equal(0.4f, MaxScale(1), 3);
    }

    static string Over(string mode)
    {
        // The single tile goes to (0,0) and completes no line. Neither two-tile block fits
        // anywhere, so the game ends at 50 + 1 = 51.
        Save(mode, Iso, "0", "00", "0/0");
        Open(mode);
        return Play.Run("drag 0 0 0", "show");
    }

    [Fact]
    public void GameOverKeepsModeBestThenRestartsOrGoesHome()
    {
        string s = Over("HardMode");
        Assert.Contains("canvas CanvasGameOver", s);
        Assert.Contains("TextFinalPoints: 51\n", s);
        // HardMode's best takes the 51, while the Classic best stays 0 until a Classic game ends.
        Assert.Equal(51, D.bestScoredHard);
        Assert.Equal(0, D.bestScored);
        // Restart clears board and score and deals a full set of blocks.
        s = Play.Run("tap CanvasGameOver.RestartGame", "show");
        Assert.DoesNotContain("CanvasGameOver", s);
        Assert.Equal(E, Cells(s));
        Assert.Contains("TextPointsScored: 0\n", s);
        Assert.DoesNotContain(": -", s);
        Over("Classic");
        Assert.Equal(51, D.bestScored);
        Assert.Contains("scene MainMenu", Play.Run("tap CanvasGameOver.BackToHome", "show"));
    }

    [Fact]
    public void PauseBlocksTouchesThenRestartsOrGoesHome()
    {
        Save("Classic", E, "0", "0", "0");
        Open("Classic");
        // The drag after pausing is ignored, so only the first tile is placed.
        string s = Play.Run("drag 0 0 0", "tap GameController.PauseGame", "drag 1 1 0", "show");
        Assert.Contains("canvas CanvasPause", s);
        Assert.Equal("0......./" + E.Substring(9), Cells(s));
        s = Play.Run("tap CanvasPause.RestartGame", "show");
        Assert.DoesNotContain("CanvasPause", s);
        Assert.Equal(E, Cells(s));
        Assert.Contains("TextPointsScored: 0\n", s);
        // After the restart, drags place tiles again.
        Assert.NotEqual(E, Cells(Play.Run("drag 0 0 0", "show")));
        Assert.Contains("scene MainMenu", Play.Run("tap GameController.PauseGame", "tap CanvasPause.BackToHome", "show"));
    }

    static Transform Bomb(int i, int j) => B.matrixFill[i, j].transform.GetChild(0);

    /// <summary>
    /// ijCount holds triples of column, row and bomb count; each sets that count on a saved tile,
    /// which must exist.
    /// </summary>
    static void SetBombs(int generated, params int[] ijCount)
    {
        GameProgress1010 p = ProgressData.GetGameProgress1010();
        p.bombGenerateCount = generated;
        for (int k = 0; k < ijCount.Length; k += 3)
        {
            p.matrix[ijCount[k], ijCount[k + 1]].bombCount = ijCount[k + 2];
        }
        ProgressData.SaveGameProgress1010(p);
    }

    [Fact]
    public void BombsComeEveryFifthPlacementCountDownAndExplode()
    {
        // Tiles at (0,0) and (1,0) hold bombs at 4 and 2; with 4 placements already counted, the
        // next one is the fifth.
        Save("BombMode", "11....../" + E.Substring(9), "0", "0", "0");
        SetBombs(4, 0, 0, 4, 1, 0, 2);
        Open("BombMode");
        string s = Play.Run("drag 0 4 4", "show");
        // The drag counts each bomb down, 4 to 3 and 2 to 1, and a new bomb at 9 appears on the
        // tile just placed at (4,4).
        Assert.StartsWith("b3b1....../......../......../......../....b9...", Cells(s));
        // The bomb at 3 shows its warning and a red count, while the new one at 9 shows no
        // warning.
        Assert.True(Bomb(0, 0).Find("BombWarning").gameObject.activeSelf);
        Assert.Equal(Color.red, Bomb(0, 0).GetComponent<Bomb>().textBombCount.color);
        Assert.False(Bomb(4, 4).Find("BombWarning").gameObject.activeSelf);
        // The next drag takes the bomb at (1,0) from 1 to 0; a second later the game is over by
        // explosion.
        Play.Run("drag 1 6 6", "wait 1");
        Assert.Equal(GameController.GameState.GameOver, GameController.gameState);
        CanvasGameOver over = UnityEngine.Object.FindObjectsOfType<CanvasGameOver>()[0];
        Assert.True(over.isBombExplode);
        Assert.Equal("bomb_exploded", over.mainImage.sprite.name);
        // No bomb canvas stays open, and pausing no longer opens the pause canvas.
        Assert.DoesNotContain("CanvasBomb", Show());
        Assert.DoesNotContain("CanvasPause", Play.Run("tap GameController.PauseGame", "show"));
    }

    [Fact]
    public void ClearingBombLineAddsTenPerCountAndFifthOnEmptyBoardPutsNoBomb()
    {
        // Row 0 misses only column 7, and its tile at (0,0) holds a bomb at 5.
        Save("BombMode", "1111111./" + E.Substring(9), "0", "0", "0");
        SetBombs(4, 0, 0, 5);
        Open("BombMode");
        string s = Play.Run("drag 0 7 0", "show");
        Assert.Equal(E, Cells(s));
        // Clearing the row scores 1 for the tile, 10 for the line and 10 for each of the bomb's 5
        // counts: 50 + 1 + 10 + 50 = 111.
        Assert.Equal(50 + 1 + 10 + 50, G.pointsScored);
        // The clearing drag was the fifth placement and left the board empty; two more placements
        // keep the game playing.
        Play.Run("drag 1 0 0", "drag 2 1 0");
        Assert.Equal(GameController.GameState.Playing, GameController.gameState);
    }

    [Fact]
    public void RotateButtonTurnsBlockThatPlacesTurned()
    {
        Save("RotateMode", E, "000", "00/0.", null);
        Open("RotateMode");
        // Only the two filled slots show a rotate button.
        Assert.Equal(new[] { true, true, false }, G.buttonRotates.Select(b => b.gameObject.activeSelf));
        string s = Play.Run("tap BlockList.ButtonRotate 0", "tap BlockList.ButtonRotate 1", "show");
        // The horizontal three turns upright and "00/0." turns into "00/.0".
        Assert.Contains("0: 0/0/0\n  1: 00/.0\n", s);
        // The turned block is what gets placed: a vertical three from (0,0).
        Assert.Equal("0......./0......./0......./" + E.Substring(27), Cells(Play.Run("drag 0 0 0", "show")));
    }

    [Fact]
    public void RotateGameEndsOnlyWhenNoTurnFits()
    {
        foreach (string mode in new[] { "RotateMode", "Classic" })
        {
            // Every row is broken into runs of at most three free cells, so the horizontal four
            // fits no row. Column 1 is free from top to bottom, so the four fits only when turned
            // upright.
            Save(mode, "...1...1/..1...1./...1...1/..1...1./...1...1/..1...1./...1...1/..1...1.", "0", "0000", null);
            Open(mode);
            Play.Run("drag 0 0 0");
            // RotateMode goes on because a turned block fits; Classic ends.
            Assert.Equal(mode == "Classic", GameController.gameState == GameController.GameState.GameOver);
        }
    }

    static string DoubleCross(string rows, params string[] blocks)
    {
        Save("DoubleCross", rows, blocks);
        return Play.Run("tap CanvasMainMenu.ButtonPlayDoubleCross", "show");
    }

    [Fact]
    public void DoubleCrossOpensSevenBoardAndHighlightsLines()
    {
        // Row 0 misses only column 6; the blocks have colours 0, 1 and 2.
        DoubleCross("111111./......./......./......./......./......./.......", "0", "1", "2");
        Assert.Equal(7, B.matrixFill.GetLength(0));
        // DoubleCross has no magic hat and hides the skin button.
        Assert.Null(GameObject.Find("MagicHat"));
        Assert.False(G.buttonChangeSkin.gameObject.activeSelf);
        GameObject block = Block(0);
        Vector3 start = block.transform.position;
        Touch(TouchPhase.Began, start);
        // Moves block 0's top-left tile onto cell (6,0), which would complete row 0.
        Vector3 delta = B.matrix[6, 0].transform.position - (Vector3)block.GetComponent<Block>().getTopLeftTileRect().center;
        Touch(TouchPhase.Moved, start + delta);
        // Hovering there highlights the row that would clear and no column.
        Assert.NotNull(GameObject.Find("LineHoz(Clone)"));
        Assert.Null(GameObject.Find("LineVer(Clone)"));
        // Moving three tile heights away and waiting removes the highlight.
        Touch(TouchPhase.Moved, start + delta + new Vector3(0, 3 * Board.tileHeight));
        Play.Run("wait 0.5");
        Assert.Null(GameObject.Find("LineHoz(Clone)"));
        Touch(TouchPhase.Ended, start);
        Assert.Contains("canvas CanvasTutorialDoubleCross", Play.Run("tap GameController.ButtonTurorialDoubleCross", "show"));
    }

    [Fact]
    public void DoubleCrossNewGameDealsColourGroups()
    {
        Play.Start();
        string s = Play.Run("tap CanvasMainMenu.ButtonPlayDoubleCross", "show");
        // A new DoubleCross game is an empty 7x7 board.
        Assert.Equal(".../.../.../.../.../.../...".Replace("...", "......."), Cells(s));
        Assert.All(Enumerable.Range(0, 3), i => Assert.InRange(Block(i).GetComponent<Block>().shapeIndex, 0, 2));
        Play.Run("tap GameController.PauseGame", "tap CanvasPause.BackToHome", "tap CanvasMainMenu.ButtonPlay1010", "tap CanvasNewGame.ButtonClassic");
        // Classic opens at size 10 afterwards, not at the 7 that DoubleCross left.
        Assert.Equal(10, B.matrixFill.GetLength(0));
    }

    [Fact]
    public void DoubleCrossRowAndColumnClearWholeBoard()
    {
        // One tile at (0,0) completes row 0 and column 0, and the whole board empties. This
        // includes the 2 at (3,3) and the 0 at (5,5), which lie on neither line.
        DoubleCross(".111111/1....../1....../1..2.../1....../1....0./1......", "0", "1", "2");
        Assert.Equal(".../.../.../.../.../.../...".Replace("...", "......."), Cells(Play.Run("drag 0 0 0", "show")));
        Assert.Equal(50 + 1 + 10 + 125 * 15, G.pointsScored);
    }

    [Fact]
    public void DoubleCrossGroupOfTenShowsDots()
    {
        // Nine colour-1 tiles; dropping the colour-1 block at (6,6) makes ten and completes no
        // line. So the 10 beyond the tile's point comes with the group.
        DoubleCross("1.1.1.0/......./1.1.1../......./1.1.1../......./.......", "1", "0", "2");
        Play.Run("drag 0 6 6");
        Assert.Equal(50 + 1 + 10, G.pointsScored);
        // Each tile of the group, the new one and (0,0) alike, shows one dot, while the colour-0
        // tile at (6,0) shows none.
        Assert.Equal(1, B.matrixFill[6, 6].GetComponent<Tile>().myNumDots);
        Assert.Equal(1, B.matrixFill[0, 0].GetComponent<Tile>().myNumDots);
        Assert.True(B.matrixFill[0, 0].transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.Equal(0, B.matrixFill[6, 0].GetComponent<Tile>().myNumDots);
        // cleared tiles leave their group: three left, no dots
        DoubleCross("000000./......./0....../......./0.0..../......./.......", "0", "0", "1");
        // The dropped colour-0 tile completes row 0, and its seven tiles clear.
        Play.Run("drag 0 6 0");
        Assert.Equal(0, B.matrixFill[0, 2].GetComponent<Tile>().myNumDots);
    }
}
