/*
 * Makes sure one persistent Music object exists whenever a scene starts, and picks its track by
 * scene name. The start, slut, Help and Credits scenes get menu music, and Main gets level music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour
{
    public GameObject musicPrefab;
    public GameObject music;

    string currentScene;
    Music_control musicScript;
    bool hasMusic;
    
    void Start()
    {
        // The object is looked up by name, so the new instance is renamed Music. FoodController
        // and GameManager also find it by that name.
        music = GameObject.Find("Music");
        if (music == null) {
            music = Instantiate(musicPrefab);
            music.name = "Music";
        }

        musicScript = music.GetComponent<Music_control>();
        currentScene = SceneManager.GetActiveScene().name;
        if (currentScene == "start"
            || currentScene == "slut"
            || currentScene == "Help"
            || currentScene == "Credits") {
            musicScript.PlayMenuMusic();
        }
        if (currentScene == "Main") {
            musicScript.PlayLevelMusic();
        }
    }
}
