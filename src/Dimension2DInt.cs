/*
 * Serializable integer width and height pair. Both Scale forms return the element-wise product and
 * leave the receiver unchanged; for example, 2x3 scaled by 4x5 gives 8x20. ToString prints it as
 * "WxH".
 */
using System;
using UnityEngine;

[Serializable]
public struct Dimension2DInt
{
    public int width;
    public int height;

    public Dimension2DInt(int width = 0, int height = 0)
    {
        this.width = width;
        this.height = height;
    }

    public Dimension2DInt Scale(Dimension2DInt b)
    {
        b.width *= width;
        b.height *= height;
        return b;
    }

    public static Dimension2DInt Scale(Dimension2DInt a, Dimension2DInt b)
    {
        a.width *= b.width;
        a.height *= b.height;
        return a;
    }

    public override string ToString()
    {
        return String.Format("{0}x{1}", width, height);
    }
}
