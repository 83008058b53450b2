/*
 * Rotates the menu spinner continuously, at fastSpeed for two seconds after each Spin call and at
 * normalSpeed otherwise.
 */
using UnityEngine;

public class MenuSpinnerController : MonoBehaviour
{
    private const float FAST_TIME = 2.0f;

    public float normalSpeed;
    public float fastSpeed;

    public float timeToSlow;

    private RectTransform rectTransform;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void Spin()
    {
        timeToSlow = FAST_TIME;
    }

    private void Update()
    {
        if (timeToSlow > 0)
        {
            timeToSlow -= Time.deltaTime;
        }

        // Speeds are in degrees per second, scaled by frame time.
        rectTransform.Rotate(0.0f, 0.0f, (timeToSlow > 0 ? fastSpeed : normalSpeed) * Time.deltaTime);
    }
}
