/*
 * Builds six fixed colour lookup tables once, in the static constructor, before any of them is
 * first read. Four are keyed by NoteType and give lane colours at different opacities, and two are
 * keyed by beat index 0 to 13. In each lane table, Left and Right share a white, and every other
 * lane takes red, green or blue from the colour in its name, so the L, R and 2 variants of a
 * colour look alike. The fields are public and writable, so a caller that replaces or edits a
 * table changes it for every reader.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class ColorPalette
{
	public static Dictionary<NoteType, Color> OpaqueLaneColors;

	public static Dictionary<NoteType, Color> HalfLaneColors;

	public static Dictionary<NoteType, Color> FadedLaneColors;

	public static Dictionary<NoteType, Color> DimLaneColors;

	public static Dictionary<int, Color> BeatColors;

	public static Dictionary<int, Color> PastelBeatColors;

	static ColorPalette()
	{
		// The three-argument Color constructor sets alpha to 1, so these are fully opaque.
		Color red = new Color(1f, 0.1f, 0.1f);
		Color green = new Color(0.1f, 1f, 0.1f);
		Color blue = new Color(0.1f, 0.1f, 1f);

		OpaqueLaneColors = new Dictionary<NoteType, Color>
		{
			{ NoteType.Left, new Color(1f, 1f, 1f) },
			{ NoteType.LRed, red },
			{ NoteType.LGreen, green },
			{ NoteType.LBlue, blue },
			{ NoteType.RRed, red },
			{ NoteType.RGreen, green },
			{ NoteType.RBlue, blue },
			{ NoteType.LRed2, red },
			{ NoteType.LGreen2, green },
			{ NoteType.LBlue2, blue },
			{ NoteType.RRed2, red },
			{ NoteType.RGreen2, green },
			{ NoteType.RBlue2, blue },
			{ NoteType.Right, new Color(1f, 1f, 1f) }
		};

		Color halfRed = new Color(1f, 0.1f, 0.1f, 0.5f);
		Color halfGreen = new Color(0.1f, 1f, 0.1f, 0.5f);
		Color halfBlue = new Color(0.1f, 0.1f, 1f, 0.5f);

		HalfLaneColors = new Dictionary<NoteType, Color>
		{
			{ NoteType.Left, new Color(1f, 1f, 1f, 0.5f) },
			{ NoteType.LRed, halfRed },
			{ NoteType.LGreen, halfGreen },
			{ NoteType.LBlue, halfBlue },
			{ NoteType.RRed, halfRed },
			{ NoteType.RGreen, halfGreen },
			{ NoteType.RBlue, halfBlue },
			{ NoteType.LRed2, halfRed },
			{ NoteType.LGreen2, halfGreen },
			{ NoteType.LBlue2, halfBlue },
			{ NoteType.RRed2, halfRed },
			{ NoteType.RGreen2, halfGreen },
			{ NoteType.RBlue2, halfBlue },
			{ NoteType.Right, new Color(1f, 1f, 1f, 0.5f) }
		};

		// Coloured lanes here get alpha 0 and so draw fully transparent, while Left and Right keep
		// a faint alpha of 0.2.
		Color clearRed = new Color(1f, 0.1f, 0.1f, 0f);
		Color clearGreen = new Color(0.1f, 1f, 0.1f, 0f);
		Color clearBlue = new Color(0.1f, 0.1f, 1f, 0f);

		FadedLaneColors = new Dictionary<NoteType, Color>
		{
			{ NoteType.Left, new Color(1f, 1f, 1f, 0.2f) },
			{ NoteType.LRed, clearRed },
			{ NoteType.LGreen, clearGreen },
			{ NoteType.LBlue, clearBlue },
			{ NoteType.RRed, clearRed },
			{ NoteType.RGreen, clearGreen },
			{ NoteType.RBlue, clearBlue },
			{ NoteType.LRed2, clearRed },
			{ NoteType.LGreen2, clearGreen },
			{ NoteType.LBlue2, clearBlue },
			{ NoteType.RRed2, clearRed },
			{ NoteType.RGreen2, clearGreen },
			{ NoteType.RBlue2, clearBlue },
			{ NoteType.Right, new Color(1f, 1f, 1f, 0.2f) }
		};

		// In the dim table every coloured lane uses this one grey, so lane colours can no longer
		// be told apart; the side lanes match the faded table.
		Color grey = new Color(0.5f, 0.5f, 0.5f, 0.8f);

		DimLaneColors = new Dictionary<NoteType, Color>
		{
			{ NoteType.Left, new Color(1f, 1f, 1f, 0.2f) },
			{ NoteType.LRed, grey },
			{ NoteType.LGreen, grey },
			{ NoteType.LBlue, grey },
			{ NoteType.RRed, grey },
			{ NoteType.RGreen, grey },
			{ NoteType.RBlue, grey },
			{ NoteType.LRed2, grey },
			{ NoteType.LGreen2, grey },
			{ NoteType.LBlue2, grey },
			{ NoteType.RRed2, grey },
			{ NoteType.RGreen2, grey },
			{ NoteType.RBlue2, grey },
			{ NoteType.Right, new Color(1f, 1f, 1f, 0.2f) }
		};

		// Keys 1 to 12 cycle red, green, blue by (key - 1) % 3, so key 7 gives 0 and red; keys 0
		// and 13 get two dark blues that differ only in which of red and green is 0.15. A key
		// outside 0 to 13 throws KeyNotFoundException from the indexer.
		BeatColors = new Dictionary<int, Color>
		{
			{ 0, new Color(0.15f, 0.1f, 0.45f) },
			{ 1, red },
			{ 2, green },
			{ 3, blue },
			{ 4, red },
			{ 5, green },
			{ 6, blue },
			{ 7, red },
			{ 8, green },
			{ 9, blue },
			{ 10, red },
			{ 11, green },
			{ 12, blue },
			{ 13, new Color(0.1f, 0.15f, 0.45f) }
		};

		// Same layout as BeatColors, but the weak channels of each tint are 0.7 instead of 0.1,
		// and the end keys 0 and 13 get their own mid-tone colours.
		Color pastelRed = new Color(1f, 0.7f, 0.7f);
		Color pastelGreen = new Color(0.7f, 1f, 0.7f);
		Color pastelBlue = new Color(0.7f, 0.7f, 1f);

		PastelBeatColors = new Dictionary<int, Color>
		{
			{ 0, new Color(0.5f, 0.3f, 0.7f) },
			{ 1, pastelRed },
			{ 2, pastelGreen },
			{ 3, pastelBlue },
			{ 4, pastelRed },
			{ 5, pastelGreen },
			{ 6, pastelBlue },
			{ 7, pastelRed },
			{ 8, pastelGreen },
			{ 9, pastelBlue },
			{ 10, pastelRed },
			{ 11, pastelGreen },
			{ 12, pastelBlue },
			{ 13, new Color(0.3f, 0.5f, 0.7f) }
		};
	}
}
