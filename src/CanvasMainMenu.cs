/*
 * Drives the home screen: each public method is a button handler that opens an overlay prefab,
 * switches scene or starts a platform action, then logs a Firebase event named with
 * VersionConfig.PREFIX. Start runs the base canvas setup and reports the "Home" screen. The 1010
 * and hex buttons both go through ButtonPlay, which opens the new-game overlay and tags it with
 * the board kind. Double Cross skips that overlay and loads the game scene directly. Board size,
 * game mode and theme live in static state on Board, GameController and ThemeModeController, which
 * these handlers set before the next scene reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class CanvasMainMenu : CanvasGame
{
    // Use this for initialization
    public override void Start()
    {
        base.Start();
        FirebaseAnalytics.SetCurrentScreen("Home", string.Empty);
        // With a colour background, the object named "background" is hidden and the theme is
        // applied instead.
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject background = GameObject.Find("background");
            background.SetActive(false);

            ThemeModeController.UpdateThemMode();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ButtonPlay1010()
    {
        ButtonPlay(false);
    }
    public void ButtonPlayHex()
    {
        ButtonPlay(true);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_hex");
    }

    /// <summary>
    /// Sets the shared hex flag, the mode and the skin before the scene load, because the game
    /// scene reads that static state when it starts.
    /// </summary>
    public void ButtonPlayDoubleCross()
    {
        GameData.GetSharedGamedata().isHex = false;
        GameController.gameMode = GameController.GameMode.DoubleCross;
        ThemeModeController.InitCurrentSkin();
        SceneManager.LoadScene(VersionConfig.SCENE_GAME_1010_NAME);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_double_cross");
    }

    /// <summary>
    /// Instantiates the CanvasNewGame overlay over this menu and passes isHex to it. For 1010
    /// boards the event name ends in the current board width, so a width of 8 logs
    /// "home_click_play_1010_8". Any exception while logging is caught and printed, so the overlay
    /// stays open either way.
    /// </summary>
    public void ButtonPlay(bool isHex)
    {
        GameObject prefab = Resources.Load("Prefab/CanvasNewGame") as GameObject;
        GameObject prefabInstance = Instantiate(prefab);
        prefabInstance.GetComponent<CanvasNewGame>().isHex = isHex;

        try
        {
            if (!isHex)
            {
                FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_1010_" + Board.matrixWidth);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
    }
    public void ButtonLeader()
    {
        Social.ShowLeaderboardUI();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_leaderboard");
    }

    public void ButtonSettings()
    {
        GameObject prefab = Resources.Load("Prefab/CanvasSelectSkin") as GameObject;
        Instantiate(prefab);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_settings");
    }

    public void ButtonRate()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_rate");
    }

    /// <summary>
    /// Starts the remove-ads purchase while ads are still enabled; otherwise it only shows the
    /// panel saying ads are already removed.
    /// </summary>
    public void ButtonNoAds()
    {
        GameData gameData = GameData.GetSharedGamedata();
        if (gameData.isAdmobEnable)
        {
            Purchaser inAppPurchaser = GlobalServices.shareInstance.inAppPurchaser;
            inAppPurchaser.BuyRemoveAds();
            FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_remove_ads");
        }
        else
        {
            GameObject canvasDidRemoveAds = Resources.Load("Prefab/CanvasDidRemoveAds") as GameObject;
            Instantiate(canvasDidRemoveAds);
        }
    }

    /// <summary>
    /// Sets a square board before calling ButtonPlay, so the width in the logged event is the new
    /// size.
    /// </summary>
    public void ButtonPlay1010WithSize(int size)
    {
        Board.matrixWidth = Board.matrixHeight = size;
        ButtonPlay(false);
    }

    public void ButtonToogleDayNight()
    {
        bool isDayMode = ThemeModeController.ToogleThemeMode();
        // A bool concatenates as "True" or "False", giving for example
        // "home_select_day_mode_True".
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_select_day_mode_" + isDayMode);
    }

    public void ButtonShowTutorial()
    {
        SceneManager.LoadScene("TutorialScene");
        // The bool is appended as text, so these keys read "ShowTutorial0False" to
        // "ShowTutorial4False" (five keys) and, below, "ShowTutorial0True" to "ShowTutorial3True"
        // (four keys), each set to 1.
        PlayerPrefs.SetInt("ShowTutorial0" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial1" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial2" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial3" + false, 1);
        PlayerPrefs.SetInt("ShowTutorial4" + false, 1);

        PlayerPrefs.SetInt("ShowTutorial0" + true, 1);
        PlayerPrefs.SetInt("ShowTutorial1" + true, 1);
        PlayerPrefs.SetInt("ShowTutorial2" + true, 1);
        PlayerPrefs.SetInt("ShowTutorial3" + true, 1);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_tutorial");
    }
}
