/*
 * Pause popup that resumes play when it finishes hiding, restarts the active controller, or goes
 * back to the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class CanvasPause : CanvasGame
{		
	// Use this for initialization
    public override void Start()
    {
        base.Start();
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RestartGame()
    {
        // The panel starts hiding before the restart, and its end callback still sets the game
        // back to Playing.
        this.HidePanelMain();

        if (GameData.GetSharedGamedata().isHex)
        {
            GameControllerHex.sharedGameController.RestartGame();
        }
        else
        {
            GameController.sharedGameController.RestartGame();
        }
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "pause_click_restart");
    }

    public void BackToHome()
    {
        // The menu scene loads without the hide animation and without resetting the state to
        // Playing.
        SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "pause_click_back_home");
    }

    public override void DidHidePanelMain()
    {
        if (GameData.GetSharedGamedata().isHex)
        {
            GameControllerHex.gameState = GameController.GameState.Playing;
        }
        else
        {
            GameController.gameState = GameController.GameState.Playing;
        }

        base.DidHidePanelMain();
    }
}
