/*
 * Defines four serializable data classes, JNote, JChild1023, JEvent and JTrace, each holding the
 * public fields of one record, with no methods or constructors. Deserialization fills fields whose
 * names match the data's keys. Anything absent keeps the type's default: 0 for ints, false for
 * bools and null for strings. Several classes reuse names such as z, x, speed, upperX and size,
 * but nothing here links or converts between them. No field carries a range or consistency check.
 */
using System;
using OPS.Obfuscator.Attribute;

/// <summary>
/// JNote holds ten ints and three bools, with no bounds on any of them, so every value arrives
/// exactly as the data gives it.
/// </summary>
[System.Serializable]
[NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class JNote
{
    /// <summary>
    /// Nothing keeps zBegin at or below zEnd; zBegin = 480 with zEnd = 240 is stored unchanged, and
    /// both are 0 when the keys are missing.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int zBegin;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int zEnd;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int align;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int width;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int height;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int rotation;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int speed;
    /// <summary>
    /// speed and upperX share their names with fields of JChild1023 and JChild0238, but each class
    /// holds its own copy with no link between them.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int upperX;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int lane;
    /// <summary>
    /// type is a plain int with no enum here, so any value such as -1 or 99 is accepted and kept.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int type;
    /// <summary>
    /// The three flags read as false when their keys are absent, so older data without them behaves
    /// as if each flag were off.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public bool ignoreBpm;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public bool ignoreSSpeed;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public bool ex;
}



/// <summary>
/// Holds the same six int fields as JChild0238 plus easeZ and easeX. Data shaped for JChild0238
/// fills this type but leaves both strings null.
/// </summary>
[System.Serializable]
[NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class JChild1023
{
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int children;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int z;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int x;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int speed;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int upperX;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int size;
    /// <summary>
    /// easeZ and easeX are null whenever their keys are missing, and no format is checked, so code
    /// reading them has to allow for null and for arbitrary text.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public string easeZ;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public string easeX;
}



/// <summary>
/// Three ints and nothing more. z, value and type carry no range checks here, and a missing
/// key reads as zero.
/// </summary>
[System.Serializable]
[NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class JEvent
{
    /// <summary>
    /// A missing z, value or type cannot be told apart from an explicit 0.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int z;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int value;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int type;
}



/// <summary>
/// DepthZ and PositionX use capitalized names, unlike the lowercase z and x used by the other
/// classes. Under an exact, case-sensitive name match, data keyed "z" or "x" leaves them at 0.
/// </summary>
[System.Serializable]
[NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class JTrace
{
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int DepthZ;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int PositionX;
    /// <summary>
    /// size, height and alpha are unbounded ints; an alpha of 300 or -5 is kept as given.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int size;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int height;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public int alpha;
    /// <summary>
    /// path is null when its key is absent, and nothing here checks its contents.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public string path;
    /// <summary>
    /// locked and view both default to false, so a record without these keys reads as unlocked and
    /// not visible under those names.
    /// </summary>
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public bool locked;
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    public bool view;
}
