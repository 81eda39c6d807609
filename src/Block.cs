/*
 * A square-grid piece: a column/row matrix of tile objects under one parent. CreateTiles builds it
 * from an int shape, and GetShape turns it back into the same encoding for saving. LayoutTiles
 * places tiles so that, at the 0.9 drag scale, they sit one board cell apart; it also sizes the
 * BoxCollider to match. Rotation returns a new matrix, which the caller must assign and lay out
 * again. Hint pulses are cancelled through a shared counter.
 */
using UnityEngine;
using System.Collections;

public class Block : MonoBehaviour
{
    // matrix[i, j]: i = column, j = row (top down)
    public GameObject[,] matrix;

    /// <summary>
    /// One value for the whole block. CreateTiles takes it from the non-zero shape entries, and the
    /// last one read wins.
    /// </summary>
    public int shapeIndex;

    public Vector3 posInBlockList;

    // world height at drag scale
    public float blockHeight;

    private int hintCount;

    // shape: [column, row], a tile holds shapeIndex + 1
    public void CreateTiles(int[,] shape, GameObject tilePrefab)
    {
        matrix = new GameObject[shape.GetLength(0), shape.GetLength(1)];

        for (int i = 0; i < shape.GetLength(0); i++)
        {
            for (int j = 0; j < shape.GetLength(1); j++)
            {
                // 0 is an empty cell; a value v gives a tile with shapeIndex v - 1.
                if (shape[i, j] != 0)
                {
                    shapeIndex = shape[i, j] - 1;

                    GameObject tile = Instantiate(tilePrefab);
                    tile.name = "Tile " + i + " - " + j;
                    tile.transform.parent = transform;
                    tile.GetComponent<Tile>().shapeIndex = shapeIndex;
                    ThemeModeController.GetTileObject(tile, shapeIndex);

                    matrix[i, j] = tile;
                }
            }
        }

        LayoutTiles();
        SetChildNormalState();
    }

    public int[,] GetShape()
    {
        int[,] shape = new int[matrix.GetLength(0), matrix.GetLength(1)];

        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                shape[i, j] = matrix[i, j] ? shapeIndex + 1 : 0;
            }
        }

        return shape;
    }

    // at the drag scale (0.9) the tiles are one board cell apart
    public void LayoutTiles()
    {
        // At a block scale of 0.9 this spacing equals one board tile width on screen.
        float tileSpacing = Board.tileWidth / 0.9f;

        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                if (matrix[i, j])
                {
                    matrix[i, j].transform.localPosition = TileLocalPosition(i, j);
                    matrix[i, j].transform.localScale = Vector3.one * (Board.tileScale / 0.9f);
                }
            }
        }

        // Needs a BoxCollider on the same object; BlockList adds one before CreateTiles. The
        // collider spans the whole matrix, empty cells included.
        GetComponent<BoxCollider>().size = new Vector3(matrix.GetLength(0) * tileSpacing, matrix.GetLength(1) * tileSpacing, 1f);
        blockHeight = matrix.GetLength(1) * Board.tileHeight;
    }

    private Vector3 TileLocalPosition(int i, int j)
    {
        float tileSpacing = Board.tileWidth / 0.9f;

        // Centres the grid on the block. With 3 columns, i = 0, 1, 2 gives x = -1, 0, +1 spacings.
        // With 2 rows, j = 0 is +0.5 spacing (top) and j = 1 is -0.5.
        return new Vector3((i - (matrix.GetLength(0) - 1) / 2f) * tileSpacing, ((matrix.GetLength(1) - 1) / 2f - j) * tileSpacing);
    }

    public Rect getTopLeftTileRect()
    {
        // Uses the position of slot (0, 0) even when it holds no tile; Host's drag aligns this
        // rect's centre with a board cell.
        Vector3 center = transform.TransformPoint(TileLocalPosition(0, 0));

        return new Rect(center.x - Board.tileWidth / 2, center.y - Board.tileHeight / 2, Board.tileWidth, Board.tileHeight);
    }

    public int getPointScrored()
    {
        int points = 0;

        foreach (GameObject tile in matrix)
        {
            if (tile)
            {
                points++;
            }
        }

        return points;
    }

    public void SetChildDragState()
    {
        // Order 10 while dragged draws the tiles above those at the normal order of 1.
        SetChildSortingOrder(10);
    }

    public void SetChildNormalState()
    {
        SetChildSortingOrder(1);
    }

    private void SetChildSortingOrder(int order)
    {
        foreach (GameObject tile in matrix)
        {
            if (tile)
            {
                tile.GetComponent<SpriteRenderer>().sortingOrder = order;
            }
        }
    }

    public void RunHintAnimation(Vector3 scale)
    {
        // Each call takes a new count. Any earlier loop sees a stale count and ends after its
        // current wait.
        StartCoroutine(HintAnimation(scale, ++hintCount));
    }

    private IEnumerator HintAnimation(Vector3 scale, int count)
    {
        while (count == hintCount)
        {
            // Each pulse grows to 1.15 times over 0.4 s, shrinks back over the next 0.4 s, and
            // repeats every 1.2 s.
            iTween.ScaleTo(gameObject, iTween.Hash("scale", scale * 1.15f, "time", 0.4f));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "delay", 0.4f, "time", 0.4f));
            yield return new WaitForSeconds(1.2f);
        }
    }

    public void StopRunHintAnimation(Vector3 scale)
    {
        // Bumping the count ends every running hint loop; the scale is then set directly, because
        // the stopped tween may have left it mid-pulse.
        hintCount++;
        iTween.Stop(gameObject);
        transform.localScale = scale;
    }

    // turned 90 degrees clockwise
    public static GameObject[,] GetRotateBy90Matrix(GameObject[,] matrix)
    {
        int cols = matrix.GetLength(0);
        int rows = matrix.GetLength(1);
        GameObject[,] rotated = new GameObject[rows, cols];

        for (int i = 0; i < cols; i++)
        {
            for (int j = 0; j < rows; j++)
            {
                // Element (i, j) moves to (rows-1-j, i). In a 2-column by 3-row matrix the
                // top-left (0,0) goes to (2,0), the top-right of the 3 x 2 result.
                rotated[rows - 1 - j, i] = matrix[i, j];
            }
        }

        return rotated;
    }
}
