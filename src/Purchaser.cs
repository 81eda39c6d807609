/*
 * Runs in-app purchases through Store.Purchase and applies them. Three magic hats go to whichever
 * game controller is present, the square board first. Removing ads turns off isAdmobEnable in the
 * shared game data. After a successful purchase, the data is saved locally and to the cloud; a
 * failed purchase changes nothing.
 */
using UnityEngine;

public class Purchaser : MonoBehaviour
{
    private const string PRODUCT_3_MAGIC_HATS = "magic_hats_3";
    private const string PRODUCT_REMOVE_ADS = "remove_ads";

    public void Buy3MagicHats()
    {
        if (!BuyProduct(PRODUCT_3_MAGIC_HATS))
        {
            return;
        }

        // Only one controller receives the hats, even if both exist.
        if (GameController.sharedGameController != null)
        {
            GameController.sharedGameController.BuyMagicHat();
        }
        else if (GameControllerHex.sharedGameController != null)
        {
            GameControllerHex.sharedGameController.BuyMagicHat();
        }

        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    public void BuyRemoveAds()
    {
        if (!BuyProduct(PRODUCT_REMOVE_ADS))
        {
            return;
        }

        GameData.GetSharedGamedata().isAdmobEnable = false;

        GPG_CloudSaveSystem.Instance.SaveToCloud();
    }

    private bool BuyProduct(string productId)
    {
        bool paid = Store.Purchase(productId);
        Debug.Log("Purchase " + productId + ": " + (paid ? "paid" : "not paid"));

        return paid;
    }
}
