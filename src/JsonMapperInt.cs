/*
 * Declares two plain data holders marked [Serializable], made only of public int fields, with
 * JLaser0238 also holding one bool. Neither has methods, constructors or validation, so they only
 * carry values between serialized data and the code that reads them. A new instance starts with
 * every int at 0 and isLast false, and any field that deserialization leaves unset keeps that
 * value.
 */
using System;

#region JChildr0303

/// <summary>
/// Its six int fields match, in name and order, the first six fields of JChild1023 in
/// src/JsonStruct.cs. That type also has easeZ and easeX, so data shaped for JChild1023 fills every
/// field here and simply has two extra keys.
/// </summary>
[Serializable]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class JChild0238
{
	/// <summary>
	/// children is a plain int, not a collection; nothing here ties it to other objects or keeps it
	/// non-negative.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int children;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int z;
	/// <summary>
	/// A serializer that matches by field name uses these names as data keys, so renaming x, z or
	/// upperX stops existing data from filling them, and they silently stay 0.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int x;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int speed;
	/// <summary>
	/// upperX sits beside x, but nothing here relates or orders the two; x = 50 with upperX = 10 is
	/// stored as given.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int upperX;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int size;
}

#endregion

#region JLaserC=0303

/// <summary>
/// Shares x, z, upperX and size with JChild0238 but adds y and isLast, so data
/// shaped for one type does not fully fill the other.
/// </summary>
[Serializable]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class JLaser0238
{
	/// <summary>
	/// Unlike JChild0238, this type has y, so reading its data into JChild0238 drops y and isLast
	/// without any error.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int x;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int y;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int z;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int upperX;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int size;
	/// <summary>
	/// isLast is false when the key is absent, so data that never sets it marks every instance as
	/// not last.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool isLast;
}

#endregion
