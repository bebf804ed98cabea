/*
 * Declares a MonoBehaviour component with no members of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GrazeCtrl : MonoBehaviour
{
}
