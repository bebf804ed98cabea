using Common.Sound;
using Common.UI.Footer;
using Common.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no fields or methods.
/// </summary>
public class GrazeCtrl : MonoBehaviour
{
}
