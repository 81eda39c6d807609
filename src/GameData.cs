/*
 * Holds the player's persistent record (best score per mode, magic-hat count, ad and audio flags)
 * as one shared instance created on first use. GetSharedGamedata loads it through SaveLoad, which
 * reads PlayerPrefs first and falls back to a BinaryFormatter file. If neither source has data, it
 * starts from defaults and raises GlobalServices.needLoadFromCloud. ToBytes and FromBytes give a
 * fixed binary layout headed by a constant marker. UpdateGameData copies a received record into
 * the shared one, and Save writes it back to PlayerPrefs.
 */
using UnityEngine;
using System.IO;
using System;
using System.Runtime.Serialization;

[Serializable]
public class GameData
{
    //save game
    private const int Header = 600673;
    public class UnsupportedMatchFormatException : Exception
    {
        public UnsupportedMatchFormatException(string message) : base(message)
        {
        }
    }

    private static GameData sharedGameData;

    public bool isAdmobEnable = true;
    public bool isHex = false;
    public bool isRated = false;

    public int bestScored = 0;
    public int bestScoredBomb = 0;
    public int bestScoredHard = 0;
    public int bestScoredRotate = 0;
    public int bestScoredDoubleCross = 0;
    public int bestScoredHex = 0;
    public int bestScoredBombHex = 0;
    public int bestScoredRotateHex = 0;
    public int numMagicHat;
    public bool isDayMode;
    public int currentSkinIndex;

    public bool isSoundOff;
    public bool isMusicOff;

    static string KEY_BEST_SCORE = "bestScored";
    static string KEY_BEST_SCORE_BOMB = "bestScoredBomb";
    static string KEY_BEST_SCORE_HARD = "bestScoredHard";
    static string KEY_BEST_SCORE_ROTATE = "bestScoredRotate";
    static string KEY_BEST_SCORE_DOUBLE_CROSS = "bestScoredDoubleCross";
    static string KEY_BEST_SCORE_HEX = "bestScoredHex";
    static string KEY_BEST_SCORE_HEX_BOMB = "bestScoredBombHex";
    static string KEY_BEST_SCORE_HEX_ROTATE = "bestScoredRotateHex";

    static string KEY_NUM_MAGIC_HATS = "numMagicHat";
    static string KEY_IS_ADMOB_ENABLE = "isAdmobEnable";
    static string KEY_IS_SOUND_OFF = "isSoundOff";
    static string KEY_IS_MUSIC_OFF = "isMusicOff";

    /// <summary>
    /// Chains to the default constructor so defaults apply first; non-null bytes then overwrite the
    /// fields in the serialized layout.
    /// </summary>
    public GameData(byte[] b)
    : this()
    {
        if (b != null)
        {
            FromBytes(b);
        }
    }

    public GameData()
    {
        isHex = false;
        isRated = false;
        isAdmobEnable = true;
        bestScored = 0;
        // A new player starts with three magic hats.
        numMagicHat = 3;
        
        isSoundOff = false;
    }

    /// <summary>
    /// Lazily creates the shared record. Every later call returns the same instance, even when it
    /// holds only defaults.
    /// </summary>
    public static GameData GetSharedGamedata()
    {
        if (sharedGameData == null)
        {
            CanvasDebug.LogMessage("GetSharedGamedata");
            sharedGameData = SaveLoad.LoadGame();
            if (sharedGameData == null)
            {
                sharedGameData = new GameData();
                CanvasDebug.LogMessage("needLoadFromCloud true");
                GlobalServices.needLoadFromCloud = true;
            }
        }
        return sharedGameData;
    }

    public static void CreateNewGameData()
    {
        sharedGameData = new GameData();
    }

    /// <summary>
    /// Copies the audio flags, hat count, ad flag and all eight best scores into the shared record.
    /// Other fields such as isHex and currentSkinIndex keep their current values.
    /// </summary>
    public static void UpdateGameData(GameData newGameData)
    {
        if (sharedGameData == null)
        {
            CanvasDebug.LogMessage("UpdateGameData null");
            sharedGameData = new GameData();
        }

        CanvasDebug.LogMessage(newGameData.numMagicHat + " - " + newGameData.bestScoredHex + " - " + newGameData.isSoundOff + " - " + newGameData.isMusicOff);
        sharedGameData.isSoundOff = newGameData.isSoundOff;
        sharedGameData.isMusicOff = newGameData.isMusicOff;
        sharedGameData.numMagicHat = newGameData.numMagicHat;
        sharedGameData.isAdmobEnable = newGameData.isAdmobEnable;
        sharedGameData.bestScored = newGameData.bestScored;
        sharedGameData.bestScoredBomb = newGameData.bestScoredBomb;
        sharedGameData.bestScoredRotate = newGameData.bestScoredRotate;
        sharedGameData.bestScoredHard = newGameData.bestScoredHard;
        sharedGameData.bestScoredHex = newGameData.bestScoredHex;
        sharedGameData.bestScoredBombHex = newGameData.bestScoredBombHex;
        sharedGameData.bestScoredRotateHex = newGameData.bestScoredRotateHex;
        sharedGameData.bestScoredDoubleCross = newGameData.bestScoredDoubleCross;
    }

    /// <summary>
    /// Layout: int32 header, bool ad flag, eight int32 best scores, int32 hat count, then two
    /// bools. BinaryWriter writes 4 bytes per int and 1 per bool, so 4+1+36+4+2 = 47 bytes.
    /// GetBuffer returns the stream's whole internal array, which can be longer than that.
    /// </summary>
    public byte[] ToBytes()
    {
        MemoryStream buffer = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(buffer);

        writer.Write(Header);
        writer.Write(isAdmobEnable);
        writer.Write(bestScored);
        writer.Write(bestScoredBomb);
        writer.Write(bestScoredHard);
        writer.Write(bestScoredRotate);
        writer.Write(bestScoredDoubleCross);
        writer.Write(bestScoredHex);
        writer.Write(bestScoredBombHex);
        writer.Write(bestScoredRotateHex);
        writer.Write(numMagicHat);
        writer.Write(isSoundOff);
        writer.Write(isMusicOff);

        writer.Close();

        byte[] b = buffer.GetBuffer();

        buffer.Close();

        return b;
    }

    /// <summary>
    /// Reads the fields in exactly the order ToBytes writes them; changing either order breaks the
    /// other. On a wrong header or too few bytes, the exception is logged, fields read so far keep
    /// their new values and the rest keep their old ones.
    /// </summary>
    public void FromBytes(byte[] b)
    {
        try {
            BinaryReader reader = new BinaryReader(new MemoryStream(b));

            // Check the header
            int header = reader.ReadInt32();
            if (header != GameData.Header)
                throw new UnsupportedMatchFormatException("Board data header " + header + " not recognized.");

            isAdmobEnable = reader.ReadBoolean();
            bestScored = reader.ReadInt32();
            bestScoredBomb = reader.ReadInt32();
            bestScoredHard = reader.ReadInt32();
            bestScoredRotate = reader.ReadInt32();
            bestScoredDoubleCross = reader.ReadInt32();
            bestScoredHex = reader.ReadInt32();
            bestScoredBombHex = reader.ReadInt32();
            bestScoredRotateHex = reader.ReadInt32();
            numMagicHat = reader.ReadInt32();

            isSoundOff = reader.ReadBoolean();
            isMusicOff = reader.ReadBoolean();

            reader.Close();
        }
        catch (Exception e)
        {
            CanvasDebug.LogMessage(e.Message);
        }
    }

    /// <summary>
    /// Booleans are stored as 1 or 0 because PlayerPrefs holds only ints, floats and strings.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetInt(KEY_BEST_SCORE, bestScored);
        PlayerPrefs.SetInt(KEY_BEST_SCORE_BOMB, bestScoredBomb);
        PlayerPrefs.SetInt(KEY_BEST_SCORE_HARD, bestScoredHard);
        PlayerPrefs.SetInt(KEY_BEST_SCORE_ROTATE, bestScoredRotate);
        PlayerPrefs.SetInt(KEY_BEST_SCORE_DOUBLE_CROSS, bestScoredDoubleCross);
        PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX, bestScoredHex);
        PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_BOMB, bestScoredBombHex);
        PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_ROTATE, bestScoredRotateHex);
        PlayerPrefs.SetInt(KEY_NUM_MAGIC_HATS, numMagicHat);
        PlayerPrefs.SetInt(KEY_IS_ADMOB_ENABLE, isAdmobEnable ? 1 : 0);
        PlayerPrefs.SetInt(KEY_IS_MUSIC_OFF, isMusicOff ? 1 : 0);
        PlayerPrefs.SetInt(KEY_IS_SOUND_OFF, isSoundOff ? 1 : 0);
    }

    public static GameData Load()
    {
        // The best-score key acts as the marker that a record was ever saved; without it the
        // caller falls back to other sources.
        if (!PlayerPrefs.HasKey(KEY_BEST_SCORE))
        {
            return null;
        }
        GameData gameData = new GameData();
        // GetInt returns 0 for a missing key, so an absent flag loads as false and an absent hat
        // count as 0.
        gameData.bestScored = PlayerPrefs.GetInt(KEY_BEST_SCORE);
        gameData.bestScoredBomb = PlayerPrefs.GetInt(KEY_BEST_SCORE_BOMB);
        gameData.bestScoredHard = PlayerPrefs.GetInt(KEY_BEST_SCORE_HARD);
        gameData.bestScoredRotate = PlayerPrefs.GetInt(KEY_BEST_SCORE_ROTATE);
        gameData.bestScoredDoubleCross = PlayerPrefs.GetInt(KEY_BEST_SCORE_DOUBLE_CROSS);
        gameData.bestScoredHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX);
        gameData.bestScoredBombHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_BOMB);
        gameData.bestScoredRotateHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_ROTATE);

        gameData.numMagicHat = PlayerPrefs.GetInt(KEY_NUM_MAGIC_HATS);
        gameData.isAdmobEnable = (PlayerPrefs.GetInt(KEY_IS_ADMOB_ENABLE) == 1) ? true : false;
        gameData.isMusicOff = (PlayerPrefs.GetInt(KEY_IS_MUSIC_OFF) == 1) ? true : false;
        gameData.isSoundOff = (PlayerPrefs.GetInt(KEY_IS_SOUND_OFF) == 1) ? true : false;
        return gameData;
    }
}

public static class SaveLoad
{
    /// <summary>
    /// Limits deserialization to the GameData type; any other type name throws, and LoadGame's
    /// catch turns that into a null result.
    /// </summary>
    private sealed class GameDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(GameData).FullName)
            {
                return typeof(GameData);
            }
            throw new SerializationException("Unexpected type " + typeName);
        }
    }

    public static void SaveGame()
    {
        GameData gameData = GameData.GetSharedGamedata();
        gameData.Save();
    }

    /// <summary>
    /// The savedGames.gd file is read only when PlayerPrefs holds no record. A failed deserialize
    /// yields null, and the finally block closes the file in every case.
    /// </summary>
    public static GameData LoadGame()
    {
        GameData gameData = GameData.Load();
        if (gameData == null && File.Exists(Application.persistentDataPath + "/savedGames.gd"))
        {
            FileStream file = File.Open(Application.persistentDataPath + "/savedGames.gd", FileMode.Open);
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Binder = new GameDataBinder();
                gameData = (GameData)bf.Deserialize(file);
            }
            catch
            {
                gameData = null;
            }
            finally
            {
                file.Close();
            }
        }
        return gameData;
    }
}
