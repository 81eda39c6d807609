/*
 * A board tile that holds its color, shape and selection, and can become a countdown bomb or carry
 * up to three dots. SetHaveBomb hides the tile's sprite, places the bomb prefab under it and
 * subscribes to "DecreaseBombCount" notifications. Each notification lowers the count, shows the
 * warning at 3, and at 0 sets game over and makes the board explode. SetRemoved makes later
 * notifications do nothing, and OnDestroy unsubscribes. AddDots creates the dots prefab once and
 * can add dots but never remove them.
 */
using UnityEngine;
using UnityEngine.UI;



public class Tile : MonoBehaviour {

	public Color color;

	public int shapeIndex;

	public bool isSelected;

	public bool isHaveBomb;
    

	public int bombCount;

	bool isRemoved;

	Text textBomb;

	GameObject bombObject;

	public int myNumDots;

	GameObject tileDots;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetHaveBomb()
	{
		// The default bomb starts at 9 and plays the opening effect.
		SetHaveBomb(9, true);
	}

	public void SetHaveBomb(int bombCountVal, bool effect)
	{
        // A count of 0 leaves the tile as a plain tile, with no bomb and no subscription.
        if (bombCountVal == 0)
		{
			return;
		}

		isHaveBomb = true;
		bombCount = bombCountVal;

		GetComponent<SpriteRenderer>().enabled = false;

		bombObject = Instantiate(GameController.sharedGameController.bombPrefab);
		GameObject bombGroup = bombObject.transform.Find("Bomb").gameObject;

		bombObject.transform.parent = transform;
		bombObject.transform.localScale = Vector3.one;
		bombObject.transform.localPosition = new Vector3(0, 0);

		textBomb = bombObject.transform.Find("Canvas").GetChild(0).GetComponent<Text>();
		textBomb.text = bombCount.ToString();

		// With the effect, the bomb rotates to zero over 2 seconds and plays the bomb sound.
		// Without it, the bomb is turned -90 on Y at once.
		if (effect)
		{
			AudioManager.PlaySound(AudioManager.Instance().bombOpen);

			iTween.RotateTo(bombObject, new Vector3(0, 0), 2f);
		} else {
			bombObject.transform.Rotate(new Vector3(0, -90, 0));
		}

		// A bomb that starts at 3 or less shows the warning right away, because DecreaseBombCount
		// reacts only when the count reaches exactly 3.
		if (bombCount <= 3)
		{
			textBomb.color = Color.red;

			GameObject bombWarning = bombObject.transform.Find("BombWarning").gameObject;
			bombWarning.SetActive(true);
		}

		NotificationCenter.DefaultCenter.AddObserver(this, "DecreaseBombCount");
	}

	public void SetRemoved()
	{
		isRemoved = true;
	}

	public void DecreaseBombCount()
	{
		// The observer stays registered until OnDestroy, so removed tiles must ignore the
		// countdown here.
		if (isRemoved)
		{
			return;
		}

		bombCount--;

		textBomb.text = bombCount.ToString();
		// For example, a notification at 4 gives 3 and the warning shows. A notification at 1
		// gives 0 and the game ends.
		if (bombCount == 3)
		{
			textBomb.color = Color.red;

			GameObject bombWarning = bombObject.transform.Find("BombWarning").gameObject;
			bombWarning.SetActive(true);
		}
		else if (bombCount == 0)
		{
			GameController.gameState = GameController.GameState.GameOver;

            GameObject bombWarning = bombObject.transform.Find("BombWarning").gameObject;
            bombWarning.GetComponent<Animator>().SetBool("isExploded", true);

            GameController.sharedGameController.board.GetComponent<Board>().Explose();
        }
	}

    private void OnDestroy()
    {
        // Only bomb tiles subscribed. The DefaultCenter check skips removal when the center
        // evaluates as false.
        if (isHaveBomb && NotificationCenter.DefaultCenter)
        {
            NotificationCenter.DefaultCenter.RemoveObserver(this, "DecreaseBombCount");
        }
    }

    public void UpdateSkinDots()
    {
        if (tileDots == null)
        {
            return;
        }

        // Recolors the first three dot children to match the day or night theme.
        for (int i = 0; i < 3; i++)
        {
            GameObject dotObj = tileDots.transform.GetChild(i).gameObject;
            if (dotObj != null)
            {
                UpdateSkinDot(dotObj);
            }
        }
    }

    private void UpdateSkinDot(GameObject dot)
    {
        dot.GetComponent<SpriteRenderer>().color = ThemeModeController.IsDayMode() ? Color.white : Color.black;
    }

    public void AddDots(int numDots)
	{
		if (numDots == 0)
		{
			return;
		}

		if (tileDots == null)
		{
			GameObject dotsPrefab = (GameObject)Resources.Load("Prefab/TileDots");

			tileDots = Instantiate(dotsPrefab);

			tileDots.transform.SetParent(gameObject.transform);

			tileDots.transform.localPosition = Vector3.zero;
			tileDots.transform.localScale = Vector3.one;
		}

		// Only a larger count changes anything. With 2 dots shown, AddDots(1) does nothing, and
		// AddDots(3) activates children 0 to 2.
		if (numDots > myNumDots)
		{
			myNumDots = numDots;

			for(int i = 0; i < numDots; i++)
			{
				GameObject dotObj = tileDots.transform.GetChild(i).gameObject;
				UpdateSkinDot(dotObj);
				dotObj.SetActive(true);
			}
			

            // Pulses the tile to 105% of Board.tileScale for 0.1 s. The second tween is delayed so
            // that it shrinks the tile back afterwards.
            if (!isRemoved)
            {
                Vector3 s = Vector3.one * Board.tileScale;
                iTween.ScaleTo(gameObject, iTween.Hash("scale", s * 1.05f, "time", 0.1f));
                iTween.ScaleTo(gameObject, iTween.Hash("scale", s, "delay", 0.1f, "time", 0.1f));
            }
        }
	}
}
