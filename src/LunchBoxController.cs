/*
 * Drives one lunch box. Hovering shows its glow, and a click, when the box is not chosen, not
 * hidden and the menu is closed, asks GameManager to select it and starts moving it. Update moves
 * it to the origin and scales it to 3 so both finish together, then opens the lid after 0.3
 * seconds. GameManager calls Hide and Show, which fade all child sprites out or in with
 * coroutines, and Hide disables the box at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LunchBoxController : MonoBehaviour
{
    /// <summary>
    /// Reads the menu flag from PlayerPrefs on every access, so Menu, Menu_button and the scene
    /// buttons share it without holding references. A value of 1 means the menu is open.
    /// </summary>
    int isMenuOpen {
        get { return PlayerPrefs.GetInt("IsMenuOpen"); }
        set { PlayerPrefs.SetInt("IsMenuOpen", value); }
    }

    public float speed = 10f;
    Vector3 targetPosition = new Vector3(0, 0, 0);
    /// <summary>
    /// A chosen box ends at the world origin at three times unit scale.
    /// </summary>
    Vector3 targetScale = new Vector3(3, 3, 3);

    GameManager gameManager;
    Menu menu;
    Animator animator;
    GameObject glow;
    GameObject rays;
    bool isMoving;
    bool isChosen;
    // are we already removed from state?
    bool isHidden;
    /// <summary>
    /// Set once the box is chosen. CloseBox skips boxes with this flag when it shows boxes again.
    /// </summary>
    public bool isTrash = false;

    // Start is called before the first frame update
    void Start()
    {
        animator = transform.Find("Lid").GetComponent<Animator>();
        glow = transform.Find("Glow").gameObject;

        rays = transform.Find("Rays").gameObject;

        gameManager = GameManager.instance;
    }

     IEnumerator FadeIn() {
         SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
         // Alpha steps 0, 0.2 and so on up to 1.0, with a short wait after each sprite, so the
         // fade takes longer on boxes with more sprites.
         for(float i = 0; i <= 1.1f; i += .2f)
         {
             foreach(SpriteRenderer renderer in renderers)
             {
                 Color c = renderer.color;
                 c.a = i;
                 renderer.color = c;
                 yield return new WaitForSeconds(.005f);
             }
         }
        // Clicks are accepted again only after the fade-in has finished.
        isHidden = false;
     }

     IEnumerator FadeOut() {
         SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
         // Alpha steps down from 1 to about 0, waiting one frame per sprite per step.
         for(float i = 1; i >= -0.1f; i -= .2f)
         {
             foreach(SpriteRenderer renderer in renderers)
             {
                 Color c = renderer.color;
                 c.a = i;
                 renderer.color = c;
                 yield return null;
             }
         }
        
         // The box ends inactive, which is why CloseBox calls SetActive(true) before Show.
         gameObject.SetActive(false);
     }

    public void Hide() {

        // Set before the fade starts, so the box ignores clicks while it fades out.
        isHidden = true;
        StartCoroutine("FadeOut");
    }

    public void Show() {
        StartCoroutine("FadeIn");
    }

    void OnMouseDown() {
        // isChosen is never cleared, so each box can be chosen only once.
        if (!isChosen && !isHidden && isMenuOpen != 1) {
            gameManager.SelectLunchBox(gameObject);
            isMoving = true;
            isChosen = true;
            isTrash = true;
            // Needs a RayScript on the Glow child. Its spinning is switched on and the Rays child
            // is shown.
            glow.GetComponent<RayScript>().isSpinning = true;
            rays.SetActive(true);
        }
        
    }

    void OpenLid() {
        animator.SetTrigger("doOpen");
        gameManager.PlayClickBoxSound();
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving) {
            float distance = (targetPosition - gameObject.transform.position).magnitude;
            float scaleDistance = (targetScale - gameObject.transform.localScale).magnitude;
            // Position moves speed times deltaTime each frame. The scale step is the scale gap
            // divided by the frames left, so both arrive together: 16 units at 0.2 per frame is 80
            // frames, so a scale gap of 2 moves 0.025 per frame.
            float movement = speed * Time.deltaTime;
    
            float ticks = distance/movement;
            float scaleSpeed = scaleDistance/ticks;
    
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, movement);
            transform.localScale = Vector3.MoveTowards(transform.localScale, targetScale, scaleSpeed);
    
            // MoveTowards lands exactly on the target, so exact equality of x and y is reached.
            // Clearing isMoving then schedules OpenLid only once.
            if (transform.position.x == targetPosition.x) {
                if (transform.position.y == targetPosition.y) {
                    Invoke("OpenLid", 0.3f);
                    isMoving = false;
                }
            }
        }
    }

    void OnMouseOver() {
        // A chosen box ignores hover events, so its glow stays as it was when it was clicked.
        if (glow != null && !isChosen) {
            glow.SetActive(true);
        }
    }

    void OnMouseExit() {
        if (glow != null && !isChosen) {
            glow.SetActive(false);
        }
    }
}
