/*
 * Serializable set of ten judge types, numbered from Knockout as 0 to Graze as 9.
 */
using System;

[Serializable]
public enum JudgeType
{
    Knockout,
    Kangeki,
    Geki,
    Hit,
    Miss,
    Flick,
    Pudding,
    Damage,
    Dodge,
    Graze
}
