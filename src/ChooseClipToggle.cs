/*
 * UI toggle that shows its highlight by switching a CanvasGroup's alpha between 1 and 0, and
 * labels itself with its GameObject's name.
 */
using TMPro;
using UnityEngine;

public class ChooseClipToggle : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI tnormal;
    [SerializeField] CanvasGroup light;

    public bool isOn;
    /// <summary>
    /// Stays -1 until SetIndex assigns one.
    /// </summary>
    public int index = -1;

    void Start()
    {
        tnormal.text = name;
    }
    public void Set(bool b)
    {
        light.alpha = b ? 1 : 0;
        isOn = b;
    }
    public void On()
    {
        Set(true);
    }
    public void Off()
    {
        Set(false);
    }
    public void Toggle()
    {
        Set(!isOn);
    }
    public void SetIndex(int i)
    {
        index = i;
    }
}
