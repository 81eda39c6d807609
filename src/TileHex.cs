/*
 * Holds a board tile's shape index along with its removal and bomb state. Turning a tile into a
 * bomb hides its sprite, adds a bomb child that shows the count, and subscribes the tile to
 * DecreaseBombCount notifications. Each placement then ticks the count down, showing a warning at
 * 3 and ending the game at 0; OnDestroy unsubscribes the tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileHex : MonoBehaviour
{
    public int shapeIndex;
	public bool isSelected;
	public bool isHaveBomb;

    public int bombCount;

    /// <summary>
    /// Set when a line clear takes the tile; removed bombs stop counting down and are not scored
    /// twice.
    /// </summary>
    public bool isRemoved;
    Text textBomb;
    GameObject bombObject;

    void Start()
    {
    }

    // Update is called once per frame
    void Update ()
	{	
	}

    public void SetHaveBomb()
    {
        // Bombs planted during play start at 9 with the opening effect.
        SetHaveBomb(9, true);
    }

    public void SetHaveBomb(int bombCountVal, bool effect)
    {
        // A count of 0 means no bomb, so saved tiles without one stay plain.
        if (bombCountVal == 0) {
			return;
		}

        isHaveBomb = true;
        bombCount = bombCountVal;
        GetComponent<SpriteRenderer>().enabled = false;
        bombObject = Instantiate(GameControllerHex.sharedGameController.bombPrefab);
        bombObject.transform.parent = this.transform;
        bombObject.transform.localScale = Vector3.one;
        bombObject.transform.localPosition = new Vector3(0, 0);

        textBomb = bombObject.GetComponent<Bomb>().textBombCount;
        textBomb.text = bombCount.ToString();

        if (effect)
		{
			AudioManager.PlaySound(AudioManager.Instance().bombOpen);

            iTween.RotateTo(bombObject, new Vector3(0, 0), 2);
		}
		else
		{
			bombObject.transform.Rotate(new Vector3(0, -90, 0)); 
		}

		// Counts of 3 or less start with the warning already shown, for example a saved bomb at 2.
		if (bombCount <= 3)
		{
			ShowWarning();
		}

        // From here on, the tile receives every DecreaseBombCount notification the board posts.
        NotificationCenter.DefaultCenter.AddObserver(this, "DecreaseBombCount");
    }

    public void SetRemoved()
    {
        isRemoved = true;
    }

	public void DecreaseBombCount()
    {
        if (isRemoved == true)
            return;
        
        --bombCount;
        textBomb.text = bombCount.ToString();

		// The warning appears when the count reaches exactly 3. At 0 the game state switches to
		// GameOver and the board's explosion runs.
		if (bombCount == 3)
        {
			ShowWarning();
		}
		else if (bombCount == 0)
		{
            GameControllerHex.gameState = GameController.GameState.GameOver;
            GameObject child = bombObject.transform.Find("BombWarning").gameObject;
            child.GetComponent<Animator>().SetBool("isExploded", true);
            GameControllerHex.sharedGameController.board.GetComponent<BoardHex>().Explose();
        }
    }

	void ShowWarning()
	{
		textBomb.color = Color.red;
        GameObject child = bombObject.transform.Find("BombWarning").gameObject;
		child.SetActive (true);
	}

    /// <summary>
    /// Bomb tiles unsubscribe here so that notifications no longer reach destroyed tiles.
    /// </summary>
    void OnDestroy()
    {
        if (isHaveBomb)
        {
            if (NotificationCenter.DefaultCenter != null)
                NotificationCenter.DefaultCenter.RemoveObserver(this, "DecreaseBombCount");
            
            if (textBomb != null)
            {
                Destroy(textBomb);
            }
        }
    }
}
