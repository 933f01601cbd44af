/*
 * Marks a point as down once RefreshPoint finds its speed-scaled offset from the span's midpoint
 * negative.
 */
using UnityEngine;
using UnityEngine.UI;
public class LineAndPoint : MonoBehaviour
{
    private float originY;
    private float vy;
    public float spring = 0.1f;
    private bool isdown;
    // Use this for initialization
    void Awake()
    {
        isdown = false;
        vy = 0;
    }

    public void RefreshPoint(float half, float now, float speed)
    {
        if (half == 0 || speed == 0) return;
        // Example: half 2, now 3, speed 1 gives 10 * (2 - 3) / 4 * 1 = -2.5, so the point goes
        // down.
        float t = (10f * (half - now)/(half*2.0f))*speed;
        if (t < 0)
        {
            isdown = true;
        }
    }

}
