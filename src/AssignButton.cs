/*
 * Unity component that shows a hidden object: Assign activates the GameObject set in the Inspector
 * as assigningBase.
 */
using TMPro;
using UnityEngine;
using OPS.Obfuscator.Attribute;
#pragma warning disable 67
[NotObfuscated]
public class AssignButton : MonoBehaviour
{
    /// <summary>
    /// Must be set in the Inspector before Assign is called.
    /// </summary>
    [SerializeField] private GameObject assigningBase;
    [SerializeField] TextMeshProUGUI assignName;

    [NotObfuscated]
    public void Assign()
    {
        assigningBase.SetActive(true);
    }

    [NotObfuscated]
    public void Default()
    {

    }
}
