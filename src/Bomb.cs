using UnityEngine;
using UnityEngine.UI;

public class Bomb : MonoBehaviour
{
	public Text textBombCount;

	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
