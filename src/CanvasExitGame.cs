/*
 * A quit-confirmation dialog that can be reached through a static field while it is open and
 * clears that field on either answer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CanvasExitGame : CanvasGame
{
    public static CanvasExitGame shareInstance = null;

    // Use this for initialization
    public override void Start()
    {
        // base.Start is not called, so this panel does not run the inherited slide-in.
        shareInstance = this;
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ButtonYes()
    {
        StartCoroutine(Quit());
        shareInstance = null;
    }

    public void ButtonNo()
    {
        Destroy(this.gameObject);
        shareInstance = null;
    }

    public static IEnumerator Quit()
    {
        yield return new WaitForEndOfFrame();
        Application.Quit();
    }
}
