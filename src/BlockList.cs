/*
 * Holds the three blocks offered in a square game and the visibility of their rotate buttons.
 * RandomBlocks fills the slots from the shape generator, or from saved shapes where a null entry
 * keeps a slot empty. RemoveBlock empties one slot and deals a new set of three only once all
 * slots are empty. Rotate buttons are looked up through GameController.sharedGameController, so
 * that controller must exist before blocks are dealt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BlockList : MonoBehaviour
{
    public GameObject tilePrefab;

    // one block per slot, null when the slot's block was placed
    public ArrayList listBlocks;

    public void RandomBlocks(int[][,] savedBlocks)
    {
        // Starts as three null entries, so Count is 3 and slots can be set by index.
        listBlocks = new ArrayList(new GameObject[3]);

        for (int i = 0; i < listBlocks.Count; i++)
        {
            if (savedBlocks == null)
            {
                listBlocks[i] = CreateBlock(i, BlockRandomData.getSharedInstance().RandomShape());
            }
            else if (savedBlocks[i] != null)
            {
                listBlocks[i] = CreateBlock(i, savedBlocks[i]);
            }
        }

        UpdateButtonRotates();
    }

    private GameObject CreateBlock(int index, int[,] shape)
    {
        GameObject obj = new GameObject("Block " + index);
        obj.AddComponent<BoxCollider>();
        Block block = obj.AddComponent<Block>();

        // Slots are one third of the board width apart: slot 0 to the left, slot 1 centred on the
        // list, slot 2 to the right.
        block.posInBlockList = transform.position + new Vector3((index - 1) * Board.tileWidth * Board.matrixWidth / 3f, 0);
        obj.transform.position = block.posInBlockList;
        // Block scale grows with the board's width, e.g. a width of 10 gives 0.5.
        obj.transform.localScale = Vector3.one * (Board.matrixWidth / 20f);
        block.CreateTiles(shape, tilePrefab);

        return obj;
    }

    public void RemoveBlock(GameObject block)
    {
        // The block must be in the list, since an IndexOf of -1 would fail here. The slot keeps
        // its place as null.
        listBlocks[listBlocks.IndexOf(block)] = null;
        Destroy(block);

        // If any block remains, only the buttons are refreshed; when all three are gone, a fresh
        // set is dealt.
        foreach (GameObject obj in listBlocks)
        {
            if (obj)
            {
                UpdateButtonRotates();
                return;
            }
        }

        RandomBlocks(null);
    }

    public void ReplaceBlockWithSmallBlock(GameObject block)
    {
        int index = listBlocks.IndexOf(block);
        Destroy(block);
        // The small block keeps the same slot, so its position and index match the one it
        // replaces.
        listBlocks[index] = CreateBlock(index, BlockRandomData.getSharedInstance().SmallShape());
    }

    public void Reset()
    {
        foreach (GameObject obj in listBlocks)
        {
            Destroy(obj);
        }

        RandomBlocks(null);
    }

    public void UpdateSkin()
    {
        foreach (GameObject obj in listBlocks)
        {
            if (obj)
            {
                Block block = obj.GetComponent<Block>();

                foreach (GameObject tile in block.matrix)
                {
                    if (tile)
                    {
                        ThemeModeController.GetTileObject(tile, block.shapeIndex);
                    }
                }
            }
        }
    }

    // Rotate mode: the rotate button of slot index
    public void ButtonRotate(int index)
    {
        GameObject obj = (GameObject)listBlocks[index];

        // Ignored for an empty slot or outside CanRotate mode.
        if (!obj || GameController.gameMode != GameController.GameMode.CanRotate)
        {
            return;
        }

        Block block = obj.GetComponent<Block>();
        block.matrix = Block.GetRotateBy90Matrix(block.matrix);
        block.LayoutTiles();

        // Progress is saved after each rotation, so a reload restores the turned shape.
        ProgressData.SaveGameProgress1010(GameProgress1010.GetGameProgress(GameController.sharedGameController));
    }

    private void UpdateButtonRotates()
    {
        Button[] buttonRotates = GameController.sharedGameController.buttonRotates;

        for (int i = 0; i < buttonRotates.Length; i++)
        {
            // Button i is shown only in CanRotate mode while slot i holds a block; buttonRotates
            // must not have more entries than the list has slots.
            buttonRotates[i].gameObject.SetActive(GameController.gameMode == GameController.GameMode.CanRotate && listBlocks[i] != null);
        }
    }
}
