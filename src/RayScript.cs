using UnityEngine;

/// <summary>
/// Spins its object each frame while isSpinning is true.
/// </summary>
public class RayScript : MonoBehaviour
{
    public float rotationSpeed = 0.5f;
    public bool isSpinning = true;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isSpinning) {
            // Rotation is per frame, not per second, so the spin speed depends on frame rate.
            transform.Rotate(Vector3.back, rotationSpeed);
        }
    }
}
