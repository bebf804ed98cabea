/*
 * Two immutable generic tuples, holding two or three values, with value equality, a hash and a
 * readable string form. Each compares its fields through EqualityComparer.Default, so they can act
 * as dictionary keys or set members as long as the values they hold keep their own equality
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<X, Y> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly X first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Y second;

    public X First {
        get { return first; }
    }

    public Y Second {
        get { return second; }
    }

    [DebuggerHidden]
    public Pair(X value0, Y value1) {
        first = value0;
        second = value1;
    }

    [DebuggerHidden]
    public override bool Equals(object value) {
        // The as cast yields null for null or for another type, which makes Equals false. The same
        // instance matches at once.
        Pair<X, Y> tuple = value as Pair<X, Y>;
        if (ReferenceEquals(this, tuple)) {
            return true;
        }
        return tuple != null && EqualityComparer<X>.Default.Equals(first, tuple.first) && EqualityComparer<Y>.Default.Equals(second, tuple.second);
    }

    [DebuggerHidden]
    public override int GetHashCode() {
        // Starts from a fixed seed, then for each field multiplies the running value by a constant
        // and adds that field's hash. Field order therefore matters: Pair(1, 2) and Pair(2, 1)
        // usually hash differently.
        return (unchecked(959378729 * -1521134295) + EqualityComparer<X>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<Y>.Default.GetHashCode(second);
    }

    [DebuggerHidden]
    public override string ToString() {
        // Doubled braces print literal braces, giving for example { x = 1, y = 2 }. A null field
        // is passed as null, which string.Format writes as empty text.
        return string.Format(null, "{{ x = {0}, y = {1} }}", new object[2] {
            first != null ? first.ToString() : null,
            second != null ? second.ToString() : null
        });
    }
}

internal sealed class Triple<X, Y, Z> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly X first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Y second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Z third;

    public X First {
        get { return first; }
    }

    public Y Second {
        get { return second; }
    }

    public Z Third {
        get { return third; }
    }

    [DebuggerHidden]
    public Triple(X value0, Y value1, Z value2) {
        first = value0;
        second = value1;
        third = value2;
    }

    [DebuggerHidden]
    public override bool Equals(object value) {
        Triple<X, Y, Z> tuple = value as Triple<X, Y, Z>;
        if (ReferenceEquals(this, tuple)) {
            return true;
        }
        return tuple != null && EqualityComparer<X>.Default.Equals(first, tuple.first) && EqualityComparer<Y>.Default.Equals(second, tuple.second) && EqualityComparer<Z>.Default.Equals(third, tuple.third);
    }

    [DebuggerHidden]
    public override int GetHashCode() {
        // Same scheme as Pair, with the third field folded in last.
        return ((unchecked(-463043715 * -1521134295) + EqualityComparer<X>.Default.GetHashCode(first)) * -1521134295 + EqualityComparer<Y>.Default.GetHashCode(second)) * -1521134295 + EqualityComparer<Z>.Default.GetHashCode(third);
    }

    [DebuggerHidden]
    public override string ToString() {
        return string.Format(null, "{{ x = {0}, y = {1}, z = {2} }}", new object[3] {
            first != null ? first.ToString() : null,
            second != null ? second.ToString() : null,
            third != null ? third.ToString() : null
        });
    }
}
