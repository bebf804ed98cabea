using TMPro;
using UnityEngine;

/// <summary>
/// One best value of a chart's record with the number of plays that reached it.
/// </summary>
public class RecordContent : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tmpValue;
    [SerializeField] private TextMeshProUGUI tmpCount;

    public void Write(string value, int count)
    {
        tmpValue.text = value;
        tmpCount.text = count.ToString("N0");
    }
}
