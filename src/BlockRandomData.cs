/*
 * Builds the square game's fixed catalogue of block shapes once per run and hands out copies at
 * random. The private constructor fills the shape list in order through AddShape, each tile coded
 * as colour index plus one. RandomShape clones a random entry and, in Double Cross mode, recolours
 * every tile to one of three values. SmallShape clones the first entry, the single tile.
 * shapeColors is read from ThemeModeController.tileColors when the instance is made.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockRandomData
{
    private static BlockRandomData sharedInstance;

    public Color[] shapeColors;

    // each shape: [column, row], a tile holds its colour index + 1, 0 is empty
    private List<int[,]> shapes = new List<int[,]>();

    public static BlockRandomData getSharedInstance()
    {
        if (sharedInstance == null)
        {
            sharedInstance = new BlockRandomData();
        }

        return sharedInstance;
    }

    private BlockRandomData()
    {
        shapeColors = ThemeModeController.tileColors;

        // 1 to 5 in a line, both ways
        for (int n = 1; n <= 5; n++)
        {
            // For n = 1 only one shape is added, so shapes[0] is the 1x1 that SmallShape relies
            // on. Colour indices 0 to 4 follow the length.
            AddShape(n, 1, n - 1, (i, j) => true);

            if (n > 1)
            {
                AddShape(1, n, n - 1, (i, j) => true);
            }
        }

        AddShape(2, 2, 5, (i, j) => true);
        AddShape(3, 3, 6, (i, j) => true);

        // small and big L's, four turns each
        for (int corner = 0; corner < 4; corner++)
        {
            // Corners 0 to 3 give (ci, cj) = (0,0), (1,0), (0,1), (1,1).
            int ci = corner % 2;
            int cj = corner / 2;
            // The small L is the 2x2 minus the tile at (ci, cj), and the big L is the 3x3's column
            // ci*2 plus row cj*2 (five tiles). The catalogue ends with 19 shapes: 9 lines, 2
            // squares and 8 L's.
            AddShape(2, 2, 7, (i, j) => i != ci || j != cj);
            AddShape(3, 3, 8, (i, j) => i == ci * 2 || j == cj * 2);
        }
    }

    private void AddShape(int cols, int rows, int colorIndex, System.Func<int, int, bool> isTile)
    {
        int[,] shape = new int[cols, rows];

        for (int i = 0; i < cols; i++)
        {
            for (int j = 0; j < rows; j++)
            {
                shape[i, j] = isTile(i, j) ? colorIndex + 1 : 0;
            }
        }

        shapes.Add(shape);
    }

    public int[,] RandomShape()
    {
        // The clone lets callers change the shape without altering the catalogue. The upper bound
        // of Random.Range is exclusive, so each of the 19 entries is equally likely.
        int[,] shape = (int[,])shapes[Random.Range(0, shapes.Count)].Clone();

        // Double Cross: one of three colour groups
        if (GameController.gameMode == GameController.GameMode.DoubleCross)
        {
            // The values 1 to 3 stand for colour indices 0 to 2.
            int group = Random.Range(0, 3) + 1;

            for (int i = 0; i < shape.GetLength(0); i++)
            {
                for (int j = 0; j < shape.GetLength(1); j++)
                {
                    if (shape[i, j] != 0)
                    {
                        shape[i, j] = group;
                    }
                }
            }
        }

        return shape;
    }

    // the one-tile block (magic hat)
    public int[,] SmallShape()
    {
        return (int[,])shapes[0].Clone();
    }
}
