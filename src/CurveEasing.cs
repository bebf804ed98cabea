using System;
using UnityEngine;

/// <summary>
/// Easing curves for the spacing of child items. An easing is stored as its index in Names; chart
/// files keep the name instead.
/// </summary>
public static class CurveEasing
{
	public const int Linear = 0;

	static readonly string[] Names = {
		"Linear",
		"InSine", "OutSine", "InOutSine",
		"InQuad", "OutQuad", "InOutQuad",
		"InCubic", "OutCubic", "InOutCubic",
		"InQuart", "OutQuart", "InOutQuart",
		"InExpo", "OutExpo", "InOutExpo",
		"InCirc", "OutCirc", "InOutCirc"
	};

	/// <summary>
	/// The point at progress t (0 to 1) between start and end; an unknown easing is linear.
	/// </summary>
	public static float GetEasingPosition(int ease, float start, float end, float t)
	{
		return Mathf.LerpUnclamped(start, end, Ease(ease, t));
	}

	public static string Ease2String(int ease)
	{
		return ease >= 0 && ease < Names.Length ? Names[ease] : Names[Linear];
	}

	/// <summary>
	/// The easing of a stored name; an empty or unknown name is Linear.
	/// </summary>
	public static int String2Ease(string name)
	{
		int index = Array.IndexOf(Names, name);
		return index < 0 ? Linear : index;
	}

	static float Ease(int ease, float t)
	{
		if (ease <= Linear || ease >= Names.Length)
			return t;
		// Each family has In, Out and InOut in that order.
		int family = (ease - 1) / 3;
		int kind = (ease - 1) % 3;
		if (kind == 0)
			return EaseIn(family, t);
		if (kind == 1)
			return 1f - EaseIn(family, 1f - t);
		return t < 0.5f ? EaseIn(family, t * 2f) / 2f : 1f - EaseIn(family, (1f - t) * 2f) / 2f;
	}

	static float EaseIn(int family, float t)
	{
		switch (family)
		{
			case 0: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case 1: return t * t;
			case 2: return t * t * t;
			case 3: return t * t * t * t;
			case 4: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			default: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
		}
	}
}
