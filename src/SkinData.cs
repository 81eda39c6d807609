/*
 * Holds the block and background sprites of one skin, loaded from Resources when it is built, plus
 * a background colour that depends on day or night mode.
 */
using UnityEngine;

public class SkinData
{
    private Sprite bgrSprite;
    private Sprite blockSprite;

    public bool isHaveBgrColor;

    private static Sprite tileSpritePrefab;
    private static Sprite tileSpriteBgrPrefab;

    public SkinData(string blockNameVal)
    {
        blockSprite = Resources.Load<Sprite>(blockNameVal);
        // The single-name form reuses the block sprite as the background and turns on the tinted
        // background colour.
        bgrSprite = blockSprite;
        isHaveBgrColor = true;
    }

    public SkinData(string blockNameVal, string blockDayNameVal, string bgrNameVal, string bgrDayNameVal)
    {
        // Day mode is read only here, so the sprites follow a later mode switch only in a new
        // SkinData. isHaveBgrColor keeps its default of false, so GetBgrColor returns white.
        bool isDayMode = ThemeModeController.IsDayMode();
        blockSprite = Resources.Load<Sprite>(isDayMode ? blockDayNameVal : blockNameVal);
        bgrSprite = Resources.Load<Sprite>(isDayMode ? bgrDayNameVal : bgrNameVal);
    }

    public Sprite GetBlockSprite()
    {
        return blockSprite;
    }

    public Sprite GetBgrSprite()
    {
        return bgrSprite;
    }

    public Color GetBgrColor()
    {
        if (this.isHaveBgrColor)
        {
            if (ThemeModeController.IsDayMode())
            {
                return Utilities.hexToColor("#DADADA");
            }
            else
            {
                return Utilities.hexToColor("#444444");
            }
        }
        return Color.white;
    }
}
