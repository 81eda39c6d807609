/*
 * Game-over popup: Start plays the out-of-moves sound, hides the message panel and slides in the
 * main panel. When the slide ends it plays the game-over sound, counts the final score up from
 * zero and may show an interstitial ad. GameData.isHex picks the hex or square controller each
 * time a score is read or a restart is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class CanvasGameOver : CanvasGame
{
    public Image mainImage;
    public GameObject panelMessage;
    public Sprite spriteBombExplodedMsg;
    public Sprite spriteBombExploded;

    public Text textMessage;
    public Text textFinalPoints;
    public bool isBombExplode;

    public GameObject panelLeftHand, panelRightHand;

    private ParticleSystem par1,par2;

    //Test
    public void CheckTest()
    {
        // These test hooks forward straight to the active controller's game-over check or restart.
        if (GameData.GetSharedGamedata().isHex)
        {
            GameControllerHex.sharedGameController.CheckGameOVer();
        }
        else
        {
            GameController.sharedGameController.CheckGameOVer();
        }
    }

    public void RestartTest()
    {
        if (GameData.GetSharedGamedata().isHex)
        {
            GameControllerHex.sharedGameController.RestartGame();
        }
        else
        {
            GameController.sharedGameController.RestartGame();
        }
    }

    // Use this for initialization
    public override void Start()
    {
        // The sprite is swapped before the panel is shown, so the bomb image is already in place
        // when the panel slides in.
        if (isBombExplode)
        {
            mainImage.sprite = spriteBombExploded;
        }
        ShowPanel();

    }

    void ShowPanel()
    {
        FirebaseAnalytics.SetCurrentScreen("Game Over", string.Empty);
        AudioManager.PlaySound(AudioManager.Instance().outOfMove);
        // This is called directly, so the message panel is switched off at once rather than after
        // an animation.
        DidShowPanelMessage();
    }

    void Awake()
    {
    }

    void DidShowPanelMessage()
    {
        panelMessage.gameObject.SetActive(false);
        panelMain.gameObject.SetActive(true);

        ShowPanelMain();
    }

    public override void DidShowPanelMain()
    {
        AudioManager.PlaySound(AudioManager.Instance().gameOver);
        float timeDuration = 0.5f;
        int pointsScored = 0;
        if (GameData.GetSharedGamedata().isHex)
        {
            pointsScored = GameControllerHex.sharedGameController.pointsScored;
        }
        else
        {
            pointsScored = GameController.sharedGameController.pointsScored;
        }
        // Animates textFinalPoints from 0 up to the controller's score over 0.5 s.
        StartCoroutine(Utilities.CoroutineIncreasePoint(textFinalPoints, timeDuration, 0, pointsScored));

        
        //Show interstial ads
        GameData gameData = GameData.GetSharedGamedata();
        if (gameData.isAdmobEnable)
        {
            // The ad object is found by its name, and the interstitial is requested only while
            // GameData has ads enabled.
            GameObject googleAdMobObject = GameObject.Find("Admob");
            googleAdMobObject.GetComponent<GoogleMobileAdsDemoScript>().ShowInterstitial();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RestartGame()
    {
        // Hiding starts first. The restart is sent in the same frame, and the fade and its later
        // destroy keep running.
        this.HidePanelMain();
        if (GameData.GetSharedGamedata().isHex)
        {
            GameControllerHex.sharedGameController.RestartGame();
        }
        else
        {
            GameController.sharedGameController.RestartGame();
        }
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_click_restart");
    }

    public void BackToHome()
    {
        this.HidePanelMain();
        SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "game_over_click_home");
    }
    public override void HidePanelMain()
    {
        base.HidePanelMain();
    }
}
