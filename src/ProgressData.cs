/*
 * Stores a game in progress as one text string in PlayerPrefs. The key depends on the mode, and on
 * the board width for the square game. The square game's save and load pair with GameProgress1010,
 * and the hex game's with GameProgressHex. Both write the points and the bomb counter, then the
 * tile matrix through TileMatrixToText, then the blocks, and the getters parse the same layout
 * back. Saving null writes an empty string, which the getters treat as no saved game and return
 * null for.
 */
using UnityEngine;

public static class ProgressData
{
    private const string KEY_GAME_PROGRESS_1010 = "GameProgress1010";

    // one save for each mode and board size; Double Cross is always 7x7
    private static string KeyGameProgress1010()
    {
        if (GameController.gameMode == GameController.GameMode.DoubleCross)
        {
            // The enum converts to its name, giving, for example, "GameProgress1010DoubleCross".
            // Other modes also append the width as a number.
            return KEY_GAME_PROGRESS_1010 + GameController.gameMode;
        }
        return KEY_GAME_PROGRESS_1010 + GameController.gameMode + Board.matrixWidth;
    }

    // text: points;bombGenerateCount;matrix;block0;block1;block2
    public static GameProgress1010 GetGameProgress1010()
    {
        string text = PlayerPrefs.GetString(KeyGameProgress1010());
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        string[] parts = text.Split(';');
        GameProgress1010 gameProgress = new GameProgress1010();
        gameProgress.pointsScored = int.Parse(parts[0]);
        gameProgress.bombGenerateCount = int.Parse(parts[1]);
        gameProgress.matrix = TextToTileMatrix(parts[2]);
        // Split keeps empty parts, so a null block saved as an empty part comes back as a null
        // entry at the same index.
        gameProgress.blockList = new int[parts.Length - 3][,];

        for (int i = 3; i < parts.Length; i++)
        {
            gameProgress.blockList[i - 3] = TextToMatrix(parts[i]);
        }

        return gameProgress;
    }

    public static void SaveGameProgress1010(GameProgress1010 gameProgress)
    {
        string text = string.Empty;

        if (gameProgress != null)
        {
            // The parts are joined with ';' while the matrix uses ',' and ':', so each field
            // splits out cleanly. Example: "120;0;2,2,...;..." holds 120 points and a bomb counter
            // of 0.
            text = gameProgress.pointsScored + ";" + gameProgress.bombGenerateCount + ";" + TileMatrixToText(gameProgress.matrix);

            foreach (int[,] block in gameProgress.blockList)
            {
                text += ";" + MatrixToText(block);
            }
        }

        PlayerPrefs.SetString(KeyGameProgress1010(), text);
    }

    // cols,rows,cell,cell,... (cell: shape:dots:bombs, empty when no tile)
    private static string TileMatrixToText(TileData[,] matrix)
    {
        if (matrix == null)
        {
            return string.Empty;
        }

        string text = matrix.GetLength(0) + "," + matrix.GetLength(1);

        // A foreach over a 2D array walks row by row with the last index fastest: [0,0], [0,1],
        // ... This matches the [k / GetLength(1), k % GetLength(1)] placement on load.
        foreach (TileData tile in matrix)
        {
            // An empty cell still writes its comma, so a 10x10 board with no tiles gives "10,10"
            // followed by 100 commas.
            text += "," + (tile == null ? string.Empty : tile.shapeColorName + ":" + tile.dotCount + ":" + tile.bombCount);
        }

        return text;
    }

    private static TileData[,] TextToTileMatrix(string text)
    {
        if (text == string.Empty)
        {
            return null;
        }

        string[] cells = text.Split(',');
        TileData[,] matrix = new TileData[int.Parse(cells[0]), int.Parse(cells[1])];

        // Cell k starts at cells[k + 2], after the two sizes. In a 2x3 matrix, k = 4 goes to [1,
        // 1].
        for (int k = 0; k < matrix.Length; k++)
        {
            // An empty cell leaves null, as it was saved.
            if (cells[k + 2] != string.Empty)
            {
                string[] values = cells[k + 2].Split(':');
                TileData tile = new TileData();
                tile.shapeColorName = int.Parse(values[0]);
                tile.dotCount = int.Parse(values[1]);
                tile.bombCount = int.Parse(values[2]);
                matrix[k / matrix.GetLength(1), k % matrix.GetLength(1)] = tile;
            }
        }

        return matrix;
    }

    // cols,rows,value,value,...
    private static string MatrixToText(int[,] matrix)
    {
        if (matrix == null)
        {
            return string.Empty;
        }

        string text = matrix.GetLength(0) + "," + matrix.GetLength(1);

        foreach (int value in matrix)
        {
            text += "," + value;
        }

        return text;
    }

    private static int[,] TextToMatrix(string text)
    {
        if (text == string.Empty)
        {
            return null;
        }

        string[] cells = text.Split(',');
        int[,] matrix = new int[int.Parse(cells[0]), int.Parse(cells[1])];

        for (int k = 0; k < matrix.Length; k++)
        {
            // Every value must be present; a shape is always written in full, zeros included.
            matrix[k / matrix.GetLength(1), k % matrix.GetLength(1)] = int.Parse(cells[k + 2]);
        }

        return matrix;
    }

    // text: points;bombGenerateCount;matrix;colorOrder;block0;block1;block2 (block: N,shapeIndex,q,r,q,r,...; empty slot: empty)
    public static GameProgressHex GetGameProgressHex()
    {
        // One hex save per mode, keyed by "GameProgressHex" followed by the mode's name.
        string text = PlayerPrefs.GetString("GameProgressHex" + GameControllerHex.gameMode);
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        string[] parts = text.Split(';');
        GameProgressHex gameProgress = new GameProgressHex();
        gameProgress.pointsScored = int.Parse(parts[0]);
        gameProgress.bombGenerateCount = int.Parse(parts[1]);
        gameProgress.matrix = TextToTileMatrix(parts[2]);
        gameProgress.colorOrder = System.Array.ConvertAll(parts[3].Split(','), int.Parse);
        gameProgress.blockList = new BlockInfo[3];

        // Exactly three block parts, 4 to 6, are expected, matching the three-entry blockList that
        // the saver writes.
        for (int i = 0; i < 3; i++)
        {
            if (parts[i + 4] != string.Empty)
            {
                int[] values = System.Array.ConvertAll(parts[i + 4].Split(','), int.Parse);
                BlockInfo blockInfo = new BlockInfo();
                blockInfo.N = values[0];
                blockInfo.shapeIndex = values[1];
                // The values after N and shapeIndex are q, r pairs. Example: "3,5,0,0,1,-1" gives
                // N 3, shapeIndex 5, and points (0,0,0) and (1,-1,0).
                blockInfo.points = new Hex[(values.Length - 2) / 2];

                for (int k = 0; k < blockInfo.points.Length; k++)
                {
                    int q = values[2 + 2 * k];
                    int r = values[3 + 2 * k];
                    // Only q and r are saved, so s is rebuilt from them.
                    blockInfo.points[k] = new Hex(q, r, -q - r);
                }

                gameProgress.blockList[i] = blockInfo;
            }
        }

        return gameProgress;
    }

    public static void SaveGameProgressHex(GameProgressHex gameProgress)
    {
        string text = string.Empty;

        if (gameProgress != null)
        {
            text = gameProgress.pointsScored + ";" + gameProgress.bombGenerateCount + ";" + TileMatrixToText(gameProgress.matrix) + ";" + string.Join(",", gameProgress.colorOrder);

            foreach (BlockInfo blockInfo in gameProgress.blockList)
            {
                // The ';' is written even for a null block, so an empty slot keeps its position.
                text += ";";
                if (blockInfo != null)
                {
                    text += blockInfo.N + "," + blockInfo.shapeIndex;
                    foreach (Hex hex in blockInfo.points)
                    {
                        text += "," + hex.q + "," + hex.r;
                    }
                }
            }
        }

        PlayerPrefs.SetString("GameProgressHex" + GameControllerHex.gameMode, text);
    }
}
