// Stand-in for the saved-games cloud behind GPG_CloudSaveSystem: keeps the bytes in a file under persistentDataPath.
using System.IO;
using UnityEngine;

public static class CloudSave
{
    private static string FilePath()
    {
        return Path.Combine(Application.persistentDataPath, "cloud_saved_game.bin");
    }

    public static void Write(byte[] data)
    {
        File.WriteAllBytes(FilePath(), data);
    }

    public static byte[] Read()
    {
        return File.Exists(FilePath()) ? File.ReadAllBytes(FilePath()) : null;
    }
}
