/*
 * A magic-hat shop panel that slides in on start and sends its buttons to the shared in-app
 * purchaser, to the tutorial prefab of the active controller, or to the inherited hide animation.
 * It logs a Firebase event for each choice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class CanvasBuyMagicHat : CanvasGame {

	// Use this for initialization
	public override void Start ()
	{
	    base.Start();
        // Passing true also collects buttons on inactive children, so each one gets its sprite's
        // native pixel size even if it is hidden at start.
        Button[] buttons = this.GetComponentsInChildren<Button>(true);
        foreach (var button in buttons)
        {
            button.GetComponent<Image>().SetNativeSize();
        }
	}
	
	
	public void ButtonBuyMagicHat()
	{
	    GlobalServices.shareInstance.inAppPurchaser.Buy3MagicHats();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_buy");
    }

	public void ButtonNoAds()
	{
	    GameData gameData = GameData.GetSharedGamedata();
	    // The remove-ads purchase starts only while ads are still enabled. Otherwise a prefab is
	    // loaded from Resources and shown instead of a purchase.
	    if (gameData.isAdmobEnable)
	    {
	        GlobalServices.shareInstance.inAppPurchaser.BuyRemoveAds();
            FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_remove_ads");
        }
	    else
	    {
	        GameObject canvasDidRemoveAds = Resources.Load("Prefab/CanvasDidRemoveAds") as GameObject;
            Instantiate(canvasDidRemoveAds);
        }
	}

	public void ButtonBack()
	{
		HidePanelMain ();
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_back");
    }

	public void ButtonQuestion()
	{
		if (GameData.GetSharedGamedata ().isHex) {
			Instantiate (GameControllerHex.sharedGameController.canvasMagicHatTutorialPrefab);
		} else {
			Instantiate (GameController.sharedGameController.canvasMagicHatTutorialPrefab);
		}
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "magic_hat_menu_click_tutorial");
    }
}
