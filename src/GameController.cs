/*
 * Runs one play session of a block-placement puzzle. Start restores saved progress or builds a
 * fresh board and block list, and Update turns single-finger touches into drags of Block objects.
 * A drop places the block on the Board, feeds it to the magic hat, or sends it back to the list.
 * Placement goes through SelectDragBlock, which scores the move, animates the points, awards a hat
 * when the score reaches a new thousand, saves progress and then checks whether any remaining
 * block still fits. The static gameState gates input: Pause and GameOver stop Update entirely, and
 * while placement or hat-award effects run, no new drag can start. GameOver records the per-mode
 * best score, reports it to the leaderboard and opens the game-over canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;



public class GameController : MonoBehaviour
{
    private GameData gameData;

    /// <summary>
    /// The explicit integer values matter because Start casts the mode to int to build the per-mode
    /// tutorial key. None (-1) has no branch of its own in UpdateBestScoreText or GameOver, so it
    /// falls through to the classic best score and leaderboard.
    /// </summary>
    public enum GameMode
    {
        None = -1,
        CanRotate = 0,
        Classic = 1,
        Bomb = 2,
        Hard = 3,
        DoubleCross = 4
    }

    /// <summary>
    /// Update returns at once in Pause and GameOver, so these states are what freeze touch
    /// handling. CheckGameOver only ends the game from Playing, which keeps GameOver from running
    /// twice.
    /// </summary>
    public enum GameState
    {
        Playing,            
        Pause,   
        GameOver
    }

    /// <summary>
    /// Static, so the value outlives this component. Start reads it to configure the board, the hat
    /// and the tutorial, so it must be set before this object starts.
    /// </summary>
    public static GameMode gameMode = GameMode.Classic;

    public static GameState gameState;

    private Bounds cameraBounds;

    private float admobHeight;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before this controller starts and after
    /// it is destroyed.
    /// </summary>
    public static GameController sharedGameController;

    public GameObject board;

    public GameObject boardUI;

    public GameObject blockList;

    public GameObject blockPrefab;

    public GameObject magicHat;

    public GameObject hatBounds;

    public GameObject hatPosition;

    public GameObject magicWandParent;

    public GameObject particleMagicHatApply;

    public Button[] buttonRotates;

    public GameObject panelNumHatAddPrefab;

    private GameObject panelNumHatAdd;

    public Text textNumMagicHat;

    public Text textPointsAdd;

    public Text textPointsScored;

    public Text textBestScore;

    public Canvas mainCanvas;

    public Canvas bombCanvas;

    /// <summary>
    /// Running score of the current game. A resumed game restores it from saved progress, and
    /// RestartGame sets it back to zero.
    /// </summary>
    public int pointsScored;

    /// <summary>
    /// Score before the latest move, used as the start value of the count-up animation in
    /// SelectDragBlock.
    /// </summary>
    private int lastPointsScored;

    private float pointsAnimDuration;

    /// <summary>
    /// The initial value is only a placeholder: each drag start replaces it with half the block's
    /// height plus one tile height, which lifts the block above the finger while it is dragged.
    /// </summary>
    private Vector3 deltaVector = new Vector3(0, 1, 0);

    /// <summary>
    /// Count of thousand-point steps already rewarded with a hat. A resumed game sets it from the
    /// saved score, so for example 2350 points gives 2 and the 1000 and 2000 marks are not rewarded
    /// again.
    /// </summary>
    private int currentNumHatAdded;

    /// <summary>
    /// Holds whatever collider the touch ray hit, even when it is not a Block, so later phases
    /// check for a Block component before acting on it.
    /// </summary>
    private GameObject gameObjectToDrag;

    private bool draggingMode;

    /// <summary>
    /// Distance from the block's original position to the touch point, kept so the block follows
    /// the finger without jumping to centre on it.
    /// </summary>
    private Vector3 offset;

    private Vector3 v3Target;

    private Vector3 touchWorldPos;

    private Vector3 dragObjectOriginal;

    private Vector3 localScaleOriginal;

    /// <summary>
    /// Despite the name, this holds the block's posInBlockList and is assigned to
    /// transform.position whenever a drag is cancelled or rejected.
    /// </summary>
    private Vector3 localPosOriginal;

    private Vector3 dragToPoint;

    /// <summary>
    /// Seconds of idle play without a drag or a shown hint. At 10 seconds Update shows a hint, and
    /// DisableBlockHint resets it to zero.
    /// </summary>
    private float hintTime;

    /// <summary>
    /// A block that still fits on the board, as returned by Board.CheckGameOver; null means nothing
    /// fits. It drives both the idle hint and the game-over decision.
    /// </summary>
    private GameObject blockHint;

    /// <summary>
    /// Scale of the hinted block captured before its hint animation, passed back on stop so the
    /// block returns to its normal size.
    /// </summary>
    private Vector3 blockHintScale = new Vector3(0, 0, 0);

    private bool isShowHint;

    private RaycastHit hit;

    private Board boardMono;

    /// <summary>
    /// Index into the leaderboard key arrays, derived from the board width, so each board size
    /// reports to its own entry. A width equal to DELTA_SIZE selects entry 0.
    /// </summary>
    public static int bestScoreIndex;
    public Button buttonChangeSkin;

    public GameObject canvasTutorialDoubleCrossPrefab;

    public GameObject canvasButtonDoubleCrossTutorial;

    public GameObject canvasPausePrefab;

    public GameObject canvasMagicHatShopPrefab;

    public GameObject canvasMagicHatTutorialPrefab;

    public GameObject canvasGameOverPrefab;

    private GameObject canvasGameOver;

    public GameObject bombPrefab;

    /// <summary>
    /// Result of the most recent validity check while dragging. It is cleared after every drop, on
    /// cancel and on resume from pause.
    /// </summary>
    private bool canFill;

    /// <summary>
    /// Tracks whether the dragged block is inside the hat bounds, so the shrink and grow tweens
    /// start only once per crossing and not on every move.
    /// </summary>
    private bool insideMagicHat;

    /// <summary>
    /// Set just before a placement is scored and cleared in SelectDragBlock, so Update ignores new
    /// touches while the placement is being applied.
    /// </summary>
    private bool isRunningEffect;

    /// <summary>
    /// True from the start of the hat-award animation until DidRunAnimationAddMagicHat ends it. It
    /// blocks new drags for that time.
    /// </summary>
    private bool isRunningAddMagicHatEffect;

    private GameObject selectedBlock;

    void Start()
    {
        // With a colour background, the scene's background object and the board UI image are
        // hidden and the theme is applied instead.
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject bgObject = GameObject.Find("background");
            if (bgObject)
            {
                bgObject.SetActive(false);
            }

            ThemeModeController.UpdateThemMode();


            boardUI.SetActive(false);
        }

        // Each prefab left unassigned in the inspector is loaded from Resources, so it is only
        // null here if the resource path is missing too.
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

        // Double Cross has no magic hat. Setting magicHat to null turns every later magicHat check
        // false, which disables hat drops and hat rewards in this mode.
        if (gameMode == GameMode.DoubleCross)
        {
            if (buttonChangeSkin != null)
            {
                buttonChangeSkin.gameObject.SetActive(false);
            }

            magicHat.SetActive(false);

            canvasButtonDoubleCrossTutorial.SetActive(true);

            magicHat = null;
        }

        // Must be set before GameOver runs, because every mode except Double Cross indexes its
        // leaderboard key array with it.
        bestScoreIndex = Board.matrixWidth - VersionConfig.DELTA_SIZE;

        gameData = GameData.GetSharedGamedata();

        gameState = GameState.Playing;

        // Other objects reach this controller through the static field, which is set here after
        // the game data and state are ready.
        sharedGameController = this;

        UpdateBestScoreText();

        UpdateNumMagicHatText();

        // The board is always initialised with a height of zero here.
        float boardHeight = 0;

        boardMono = board.GetComponent<Board>();

        boardMono.gameMode = gameMode;

        GameProgress1010 gameProgress  = ProgressData.GetGameProgress1010();

        // Resuming restores the board matrix, the bomb counter, the pending blocks and the score.
        // Without saved progress, both the board and the block list start empty or random.
        if (gameProgress != null)
        {
            boardMono.InitBoard(boardHeight, gameProgress.matrix);

            boardMono.bombGenerateCount = gameProgress.bombGenerateCount;

            blockList.GetComponent<BlockList>().RandomBlocks(gameProgress.blockList);

            pointsScored = gameProgress.pointsScored;

            // Integer division: 2350 points gives 2, so hat rewards resume from the next thousand.
            currentNumHatAdded = pointsScored / 1000;

            UpdatePointsScoredText();
        } else {

            boardMono.InitBoard(boardHeight, null);

            blockList.GetComponent<BlockList>().RandomBlocks(null);
        }

        // The key combines the mode number and the hex flag as text. For example, Classic on a
        // non-hex board gives "ShowTutorial1False". PlayerPrefs returns 0 for a missing key, so a
        // tutorial only appears after something stored 1 there, and the reset to 0 afterwards
        // means it shows once.
        string key = "ShowTutorial" + (int)gameMode + gameData.isHex;
        if (PlayerPrefs.GetInt(key) == 1)
        {
            // Classic shows no tutorial but still has its flag cleared.
            if (gameMode == GameMode.DoubleCross)
            {
                ButtonTurorialDoubleCross();
            }
            else if (gameMode != GameMode.Classic)
            {
                Instantiate(GlobalServices.shareInstance.canvasTutorialPrefab);
            }

            PlayerPrefs.SetInt(key, 0);
        }


        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Game", string.Empty);
    }

    void Layout()
    {
    }

    /// <summary>
    /// Saves a snapshot built by GameProgress1010.GetGameProgressBlockListOnly, which is narrower
    /// than the full snapshot saved after each move.
    /// </summary>
    public void SaveBlockList()
    {
        GameProgress1010 gameProgress = GameProgress1010.GetGameProgressBlockListOnly(this);
        ProgressData.SaveGameProgress1010(gameProgress);
    }

    public void ShowCanvasBuyMagicHat()
    {
        Instantiate(canvasMagicHatShopPrefab);
        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX+"square_click_magic_hats_menu");
    }

    /// <summary>
    /// Adds three hats per purchase. The count lives in the shared game data, so it carries across
    /// games.
    /// </summary>
    public void BuyMagicHat()
    {
        gameData.numMagicHat += 3;
        UpdateNumMagicHatText();
    }

    /// <summary>
    /// Clears saved progress first, so an exit right after restarting does not resume the old game.
    /// Then the score and hat counter are reset, the bomb canvas is shown again, the board and
    /// block list are rebuilt, and play resumes.
    /// </summary>
    public void RestartGame()
    {
        isRunningEffect = false;
        isRunningAddMagicHatEffect = false;

        ProgressData.SaveGameProgress1010(null);

        currentNumHatAdded = 0;

        pointsScored = 0;

        UpdateNumMagicHatText();

        UpdatePointsScoredText();

        UpdateBestScoreText();

        bombCanvas.gameObject.SetActive(true);

        boardMono.Reset();

        blockList.GetComponent<BlockList>().Reset();

        gameState = GameState.Playing;
    }

    /// <summary>
    /// Ignored while a block is held or when play is not running. Once gameState is Pause, Update
    /// stops all touch and hint handling.
    /// </summary>
    public void PauseGame()
    {
        if (gameObjectToDrag != null || gameState != GameState.Playing)
        {
            return;
        }

        gameState = GameState.Pause;

        Instantiate(canvasPausePrefab);

        Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX+"square_click_pause");
    }

    private void UpdateNumMagicHatText()
    {
        textNumMagicHat.text = gameData.numMagicHat.ToString();
    }

    private void UpdatePointsScoredText()
    {
        textPointsScored.text = pointsScored.ToString();
    }

    /// <summary>
    /// Picks the stored best score for the current mode. Classic and None both fall to the default
    /// bestScored.
    /// </summary>
    private void UpdateBestScoreText()
    {
        if (gameMode == GameMode.Hard)
        {
            textBestScore.text = gameData.bestScoredHard.ToString();
        } else if (gameMode == GameMode.CanRotate)
        {
            textBestScore.text = gameData.bestScoredRotate.ToString();
        }
        else if (gameMode == GameMode.Bomb)
        {
            textBestScore.text = gameData.bestScoredBomb.ToString();
        }
        else if (gameMode == GameMode.DoubleCross)
        {
            textBestScore.text = gameData.bestScoredDoubleCross.ToString();
        }
        else
        {
            textBestScore.text = gameData.bestScored.ToString();
        }
    }

    /// <summary>
    /// Saved progress is cleared first, so a finished game cannot be resumed. The best score for
    /// the current mode is raised only if this game beat it. Double Cross uses one leaderboard key
    /// instead of indexing by bestScoreIndex.
    /// </summary>
    public void GameOver(bool bombExploded)
    {
        ProgressData.SaveGameProgress1010(null);

        string keyLeaderboard = string.Empty;

        if (gameMode == GameMode.CanRotate)
        {
            if (pointsScored > gameData.bestScoredRotate)
            {
                gameData.bestScoredRotate = pointsScored;
            }

            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_1010_ROTATE[bestScoreIndex];
        }
        else if (gameMode == GameMode.Hard)
        {
            if (pointsScored > gameData.bestScoredHard)
            {
                gameData.bestScoredHard = pointsScored;
            }
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_1010_HARD[bestScoreIndex];
        }else if (gameMode == GameMode.Bomb)
        {
            if (pointsScored > gameData.bestScoredBomb)
            {
                gameData.bestScoredBomb = pointsScored;
            }
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_1010_BOMB[bestScoreIndex];
        }
        else if (gameMode == GameMode.DoubleCross)
        {
            if (pointsScored > gameData.bestScoredDoubleCross)
            {
                gameData.bestScoredDoubleCross = pointsScored;
            }
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_1010_DOUBLE_CROSS;
        }
        else
        {
            if (pointsScored > gameData.bestScored)
            {
                gameData.bestScored = pointsScored;
            }
            keyLeaderboard = VersionConfig.KEYS_LEADERBOARD_1010_CLASSIC[bestScoreIndex];
        }

        // Scores are only reported when the platform user is signed in. A failed report is
        // silently ignored.
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(pointsScored, keyLeaderboard, (bool success) => {
                if (success)
                {
                    Debug.Log("Success");
                }
            });
        }

        gameState = GameState.GameOver;

        canvasGameOver = Instantiate(canvasGameOverPrefab);

        var canvasGameOverScript = canvasGameOver.GetComponent<CanvasGameOver>();

        // The bomb flag passed on to the game-over canvas counts only in Bomb mode.
        canvasGameOverScript.isBombExplode = gameMode == GameMode.Bomb && bombExploded;

        GPG_CloudSaveSystem.Instance.SaveToCloud();

        // One analytics event is logged for each score layer from 0 up to the reached layer,
        // inclusive. For example, layer 2 logs game_over_at_top_0, _1 and _2.
        int layer = GlobalServices.shareInstance.GetScoresLayer(gameData.isHex, gameMode, pointsScored);

        for (int i=0; i<= layer; i++)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_at_top_" + i);
        }
    }

    public void ChangeToNextSkin()
    {
        ThemeModeController.ToNextSkin();

        UpdateSkin();
    }

    /// <summary>
    /// Redraws both the board and the pending blocks, since both show the current skin.
    /// </summary>
    public void UpdateSkin()
    {
        boardMono.UpdateSkin();

        blockList.GetComponent<BlockList>().UpdateSkin();
    }

    void Update()
    {
        

        // Nothing runs while paused or after game over, not even the hint timer.
        if (gameState == GameState.GameOver || gameState == GameState.Pause)
        {
            return;
        }

        // While a placement or hat animation runs, input is ignored unless a drag is already in
        // progress, so a held block can still be moved and dropped.
        if ((isRunningEffect || isRunningAddMagicHatEffect) && !draggingMode)
        {
            return;
        }

        // After 10 idle seconds, a block that still fits is looked up if none is cached and its
        // hint animation plays. isShowHint stops the timer until DisableBlockHint clears it.
        if (!draggingMode && !isShowHint)
        {
            hintTime += Time.deltaTime;
            if (hintTime >= 10f)
            {
                if (!blockHint)
                {
                    blockHint = boardMono.CheckGameOver();
                }

                if (blockHint)
                {
                    blockHintScale = blockHint.transform.localScale;

                    blockHint.GetComponent<Block>().RunHintAnimation(blockHintScale);
                }

                isShowHint = true;
            }
        }

        // Multi-touch is ignored entirely, so at most one touch is processed per frame.
        if (Input.touches.Length > 1)
        {
            return;
        }

        foreach (Touch touch in Input.touches)
        {

            switch (touch.phase)
            {
                // Hitting a Block starts a drag. Running tweens on the block are stopped, the hint
                // is cleared, and the scale, list position and world position are recorded for a
                // later return. The block is then raised by deltaVector and shrunk to 0.9.
                case TouchPhase.Began:

                    Ray ray = Camera.main.ScreenPointToRay(touch.position);


                    if (Physics.Raycast(ray, out hit))
                    {
                        gameObjectToDrag = hit.collider.gameObject;
                        if (gameObjectToDrag.GetComponent<Block>())
                        {

                            iTween.Stop(gameObjectToDrag);

                            DisableBlockHint();

                            localScaleOriginal = gameObjectToDrag.transform.localScale;
                            localPosOriginal = gameObjectToDrag.GetComponent<Block>().posInBlockList;
                            dragObjectOriginal = gameObjectToDrag.transform.position;

                            gameObjectToDrag.GetComponent<Block>().SetChildDragState();

                            deltaVector = new Vector3(0, gameObjectToDrag.GetComponent<Block>().blockHeight / 2 + Board.tileHeight);

                            dragToPoint = gameObjectToDrag.transform.position + deltaVector;

                            gameObjectToDrag.transform.localScale = Vector3.one * 0.9f;
                            gameObjectToDrag.transform.position = dragToPoint;

                            touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y));
                            // Measured from the position before the lift. Later moves add
                            // deltaVector back, so the block stays raised by the same amount above
                            // the finger.
                            offset = touchWorldPos - dragObjectOriginal;

                            draggingMode = true;
                        }
                    }
                    break;

                // The new position is the touch point minus the grab offset, plus the lift, with z
                // dropped to 0. For example, a grab at (1,-3) on a block at (0.8,-3.2) gives an
                // offset of (0.2,0.2), and moving the finger to (2,0) puts the block at (1.8,-0.2)
                // plus the lift.
                case TouchPhase.Moved:
                    if (gameObjectToDrag && gameObjectToDrag.GetComponent<Block>() && draggingMode)
                    {
                        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y));
                        v3Target = touchWorldPos - offset;
                        gameObjectToDrag.transform.position = new Vector3(v3Target.x, v3Target.y) + deltaVector;


                        canFill = boardMono.CheckBlockIsValid(gameObjectToDrag, true);

                        // In Double Cross, the rows and columns a valid drop would complete are
                        // highlighted live. An invalid position hides every highlight.
                        if (gameMode == GameMode.DoubleCross)
                        {
                            if (canFill) {
                                int[] rows = boardMono.CheckBlockFillAnyRows2(gameObjectToDrag);
                                int[] columns = boardMono.CheckBlockFillAnyColumns2(gameObjectToDrag);

                                boardMono.HighlightRowsAndColsCanClear(rows, columns);
                            } else
                            {
                                boardMono.HideAllCanClearHighlights();
                            }
                        }


                        // Entering the hat bounds shrinks the block to half size and tilts the
                        // wand 25 degrees. Leaving restores the drag scale of 0.9 and straightens
                        // the wand.
                        if (magicHat)
                        {
                            if (hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(gameObjectToDrag.transform.position))
                            {
                                if (!insideMagicHat)
                                {
                                    Debug.Log("Scale down");

                                    insideMagicHat = true;
                                    iTween.ScaleTo(gameObjectToDrag, Vector3.one * 0.5f, 0.2f);
                                    iTween.RotateTo(magicWandParent, new Vector3(0, 0, 25), 0.5f);
                                }
                            }
                            else
                            {
                                if (insideMagicHat)
                                {
                                    Debug.Log("Scale up");
                                    iTween.ScaleTo(gameObjectToDrag, Vector3.one * 0.9f, 1f);
                                    iTween.RotateTo(magicWandParent, new Vector3(0, 0, 0), 0.5f);

                                    insideMagicHat = false;
                                }
                            }
                        }
                    }

                    break;

                // A cancelled touch snaps the block back to its list position and clears canFill,
                // then falls through to Ended, so the block can never be placed on the board.
                case TouchPhase.Canceled:
                    if (gameObjectToDrag && gameObjectToDrag.GetComponent<Block>())
                    {
                        gameObjectToDrag.transform.position = localPosOriginal;
                        canFill = false;
                    }
                    goto case TouchPhase.Ended;

                case TouchPhase.Ended:
                    if (gameObjectToDrag && gameObjectToDrag.GetComponent<Block>())
                    {
                        // it may have grown back from the hat since the last move
                        canFill = canFill && boardMono.CheckBlockIsValid(gameObjectToDrag, true);

                        // A drop inside the hat bounds takes priority over placing on the board.
                        if (magicHat)
                        {
                            if (hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(gameObjectToDrag.transform.position))
                            {
                                // With a hat available, one is used, the block is swapped for a
                                // small block, and progress is saved locally and to cloud. With
                                // none, the block returns to the list and the shop opens.
                                if (gameData.numMagicHat > 0)

                                {
                                    AudioManager.PlaySound(AudioManager.Instance().newMagicHat);

                                    gameData.numMagicHat--;

                                    if (gameData.numMagicHat < 0)
                                    {
                                        gameData.numMagicHat = 0;
                                    }

                                    UpdateNumMagicHatText();

                                    particleMagicHatApply.GetComponent<ParticleSystem>().Play();

                                    blockList.GetComponent<BlockList>().ReplaceBlockWithSmallBlock(gameObjectToDrag);

                                    GameProgress1010 gameProgress = GameProgress1010.GetGameProgress(this);
                                    ProgressData.SaveGameProgress1010(gameProgress);

                                    GPG_CloudSaveSystem.Instance.SaveToCloud();
                                }
                                else
                                {
                                    gameObjectToDrag.GetComponent<Block>().SetChildNormalState();
                                    gameObjectToDrag.transform.localScale = localScaleOriginal;
                                    iTween.MoveTo(gameObjectToDrag, localPosOriginal, 0.2f);

                                    ShowCanvasBuyMagicHat();
                                }
                            }
                            else
                            {
                                // A valid drop is placed on the board and scored. isRunningEffect
                                // is set first so Update ignores new touches until SelectDragBlock
                                // finishes.
                                if (canFill)
                                {
                                    AudioManager.PlaySound(AudioManager.Instance().drop);
                                    iTween.ScaleTo(gameObjectToDrag, Vector3.one, 0.5f);

                                    boardMono.PlaceSelectedBlockInPosition(gameObjectToDrag);

                                    selectedBlock = gameObjectToDrag;

                                    isRunningEffect = true;

                                    SelectDragBlock();
                                }
                                else
                                {
                                    // An invalid drop returns the block at once, removes any row
                                    // and column highlights, and runs the game-over check.
                                    AudioManager.PlaySound(AudioManager.Instance().returned);

                                    iTween.Stop(gameObjectToDrag);
                                    gameObjectToDrag.GetComponent<Block>().SetChildNormalState();
                                    gameObjectToDrag.transform.localScale = localScaleOriginal;
                                    gameObjectToDrag.transform.position = localPosOriginal;

                                    boardMono.HideAllCanClearHighlights();

                                    CheckGameOver();
                                }
                            }
                        } else
                        {
                            // With no hat, as in Double Cross, the drop is either placed or
                            // returned, with the same steps as above.
                            if (canFill)
                            {
                                AudioManager.PlaySound(AudioManager.Instance().drop);

                                iTween.ScaleTo(gameObjectToDrag, Vector3.one, 0.5f);

                                boardMono.PlaceSelectedBlockInPosition(gameObjectToDrag);

                                selectedBlock = gameObjectToDrag;


                                isRunningEffect = true;

                                SelectDragBlock();
                            }
                            else
                            {
                                AudioManager.PlaySound(AudioManager.Instance().returned);

                                iTween.Stop(gameObjectToDrag);
                                gameObjectToDrag.GetComponent<Block>().SetChildNormalState();
                                gameObjectToDrag.transform.localScale = localScaleOriginal;
                                gameObjectToDrag.transform.position = localPosOriginal;

                                boardMono.HideAllCanClearHighlights();

                                CheckGameOver();
                            }
                        }

                        // Drag state is reset after every drop, whatever the outcome, so the next
                        // touch starts clean.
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

    /// <summary>
    /// Board.SetSelectedBlock commits the placed block and returns the points earned, with the
    /// cleared-line points as an out value. Nothing else happens when the change is not positive.
    /// Otherwise the score counts up over 0.5 seconds, a floating "+N" rises and falls at the
    /// block's screen position, and the block is removed from the list. Progress is saved and the
    /// game-over check runs only after that removal, so neither sees the placed block as still
    /// pending.
    /// </summary>
    private void SelectDragBlock()
    {
        int clearedPoints = 0;

        int pointChange = boardMono.SetSelectedBlock(selectedBlock, out clearedPoints);

        if (pointChange > 0)
        {
            lastPointsScored = pointsScored;

            pointsScored += pointChange;

            pointsAnimDuration = 0.5f;

            StartCoroutine(Utilities.CoroutineIncreasePoint(textPointsScored, pointsAnimDuration, lastPointsScored, pointsScored));

            textPointsAdd.text = "+" + pointChange;
            textPointsAdd.gameObject.SetActive(true);

            Vector3 pos = selectedBlock.transform.position;

            textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(pos);

            if (magicHat)
            {

                // A hat is awarded when the score reaches a new thousand. Only one hat is added
                // per move, even when a move crosses more than one thousand, because the counter
                // jumps straight to the new value. For example, going from 1900 to 3100 sets the
                // counter to 3 and adds one hat.
                int newNumHatAdd = pointsScored / 1000;



                if (newNumHatAdd > 0 && newNumHatAdd > currentNumHatAdded)
                {
                    currentNumHatAdded = newNumHatAdd;
                    // The hat count rises here, but the label only changes when the award
                    // animation lands, half a second later plus the animation time.
                    gameData.numMagicHat++;
                    Invoke("RunAnimationAddMagicHat", 0.5f);
                }

            }

            iTween.MoveBy(textPointsAdd.transform.gameObject, iTween.Hash("amount", new Vector3(0, 100, 0), "time", 1f, "easeType", iTween.EaseType.easeOutExpo));

            // The second tween starts 0.3 seconds into the first and moves the text back down.
            // When it completes, HideTextPoint hides the label on this object.
            iTween.MoveBy(textPointsAdd.transform.gameObject, iTween.Hash("amount", new Vector3(0, -100, 0), "delay", 0.3f, "time", 0.4f, "easeType", iTween.EaseType.easeOutBack, "onComplete", "HideTextPoint",
                "onCompleteTarget", gameObject));

            blockList.GetComponent<BlockList>().RemoveBlock(selectedBlock);

            if (clearedPoints > 0)
            {
                // Row and column highlights are hidden 0.3 seconds before Board.waitTime, and only
                // when the move cleared lines.
                Invoke("HideAllCanClearHighlights", Board.waitTime - 0.3f);
            }

            CheckDoubleCrossDots();

            isRunningEffect = false;

            GameProgress1010 gameProgress = GameProgress1010.GetGameProgress(this);
            ProgressData.SaveGameProgress1010(gameProgress);

            CheckGameOver();
        }
    }

    /// <summary>
    /// Ends the game only while playing, and only when the board finds no pending block that fits.
    /// The block it finds is kept as the next hint.
    /// </summary>
    private void CheckGameOver()
    {
        if (gameState == GameState.Playing)
        {
            blockHint = boardMono.CheckGameOver();

            if (!blockHint)
            {
                GameOver(false);
            }
        }
    }

    private void HideAllCanClearHighlights()
    {
        boardMono.HideAllCanClearHighlights();
    }

    /// <summary>
    /// In Double Cross, tiles are counted per tag group "Tile0" to "Tile2". Each tile in a group of
    /// at least 10 gets one dot per full ten. For example, 23 tiles give each tile 2 dots, and 9
    /// tiles give none.
    /// </summary>
    private void CheckDoubleCrossDots()
    {
         if (gameMode == GameMode.DoubleCross)
        {
            for(int k = 0; k<3; k++)
            {
                GameObject[] totalTilesOnGroup = GameObject.FindGameObjectsWithTag("Tile" + k);
                if (totalTilesOnGroup.Length >= 10)
                {
                    int numDots = totalTilesOnGroup.Length / 10;

                    foreach (GameObject tileObj in totalTilesOnGroup)
                    {
                        tileObj.GetComponent<Tile>().AddDots(numDots);
                    }
                }
                Debug.Log("=== Group " +  k + ": " + totalTilesOnGroup.Length);
            }
        }
         
    }

    private void HideTextPoint()
    {
        textPointsAdd.gameObject.SetActive(false);
    }

    /// <summary>
    /// Also called from outside the class. It always resets the idle timer, but stops the hint
    /// animation only when one is showing.
    /// </summary>
    public void DisableBlockHint()
    {
        hintTime = 0;
        if (blockHint && isShowHint)
        {
            blockHint.GetComponent<Block>().StopRunHintAnimation(blockHintScale);
            isShowHint = false;
        }
    }

    /// <summary>
    /// Pops a panel from zero to full size at the world origin. After 1.6 seconds it flies to the
    /// hat and shrinks to 0.1 over 0.5 seconds, then DidRunAnimationAddMagicHat runs. It is only
    /// invoked when magicHat is set, which its position lookup depends on.
    /// </summary>
    private void RunAnimationAddMagicHat()
    {
        isRunningAddMagicHatEffect = true;

        AudioManager.PlaySound(AudioManager.Instance().collapseLevel3_2[0]);

        panelNumHatAdd = Instantiate(panelNumHatAddPrefab);

        panelNumHatAdd.gameObject.SetActive(true);

        panelNumHatAdd.transform.localScale = Vector3.one;

        panelNumHatAdd.transform.position = Vector3.zero;
        panelNumHatAdd.transform.localScale = Vector3.zero;

        iTween.ScaleTo(panelNumHatAdd.gameObject, iTween.Hash("scale", Vector3.one, "time", 1f, "easeType", iTween.EaseType.easeOutElastic));


        iTween.MoveTo(panelNumHatAdd.gameObject, iTween.Hash("position", magicHat.transform.position, "delay", 1.6f, "time", 0.5f, "easeType", iTween.EaseType.easeInSine,
            "onComplete", "DidRunAnimationAddMagicHat", "onCompleteTarget", gameObject));

        iTween.ScaleTo(panelNumHatAdd.gameObject, iTween.Hash("scale", Vector3.one * 0.1f, "delay", 1.6f, "time", 0.5f));
    }

    /// <summary>
    /// Ends the award: the hat label bounces from 1.5x and shows the count raised earlier, the
    /// panel is destroyed, particles play, input is unblocked and the data is saved to cloud.
    /// </summary>
    private void DidRunAnimationAddMagicHat()
    {
        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);

        iTween.ScaleFrom(textNumMagicHat.gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.5f), "delay", 0f, "time", 1.5f, "easeType", iTween.EaseType.easeOutElastic));

        Destroy(panelNumHatAdd);

        UpdateNumMagicHatText();

        particleMagicHatApply.GetComponent<ParticleSystem>().Play();

        isRunningAddMagicHatEffect = false;

        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    /// <summary>
    /// Refreshes the cached hint block without ending the game, unlike the private CheckGameOver.
    /// </summary>
    public void CheckGameOVer()
    {
        blockHint = boardMono.CheckGameOver();
    }

    private void OnApplicationQuit()
    {
        
    }

    /// <summary>
    /// On resume, a drag still in progress is cancelled and the block is returned to the list, so a
    /// touch that ended while the app was in the background does not leave the block stuck in the
    /// air.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
        } else
        {
            if(draggingMode && gameObjectToDrag) {
                iTween.Stop(gameObjectToDrag);
                gameObjectToDrag.GetComponent<Block>().SetChildNormalState();
                gameObjectToDrag.transform.localScale = localScaleOriginal;
                gameObjectToDrag.transform.position = localPosOriginal;

                draggingMode = false;
                gameObjectToDrag = null;
                canFill = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Clears the static reference so it never points to a destroyed controller.
        sharedGameController = null;
    }

    /// <summary>
    /// Called from Start on the first Double Cross run, and from a UI button.
    /// </summary>
    public void ButtonTurorialDoubleCross()
    {
        Instantiate(canvasTutorialDoubleCrossPrefab);
    }
}
