/*
 * Runs the skin-picker overlay: one button per skin, each showing a gray background and a block
 * tinted with that skin's shape colour. Selecting a skin darkens its button, resets the others and
 * applies the skin through ThemeModeController. The isStarted flag keeps the initial selection
 * made during Start from being logged as a user change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class CanvasSelectSkin : MonoBehaviour
{
    public Button[] buttons;
    public GameObject mainPanel;
    private bool isStarted = false;
    // Use this for initialization
    void Start()
    {
        mainPanel.GetComponent<Image>().color = Camera.main.backgroundColor;

        // Button i is tinted with shapeColors[i], so the order of buttons must match the colour
        // order. imgs[0] is taken as the background and imgs[1] as the block.
        int i = 0;
        foreach (Button button in buttons)
        {
            Image[] imgs = button.GetComponentsInChildren<Image>();
            Image imgBgr = imgs[0];
            imgBgr.color = Utilities.getColorFromRGB(160, 160, 160);

            Image imgBlock = imgs[1];
            imgBlock.color = BlockRandomData.getSharedInstance().shapeColors[i];
            i++;
        }
        // Marks the saved skin; isStarted is still false here, so no analytics event is sent.
        ButtonSelect(ThemeModeController.CurrentSkinIndex());
        isStarted = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Gray 100 marks the chosen button and gray 160 the rest, then the skin at that index is
    /// applied.
    /// </summary>
    public void ButtonSelect(int index)
    {
        int i = 0;
        foreach (Button button in buttons)
        {
            Image[] imgs = button.GetComponentsInChildren<Image>();
            Image imgBgr = imgs[0];
            if (i != index)
            {
                imgBgr.color = Utilities.getColorFromRGB(160, 160, 160);
            }
            else
            {
                imgBgr.color = Utilities.getColorFromRGB(100, 100, 100);
            }

            i++;
        }

        ThemeModeController.UpdateToSkinIndex(index);
        if (isStarted)
        {
            FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "settings_click_change_skin_" + index);
        }
    }

    public void ButtonBack()
    {
        Destroy(this.gameObject);
    }
}
