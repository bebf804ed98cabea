using UnityEngine;
using UnityEngine.Localization;

public class LocaleCtrl : MonoBehaviour
{
    [SerializeField]
    LocalizedStringTable table;

    /// <summary>
    /// Fetches the string table for the current locale, then returns the entry's text for key.
    /// </summary>
    public string GetString(string key) => table.GetTable()[key].Value;
}
