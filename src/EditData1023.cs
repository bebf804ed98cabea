using System;

/// <summary>
/// Chart file, version 1023 (and the older files read the same way). Like EditData0400, but with
/// the 0238 points, rails and lasers, rails under "rails" and art rails under "artRails", and
/// audioOffset in seconds.
/// </summary>
[Serializable]
public class EditData1023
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
    public float audioOffset;
    public JPoint0238[] left = new JPoint0238[0];
    public JPoint0238[] right = new JPoint0238[0];
    public JColor leftColor = new JColor();
    public JColor rightColor = new JColor();
    public JRail0238[] rails = new JRail0238[0];
    public JColor[] railColors = new JColor[0];
    public JRail0238[] artRails = new JRail0238[0];
    public JColor[] artColors = new JColor[0];
    public JItem1023[] items = new JItem1023[0];
    public JLaser0238[] lasers = new JLaser0238[0];
    public JEvent[] events = new JEvent[0];
    public JNote[] notes = new JNote[0];
    public JTrace[] traces = new JTrace[0];
    public float creationTime;
    public int[] barDurations = new int[0];
}

[Serializable]
public class JItem1023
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
    public JChild1023[] children = new JChild1023[0];
}
