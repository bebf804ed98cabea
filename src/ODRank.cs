/*
 * Shows a short rank label for a numeric value on a TextMeshPro text. Init picks the text, font
 * material and colour from fixed thresholds, checked from highest down.
 */
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[NotObfuscated]
public class ODRank : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI tmp;
    [SerializeField] private Material materialOD500;
    [SerializeField] private Material materialOD400;
    [SerializeField] private Material materialOD300;
    [SerializeField] private Material materialOD200;

    [NotObfuscated]
    public void Init(float value)
    {
        // The size is reset on every call because the lowest band shrinks it to 100. Without this
        // reset, a later higher value would keep the smaller size.
        tmp.fontSize = 150;

        // The first band the value reaches wins. For example, 350 fails 500 and 400 and takes the
        // 300 band.
        if (value >= 500)
        {
            tmp.text = "極";
            tmp.fontMaterial = materialOD500;
            tmp.color = KANGEKI.COLOR_PRIMARY;
        }
        else if (value >= 400)
        {
            tmp.text = "極";
            tmp.fontMaterial = materialOD400;
            tmp.color = KANGEKI.COLOR_TEXTACCENT;
        }
        else if (value >= 300)
        {
            tmp.text = "秀";
            tmp.fontMaterial = materialOD400;
            tmp.color = KANGEKI.COLOR_ORANGE;
        }
        else if (value >= 200)
        {
            tmp.text = "優";
            tmp.fontMaterial = materialOD300;
            tmp.color = KANGEKI.COLOR_KOK_PINK;
        }
        else if (value >= 100)
        {
            tmp.text = "良";
            tmp.fontMaterial = materialOD200;
            tmp.color = KANGEKI.COLOR_ORANGE;
        }
        else if (value > 0)
        {
            tmp.text = "可";
            tmp.fontMaterial = materialOD200;
            tmp.color = KANGEKI.COLOR_OD_RANK1;
        }
        else if (value < -9999)
        {
            // Values below -9999 only clear the text, so the material and colour stay as an
            // earlier call left them.
            tmp.text = "";
        }
        else
        {
            // Zero and every value from -9999 to 0 land here, since 0 fails the "value > 0" test
            // above.
            tmp.text = "不可";
            tmp.fontSize = 100;
            tmp.fontMaterial = materialOD200;
            tmp.color = KANGEKI.COLOR_SECONDARY;
        }
    }
}
