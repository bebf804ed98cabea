/*
 * Plain data holder for a position X, Y with an index and optional scale, spacing and flag; the
 * constructor takes x before y and defaults the last three to 0, 0 and false.
 */
using System;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class Placement
{
    public float Y;
    public float X;
    public int Index;
    public float Scale;
    public float Spacing;
    public bool Flag;

    public Placement(float x, float y, int index, float scale = 0f, float spacing = 0f, bool flag = false)
    {
        X = x;
        Index = index;
        Y = y;
        Scale = scale;
        Spacing = spacing;
        Spacing = spacing;
        Flag = flag;
    }
}
