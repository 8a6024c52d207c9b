/*
 * Menu buttons that load Main, after clearing IsMenuOpen, or Help, each 0.3 seconds after the
 * click.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Play_button : MonoBehaviour
{

    public void GoMain() {
        PlayerPrefs.SetInt("IsMenuOpen", 0);
        Invoke("ChangeSceneMain", 0.3f);
    }

    void ChangeSceneMain() {
        SceneManager.LoadScene("Main");
    }

    public void GoHelp() {
        Invoke("ChangeSceneHelp", 0.3f);
    }

    void ChangeSceneHelp() {
        SceneManager.LoadScene("Help");
    }
}
