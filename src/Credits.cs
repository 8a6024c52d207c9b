/*
 * Handles a button that loads the Credits scene and an Escape key that quits. Both first play the
 * click sound and wait for it to finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Credits : MonoBehaviour
{
    AudioSource clickSource;
    Button creditsButton;

    // Start is called before the first frame update
    void Start()
    {
        clickSource = GetComponent<AudioSource>();
        creditsButton = GetComponent<Button>();
        creditsButton.onClick.AddListener(ClickCredits);
    }

    void Update() {
        if (Input.GetKeyDown("escape")) {
            clickSource.Play();
            QuitWait();
        }

    }

    void ClickCredits() {
        clickSource.Play();
        SceneLoaderWait();
    }

    /// <summary>
    /// Polls every 0.1 seconds until the click sound has stopped, so the clip is heard before the
    /// scene change cuts it off.
    /// </summary>
    void SceneLoaderWait() {
        if(!clickSource.isPlaying) {
            SceneManager.LoadScene("Credits");
        } else {
            Invoke("SceneLoaderWait", 0.1f);
        }
    }

    void QuitWait() {
        if(!clickSource.isPlaying) {
            Application.Quit();
        } else {
            Invoke("QuitWait", 0.1f);
        }
    }
}
