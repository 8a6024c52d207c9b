using UnityEngine;

/// <summary>
/// Lid of a lunch box; clicking it closes the open box early, but only after at least one food item
/// has been taken.
/// </summary>
public class LidScript : MonoBehaviour
{
    bool isClosing = false;
    GameManager gameManager;

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager.instance;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnMouseDown()
    {
        if (!isClosing && gameManager.foodNumber >= 1) {
            // Set before CloseBox so a second click during the close cannot close the box twice.
            isClosing = true;
            gameManager.isClosing = true;
            // The lid must be a direct child of the lunch box object.
            GameObject lunchBox = gameObject.transform.parent.gameObject;
            gameManager.CloseBox(lunchBox);
        }
    }
}
