/*
 * Serializable set of twelve note kinds, numbered from Single as 0 to Open as 11.
 */
using System;

[Serializable]
public enum NoteKind {
    Single,
    Long,
    Trail,
    HoldEnd,
    Pudding,
    Flick,
    Bullet,
    StartCount,
    BarLine,
    Warp,
    Close,
    Open
}
