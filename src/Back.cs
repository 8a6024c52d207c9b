/*
 * Returns to a scene name saved in PlayerPrefs. GoBack clears the menu flag and loads that scene
 * 0.3 seconds later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Back : MonoBehaviour
{

    private string lastScene = "slut";

    // Start is called before the first frame update
    void Start()
    {
        // A saved "Credits" is ignored, so the default scene name stays.
        if (PlayerPrefs.GetString("PlayerPrefsLastScene") != "Credits") {
            lastScene = PlayerPrefs.GetString("PlayerPrefsLastScene", lastScene);
        }
    }

    public void GoBack() {
        PlayerPrefs.SetInt("IsMenuOpen", 0);
        Invoke("ChangeSceneLast", 0.3f);
    }

    void ChangeSceneLast() {
        SceneManager.LoadScene(lastScene);
    }
}
