using System;

/// <summary>
/// Chart file, version 400: what the editor saves (Field.SaveToJson0400) and both the editor and
/// the game read. Positions are chart ticks (48 per beat); audioOffset is in ten-thousandths of a
/// second. Arrays start empty, so a key missing from a file reads as no entries.
/// </summary>
[Serializable]
public class EditData0400
{
    public int version;
    public string title;
    public string artist;
    public string genre;
    public string designer;
    public string scoreTitle;
    public int difficulty;
    public string lv;
    public string bpm;
    public string bossName;
    public int bossLv;
    public int bossAttr;
    public int audioOffset;
    public JPoint0400[] left = new JPoint0400[0];
    public JPoint0400[] right = new JPoint0400[0];
    public JColor leftColor = new JColor();
    public JColor rightColor = new JColor();
    /// <summary>
    /// Always 26 rails; laneColors has one colour per rail.
    /// </summary>
    public JRail0400[] lanes = new JRail0400[0];
    public JColor[] laneColors = new JColor[0];
    /// <summary>
    /// 9 art groups, each with its rails flattened into one point list; a point with line false
    /// ends a rail.
    /// </summary>
    public JRail0400[] artLanes = new JRail0400[0];
    public JColor[] artColors = new JColor[0];
    public JItem0400[] items = new JItem0400[0];
    /// <summary>
    /// Laser points of all lasers in order; isLast ends each laser.
    /// </summary>
    public JLaser0400[] lasers = new JLaser0400[0];
    public JEvent[] events = new JEvent[0];
    public JNote[] notes = new JNote[0];
    public JTrace[] traces = new JTrace[0];
    public float creationTime;
    /// <summary>
    /// Length of each bar in ticks; the first bar is the lead-in.
    /// </summary>
    public int[] barDurations = new int[0];
}

[Serializable]
public class JPoint0400
{
    public int x;
    public int y;
    public int z;
    public bool guard;
    public bool line;
    public int curve;
    public int relativeX;
}

[Serializable]
public class JRail0400
{
    public JPoint0400[] points = new JPoint0400[0];
}

[Serializable]
public class JItem0400
{
    public int x;
    public int y;
    public int z;
    public int speed;
    public int upperX;
    public int type;
    public int size;
    public int rotation;
    public int level;
    public int horming;
    public bool ignoreBpm;
    public bool ignoreSSpeed;
    public bool ex;
    /// <summary>
    /// At most two entries: the children of the item and the children of each child.
    /// </summary>
    public JChild0400[] children = new JChild0400[0];
    public JExtraParam[] extra = new JExtraParam[0];
}

/// <summary>
/// A row of copies of an item: children copies, each z and x further on (spaced by the easings,
/// stored by name), and speed, upperX and size larger.
/// </summary>
[Serializable]
public class JChild0400
{
    public int children;
    public int z;
    public int x;
    public int speed;
    public int upperX;
    public int size;
    public string easeZ;
    public string easeX;
}

/// <summary>
/// A change of an item's upper x, speed or size (Edit.ExtraParamType) by value, from begin for
/// duration ticks; for a random x, begin and duration are the range.
/// </summary>
[Serializable]
public class JExtraParam
{
    public int type;
    public int value;
    public int begin;
    public int duration;
}

[Serializable]
public class JLaser0400
{
    public int z;
    public int x;
    public int y;
    public int upperX;
    public int size;
    public int level;
    public int curve;
    public bool isLast;
}
