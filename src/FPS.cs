using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {

    public float updateInterval = 0.5F;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    private Text mFps;

    void Awake()
    {
        mFps = GetComponent<Text>();
    }

    void Start()
    {
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds the instantaneous fps scaled by timeScale, so slow motion shows as lower fps.
        // Averaging it gives the mean of per-frame rates, not frames divided by time.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            mFps.text = "" + string.Format("{0:F2} FPS", fps) 
                + "\n" + "Time: "+Helper.ToTime(Time.time);
            // Below 10 is red, from 10 to under 30 yellow, and 30 or more green.
            mFps.color = fps < 10 ? Color.red : fps < 30 ? Color.yellow : Color.green;
            // Resetting to the full interval drops any overshoot, so intervals drift slightly
            // longer.
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
