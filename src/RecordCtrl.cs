/*
 * Declares an empty Unity component with no fields or methods, so adding it to a GameObject adds
 * no behaviour.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Class: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
[NotObfuscatedCause("Namespace: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
public class RecordCtrl : MonoBehaviour
{
}
