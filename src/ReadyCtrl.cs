/*
 * Drives the pre-play ready banner by switching child objects on and off in stages, then animating
 * it away with DOTween. Each call expects the state the previous one left: OK hides the waiting
 * object that Init showed, and GO hides the OK object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// プラーのReady制御担当
/// </summary>
public class ReadyCtrl : MonoBehaviour
{
    [SerializeField] GameObject readyHead;
    [SerializeField] GameObject readyWaiting;
    [SerializeField] GameObject readyOK;
    [SerializeField] GameObject readyGO;
    [SerializeField] GameObject readyBack;

    /// <summary>
    /// Only the active flags are set here. Scale and alpha changed by an earlier GoEffect are not
    /// restored.
    /// </summary>
    public void Init () {
        gameObject.SetActive (true);
        readyHead.SetActive (true);
        readyWaiting.SetActive (true);
        readyOK.SetActive (false);
        readyGO.SetActive (false);
        readyBack.SetActive (true);
    }
    public void OK () {
        readyWaiting.SetActive (false);
        readyOK.SetActive (true);
    }
    public void GO () {
        StartCoroutine (GoEffect ());
    }
    /// <summary>
    /// Shows GO for 0.2 seconds, then grows the head to twice its size while fading it and squashes
    /// the back's Y and Z scale to zero over 0.7 seconds. It deactivates both after the 0.7-second
    /// wait. readyHead needs a CanvasGroup for the fade.
    /// </summary>
    IEnumerator GoEffect () {
        readyOK.SetActive (false);
        readyGO.SetActive (true);
        yield return new WaitForSeconds (0.2f);

        readyHead.transform.DOScale (new Vector3 (2.0f, 2.0f, 2.0f), 0.7f).SetEase (Ease.OutCirc);
        readyHead.GetComponent<CanvasGroup> ().DOFade (0, 0.7f);
        readyBack.transform.DOScale (new Vector3 (1, 0, 0), 0.7f).SetEase (Ease.OutCirc);

        yield return new WaitForSeconds (0.7f);
        readyHead.SetActive (false);
        readyBack.SetActive (false);
    }
}
