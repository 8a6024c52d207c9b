/*
 * Applies saved volumes when a scene starts. Start reads the fx and music levels from PlayerPrefs,
 * clears IsMenuOpen and passes both levels to their mixers. hasRun keeps this to one run per
 * component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class Load_prefs : MonoBehaviour
{
    float fxVolume;
    float musicVolume;

    public AudioMixer fxMixer;
    public AudioMixer musicMixer;

    bool hasRun = false;
    
    // Use this for initialization
    void Start()
    {
        if (!hasRun) {
            // With no saved value, GetFloat returns 0, so both mixers start at 0.
            fxVolume = PlayerPrefs.GetFloat("PlayerPrefsFxVolume");
            musicVolume = PlayerPrefs.GetFloat("PlayerPrefsMusicVolume");
            PlayerPrefs.SetInt("IsMenuOpen", 0);
            SetMusicVolume(musicVolume);
            SetFxVolume(fxVolume);

            hasRun = true;
        }

    }

    void SetFxVolume(float fxVolume)
    {
        // Levels at or below -40 are sent as -80, so the bottom of the range mutes. A level of -12
        // passes through unchanged.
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
