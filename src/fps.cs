using UnityEngine;
using UnityEngine.UI;

public class fps : MonoBehaviour
{
    float updateInterval = 0.5F;

    float accum = 0;
    float frames = 0;

    float timeleft;

    Text txt;
    // Use this for initialization
    void Start()
    {
        timeleft = updateInterval;
        txt = gameObject.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds this frame's rate scaled by timeScale. At timeScale 0 the display reads 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;


        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // Shows the mean per-frame rate over about half a second. Thirty frames of 1/60 s each
            // show 60.
            txt.text = (accum / frames).ToString();
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
