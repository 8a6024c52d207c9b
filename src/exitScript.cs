/*
 * Quits the application from its button or the Escape key. It first plays its click sound, then
 * polls every 0.1 seconds until that sound stops.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class exitScript : MonoBehaviour
{
    AudioSource clickSource;
    Button exitButton;

    // Start is called before the first frame update
    void Start()
    {
        clickSource = GetComponent<AudioSource>();
        exitButton = GetComponent<Button>();
        exitButton.onClick.AddListener(ClickExit);
    }

    void Update() {
        // Each Escape press restarts the clip and starts one more polling chain.
        if (Input.GetKeyDown("escape")) {
            clickSource.Play();
            QuitWait();
        }

    }

    void ClickExit() {
        clickSource.Play();
        QuitWait();
    }
    
    void QuitWait() {
        if(!clickSource.isPlaying) {
            Application.Quit();
        } else {
            Invoke("QuitWait", 0.1f);
        }
    }
}
