/*
 * Counts frames and, every half second of unscaled real time, divides the count by elapsed seconds
 * to show the frame rate with two decimals.
 */
using TMPro;
using UnityEngine;

public class FpsDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textDisplay;

    private int frameCount;
    private float prevTime;
    private float fps;

    private void Awake()
    {
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        frameCount = 0;
        prevTime = 0;
    }

    private void Update()
    {
        frameCount++;
        float time = Time.realtimeSinceStartup - prevTime;
        if (time >= 0.5f)
        {
            // For example, 31 frames over 0.52 seconds shows "59.62 fps".
            fps = frameCount / time;

            textDisplay.text = fps.ToString("0.00") + " fps";

            frameCount = 0;

            prevTime = Time.realtimeSinceStartup;
        }
    }
}
