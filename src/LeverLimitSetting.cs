using UnityEngine;

/// <summary>
/// The panel of the controller's lever limits, held by SelectorCtrl. The limits themselves are
/// kept in the profile ("OntrollerLeverMin/Max"); nothing in the scripts calls into this panel.
/// </summary>
public class LeverLimitSetting : MonoBehaviour
{
}
