/*
 * Hides every GameObject in targets when the player's Authority value from UserdataCtrl.playerProp
 * is below 37, and leaves them as they are otherwise. The check runs once, in Unity's Start, so a
 * later change in Authority neither hides nor restores the targets; they stay as set until
 * something else toggles them.
 */
using System.Collections.Generic;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Setting 'Obfuscate not obfuscatable in Unity assemblies' got deactivated!")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Setting 'Obfuscate not obfuscatable in Unity assemblies' got deactivated!")]
public class AuthorityCtrl : MonoBehaviour
{
    /// <summary>
    /// Objects assigned in the Inspector; each entry is switched off with SetActive(false) when the
    /// check fails.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    [SerializeField]
    public List<GameObject> targets;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    private void Start()
    {
        // Strict comparison: an Authority of exactly 37 keeps the targets active, while 36 hides
        // them; the list is only walked on this path.
        if (UserdataCtrl.playerProp.Authority < 37)
        {
            foreach (GameObject item in targets)
            {
                item.SetActive(false);
            }
        }
    }
}
