/*
 * Keeps one AudioManager that survives scene loads and plays one-shot clips through its own
 * AudioSource, unless GameData has sound turned off. Instance() creates the object on demand;
 * Awake stores it in the static field, so either path leaves instance set. Awake also replaces
 * every unassigned clip with an empty AudioClip, and every empty clip array with a one-element
 * array, so callers always find a clip object and at least index 0.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;

    public AudioClip bombCancel;
    public AudioClip bombExploded;
    public AudioClip bombOpen;
    public AudioClip outOfMove;
    public AudioClip gameOver;
    public AudioClip newMagicHat;
    public AudioClip drop;
    public AudioClip returned;

    public AudioClip[] collapseLevel1_1;
    public AudioClip[] collapseLevel1_2;
    public AudioClip[] collapseLevel2_1;
    public AudioClip[] collapseLevel2_2;
    public AudioClip[] collapseLevel3_1;
    public AudioClip[] collapseLevel3_2;

    private AudioSource audioSource;

    public static AudioManager Instance()
    {
        if (!instance)
        {
            // Adding the component runs Awake at once, which sets instance before the return
            // below.
            new GameObject("AudioManager").AddComponent<AudioManager>();
        }

        return instance;
    }

    public static void PlaySound(AudioClip clip)
    {
        if (!GameData.GetSharedGamedata().isSoundOff)
        {
            // The sound flag is read on every call, so muting takes effect on the next sound.
            Instance().audioSource.PlayOneShot(clip);
        }
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;

        bombCancel = Blank(bombCancel);
        bombExploded = Blank(bombExploded);
        bombOpen = Blank(bombOpen);
        outOfMove = Blank(outOfMove);
        gameOver = Blank(gameOver);
        newMagicHat = Blank(newMagicHat);
        drop = Blank(drop);
        returned = Blank(returned);

        collapseLevel1_1 = Blank(collapseLevel1_1);
        collapseLevel1_2 = Blank(collapseLevel1_2);
        collapseLevel2_1 = Blank(collapseLevel2_1);
        collapseLevel2_2 = Blank(collapseLevel2_2);
        collapseLevel3_1 = Blank(collapseLevel3_1);
        collapseLevel3_2 = Blank(collapseLevel3_2);
    }

    private static AudioClip Blank(AudioClip clip)
    {
        return clip ? clip : new AudioClip();
    }

    private static AudioClip[] Blank(AudioClip[] clips)
    {
        // A null or zero-length array becomes one blank clip, so picking element 0 cannot overrun.
        return clips != null && clips.Length > 0 ? clips : new AudioClip[] { new AudioClip() };
    }
}
