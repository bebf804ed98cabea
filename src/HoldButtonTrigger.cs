/*
 * Turns a press-and-hold into events. Awake wires the EventTrigger's pointer down and up to
 * PointerDown and PointerUp, and a press starts a timed coroutine that fills fillImage. The shared
 * isHolding flag decides whether that hold completes or is reported as interrupted.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HoldButtonTrigger : MonoBehaviour
{
    [SerializeField]
    private Image fillImage;

    public EventTrigger _EventTrigger;
    public UnityEvent OnHoldComplete = new UnityEvent();
    public UnityEvent OnHoldInterrupt = new UnityEvent();

    private Coroutine holdRoutine;
    /// <summary>
    /// Seconds the pointer must stay down. It is also the fill tween's duration, so the bar reaches
    /// full when the hold completes.
    /// </summary>
    private float targetTime = 0.9f;
    private bool isHolding;

    private void Awake()
    {
        EventTrigger.Entry PointerDown = new EventTrigger.Entry();
        PointerDown.eventID = EventTriggerType.PointerDown;
        PointerDown.callback.AddListener((data) => { OnPointerDownDelegate(data); });
        _EventTrigger.triggers.Add(PointerDown);

        EventTrigger.Entry PointerUp = new EventTrigger.Entry();
        PointerUp.eventID = EventTriggerType.PointerUp;
        PointerUp.callback.AddListener((data) => { OnPointerUpDelegate(data); });
        _EventTrigger.triggers.Add(PointerUp);
    }

    public void PointerDown()
    {
        // A second press restarts the countdown instead of running two at once.
        if (holdRoutine != null) StopCoroutine(holdRoutine);
        holdRoutine = StartCoroutine(TimeForPointerDown());
    }

    private IEnumerator TimeForPointerDown()
    {
        isHolding = true;
        fillImage.fillAmount = 0f;
        fillImage.DOFillAmount(1f, targetTime).SetEase(Ease.Linear);
        yield return new WaitForSeconds(targetTime);
        // A release during the wait has already cleared isHolding, so only an unbroken hold fires
        // OnHoldComplete.
        if (isHolding)
        {
            OnHoldComplete.Invoke();
            fillImage.fillAmount = 0f;
        }
        isHolding = false;
    }

    public void PointerUp()
    {
        // A release after completion does nothing, because the coroutine has already cleared the
        // flag.
        if (isHolding)
        {
            isHolding = false;
            fillImage.DORewind();
            OnHoldInterrupt.Invoke();
        }
    }

    private void OnPointerDownDelegate(BaseEventData data)
    {
        PointerDown();
    }

    private void OnPointerUpDelegate(BaseEventData data)
    {
        PointerUp();
    }
}
