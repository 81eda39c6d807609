/*
 * Holds the game's look: day or night mode, the chosen skin and the shape colours. Both settings
 * live in the shared GameData, are copied in from PlayerPrefs when GetSharedGamedata returns a new
 * object, and are written back on every change. InitCurrentSkin builds the SkinData that
 * GetTileObject and GetTileBgrObject read, so it must run before they are called and again after a
 * skin or mode change.
 */
using UnityEngine;

public static class ThemeModeController
{
    private const string KEY_DAY_MODE = "ThemeDayMode";
    private const string KEY_SKIN_INDEX = "ThemeSkinIndex";

    // shape colours: 1, 2, 3, 4, 5 in a line, 2x2, 3x3, small L, big L
    public static Color[] tileColors =
    {
        Utilities.hexToColor("#7E8ED5"),
        Utilities.hexToColor("#FFC63E"),
        Utilities.hexToColor("#ED954A"),
        Utilities.hexToColor("#E86A82"),
        Utilities.hexToColor("#DC6554"),
        Utilities.hexToColor("#98DC55"),
        Utilities.hexToColor("#4CD4AE"),
        Utilities.hexToColor("#59CB86"),
        Utilities.hexToColor("#5BBEE5")
    };

    // sprite names of each skin: one name (plain background colour) or block, block day, background, background day
    private static string[][] skinNames =
    {
        new string[] { "Skins/tile_flat" },
        new string[] { "Skins/tile_round" },
        new string[] { "Skins/tile_glass", "Skins/tile_glass_day", "Skins/tile_glass_bgr", "Skins/tile_glass_bgr_day" },
        new string[] { "Skins/tile_wood", "Skins/tile_wood_day", "Skins/tile_wood_bgr", "Skins/tile_wood_bgr_day" }
    };

    private static SkinData currentSkin;

    private static GameData loadedGameData;

    // day mode and skin index live in GameData, kept across starts here
    private static GameData Data()
    {
        GameData gameData = GameData.GetSharedGamedata();

        // This is a reference check. Whenever GetSharedGamedata returns a different object,
        // PlayerPrefs overwrites its isDayMode and currentSkinIndex. A missing key reads as 0,
        // meaning night mode and skin 0.
        if (gameData != loadedGameData)
        {
            loadedGameData = gameData;
            gameData.isDayMode = PlayerPrefs.GetInt(KEY_DAY_MODE) == 1;
            gameData.currentSkinIndex = PlayerPrefs.GetInt(KEY_SKIN_INDEX);
        }

        return gameData;
    }

    private static void Save()
    {
        PlayerPrefs.SetInt(KEY_DAY_MODE, Data().isDayMode ? 1 : 0);
        PlayerPrefs.SetInt(KEY_SKIN_INDEX, Data().currentSkinIndex);
    }

    public static bool IsDayMode()
    {
        return Data().isDayMode;
    }

    /// <summary>
    /// The order is flip, store, rebuild the skin, then recolour the camera. The return value is
    /// the new mode.
    /// </summary>
    public static bool ToogleThemeMode()
    {
        Data().isDayMode = !Data().isDayMode;
        Save();
        InitCurrentSkin();
        UpdateThemMode();

        return Data().isDayMode;
    }

    public static void UpdateThemMode()
    {
        Camera.main.backgroundColor = IsDayMode() ? Utilities.hexToColor("#F2F2F2") : Utilities.hexToColor("#222222");
    }

    public static void InitCurrentSkin()
    {
        // The stored index must be 0 to 3, one per skinNames entry; UpdateToSkinIndex does not
        // check it.
        string[] names = skinNames[CurrentSkinIndex()];

        if (names.Length == 1)
        {
            currentSkin = new SkinData(names[0]);
        }
        else
        {
            currentSkin = new SkinData(names[0], names[1], names[2], names[3]);
        }
    }

    public static int CurrentSkinIndex()
    {
        return Data().currentSkinIndex;
    }

    public static void UpdateToSkinIndex(int index)
    {
        Data().currentSkinIndex = index;
        Save();
        InitCurrentSkin();
    }

    public static void ToNextSkin()
    {
        // Wraps around, so skin 3 goes to 0.
        UpdateToSkinIndex((CurrentSkinIndex() + 1) % skinNames.Length);
    }

    public static GameObject GetTileObject(GameObject tile, int shapeIndex)
    {
        SpriteRenderer spriteRenderer = tile.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = currentSkin.GetBlockSprite();
        // The index wraps over the nine colours, so shape index 10 uses colour 1.
        spriteRenderer.color = tileColors[shapeIndex % tileColors.Length];

        return tile;
    }

    public static GameObject GetTileBgrObject(GameObject tile)
    {
        SpriteRenderer spriteRenderer = tile.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = currentSkin.GetBgrSprite();
        spriteRenderer.color = currentSkin.GetBgrColor();

        return tile;
    }
}
