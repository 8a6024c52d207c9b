/*
 * Owns the music AudioSource that survives scene loads. Switching tracks restarts playback only
 * when the clip changes, and the volume is set to 0.05 or 0.4 to lower or raise the music.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Music_control : MonoBehaviour
{

    public AudioClip levelMusic;
    public AudioClip menuMusic;

    AudioSource auSource;

    private void Awake() {
        // Keeps this object across scene loads, so Loader finds the existing Music object instead
        // of making another.
        DontDestroyOnLoad(transform.gameObject);
        auSource = gameObject.GetComponent<AudioSource>();
    }

    public void PlayLevelMusic() {
        // Requests for the clip already playing are ignored, so moving between menu scenes does
        // not restart the track.
        if (auSource.clip != levelMusic) {
            auSource.clip = levelMusic;
            auSource.Play();
        }
    }

    public void PlayMenuMusic() {
        if (auSource.clip != menuMusic) {
            auSource.clip = menuMusic;
            auSource.Play();
        }
    }

    public void StopMusic() {
        auSource.Stop();
    }

    public void TurnDownMusic() {
        auSource.volume = 0.05f;
    }

    public void TurnUpMusic() {
        auSource.volume = 0.4f;
    }

}
