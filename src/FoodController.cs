/*
 * Makes a food item clickable: a click reports its points and heat to GameManager.instance, and a
 * win object marks the game won first. With stopMusic set, the music is lowered on start and
 * raised again before this object's clip length runs out.
 */
using UnityEngine;

public class FoodController : MonoBehaviour
{

    public int points;
    public int heat;
    public AudioClip[] clickSounds;
    public AudioClip[] replikker;
    public bool winObject = false;
    public bool stopMusic = false;

    private Music_control musicScript;
    private AudioSource auSource;

    GameManager gameManager;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.instance;
        if (stopMusic) {
            auSource = GetComponent<AudioSource>();
            // The music is raised 0.6 seconds short of the clip length, so a 2.0 second clip gives
            // a 1.4 second delay.
            float seconds = auSource.clip.length - 0.6f;
            musicScript = GameObject.Find("Music").GetComponent<Music_control>();
            musicScript.TurnDownMusic();
            Invoke("DelayedTurnUpMusic", seconds);
        }
        
    }

    void OnMouseDown() {
        if (winObject) {
            // Set before TakeFood, because TakeFood can end the game at once, and PlayGameEndSound
            // reads hasWon to choose its sounds.
            gameManager.hasWon = true;
        }
        GameManager.instance.TakeFood(gameObject, points, heat);
    }

    void DelayedTurnUpMusic() {
        musicScript.TurnUpMusic();
    }
}
