/*
 * Builds one draggable piece from a BlockInfo's hex cells. Init makes one tile per cell and stores
 * it in a square matrix addressed by hex coordinates, with N as the offset. It places each tile
 * with the board's own layout, so the piece lines up with board cells at scaleOnBoard. Rotate60
 * moves each tile to its turned coordinate and lays the tiles out again. UpdateSkin gives every
 * tile the colour of the block's shape, and a box collider lets touch raycasts pick the piece.
 */
using UnityEngine;

public class BlockHex : MonoBehaviour
{
    public BlockInfo blockInfo;

    /// <summary>
    /// Side 2N+1 so every cell of the block fits. It is only read and written through the Utilities
    /// helpers with N as offset; for example, N = 2 gives a 5 by 5 matrix.
    /// </summary>
    public GameObject[,] hexMatrix;

    public int slot;

    public Vector3 posInBlockList;

    public Vector3 scaleOnBoard;

    private Layout layout;

    // Tiles laid out as the board lays its hexes: at scaleOnBoard the block's hexes match the board's
    public void Init(BlockInfo info, BoardHex board)
    {
        blockInfo = info;
        layout = board.hexLayout;
        hexMatrix = new GameObject[2 * info.N + 1, 2 * info.N + 1];

        foreach (Hex hex in info.points)
        {
            GameObject tile = Instantiate(board.tilePrefab);
            tile.transform.SetParent(transform);
            tile.transform.localScale = Vector3.one * BoardHex.tileScale;
            // Order 1 draws block tiles above sprites left at the default order 0.
            tile.GetComponent<SpriteRenderer>().sortingOrder = 1;
            Utilities.SetHexMatrixValue(hexMatrix, info.N, hex, tile);
        }

        LayTiles();
        UpdateSkin();

        // Covers the block's slot in the list (3 hexes wide at half scale)
        float step = Mathf.Sqrt(3) * BoardHex.tileWidth / 2;
        // With step = √3·tileWidth/2 the box is 6 steps square in local units, so it scales with
        // the block.
        gameObject.AddComponent<BoxCollider>().size = new Vector3(6 * step, 6 * step, 1);
    }

    void LayTiles()
    {
        foreach (Hex hex in blockInfo.points)
        {
            GameObject tile = Utilities.GetHexMatrixValue(hexMatrix, blockInfo.N, hex);
            tile.transform.localPosition = Layout.HexToPixel(layout, hex);
        }
    }

    public void Rotate60()
    {
        Hex[] points = BlockInfo.GetRotate60Points(blockInfo.points);
        GameObject[,] matrix = new GameObject[2 * blockInfo.N + 1, 2 * blockInfo.N + 1];
        for (int i = 0; i < points.Length; i++)
        {
            // Entry i of the turned points belongs to entry i of the old points, so each tile
            // follows its own cell. A fresh matrix keeps a moved tile from overwriting one that
            // has not been read yet.
            Utilities.SetHexMatrixValue(matrix, blockInfo.N, points[i], Utilities.GetHexMatrixValue(hexMatrix, blockInfo.N, blockInfo.points[i]));
        }

        // Replaced only after the loop, which still reads the old points.
        blockInfo.points = points;
        hexMatrix = matrix;
        LayTiles();
    }

    public void UpdateSkin()
    {
        // Colour comes from the shape index through colorOrder, so all tiles of a block share one
        // colour; TileHex.shapeIndex receives that colour index.
        int colorIndex = HexBlockRandomData.colorOrder[blockInfo.shapeIndex];
        foreach (Hex hex in blockInfo.points)
        {
            GameObject tile = Utilities.GetHexMatrixValue(hexMatrix, blockInfo.N, hex);
            ThemeModeController.GetTileObject(tile, colorIndex);
            tile.GetComponent<TileHex>().shapeIndex = colorIndex;
        }
    }

    public Vector3 getCenter()
    {
        return transform.position;
    }

    public int getPointScrored()
    {
        // The score for placing a block equals its cell count.
        return blockInfo.points.Length;
    }
}
