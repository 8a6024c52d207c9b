/*
 * Runs the settings panel. OnEnable loads the saved fx and music levels into the sliders, slider
 * changes apply to the mixers at once, and WritePrefs saves the levels. Back, Credits and Exit
 * each play a clip and act 0.2 seconds later. Credits stores the current scene name for the Back
 * script.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class Menu : MonoBehaviour
{

    float fxVolume;
    float musicVolume;

    public Slider volumeSlider;
    public Slider musicSlider;

    public Button backButton;
    public Button exitButton;
    public Button creditsButton;

    public AudioSource auSource;
    public AudioMixer fxMixer;
    public AudioMixer musicMixer;

    public AudioClip openClip;
    public AudioClip closeClip;
    public AudioClip exitClip;

    public AudioClip testClip;

    string lastScene;

    void OnEnable() {
        fxVolume = PlayerPrefs.GetFloat("PlayerPrefsFxVolume");
        // With no saved levels, GetFloat returns 0, so the sliders open at 0.
        musicVolume = PlayerPrefs.GetFloat("PlayerPrefsMusicVolume");

        volumeSlider.value = fxVolume;
        musicSlider.value = musicVolume;
    }

    public void fxChanged()
    {
        // Plays the test clip on each change, so the new fx level can be heard.
        auSource.PlayOneShot(testClip, 1f);
        fxVolume = volumeSlider.value;
        SetFxVolume(fxVolume);
    }

    public void musicChanged()
    {
        musicVolume = musicSlider.value;
        SetMusicVolume(musicVolume);
    }

    public void GoBack() {
        PlayerPrefs.SetInt("IsMenuOpen", 0);
        auSource.PlayOneShot(closeClip, 1f);
        Invoke("ChangeSceneBack", 0.2f);
    }

    void ChangeSceneBack() {
        PlayerPrefs.SetInt("IsMenuOpen", 0);
        gameObject.SetActive(false);
    }

    public void GoCredits() {
        auSource.PlayOneShot(openClip, 1f);
        Invoke("ChangeSceneCredits", 0.2f);
    }

    void ChangeSceneCredits() {
        // Back reads this key in the Credits scene and loads the stored scene when leaving.
        lastScene = SceneManager.GetActiveScene().name;
        PlayerPrefs.SetString("PlayerPrefsLastScene", lastScene);
        SceneManager.LoadScene("Credits");
    }

    public void GoExit() {
        auSource.PlayOneShot(exitClip, 1f);
        Invoke("ChangeSceneExit", 0.2f);
    }

    void ChangeSceneExit() {
        Application.Quit();
        Screen.fullScreen = false;
    }

    /// <summary>
    /// Until this runs, a changed level is applied to the mixer but not saved for Load_prefs to
    /// restore.
    /// </summary>
    public void WritePrefs() {
        PlayerPrefs.SetFloat("PlayerPrefsFxVolume", fxVolume);
        PlayerPrefs.SetFloat("PlayerPrefsMusicVolume", musicVolume);
    }

    void SetFxVolume(float fxVolume)
    {
        // Uses the same -40 cutoff as Load_prefs, so a slider at -40 or lower mutes the mixer at
        // -80.
        if (fxVolume <= -40)
            fxMixer.SetFloat("fxParam", -80);
        else
            fxMixer.SetFloat("fxParam", fxVolume);
    }

    void SetMusicVolume(float musicVolume)
    {
        if (musicVolume <= -40)
            musicMixer.SetFloat("musicParam", -80);
        else
            musicMixer.SetFloat("musicParam", musicVolume);
    }

}
