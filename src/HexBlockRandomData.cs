/*
 * Shuffles tile-color indices into a shared static order and creates random block shapes, giving
 * each a color slot taken from its shape number.
 */
using UnityEngine;

public class HexBlockRandomData {
	public HexBlockRandomData()
	{
	}

    public static int[] colorOrder;

    public static void RandomShapeColors()
    {
        colorOrder = new int[ThemeModeController.tileColors.Length];
        for (int i = 0; i < colorOrder.Length; i++)
        {
            // Inside-out Fisher-Yates shuffle: each i is placed at a random slot j ≤ i, and the
            // old value there moves to i, so the array ends as a random permutation of 0..n-1.
            int j = Random.Range(0, i + 1);
            colorOrder[i] = colorOrder[j];
            colorOrder[j] = i;
        }
    }

    public static BlockInfo GetRandomBlockInfo(bool isSmall)
    {
        // The integer Random.Range excludes its upper bound, so rand is 0 to 5; small blocks are
        // forced to the single-cell shape.
        int rand = Random.Range(0, 6);
        if (isSmall)
            rand = 0;
        
        Debug.Log("Rand " + rand);
        BlockInfo blockInfo = null;
		switch (rand)
		{
            case 1:
                blockInfo = new BlockC();
                break;
            case 2:
                blockInfo = new BlockI();
                break;
            case 3:
                blockInfo = new BlockL();
                break;
            case 4:
                blockInfo = new BlockLF();
                break;
            case 5:
                blockInfo = new BlockT();
                break;
            default:
                blockInfo = new BlockOne();
                break;
		}

        // With 4 tile colors, shape 5 maps to color slot 1.
        blockInfo.shapeIndex = rand % ThemeModeController.tileColors.Length;

		return blockInfo;
	}
}
