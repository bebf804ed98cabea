/*
 * Holds edit data grouped per entry, unlike EditData's separate arrays: each point, rail, item and
 * laser is its own object in an array. Colours are JColor r/g/b objects rather than separate float
 * arrays.
 */
using System;

[Serializable]
public class EditData0238
{
    public int version;
    public string bossName;
    public int bossLv;
    public int bossAttr;
    public int bossTiming;
    public JPoint0238[] lefts;
    public JPoint0238[] rights;
    public JColor leftColor;
    public JColor rightColor;
    public JRail0238[] rails;
    public JColor[] railColors;
    public JRail0238[] artRails;
    public JColor[] artColors;
    public JItem0238[] puddings;
    public JItem0238[] tapiocas;
    public JItem0238[] flicks;
    public JLaser0238[] lasers;
    public JPoint0238[] speeds;
    public int creationTime;
    public int[] barLengths;
}

[Serializable]
public class JPoint0238
{
    public int x;
    public int y;
    public int z;
    /// <summary>
    /// gard and line are separate bools here, whereas JPoint keeps a single Flags array.
    /// </summary>
    public bool gard;
    public bool line;
    public int curve;
    public int relativeX;
}

[Serializable]
public class JRail0238
{
    /// <summary>
    /// Each rail owns its own point array, so rails is an array of arrays rather than one flat
    /// point set.
    /// </summary>
    public JPoint0238[] points;
}

[Serializable]
public class JColor
{
    public float r;
    public float g;
    public float b;
}

[Serializable]
public class JItem0238
{
    public int x;
    public int y;
    public int z;
    public int speed;
    public int upperX;
    public int type;
    public int size;
    public int level;
    public int horming;
    public bool absolute;
    public bool ex;
    public int symmetry;
    public JChild0238 child;
    public JChild0238 grandChild;
}
