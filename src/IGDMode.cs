using UnityEngine;

public class IGDMode : MonoBehaviour
{
    [SerializeField] GameObject igd;
    bool isOn = true;

    /// <summary>
    /// Each call flips isOn and sets igd active to match.
    /// </summary>
    public void Toggle() { if (isOn) { isOn = false; igd.SetActive(false); } else { isOn = true; igd.SetActive(true); } }
}
