/*
 * Toggles the menu object, plays the matching sound, and writes IsMenuOpen as 1 or 0 so lunch
 * boxes ignore clicks while the menu is open.
 */
using UnityEngine;

public class Menu_button : MonoBehaviour
{
    public GameObject Menu;
    public AudioSource auSource;
    public AudioClip openSound;
    public AudioClip closeSound;

    public void ActivateMenu() {
        if (this.Menu.activeSelf) {
            PlayerPrefs.SetInt("IsMenuOpen", 0);
            auSource.PlayOneShot(closeSound, 1f);
            this.Menu.SetActive(false);
        } else {
            PlayerPrefs.SetInt("IsMenuOpen", 1);
            auSource.PlayOneShot(openSound, 1f);
            this.Menu.SetActive(true);
        }
    }
}
