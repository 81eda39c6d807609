/*
 * An on-screen debug log that survives scene loads: static callers append lines to one shared text
 * field through an instance that is found the first time it is needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasDebug : MonoBehaviour
{
    public Text textDebug;

    private static CanvasDebug sharedInstance = null;
    private static bool didFind = false;

    public static CanvasDebug GetSharedInstance()
    {
        // didFind allows only one name search. If that search fails, or the found canvas is later
        // destroyed by CloseCanvas, every later LogMessage call does nothing.
        if (sharedInstance == null && !didFind)
        {
            GameObject debugPrefab = GameObject.Find("CanvasDebug");
            if (debugPrefab != null)
            {
                sharedInstance = debugPrefab.GetComponent<CanvasDebug>();
            }
            didFind = true;
        }

        return sharedInstance;
    }

    public static void LogMessage(string message)
    {
        CanvasDebug canvasDebug = GetSharedInstance();
        if (canvasDebug != null)
        {
            canvasDebug.textDebug.text += (message + "\r\n");
        }
    }

    // Use this for initialization
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void CloseCanvas()
    {
        Destroy(this.gameObject);
    }
}
