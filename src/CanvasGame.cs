/*
 * Base for popup canvases: Start slides panelMain down from above the screen to the centre, and
 * HidePanelMain slides it back up while fading panelBgr, then destroys the whole canvas.
 * Subclasses override the Did callbacks, which iTween calls by name on this object.
 */
using UnityEngine;

public class CanvasGame : MonoBehaviour
{
    public GameObject panelBgr;
    public GameObject panelMain;

    // Use this for initialization
    public virtual void Start()
    {
        ShowPanelMain();

    }

    // Update is called once per frame
    void Update()
    {

    }

    public virtual void ShowPanelMain()
    {
        Vector3 positionReplace = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

        Vector3 finalPosition = positionReplace;
        // Half the screen plus half the panel lifts the panel above the screen. For a
        // 1920-pixel-high screen and an 800-pixel panel it starts at y = 960 + 960 + 400 = 2320
        // and moves to 960 in 0.5 s.
        float height = Screen.height / 2f + panelMain.GetComponent<RectTransform>().rect.height / 2f;
        positionReplace += new Vector3(0, height, 0);
        panelMain.transform.position = positionReplace;

        iTween.MoveTo(panelMain, iTween.Hash("position", finalPosition, "time", 0.5f
                                            , "onComplete", "DidShowPanelMain"
                                            , "onCompleteTarget", this.gameObject));
    }

    public virtual void DidShowPanelMain()
    {

    }

    public virtual void HidePanelMain()
    {
        Vector3 finalPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
        float height = Screen.height / 2f + panelMain.GetComponent<RectTransform>().rect.height / 2f;
        finalPosition += new Vector3(0, height, 0);

        iTween.MoveTo(panelMain, iTween.Hash("position", finalPosition, "time", 0.5f));
        // The 0.2 s fade, not the 0.5 s slide, triggers DidHidePanelMain, so the canvas is
        // destroyed before the slide ends.
        iTween.FadeTo(panelBgr, iTween.Hash("alpha", 0, "time", 0.2f
                                                    , "onComplete", "DidHidePanelMain"
                                                    , "onCompleteTarget", this.gameObject));
    }

    public virtual void DidHidePanelMain()
    {
        Destroy(this.gameObject);
    }
}
