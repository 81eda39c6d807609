/*
 * Keeps the hex game's row of pending blocks, one per slot 0 to 2. RandomBlocks fills the slots
 * from saved data or from random picks, and CreateBlock builds each block as a child of this list,
 * placed at its slot. When the last block is removed, all three slots are refilled. listBlocks
 * holds the block GameObjects and is read by other code, such as GameProgressHex, which looks up
 * each block's BlockHex.slot.
 */
using System.Collections;
using UnityEngine;

public class BlockListHex : MonoBehaviour
{
    public ArrayList listBlocks = new ArrayList();

    public static float scaleInList = 0.5f;

    // Three slots side by side; a saved list has null for an empty slot
    public void RandomBlocks(BlockInfo[] savedBlocks)
    {
        for (int i = 0; i < 3; i++)
        {
            // A null savedBlocks means a new random set; otherwise savedBlocks must have at least
            // three entries.
            BlockInfo blockInfo = savedBlocks == null ? HexBlockRandomData.GetRandomBlockInfo(false) : savedBlocks[i];
            // A null saved slot creates no block, so listBlocks can hold fewer than three entries
            // and a list index need not equal the slot.
            if (blockInfo != null)
            {
                listBlocks.Add(CreateBlock(blockInfo, i));
            }
        }
    }

    GameObject CreateBlock(BlockInfo blockInfo, int slot)
    {
        GameObject board = GameControllerHex.sharedGameController.board;
        GameObject block = new GameObject("BlockHex " + slot);
        block.transform.SetParent(transform);

        // Slots 3 board hexes apart, in world units
        float step = Mathf.Sqrt(3) * BoardHex.tileWidth / 2 * board.transform.lossyScale.x;
        BlockHex blockHex = block.AddComponent<BlockHex>();
        blockHex.slot = slot;
        // Slots 0, 1 and 2 sit at -3, 0 and +3 steps from the list's centre.
        blockHex.posInBlockList = transform.position + new Vector3((slot - 1) * 3 * step, 0);
        // The ratio of board scale to list scale makes the child match the board's size. Example:
        // board 1 and list 2 give 0.5 on the board and 0.25 while in the list.
        blockHex.scaleOnBoard = Vector3.one * (board.transform.lossyScale.x / transform.lossyScale.x);
        block.transform.position = blockHex.posInBlockList;
        block.transform.localScale = blockHex.scaleOnBoard * scaleInList;
        blockHex.Init(blockInfo, board.GetComponent<BoardHex>());

        return block;
    }

    public void RemoveBlock(GameObject block)
    {
        // The count is checked only after removal, so refilling starts only once the last block is
        // gone.
        listBlocks.Remove(block);
        Destroy(block);

        if (listBlocks.Count == 0)
        {
            RandomBlocks(null);
        }
    }

    public void ReplaceBlockWithSmallBlock(GameObject block)
    {
        // The block must be in listBlocks. The new small block takes the same list index and slot.
        int index = listBlocks.IndexOf(block);
        listBlocks[index] = CreateBlock(HexBlockRandomData.GetRandomBlockInfo(true), block.GetComponent<BlockHex>().slot);
        Destroy(block);
    }

    public void Reset()
    {
        foreach (GameObject block in listBlocks)
        {
            Destroy(block);
        }
        listBlocks.Clear();

        RandomBlocks(null);
    }

    public void UpdateSkin()
    {
        foreach (GameObject block in listBlocks)
        {
            block.GetComponent<BlockHex>().UpdateSkin();
        }
    }
}
