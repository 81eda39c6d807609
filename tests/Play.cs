using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the example as a user would: a new start of the program, then its commands.
public static class Play
{
    /// <summary>
    /// Kept between starts so that a keepData start reuses the same folder.
    /// </summary>
    static string dataPath;
    static Dictionary<FieldInfo, object> initialValues;

    // A new start of the program: the game's static state as when it loads; the saved data is kept when keepData.
    public static void Start(bool keepData = false)
    {
        // A fresh folder for each ordinary start keeps tests from reading each other's saves; a
        // first call with keepData also gets one.
        if (!keepData || dataPath == null)
        {
            dataPath = Path.Combine(Path.GetTempPath(), "game1010-tests", Guid.NewGuid().ToString("N"));
        }
        Environment.SetEnvironmentVariable("GAME1010_DATA", dataPath);
        // The snapshot is taken once, at the first start, before any test has changed a static;
        // every later start restores it.
        if (initialValues == null)
        {
            initialValues = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(GameController).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Constants can't be set, readonly fields keep what their type initializer
                    // gave, and fields of open generic types have no value to read.
                    if (!field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters)
                    {
                        // Only the reference is stored, so an object changed in place is not
                        // restored by this.
                        initialValues[field] = field.GetValue(null);
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> initial in initialValues)
        {
            initial.Key.SetValue(null, initial.Value);
        }
        // A fixed seed makes random deals repeat from run to run.
        UnityEngine.Random.InitState(1010);
        Host.Start();
    }

    // Runs the commands; returns what the last one printed.
    public static string Run(params string[] commands)
    {
        // No commands returns an empty string.
        string output = "";
        foreach (string command in commands)
        {
            output = Host.Run(command);
        }
        return output;
    }

    // The mode that a new-game button ("Classic", "BombMode", "HardMode", "RotateMode") or "DoubleCross" starts.
    public static GameController.GameMode Mode(string button) =>
        button == "RotateMode" ? GameController.GameMode.CanRotate : Enum.Parse<GameController.GameMode>(button.Replace("Mode", ""));

    // Saves a square game of that mode to resume: board rows ('.' empty, a digit the tile's colour), the blocks as rows "00./.0."
    // (a digit the colour, '/' between rows, null for an empty slot).
    public static void SaveSquareGame(string mode, int points, string[] rows, params string[] blocks)
    {
        // Mode and board size are set before saving, so the progress is stored for that mode and a
        // rows.Length-wide board.
        GameController.gameMode = Mode(mode);
        Board.matrixWidth = Board.matrixHeight = rows.Length;
        GameProgress1010 gameProgress = new GameProgress1010();
        gameProgress.pointsScored = points;
        // Indexed [column, row]; every row must be as long as the first.
        gameProgress.matrix = new TileData[rows[0].Length, rows.Length];
        for (int j = 0; j < rows.Length; j++)
        {
            for (int i = 0; i < rows[j].Length; i++)
            {
                if (rows[j][i] != '.')
                {
                    gameProgress.matrix[i, j] = new TileData();
                    // The digit minus '0' is the colour, so '3' gives 3.
                    gameProgress.matrix[i, j].shapeColorName = rows[j][i] - '0';
                }
            }
        }
        // A null entry leaves its slot null.
        gameProgress.blockList = new int[blocks.Length][,];
        for (int b = 0; b < blocks.Length; b++)
        {
            if (blocks[b] != null)
            {
                string[] shapeRows = blocks[b].Split('/');
                int[,] shape = new int[shapeRows[0].Length, shapeRows.Length];
                for (int j = 0; j < shapeRows.Length; j++)
                {
                    for (int i = 0; i < shapeRows[j].Length; i++)
                    {
                        // Shape cells hold colour + 1 so that 0 can mean empty: "0" gives 1 and
                        // "2" gives 3.
                        shape[i, j] = shapeRows[j][i] == '.' ? 0 : shapeRows[j][i] - '0' + 1;
                    }
                }
                gameProgress.blockList[b] = shape;
            }
        }
        ProgressData.SaveGameProgress1010(gameProgress);
    }
}
