/*
 * Counts frames over quarter-second windows and shows the truncated rate in Txt, e.g. 16 frames in
 * 0.27 s show 59; subtracting one window from dt keeps the leftover time.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    public UILabel Txt;

    private int frameCount = 0;
    private float dt = 0.0f;
    [HideInInspector]
    public float fps = 0.0f;
    private float updateRate = 4f;  // 4 updates per sec.

    void Update()
    {
        frameCount++;
        dt += Time.deltaTime;
        if (dt > 1.0f / updateRate)
        {
            fps = frameCount / dt;
            Txt.text = ((int)fps).ToString();
            frameCount = 0;
            dt -= 1.0f / updateRate;
        }
    }
}
