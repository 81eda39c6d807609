/*
 * Saves game data locally through SaveLoad and, when the player is signed in, also writes it to
 * CloudSave. Loading replaces the shared GameData with a non-null cloud copy, then saves locally.
 */
using UnityEngine;

public class GPG_CloudSaveSystem
{
    public static readonly GPG_CloudSaveSystem Instance = new GPG_CloudSaveSystem();

    public void SaveToCloud()
    {
        SaveLoad.SaveGame();

        if (Social.localUser.authenticated)
        {
            CloudSave.Write(GameData.GetSharedGamedata().ToBytes());
        }
    }

    public void LoadFromCloud()
    {
        byte[] bytes = CloudSave.Read();

        if (bytes != null)
        {
            GameData.UpdateGameData(new GameData(bytes));
            SaveLoad.SaveGame();
        }
    }
}
