/*
 * Serializable thirteen-step scale with implicit values: Nega6 is 0, Just is 6, Posi6 is 12.
 */
using System;

[Serializable]
public enum JudgeKind
{
    Nega6,
    Nega5,
    Nega4,
    Nega3,
    Nega2,
    Nega1,
    Just,
    Posi1,
    Posi2,
    Posi3,
    Posi4,
    Posi5,
    Posi6
}
