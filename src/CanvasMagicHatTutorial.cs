/*
 * A two-page magic-hat tutorial that also shows the player's hat count when a label for it is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasMagicHatTutorial : CanvasGame
{
    public Text textPage;

    private int page = 1;
    public Text textContent1, textContent2, textNumHat;

    // Use this for initialization
    public override void Start()
    {
        base.Start();

        if (textNumHat != null)
        {
            textNumHat.text = "x" + GameData.GetSharedGamedata().numMagicHat.ToString();
        }
    }

    public void ButtonNextPage()
    {
        // page starts at 1, so the first press shows page 2 and the second press (page 3) closes
        // the tutorial.
        this.page++;
        if (page == 2)
        {
            textContent1.gameObject.SetActive(false);
            textContent2.gameObject.SetActive(true);
            textPage.text = "2/2";
        }
        else
        {
            HidePanelMain();
        }
    }
}
