/*
 * Builds the game's scenes and prefabs in code and drives the game frame by frame from text
 * commands. Start resets the player loop, builds the static prefabs once, registers a builder for
 * each scene name and loads the main menu. The builders reuse those prefab fields and wire the
 * controller's public fields by name through Bind. Run turns each command into simulated touches
 * (Drag, TapBlock), a reflected method call (Tap), a key press, a wait or a text dump (Show), then
 * runs frames so the result settles. The board and blocks are found through
 * GameController.sharedGameController or GameControllerHex.sharedGameController, so Start must run
 * before Run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Builds the scenes and prefabs the scripts expect, runs the frames and turns commands into touches and taps.
public static class Host
{
    /// <summary>
    /// Each simulated frame advances 1/30 s, so 1.5 s of Frames is round(1.5 / 0.0333) = 45 frames.
    /// </summary>
    const float frameTime = 1 / 30f;
    /// <summary>
    /// Radius of the hex board: Show prints rows r = 4 down to -4, nine rows of 5 to 9 cells, 61
    /// cells in all.
    /// </summary>
    const int hexRadius = 4;

    /// <summary>
    /// Static, so these prefabs outlive one Start call; Start builds them only while tilePrefab is
    /// still null.
    /// </summary>
    static GameObject tilePrefab, tileHexPrefab, lineHozPrefab, lineVerPrefab, bombPrefab, panelNumHatAddPrefab;
    static GameObject canvasTutorialPrefab, canvasExitGamePrefab, canvasTutorialDoubleCrossPrefab;

    public static void Start()
    {
        // Clears the loop and the quit flag first, so a second Start does not inherit frames or a
        // pending quit from the last run.
        PlayerLoop.Reset();
        Application.isQuitRequested = false;
        // A non-empty GAME1010_DATA redirects persistentDataPath; an unset or empty variable keeps
        // the default.
        string data = Environment.GetEnvironmentVariable("GAME1010_DATA");
        if (!string.IsNullOrEmpty(data))
        {
            Application.persistentDataPath = data;
        }
        if (tilePrefab == null)
        {
            BuildPrefabs();
        }
        // The hex and square game scenes share BuildGame and differ only in its flag.
        SceneManager.RegisterScene(VersionConfig.SCENE_MAIN_MENU_NAME, BuildMainMenu);
        SceneManager.RegisterScene(VersionConfig.SCENE_GAME_1010_NAME, () => BuildGame(false));
        SceneManager.RegisterScene(VersionConfig.SCENE_GAME_HEX_NAME, () => BuildGame(true));
        SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
        // Lets the freshly loaded menu run 45 frames before the first command arrives.
        Frames(1.5f);
    }

    /// <summary>
    /// Creates a GameObject, attaches it under parent without keeping world position (SetParent
    /// with false), and adds components in the given order; a null parent leaves it at the root.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        // Registering under "Prefab/" + name lets code that loads resources by that path find the
        // prefab.
        GameObject prefab = PlayerLoop.NewPrefab(name);
        foreach (Type type in components)
        {
            prefab.AddComponent(type);
        }
        Resources.Register("Prefab/" + name, prefab);
        return prefab;
    }

    static Text AddText(GameObject parent, string name, string text)
    {
        Text t = Child(parent, name).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button AddButton(GameObject parent, string name)
    {
        // The Image goes on first, so the Button is added to an object that already has a graphic.
        return Child(parent, name, typeof(Image)).AddComponent<Button>();
    }

    /// <summary>
    /// Every canvas built here gets the same shape: a Canvas, a PanelBgr with an Image, and a
    /// PanelMain whose rect is 600 x 800 centred on the origin (-300, -400 is its corner). Both
    /// panels are assigned to the CanvasGame fields after T is added.
    /// </summary>
    static T AddCanvas<T>(GameObject root) where T : CanvasGame
    {
        root.AddComponent<Canvas>();
        GameObject bgr = Child(root, "PanelBgr", typeof(Image));
        GameObject main = Child(root, "PanelMain");
        main.AddComponent<RectTransform>().rect = new Rect(-300, -400, 600, 800);
        T canvas = root.AddComponent<T>();
        canvas.panelBgr = bgr;
        canvas.panelMain = main;
        return canvas;
    }

    static T CanvasPrefab<T>(string name) where T : CanvasGame
    {
        return AddCanvas<T>(Prefab(name));
    }

    static void BuildPrefabs()
    {
        tilePrefab = Prefab("Tile", typeof(SpriteRenderer), typeof(Tile));
        tileHexPrefab = Prefab("TileHex", typeof(SpriteRenderer), typeof(TileHex));
        lineHozPrefab = Prefab("LineHoz", typeof(SpriteRenderer));
        // Lines are stretched five times along their own axis: horizontal in x, vertical in y.
        lineHozPrefab.transform.localScale = new Vector3(5, 1, 1);
        lineVerPrefab = Prefab("LineVer", typeof(SpriteRenderer));
        lineVerPrefab.transform.localScale = new Vector3(1, 5, 1);
        panelNumHatAddPrefab = Prefab("PanelNumHatAdd", typeof(SpriteRenderer));

        bombPrefab = Prefab("Bomb");
        Child(bombPrefab, "Bomb", typeof(SpriteRenderer));
        Text textBombCount = AddText(Child(bombPrefab, "Canvas", typeof(Canvas)), "TextBombCount", "");
        // The warning starts inactive and is part of the prefab, so every bomb instance carries
        // its own hidden warning.
        Child(bombPrefab, "BombWarning", typeof(SpriteRenderer), typeof(Animator), typeof(BombWarning)).SetActive(false);
        bombPrefab.AddComponent<Bomb>().textBombCount = textBombCount;

        GameObject dots = Prefab("TileDots");
        for (int i = 0; i < 3; i++)
        {
            // Three dots, all inactive in the prefab.
            Child(dots, "Dot" + i, typeof(SpriteRenderer)).SetActive(false);
        }

        CanvasNewGame newGame = CanvasPrefab<CanvasNewGame>("CanvasNewGame");
        newGame.buttonHard = AddButton(newGame.panelMain, "ButtonHard");
        CanvasPrefab<CanvasGame>("CanvasDidRemoveAds");
        CanvasPrefab<CanvasPause>("CanvasPause");
        CanvasBuyMagicHat buyHat = CanvasPrefab<CanvasBuyMagicHat>("CanvasBuyMagicHat");
        // These buttons are only created and named; no field keeps them.
        foreach (string name in new[] { "ButtonBuyMagicHat", "ButtonNoAds", "ButtonQuestion", "ButtonBack" })
        {
            AddButton(buyHat.panelMain, name);
        }

        CanvasGameOver gameOver = CanvasPrefab<CanvasGameOver>("CanvasGameOver");
        gameOver.panelMessage = Child(gameOver.gameObject, "PanelMessage");
        gameOver.mainImage = Child(gameOver.panelMain, "MainImage").AddComponent<Image>();
        gameOver.spriteBombExploded = Sprite.CreateBlank("bomb_exploded");
        gameOver.textFinalPoints = AddText(gameOver.panelMain, "TextFinalPoints", "0");

        CanvasMagicHatTutorial hatTutorial = CanvasPrefab<CanvasMagicHatTutorial>("CanvasMagicHatTutorial");
        hatTutorial.textContent1 = AddText(hatTutorial.panelMain, "TextContent1", "Drop a block into the magic hat: it becomes a one-tile block.");
        hatTutorial.textContent2 = AddText(hatTutorial.panelMain, "TextContent2", "One hat for each 1000 points, or buy 3 more.");
        // Page two's text starts hidden while the page label reads "1/2".
        hatTutorial.textContent2.gameObject.SetActive(false);
        hatTutorial.textPage = AddText(hatTutorial.panelMain, "TextPage", "1/2");
        hatTutorial.textNumHat = AddText(hatTutorial.panelMain, "TextNumHat", "");

        GameObject selectSkin = Prefab("CanvasSelectSkin", typeof(Canvas));
        CanvasSelectSkin skins = selectSkin.AddComponent<CanvasSelectSkin>();
        skins.mainPanel = Child(selectSkin, "MainPanel", typeof(Image));
        // Four skin buttons, each with a "Block" child Image.
        skins.buttons = new Button[4];
        for (int i = 0; i < skins.buttons.Length; i++)
        {
            skins.buttons[i] = AddButton(skins.mainPanel, "ButtonSkin" + i);
            Child(skins.buttons[i].gameObject, "Block", typeof(Image));
        }

        // These three canvases are made with NewPrefab but not registered with Resources; they
        // reach the game only through the fields set in BuildMainMenu and BuildGame.
        canvasTutorialPrefab = AddCanvas<CanvasGame>(PlayerLoop.NewPrefab("CanvasTutorial")).gameObject;
        canvasTutorialDoubleCrossPrefab = AddCanvas<CanvasGame>(PlayerLoop.NewPrefab("CanvasTutorialDoubleCross")).gameObject;
        canvasExitGamePrefab = AddCanvas<CanvasExitGame>(PlayerLoop.NewPrefab("CanvasExitGame")).gameObject;
    }

    static void BuildCamera()
    {
        GameObject go = new GameObject("Main Camera");
        // The MainCamera tag is what makes Camera.main, used by Finger, find this camera. An
        // orthographic size of 5 shows 10 world units of height.
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        go.AddComponent<Camera>().orthographicSize = 5;
    }

    static void BuildMainMenu()
    {
        BuildCamera();
        // Services are built only while no GlobalServices.shareInstance exists, so loading the
        // menu again does not add a second set.
        if (!GlobalServices.shareInstance)
        {
            GameObject services = new GameObject("GlobalServices");
            GlobalServices global = services.AddComponent<GlobalServices>();
            global.inAppPurchaser = services.AddComponent<Purchaser>();
            global.canvasTutorialPrefab = canvasTutorialPrefab;
            global.canvasExitGamePrefab = canvasExitGamePrefab;
            new GameObject("AudioManager").AddComponent<AudioManager>();
            // Only the Admob object is marked DontDestroyOnLoad here.
            Object.DontDestroyOnLoad(Child(null, "Admob", typeof(GoogleMobileAdsDemoScript)));
            GameObject debug = Child(null, "CanvasDebug", typeof(Canvas));
            debug.AddComponent<CanvasDebug>().textDebug = AddText(debug, "TextDebug", "");
        }
        Child(null, "background", typeof(SpriteRenderer));
        AddCanvas<CanvasMainMenu>(new GameObject("CanvasMainMenu"));
    }

    // fills the named public fields, as the Inspector does
    static void Bind(Component target, params object[] fields)
    {
        // Fields come in name/value pairs, e.g. "board", board. An odd count overruns the array.
        // An unknown name makes GetField return null, so SetValue throws. A value of the wrong
        // type makes SetValue throw as well.
        for (int i = 0; i < fields.Length; i += 2)
        {
            target.GetType().GetField((string)fields[i]).SetValue(target, fields[i + 1]);
        }
    }

    static void BuildGame(bool hex)
    {
        BuildCamera();
        GameObject hud = Child(null, "CanvasGameUI", typeof(Canvas));
        GameObject magicHat = Child(null, "MagicHat", typeof(SpriteRenderer));
        // The hat sits at (2.1, -4.3). HatBounds copies that position and adds a 1.2 x 1.2
        // collider, whose centre is the target of "drag N hat".
        magicHat.transform.position = new Vector3(2.1f, -4.3f);
        GameObject hatBounds = Child(null, "HatBounds");
        hatBounds.transform.position = magicHat.transform.position;
        hatBounds.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 1.2f);
        GameObject board = Child(null, "Board");
        GameObject blockList = Child(null, "BlockList");
        // Slots are laid out from this point, 3.5 units below the origin.
        blockList.transform.position = new Vector3(0, -3.5f);

        // Typed as Component so the fields both controllers share can be bound at the end with one
        // Bind call, whichever class was created.
        Component controller;
        if (hex)
        {
            // The hex board's rect is 4.8 units square, centred on the origin.
            board.AddComponent<RectTransform>().rect = new Rect(-2.4f, -2.4f, 4.8f, 4.8f);
            board.AddComponent<BoardHex>().tilePrefab = tileHexPrefab;
            blockList.AddComponent<BlockListHex>();
            controller = new GameObject("GameControllerHex").AddComponent<GameControllerHex>();
        }
        else
        {
            // The square board's background rect is 5 units square, centred on the origin.
            RectTransform boardBgr = Child(null, "BoardBgr").AddComponent<RectTransform>();
            boardBgr.rect = new Rect(-2.5f, -2.5f, 5, 5);
            Bind(board.AddComponent<Board>(), "rectBoardBgr", boardBgr, "tilePrefab", tilePrefab, "testTile", Child(null, "TestTile"),
                "lineHozPrefab", lineHozPrefab, "lineVerPrefab", lineVerPrefab);
            blockList.AddComponent<BlockList>().tilePrefab = tilePrefab;
            GameObject doubleCrossButton = Child(null, "CanvasButtonDoubleCrossTutorial", typeof(Canvas));
            doubleCrossButton.SetActive(false);
            // One rotate button per block slot; BlockList shows or hides them by slot index.
            Button[] buttonRotates = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                buttonRotates[i] = AddButton(hud, "ButtonRotate" + i);
            }
            controller = new GameObject("GameController").AddComponent<GameController>();
            Bind(controller, "boardUI", Child(null, "BoardUI", typeof(SpriteRenderer)), "bombCanvas", Child(null, "CanvasBomb").AddComponent<Canvas>(),
                "buttonChangeSkin", AddButton(hud, "ButtonChangeSkin"), "buttonRotates", buttonRotates,
                "canvasTutorialDoubleCrossPrefab", canvasTutorialDoubleCrossPrefab, "canvasButtonDoubleCrossTutorial", doubleCrossButton);
        }
        Text textPointsAdd = AddText(hud, "TextPointsAdd", "");
        textPointsAdd.gameObject.SetActive(false);
        // These fields are bound for both game types. The last bound value wins, so this call must
        // come after the scene objects above exist.
        Bind(controller, "board", board, "blockList", blockList, "magicHat", magicHat, "hatBounds", hatBounds,
            "magicWandParent", Child(magicHat, "MagicWandParent", typeof(SpriteRenderer)),
            "particleMagicHatApply", Child(magicHat, "ParticleMagicHatApply", typeof(ParticleSystem)),
            "panelNumHatAddPrefab", panelNumHatAddPrefab, "bombPrefab", bombPrefab, "textPointsAdd", textPointsAdd,
            "textPointsScored", AddText(hud, "TextPointsScored", "0"), "textBestScore", AddText(hud, "TextBestScore", "0"),
            "textNumMagicHat", AddText(hud, "TextNumMagicHat", "0"));
    }

    public static void Frames(float seconds)
    {
        // The frame count is round(seconds / frameTime), e.g. "wait 0.5" gives 15 frames. The loop
        // stops early once a quit is requested.
        for (int i = 0; i < Math.Round(seconds / frameTime) && !Application.isQuitRequested; i++)
        {
            PlayerLoop.RunFrame(frameTime);
        }
    }

    /// <summary>
    /// Sends one touch at a world point and runs exactly one frame. Began, Moved and Ended
    /// therefore land in separate frames.
    /// </summary>
    static void Finger(TouchPhase phase, Vector3 world)
    {
        Touch touch = new Touch();
        touch.phase = phase;
        // Relies on the camera made by BuildCamera to map world to screen coordinates.
        touch.position = Camera.main.WorldToScreenPoint(world);
        Input.SetTouches(touch);
        PlayerLoop.RunFrame(frameTime);
    }

    static bool IsHex()
    {
        // Unity's object-to-bool conversion: true only while a hex controller exists and is not
        // destroyed.
        return GameControllerHex.sharedGameController;
    }

    // block B: the one in slot B of the list (0 left, 2 right)
    static GameObject BlockAt(string slot)
    {
        // A non-number slot throws FormatException here, and Program prints it as an error line.
        int index = int.Parse(slot);
        if (IsHex())
        {
            // In hex mode the slot is a field of each block, so the list is searched, skipping
            // null or destroyed entries.
            foreach (GameObject block in GameControllerHex.sharedGameController.blockList.GetComponent<BlockListHex>().listBlocks)
            {
                if (block && block.GetComponent<BlockHex>().slot == index)
                {
                    return block;
                }
            }
            return null;
        }
        ArrayList list = GameController.sharedGameController ? GameController.sharedGameController.blockList.GetComponent<BlockList>().listBlocks : null;
        // In square mode the slot is the list index. A missing controller, an out-of-range slot or
        // a placed (null) slot all give null.
        return list != null && index >= 0 && index < list.Count ? (GameObject)list[index] : null;
    }

    /// <summary>
    /// Arguments are "drag SLOT hat" or "drag SLOT X Y". X and Y are a board column and row for
    /// square games and axial q and r for hex games; a missing coordinate throws
    /// IndexOutOfRangeException.
    /// </summary>
    static string Drag(string[] parts)
    {
        GameObject block = BlockAt(parts[1]);
        if (!block)
        {
            return "no block " + parts[1] + "\n";
        }
        Vector3 start = block.transform.position;
        Finger(TouchPhase.Began, start);
        Vector3 delta;
        if (parts[2] == "hat")
        {
            GameObject hatBounds = IsHex() ? GameControllerHex.sharedGameController.hatBounds : GameController.sharedGameController.hatBounds;
            // Measured after the Began frame, so any move the game made to the block on touch-down
            // is included in the offset.
            delta = hatBounds.GetComponent<BoxCollider2D>().bounds.center - block.transform.position;
        }
        else if (IsHex())
        {
            int q = int.Parse(parts[2]), r = int.Parse(parts[3]);
            GameObject[,] cells = GameControllerHex.sharedGameController.board.GetComponent<BoardHex>().hexMatrix;
            // Moves the block's centre onto the hex cell (q, r, -q-r). The cell is looked up in
            // the board's matrix with radius 4.
            delta = Utilities.GetHexMatrixValue(cells, hexRadius, new Hex(q, r, -q - r)).transform.position - block.GetComponent<BlockHex>().getCenter();
        }
        else
        {
            GameObject cell = GameController.sharedGameController.board.GetComponent<Board>().matrix[int.Parse(parts[2]), int.Parse(parts[3])];
            // Lines up the block's top-left tile slot with board cell matrix[X, Y]. For example,
            // "drag 0 3 4" puts that slot on column 3, row 4.
            delta = cell.transform.position - (Vector3)block.GetComponent<Block>().getTopLeftTileRect().center;
        }
        // The finger moves and lifts at start + delta, one frame each.
        Finger(TouchPhase.Moved, start + delta);
        Finger(TouchPhase.Ended, start + delta);
        return "";
    }

    static string TapBlock(string slot)
    {
        GameObject block = BlockAt(slot);
        if (!block)
        {
            return "no block " + slot + "\n";
        }
        // A tap is Began then Ended at the same point, two frames, with no Moved in between.
        Finger(TouchPhase.Began, block.transform.position);
        Finger(TouchPhase.Ended, block.transform.position);
        return "";
    }

    // a button press: the public method of the active component of that class (the latest one);
    // the purchase's grant (BuyMagicHat) comes only from Purchaser, after the store pays
    static string Tap(string target, string arg)
    {
        string[] names = target.Split('.');
        // Target must be "Class.Method"; the class is looked up by name in GameController's
        // assembly. Any other shape gives "no class".
        Type type = names.Length == 2 ? typeof(GameController).Assembly.GetType(names[0]) : null;
        if (type == null)
        {
            return "no class " + target + "\n";
        }
        // FindObjectsOfType also returns subclasses, so an exact type match is preferred before
        // falling back to any found object.
        Object[] found = Object.FindObjectsOfType(type);
        Object component = found.LastOrDefault(o => o.GetType() == type) ?? found.LastOrDefault();
        if (component == null)
        {
            return "no active " + names[0] + "\n";
        }
        // The parameter count must match: none without an argument, one with it. BuyMagicHat is
        // never callable here.
        MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == names[1] && m.Name != "BuyMagicHat" && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (method == null)
        {
            return "no method " + target + "\n";
        }
        // The argument is converted to the parameter type with invariant culture, e.g. "tap
        // BlockList.ButtonRotate 1" passes the int 1.
        object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
        // DoNotWrapExceptions lets an exception thrown by the method surface with its own type,
        // rather than as TargetInvocationException, so Program prints the real name.
        method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
        return "";
    }

    // runs one command, then frames enough for its effect to settle; returns what it prints
    public static string Run(string command)
    {
        string[] parts = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string result = "";
        // An empty or blank command reaches default and prints "unknown command".
        switch (parts.Length == 0 ? "" : parts[0])
        {
            case "tap":
                result = Tap(parts[1], parts.Length > 2 ? parts[2] : null);
                break;
            case "drag":
                result = Drag(parts);
                break;
            case "tapblock":
                result = TapBlock(parts[1]);
                break;
            // wait runs only the requested frames and skips the 45 settling frames below.
            case "wait":
                Frames(float.Parse(parts[1], CultureInfo.InvariantCulture));
                return "";
            case "key":
                // Only "escape" is accepted; any other key name returns before any frame runs.
                if (parts[1] != "escape")
                {
                    return "unknown key: " + parts[1] + "\n";
                }
                Input.PressKey(KeyCode.Escape);
                break;
            case "show":
                // show reads state without running frames.
                return Show();
            default:
                return "unknown command: " + command + "\n";
        }
        Frames(1.5f);
        return result;
    }

    public static string Show()
    {
        StringBuilder sb = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        // Only root canvases are listed, with Unity's "(Clone)" suffix removed. Each Text's lines
        // are joined by " | ", and blank lines are dropped.
        foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null))
        {
            sb.Append("canvas ").Append(canvas.name.Replace("(Clone)", "")).Append('\n');
            foreach (Text text in canvas.GetComponentsInChildren<Text>())
            {
                string value = string.Join(" | ", text.text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
                sb.Append("  ").Append(text.name).Append(": ").Append(value).Append('\n');
            }
        }
        // Without a live game controller only the scene and canvases are printed.
        if (!IsHex() && !GameController.sharedGameController)
        {
            return sb.ToString();
        }
        sb.Append("board\n");
        if (IsHex())
        {
            GameObject[,] fill = GameControllerHex.sharedGameController.board.GetComponent<BoardHex>().hexMatrixFill;
            for (int r = hexRadius; r >= -hexRadius; r--)
            {
                List<string> row = new List<string>();
                // Row r spans q from max(-4, -r-4) to min(4, -r+4). For example, r = 4 gives q =
                // -4..0, five cells.
                for (int q = Math.Max(-hexRadius, -r - hexRadius); q <= Math.Min(hexRadius, -r + hexRadius); q++)
                {
                    row.Add(Cell(Utilities.GetHexMatrixValue(fill, hexRadius, new Hex(q, r, -q - r))));
                }
                // An indent of 2 + |r| spaces shifts the shorter rows so the output forms a
                // hexagon.
                sb.Append(new string(' ', 2 + Math.Abs(r))).Append(string.Join(" ", row)).Append('\n');
            }
        }
        else
        {
            GameObject[,] fill = GameController.sharedGameController.board.GetComponent<Board>().matrixFill;
            // The outer loop is the row (j), the inner one the column (i), so each printed line is
            // one board row read left to right.
            for (int j = 0; j < fill.GetLength(1); j++)
            {
                sb.Append("  ").Append(string.Join(" ", Enumerable.Range(0, fill.GetLength(0)).Select(i => Cell(fill[i, j])))).Append('\n');
            }
        }
        sb.Append("blocks\n");
        // Always prints three slots, with "-" for an empty or missing one.
        for (int k = 0; k < 3; k++)
        {
            GameObject block = BlockAt(k.ToString());
            sb.Append("  ").Append(k).Append(": ").Append(block ? BlockText(block) : "-").Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>
    /// "." is an empty cell, "bN" a bomb with count N, otherwise the tile's shapeIndex. A tile
    /// carries either Tile or TileHex, and Tile is checked first.
    /// </summary>
    static string Cell(GameObject tile)
    {
        if (!tile)
        {
            return ".";
        }
        Tile square = tile.GetComponent<Tile>();
        TileHex hex = tile.GetComponent<TileHex>();
        if (square ? square.isHaveBomb : hex.isHaveBomb)
        {
            return "b" + (square ? square.bombCount : hex.bombCount);
        }
        return (square ? square.shapeIndex : hex.shapeIndex).ToString();
    }

    // square: rows of tiles top down, '/' between rows; hex: the colour, then each tile's (q,r)
    static string BlockText(GameObject block)
    {
        BlockHex blockHex = block.GetComponent<BlockHex>();
        if (blockHex)
        {
            Hex[] points = blockHex.blockInfo.points;
            // The colour is the cell of the first point, looked up in the block's own hex matrix
            // of size N.
            string color = Cell(Utilities.GetHexMatrixValue(blockHex.hexMatrix, blockHex.blockInfo.N, points[0]));
            return color + string.Concat(points.Select(h => " (" + h.q + "," + h.r + ")"));
        }
        GameObject[,] m = block.GetComponent<Block>().matrix;
        // For example, a 2 x 2 matrix with tiles at [0,0], [0,1] and [1,1] and shapeIndex 2 prints
        // "2./22".
        return string.Join("/", Enumerable.Range(0, m.GetLength(1)).Select(j => string.Concat(Enumerable.Range(0, m.GetLength(0)).Select(i => Cell(m[i, j])))));
    }
}
