using UnityEngine;

public class wipeplayerpreffs : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    // Clears every saved key, including the high score table and last score.
	    PlayerPrefs.DeleteAll();
	}
}
