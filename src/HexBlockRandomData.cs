using UnityEngine;

public class HexBlockRandomData {
	public HexBlockRandomData()
	{
	}

    public static BlockInfo GetRandomBlockInfo(bool isSmall)
    {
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

        blockInfo.shapeIndex = rand % ThemeModeController.tileColors.Length;

		return blockInfo;
	}
}
