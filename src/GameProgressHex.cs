/*
 * Copies the live hex game into a GameProgressHex. Each filled cell of the board's hex matrix
 * becomes a TileData with its shape and bomb count, and each listed block's BlockInfo is stored at
 * its own slot. The points, the bomb counter and HexBlockRandomData's colour order are added
 * alongside.
 */
using UnityEngine;

// The hex game's saved progress; matrix in hex-matrix layout ([q + N, r + N]), blockList by slot (null: empty)
public class GameProgressHex
{
    public TileData[,] matrix;

    public BlockInfo[] blockList;

    public int pointsScored;

    public int bombGenerateCount;

    public int[] colorOrder;

    public static GameProgressHex GetGameProgress(GameControllerHex gameController)
    {
        GameProgressHex gameProgress = new GameProgressHex();
        BoardHex board = gameController.board.GetComponent<BoardHex>();

        GameObject[,] fill = board.hexMatrixFill;
        gameProgress.matrix = new TileData[fill.GetLength(0), fill.GetLength(1)];
        for (int i = 0; i < fill.GetLength(0); i++)
        {
            for (int j = 0; j < fill.GetLength(1); j++)
            {
                if (fill[i, j])
                {
                    TileHex tile = fill[i, j].GetComponent<TileHex>();
                    TileData tileData = new TileData();
                    tileData.shapeColorName = tile.shapeIndex;
                    // dotCount is not set here and stays 0.
                    tileData.bombCount = tile.bombCount;
                    gameProgress.matrix[i, j] = tileData;
                }
            }
        }

        // There are always three entries. A slot with no listed block stays null, and each
        // blockHex.slot must be 0 to 2.
        gameProgress.blockList = new BlockInfo[3];
        foreach (GameObject block in gameController.blockList.GetComponent<BlockListHex>().listBlocks)
        {
            BlockHex blockHex = block.GetComponent<BlockHex>();
            gameProgress.blockList[blockHex.slot] = blockHex.blockInfo;
        }

        gameProgress.pointsScored = gameController.pointsScored;
        gameProgress.bombGenerateCount = board.bombGenerateCount;
        gameProgress.colorOrder = HexBlockRandomData.colorOrder;

        return gameProgress;
    }
}
