/*
 * Saves a screenshot when F10 is pressed and then confirms it. Update enforces a two-second
 * cooldown between captures and builds a timestamped file name ending in the scene text under the
 * capture directory. It then starts a coroutine that polls for the file for up to two seconds.
 * When the file appears, a sound plays, the notification opens and the overlay jumps to its
 * original color and fades back to transparent.
 */
using System;
using System.Collections;
using System.IO;
using DG.Tweening;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.UI;

public class Capture : MonoBehaviour
{
    [SerializeField] NotificationManager popup;
    [SerializeField] private Image overlay;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip clipCapture;

    [SerializeField] private string scene;

    /// <summary>
    /// White at zero alpha, which the overlay rests at and fades back to after each flash.
    /// </summary>
    private Color overlayColor = new Color(1f, 1f, 1f, 0f);
    private Color preOCol;

    private float coolDown = 0f;

    void Start()
    {
        // Saves the overlay's own color for the flash, then makes the overlay transparent while
        // keeping it active.
        preOCol = overlay.color;
        overlay.color = overlayColor;
        overlay.gameObject.SetActive(true);
    }

    void Update()
    {
        if (coolDown > 0f)
        {
            // Mathf.Max stops the countdown at exactly 0, which the F10 branch needs before a new
            // capture can start.
            coolDown = Mathf.Max(coolDown - Time.deltaTime, 0f);
        }
        else if(coolDown == 0f && Input.GetKeyDown(KeyCode.F10)) 
        {
            string dateFormat = System.DateTime.Now.ToString("yyyy-MMdd-HHmmss");
            string projectDir = KANGEKI.captureDirectory;
            string fileName = dateFormat + scene + ".png";

            if (!Directory.Exists(projectDir))
            {
                Directory.CreateDirectory(projectDir);
            }

            ScreenCapture.CaptureScreenshot(Path.Combine(projectDir, fileName));

            popup.description = "[" + fileName + "] save Success!";
            popup.UpdateUI();

            StartCoroutine(CheckingCaptureFile(Path.Combine(projectDir, fileName)));
            coolDown = 2f;
        }
    }

    private IEnumerator CheckingCaptureFile(string fileName)
    {
        float checkTime = 0f;
        float checkEnd = 2f;

        // Gives up silently if the file has not appeared within two seconds of frame time.
        while (checkTime < checkEnd)
        {
            if (File.Exists(fileName))
            {
                audioSource.PlayOneShot(clipCapture);
                popup.OpenNotification();
                overlay.color = preOCol;
                overlay.DOColor(overlayColor, 1f);
                break;
            }
            else
            {
                checkTime += Time.deltaTime;
                yield return null;
            }
        }
    }
}
