/*
 * Serializable data containers with no behaviour of their own. JPoint, JFPoint and JItem store
 * each attribute as a separate array rather than as an array of records. EditData's colours are
 * split into separate red, green and blue float arrays.
 */
using System;

/// <summary>
/// [Serializable] lets .NET's field-based serializers write the public fields, so renaming a field
/// changes what is written.
/// </summary>
[Serializable]
public class EditData
{
    public float[] fieldZ;
    public JFPoint fieldLeft;
    public JFPoint fieldRight;
    public JPoint lefts;
    public JPoint rights;
    public JFPoint[] lanes;
    public JPoint[] rails;
    public float[] railRed;
    public float[] railGreen;
    public float[] railBlue;
    public JPoint[] artRails;
    public float[] artRed;
    public float[] artGreen;
    public float[] artBlue;
    public JItem puddings;
    public JItem tapiocas;
    public JItem flicks;
    public JItem lasers;
    public JPoint speeds;
    public int creationTime;
    public int[] barH;
    public int[] barL;
    public int version;
    public int bossLv;
    public int boosAttr;
    public int boosTiming;
}

[Serializable]
public class JPoint
{ 
    public int[] x;
    public int[] y;
    public int[] z;
    public bool[] Flags;
    public int[] curve;
    public int[] relX;
}

[Serializable]
public class JFPoint
{ 
    /// <summary>
    /// Unlike JPoint, where every coordinate is an int, x, z and relX are floats here while y stays
    /// an int.
    /// </summary>
    public float[] x;
    public int[] y;
    public float[] z;
    public float[] relX;
    public bool[] Flags;
}

[Serializable]
public class JItem
{
    public int[] z;
    public int[] x;
    public int[] y;
    public int[] speed;
    public int[] xTop;
    public int[] type;
    public int[] size;
    public int[] damage;
    public int[] level;
    public int[] horming;
    public bool[] absolute;
    public bool[] ex;
    public int[] symmetry;

    /// <summary>
    /// The ch-prefixed and gr-prefixed arrays repeat z, x, speed, xTop and size from the top-level
    /// attributes, once for each of two further tiers.
    /// </summary>
    public int[] children;
    public int[] chZ;
    public int[] chX;
    public int[] chSpeed;
    public int[] chXTop;
    public int[] chSize;

    public int[] grandChildren;
    public int[] grZ;
    public int[] grX;
    public int[] grSpeed;
    public int[] grXTop;
    public int[] grSize;
}

[Serializable]
public class JLaser
{
    public int z;
    public int x;
    public int y;
    public int xTop;
    public int size;
    public bool isLast;
}
