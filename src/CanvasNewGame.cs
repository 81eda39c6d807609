/*
 * Mode picker for starting a game: each mode button stores its choice and slides the panel out.
 * Only when the hide finishes is the game scene loaded for the chosen board, hex or square, with
 * the mode passed through a static field on that board's controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class CanvasNewGame : CanvasGame
{
    public Button buttonHard;

    private GameController.GameMode gameMode = GameController.GameMode.None;

    public bool isHex = false;
    // Use this for initialization
    void Start()
    {
        base.Start();

        if (isHex) {
            // The hex variant offers no hard-mode button.
            buttonHard.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private string GetGameName()
    {
        if (isHex)
        {
            return "hex";
        }
        return "square";
    }

    public void ButtonClassic()
    {
        gameMode = GameController.GameMode.Classic;
        HidePanelMain();
        // The event name joins board and mode, for example home_click_play_hex_classic.
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_classic");
    }

    public void ButtonBombMode()
    {
        gameMode = GameController.GameMode.Bomb;
        HidePanelMain();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_bomb");
    }

    public void ButtonHardMode()
    {
        gameMode = GameController.GameMode.Hard;
        HidePanelMain();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_hard");
    }

    public void ButtonRotateMode()
    {
        gameMode = GameController.GameMode.CanRotate;
        HidePanelMain();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_rotate");
    }


    public override void DidHidePanelMain()
    {
        // Destroy takes effect at the end of the frame, so the scene load below still runs after
        // it.
        base.DidHidePanelMain();
        LoadGameScene(isHex, gameMode);
    }

    public static void LoadGameScene(bool isHexVal, GameController.GameMode gameModeVal)
    {
        // With GameMode.None, the starting value, nothing loads, so a hide without a chosen mode
        // only closes the picker.
        if (gameModeVal != GameController.GameMode.None)
        {
            GameData.GetSharedGamedata().isHex = isHexVal;
            if (GameData.GetSharedGamedata().isHex)
            {
                // The mode goes into a static field, which keeps its value across the scene load
                // that follows.
                GameControllerHex.gameMode = gameModeVal;
                ThemeModeController.InitCurrentSkin();
                SceneManager.LoadScene(VersionConfig.SCENE_GAME_HEX_NAME);
            }
            else
            {
                GameController.gameMode = gameModeVal;
                ThemeModeController.InitCurrentSkin();
                SceneManager.LoadScene(VersionConfig.SCENE_GAME_1010_NAME);
            }
        }
    }
}
