/*
 * Takes a snapshot of a square-board game from the live scene. GetGameProgress copies each filled
 * board cell into a TileData grid the size of the board, and adds the bomb counter.
 * GetGameProgressBlockListOnly, which it calls first, supplies the points and the shapes of the
 * pending blocks. Called alone, it leaves matrix null and bombGenerateCount at 0.
 */
using UnityEngine;
using System.Collections;

public class GameProgress1010
{
    public TileData[,] matrix;

    // one shape per slot of the block list (Block.GetShape), null for an empty slot
    public int[][,] blockList;

    public int pointsScored;

    public int bombGenerateCount;

    public static GameProgress1010 GetGameProgress(GameController gameController)
    {
        GameProgress1010 gameProgress = GetGameProgressBlockListOnly(gameController);
        Board board = gameController.board.GetComponent<Board>();

        gameProgress.bombGenerateCount = board.bombGenerateCount;
        gameProgress.matrix = new TileData[board.matrixFill.GetLength(0), board.matrixFill.GetLength(1)];

        for (int i = 0; i < board.matrixFill.GetLength(0); i++)
        {
            for (int j = 0; j < board.matrixFill.GetLength(1); j++)
            {
                GameObject tileObj = board.matrixFill[i, j];

                // Empty cells stay null in matrix, which ProgressData saves as an empty cell.
                if (tileObj)
                {
                    Tile tile = tileObj.GetComponent<Tile>();
                    TileData tileData = new TileData();
                    tileData.shapeColorName = tile.shapeIndex;
                    tileData.dotCount = tile.myNumDots;
                    tileData.bombCount = tile.bombCount;
                    gameProgress.matrix[i, j] = tileData;
                }
            }
        }

        return gameProgress;
    }

    public static GameProgress1010 GetGameProgressBlockListOnly(GameController gameController)
    {
        GameProgress1010 gameProgress = new GameProgress1010();
        gameProgress.pointsScored = gameController.pointsScored;

        ArrayList listBlocks = gameController.blockList.GetComponent<BlockList>().listBlocks;
        // The array length follows the list's count. A null or destroyed entry fails the check
        // below and stays null.
        gameProgress.blockList = new int[listBlocks.Count][,];

        for (int i = 0; i < listBlocks.Count; i++)
        {
            GameObject block = (GameObject)listBlocks[i];

            if (block)
            {
                gameProgress.blockList[i] = block.GetComponent<Block>().GetShape();
            }
        }

        return gameProgress;
    }
}
