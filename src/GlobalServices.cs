/*
 * A persistent service object. Awake publishes it as shareInstance and keeps it across scene
 * loads. Start signs the player in, and on success with needLoadFromCloud set, loads the cloud
 * save. Update opens the exit dialog on Escape unless one already exists.
 */
using UnityEngine;

public class GlobalServices : MonoBehaviour
{
    public static GlobalServices shareInstance;

    public static bool needLoadFromCloud;

    public Purchaser inAppPurchaser;

    public GameObject canvasTutorialPrefab;

    public GameObject canvasExitGamePrefab;

    void Awake()
    {
        shareInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        inAppPurchaser = GetComponent<Purchaser>();

        Social.localUser.Authenticate((bool success) => {
            GameData.GetSharedGamedata();

            if (success && needLoadFromCloud)
            {
                // The flag is cleared before loading, so a later successful sign-in does not load
                // again.
                needLoadFromCloud = false;
                GPG_CloudSaveSystem.Instance.LoadFromCloud();
            }
        });
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanvasExitGame.shareInstance == null)
        {
            Instantiate(canvasExitGamePrefab);
        }
    }

    // how many score tiers the points reached
    public int GetScoresLayer(bool isHex, GameController.GameMode gameMode, int points)
    {
        int[] tiers = { 500, 1000, 2000, 5000, 10000 };
        int layer = 0;

        // Example: 1500 passes 500 and 1000 and stops at 2000, giving 2. Any value of 10000 or
        // more gives 5.
        while (layer < tiers.Length && points >= tiers[layer])
        {
            layer++;
        }

        return layer;
    }
}
