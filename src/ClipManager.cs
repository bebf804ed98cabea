/*
 * Holds one serialized audio clip, macaron, and returns it from GetClip whatever name is passed,
 * null included.
 */
using System;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
public class ClipManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the Inspector; GetClip hands back this reference as it is, so an unassigned
    /// field reaches the caller unchanged.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    [SerializeField]
    private AudioClip macaron;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
    public AudioClip GetClip(string name)
    {
        _ = name == "Macaron";
        return macaron;
    }
}
