/*
 * Runs one hex game scene. Start restores a saved game (colour order, board, bomb counter, block
 * list and score) or deals a new one, and publishes the instance in sharedGameController. Update
 * turns single-finger touches into drag, tap-to-rotate, magic-hat and drop actions on BlockHex
 * pieces. A drop the board accepts goes through SelectDragBlock, which adds the points BoardHex
 * returns, awards a hat at each new thousand, removes the block from the list, saves progress and
 * checks for game over. The static gameState gates all input: in Pause or GameOver, Update returns
 * at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class GameControllerHex : MonoBehaviour
{
    private GameData gameData;

    /// <summary>
    /// Static, so it is set before the scene loads and outlives scenes; Start copies it onto the
    /// board.
    /// </summary>
    public static GameController.GameMode gameMode = GameController.GameMode.Classic;

    /// <summary>
    /// Static; PauseGame, Update and CheckGameOVer all read it before acting.
    /// </summary>
    public static GameController.GameState gameState;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null whenever no hex game scene is live.
    /// </summary>
    public static GameControllerHex sharedGameController;

    public GameObject board;

    public GameObject blockList;

    public GameObject magicHat;

    public GameObject hatBounds;

    public GameObject magicWandParent;

    public GameObject particleMagicHatApply;

    public GameObject panelNumHatAddPrefab;

    private GameObject panelNumHatAdd;

    public Text textNumMagicHat;

    public Text textPointsAdd;

    public Text textPointsScored;

    public Text textBestScore;

    public int pointsScored;

    private int lastPointsScored;

    private float pointsAnimDuration;

    /// <summary>
    /// Recomputed at every drag start from the block's size.
    /// </summary>
    private Vector3 deltaVector = new Vector3(0, 1, 0);

    /// <summary>
    /// Number of thousands already rewarded with a hat. Start rebuilds it from a saved score, so
    /// reloading a game does not pay the same thousand twice.
    /// </summary>
    private int currentNumHatAdded;

    private GameObject gameObjectToDrag;

    private bool draggingMode;

    /// <summary>
    /// Stays false until a Moved phase arrives, which is how Ended tells a tap from a drag.
    /// </summary>
    private bool isMoved;

    /// <summary>
    /// Finger-to-block offset taken before the lift, so the block keeps the point where it was
    /// grabbed.
    /// </summary>
    private Vector3 offset;

    private Vector3 v3Target;

    private Vector3 touchWorldPos;

    private Vector3 dragObjectOriginal;

    private Vector3 localScaleOriginal;

    /// <summary>
    /// Holds the block's posInBlockList and is written back to transform.position whenever the
    /// block goes back to the list.
    /// </summary>
    private Vector3 localPosOriginal;

    private RaycastHit hit;

    private BoardHex boardMono;

    public GameObject canvasPausePrefab;

    public GameObject canvasMagicHatShopPrefab;

    public GameObject canvasMagicHatTutorialPrefab;

    public GameObject canvasGameOverPrefab;

    private GameObject canvasGameOver;

    public GameObject bombPrefab;

    /// <summary>
    /// Result of the last board check made while moving; Ended drops the block only if it is true.
    /// </summary>
    private bool canFill;

    private bool insideMagicHat;

    /// <summary>
    /// While true, Update ignores new touches; only a drag already in progress may continue.
    /// </summary>
    private bool isRunningAddMagicHatEffect;

    private GameObject selectedBlock;

    void Start()
    {
        // In this mode the scene's "background" object is hidden and the theme colours are applied
        // instead.
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject bgObject = GameObject.Find("background");
            if (bgObject)
            {
                bgObject.SetActive(false);
            }

            ThemeModeController.UpdateThemMode();
        }

        // Inspector fields left empty fall back to loading the prefabs from Resources.
        if (canvasPausePrefab == null)
        {
            canvasPausePrefab = (GameObject)Resources.Load("Prefab/CanvasPause");
        }

        if (canvasMagicHatShopPrefab == null)
        {
            canvasMagicHatShopPrefab = (GameObject)Resources.Load("Prefab/CanvasBuyMagicHat");
        }

        if (canvasGameOverPrefab == null)
        {
            canvasGameOverPrefab = (GameObject)Resources.Load("Prefab/CanvasGameOver");
        }

        if (canvasMagicHatTutorialPrefab == null)
        {
            canvasMagicHatTutorialPrefab = (GameObject)Resources.Load("Prefab/CanvasMagicHatTutorial");
        }

        gameData = GameData.GetSharedGamedata();

        gameState = GameController.GameState.Playing;

        sharedGameController = this;

        UpdateBestScoreText();

        UpdateNumMagicHatText();

        float boardHeight = 0;

        boardMono = board.GetComponent<BoardHex>();

        boardMono.gameMode = gameMode;

        GameProgressHex gameProgress = ProgressData.GetGameProgressHex();

        // colorOrder is restored before anything is built, because BlockHex.UpdateSkin reads it to
        // colour tiles.
        if (gameProgress != null)
        {
            HexBlockRandomData.colorOrder = gameProgress.colorOrder;

            boardMono.InitBoard(boardHeight, gameProgress.matrix);

            boardMono.bombGenerateCount = gameProgress.bombGenerateCount;

            blockList.GetComponent<BlockListHex>().RandomBlocks(gameProgress.blockList);

            pointsScored = gameProgress.pointsScored;

            // Integer division: a saved 2350 gives 2, so only the next thousand (3000) grants a
            // hat.
            currentNumHatAdded = pointsScored / 1000;

            UpdatePointsScoredText();
        } else {

            // A new game draws a fresh colour order before the board and blocks are made.
            HexBlockRandomData.RandomShapeColors();

            boardMono.InitBoard(boardHeight, null);

            blockList.GetComponent<BlockListHex>().RandomBlocks(null);
        }

        // PlayerPrefs.GetInt returns 0 for a missing key, so only an explicit 1 shows the
        // tutorial. Classic mode never shows it, yet still clears the flag, making it a one-time
        // check per mode and game type.
        string key = "ShowTutorial" + (int)gameMode + gameData.isHex;
        if (PlayerPrefs.GetInt(key) == 1)
        {
            if (gameMode != GameController.GameMode.Classic)
            {
                Instantiate(GlobalServices.shareInstance.canvasTutorialPrefab);
            }

            PlayerPrefs.SetInt(key, 0);
        }

        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Game Hex", string.Empty);
    }

    private void SaveProgress()
    {
        ProgressData.SaveGameProgressHex(GameProgressHex.GetGameProgress(this));
    }

    public void ShowCanvasBuyMagicHat()
    {
        Instantiate(canvasMagicHatShopPrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "hex_click_magic_hats_menu");
    }

    public void BuyMagicHat()
    {
        // Three hats per call; only the counter text is refreshed here.
        gameData.numMagicHat += 3;
        UpdateNumMagicHatText();
    }

    public void RestartGame()
    {
        isRunningAddMagicHatEffect = false;

        // Saved progress is cleared first, so an app exit during the reset starts a new game.
        ProgressData.SaveGameProgressHex(null);

        currentNumHatAdded = 0;

        pointsScored = 0;

        UpdateNumMagicHatText();

        UpdatePointsScoredText();

        UpdateBestScoreText();

        boardMono.Reset();

        blockList.GetComponent<BlockListHex>().Reset();

        // Input resumes only after the board and block list have been reset.
        gameState = GameController.GameState.Playing;
    }

    public void PauseGame()
    {
        // Pausing is refused in the middle of a drag and when the game is already paused or over.
        if (gameObjectToDrag != null || gameState != GameController.GameState.Playing)
        {
            return;
        }

        gameState = GameController.GameState.Pause;

        Instantiate(canvasPausePrefab);

        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "hex_click_pause");
    }

    private void UpdateNumMagicHatText()
    {
        textNumMagicHat.text = gameData.numMagicHat.ToString();
    }

    private void UpdatePointsScoredText()
    {
        textPointsScored.text = pointsScored.ToString();
    }

    private void UpdateBestScoreText()
    {
        if (gameMode == GameController.GameMode.CanRotate)
        {
            textBestScore.text = gameData.bestScoredRotateHex.ToString();
        }
        else if (gameMode == GameController.GameMode.Bomb)
        {
            textBestScore.text = gameData.bestScoredBombHex.ToString();
        }
        else
        {
            textBestScore.text = gameData.bestScoredHex.ToString();
        }
    }

    public void GameOver(bool bombExploded)
    {
        // Progress is cleared so the next Start deals a new game instead of restoring a finished
        // one.
        ProgressData.SaveGameProgressHex(null);

        string keyLeaderboard = string.Empty;

        if (gameMode == GameController.GameMode.CanRotate)
        {
            if (pointsScored > gameData.bestScoredRotateHex)
            {
                gameData.bestScoredRotateHex = pointsScored;
            }
            keyLeaderboard = "leaderboard_hex_rotate";
        }
        else if (gameMode == GameController.GameMode.Bomb)
        {
            if (pointsScored > gameData.bestScoredBombHex)
            {
                gameData.bestScoredBombHex = pointsScored;
            }
            keyLeaderboard = "leaderboard_hex_bomb";
        }
        else
        {
            if (pointsScored > gameData.bestScoredHex)
            {
                gameData.bestScoredHex = pointsScored;
            }
            keyLeaderboard = "leaderboard_hex_classic";
        }

        // The score goes to the leaderboard only for a signed-in user; a failed report is silently
        // ignored.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(pointsScored, keyLeaderboard, (bool success) => {
                if (success)
                {
                    Debug.Log("Success");
                }
            });
        }

        gameState = GameController.GameState.GameOver;

        canvasGameOver = Instantiate(canvasGameOverPrefab);

        var canvasGameOverScript = canvasGameOver.GetComponent<CanvasGameOver>();

        // A bomb flag only counts in Bomb mode; in other modes the game-over screen always gets
        // false.
        canvasGameOverScript.isBombExplode = gameMode == GameController.GameMode.Bomb && bombExploded;

        GPG_CloudSaveSystem.Instance.SaveToCloud();

        int layer = GlobalServices.shareInstance.GetScoresLayer(gameData.isHex, gameMode, pointsScored);

        // One event for each layer from 0 up to and including the one reached: layer 2 logs three
        // events, and a negative layer logs none.
        for (int i=0; i<= layer; i++)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_at_top_" + i);
        }
    }

    public void ChangeToNextSkin()
    {
        ThemeModeController.ToNextSkin();

        boardMono.UpdateSkin();

        blockList.GetComponent<BlockListHex>().UpdateSkin();
    }

    void Update()
    {
        if (gameState == GameController.GameState.GameOver || gameState == GameController.GameState.Pause)
        {
            return;
        }

        // The hat award animation blocks new drags, but a block already held can still be moved
        // and dropped.
        if (isRunningAddMagicHatEffect && !draggingMode)
        {
            return;
        }

        // Any multi-finger touch is ignored completely instead of being handled finger by finger.
        if (Input.touches.Length > 1)
        {
            return;
        }

        foreach (Touch touch in Input.touches)
        {

            switch (touch.phase)
            {
                case TouchPhase.Began:

                    Ray ray = Camera.main.ScreenPointToRay(touch.position);

                    // Only colliders on BlockHex objects start a drag; those come from the
                    // BoxCollider added in BlockHex.Init.
                    if (Physics.Raycast(ray, out hit) && hit.collider.GetComponent<BlockHex>())
                    {
                        gameObjectToDrag = hit.collider.gameObject;
                        BlockHex blockHex = gameObjectToDrag.GetComponent<BlockHex>();

                        // Stops any return tween still moving the block, so it cannot fight the
                        // drag.
                        iTween.Stop(gameObjectToDrag);

                        localScaleOriginal = gameObjectToDrag.transform.localScale;
                        localPosOriginal = blockHex.posInBlockList;
                        dragObjectOriginal = gameObjectToDrag.transform.position;

                        // Lifted above the finger, at the board's scale
                        deltaVector = new Vector3(0, (blockHex.blockInfo.N / 2 + 1) * BoardHex.tileHeight * board.transform.lossyScale.y);

                        gameObjectToDrag.transform.localScale = blockHex.scaleOnBoard;
                        gameObjectToDrag.transform.position = dragObjectOriginal + deltaVector;

                        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y));
                        // The offset is measured from the unlifted position, so during a move the
                        // block sits where the finger grabbed it plus the lift.
                        offset = touchWorldPos - dragObjectOriginal;

                        draggingMode = true;
                        isMoved = false;
                    }
                    break;

                case TouchPhase.Moved:
                    if (draggingMode)
                    {
                        isMoved = true;

                        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y));
                        v3Target = touchWorldPos - offset;
                        // Building the vector from x and y alone sets z to 0.
                        gameObjectToDrag.transform.position = new Vector3(v3Target.x, v3Target.y) + deltaVector;

                        // Checked on every move, so canFill always matches the block's last
                        // position when the finger lifts.
                        canFill = boardMono.CheckBlockIsValid(gameObjectToDrag, true);

                        if (magicHat)
                        {
                            Vector3 scaleOnBoard = gameObjectToDrag.GetComponent<BlockHex>().scaleOnBoard;
                            if (hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(gameObjectToDrag.transform.position))
                            {
                                // The insideMagicHat flag starts the shrink and wand tweens only
                                // when the hat border is crossed, not on every frame spent inside.
                                if (!insideMagicHat)
                                {
                                    insideMagicHat = true;
                                    iTween.ScaleTo(gameObjectToDrag, scaleOnBoard * BlockListHex.scaleInList, 0.2f);
                                    iTween.RotateTo(magicWandParent, new Vector3(0, 0, 25), 0.5f);
                                }
                            }
                            else
                            {
                                if (insideMagicHat)
                                {
                                    iTween.ScaleTo(gameObjectToDrag, scaleOnBoard, 1f);
                                    iTween.RotateTo(magicWandParent, new Vector3(0, 0, 0), 0.5f);

                                    insideMagicHat = false;
                                }
                            }
                        }
                    }

                    break;

                case TouchPhase.Canceled:
                    if (draggingMode)
                    {
                        // A cancelled touch snaps the block back and forces a moved, unfillable
                        // state, so the shared Ended branch skips the tap and drop cases.
                        gameObjectToDrag.transform.position = localPosOriginal;
                        canFill = false;
                        isMoved = true;
                    }
                    goto case TouchPhase.Ended;

                case TouchPhase.Ended:
                    if (draggingMode)
                    {
                        // A tap turns the block 60° and saves the turn in Rotate mode; in every
                        // mode the block then goes back to the list.
                        if (!isMoved)
                        {
                            // A tap turns the block in Rotate mode
                            if (gameMode == GameController.GameMode.CanRotate)
                            {
                                gameObjectToDrag.GetComponent<BlockHex>().Rotate60();

                                SaveProgress();
                            }

                            ReturnBlockToList();
                        }
                        else if (magicHat && hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(gameObjectToDrag.transform.position))
                        {
                            // Using a hat costs one, swaps the held block for a small block, and
                            // saves both locally and to the cloud.
                            if (gameData.numMagicHat > 0)
                            {
                                AudioManager.PlaySound(AudioManager.Instance().newMagicHat);

                                gameData.numMagicHat--;

                                UpdateNumMagicHatText();

                                particleMagicHatApply.GetComponent<ParticleSystem>().Play();

                                blockList.GetComponent<BlockListHex>().ReplaceBlockWithSmallBlock(gameObjectToDrag);

                                SaveProgress();

                                GPG_CloudSaveSystem.Instance.SaveToCloud();
                            }
                            else
                            {
                                // With no hats left, the scale comes back at once, the position is
                                // tweened home over 0.2 s, and the shop opens.
                                gameObjectToDrag.transform.localScale = localScaleOriginal;
                                iTween.MoveTo(gameObjectToDrag, localPosOriginal, 0.2f);

                                ShowCanvasBuyMagicHat();
                            }
                        }
                        else if (canFill)
                        {
                            AudioManager.PlaySound(AudioManager.Instance().drop);

                            // SelectDragBlock reads selectedBlock, and gameObjectToDrag is cleared
                            // just below.
                            selectedBlock = gameObjectToDrag;

                            SelectDragBlock();
                        }
                        else
                        {
                            AudioManager.PlaySound(AudioManager.Instance().returned);

                            ReturnBlockToList();
                        }

                        // This cleanup runs after every branch, so the next touch starts from a
                        // clean state.
                        canFill = false;
                        insideMagicHat = false;

                        gameObjectToDrag = null;

                        if (magicWandParent)
                        {
                            iTween.RotateTo(magicWandParent, new Vector3(0, 0, 0), 0.5f);
                        }

                        draggingMode = false;
                    }
                    break;
            }
        }
    }

    private void ReturnBlockToList()
    {
        iTween.Stop(gameObjectToDrag);
        gameObjectToDrag.transform.localScale = localScaleOriginal;
        gameObjectToDrag.transform.position = localPosOriginal;
    }

    private void SelectDragBlock()
    {
        // The board places the block and returns the points earned. A result of 0 or less skips
        // scoring, removal, saving and the game-over check.
        int pointChange = boardMono.SetSelectedBlock(selectedBlock);

        if (pointChange > 0)
        {
            lastPointsScored = pointsScored;

            pointsScored += pointChange;

            pointsAnimDuration = 0.5f;

            // The counter counts from the old score to the new one over 0.5 s.
            StartCoroutine(Utilities.CoroutineIncreasePoint(textPointsScored, pointsAnimDuration, lastPointsScored, pointsScored));

            textPointsAdd.text = "+" + pointChange;
            textPointsAdd.gameObject.SetActive(true);

            Vector3 pos = selectedBlock.transform.position;

            // The floating "+N" starts at the block's screen position.
            textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(pos);

            if (magicHat)
            {
                // For example, 995 + 9 = 1004 gives 1, which is above 0, so one hat is awarded. A
                // jump from 1900 to 3100 gives 3: one hat is awarded and currentNumHatAdded
                // becomes 3. The count rises at once, but the text updates only when the animation
                // ends.
                int newNumHatAdd = pointsScored / 1000;

                if (newNumHatAdd > 0 && newNumHatAdd > currentNumHatAdded)
                {
                    currentNumHatAdded = newNumHatAdd;
                    gameData.numMagicHat++;
                    Invoke("RunAnimationAddMagicHat", 0.5f);
                }
            }

            iTween.MoveBy(textPointsAdd.transform.gameObject, iTween.Hash("amount", new Vector3(0, 100, 0), "time", 1f, "easeType", iTween.EaseType.easeOutExpo));

            // The text rises 100 over 1 s and, from 0.3 s, falls back 100 over 0.4 s;
            // HideTextPoint then hides it.
            iTween.MoveBy(textPointsAdd.transform.gameObject, iTween.Hash("amount", new Vector3(0, -100, 0), "delay", 0.3f, "time", 0.4f, "easeType", iTween.EaseType.easeOutBack, "onComplete", "HideTextPoint",
                "onCompleteTarget", gameObject));

            // The block is removed and the game saved before the game-over check, and GameOver
            // then clears that save again.
            blockList.GetComponent<BlockListHex>().RemoveBlock(selectedBlock);

            SaveProgress();

            CheckGameOVer();
        }
    }

    // Game over when no block of the list fits anywhere
    public void CheckGameOVer()
    {
        // Skipped in Pause or GameOver, so an ended game is not ended a second time.
        if (gameState == GameController.GameState.Playing)
        {
            if (!boardMono.CheckGameOver())
            {
                GameOver(false);
            }
        }
    }

    private void HideTextPoint()
    {
        textPointsAdd.gameObject.SetActive(false);
    }

    private void RunAnimationAddMagicHat()
    {
        // This flag blocks new touches until DidRunAnimationAddMagicHat clears it.
        isRunningAddMagicHatEffect = true;

        AudioManager.PlaySound(AudioManager.Instance().collapseLevel3_2[0]);

        panelNumHatAdd = Instantiate(panelNumHatAddPrefab);

        panelNumHatAdd.SetActive(true);

        // The panel starts at the origin at zero scale and grows elastically over 1 s. After 1.6 s
        // it flies to the hat while shrinking to 0.1 over 0.5 s, then DidRunAnimationAddMagicHat
        // runs.
        panelNumHatAdd.transform.position = Vector3.zero;
        panelNumHatAdd.transform.localScale = Vector3.zero;

        iTween.ScaleTo(panelNumHatAdd, iTween.Hash("scale", Vector3.one, "time", 1f, "easeType", iTween.EaseType.easeOutElastic));

        iTween.MoveTo(panelNumHatAdd, iTween.Hash("position", magicHat.transform.position, "delay", 1.6f, "time", 0.5f, "easeType", iTween.EaseType.easeInSine,
            "onComplete", "DidRunAnimationAddMagicHat", "onCompleteTarget", gameObject));

        iTween.ScaleTo(panelNumHatAdd, iTween.Hash("scale", Vector3.one * 0.1f, "delay", 1.6f, "time", 0.5f));
    }

    private void DidRunAnimationAddMagicHat()
    {
        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);

        // ScaleFrom makes the counter jump to 1.5 and settle back to its own scale.
        iTween.ScaleFrom(textNumMagicHat.gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.5f), "delay", 0f, "time", 1.5f, "easeType", iTween.EaseType.easeOutElastic));

        Destroy(panelNumHatAdd);

        // Only now does the text show the hat that was counted when it was awarded.
        UpdateNumMagicHatText();

        particleMagicHatApply.GetComponent<ParticleSystem>().Play();

        isRunningAddMagicHatEffect = false;

        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    private void OnDestroy()
    {
        // Clearing the static stops other scripts from reaching a destroyed controller after the
        // scene unloads.
        sharedGameController = null;
    }
}
