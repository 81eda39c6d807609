/*
 * Hex-grid maths in cube coordinates. Layout.HexToPixel maps a hex to a position using the forward
 * matrix of its Orientation, and Layout.PixelToHex applies the inverse to give a FractionalHex.
 * HexRound then snaps that result to the nearest whole hex. size scales each axis and origin
 * shifts the result.
 */
using UnityEngine;

// Cube-coordinate hex maths (q + r + s = 0)
public class Hex
{
    public int q, r, s;

    public Hex(int q, int r, int s)
    {
        this.q = q;
        this.r = r;
        this.s = s;
    }

    public static Hex Add(Hex a, Hex b)
    {
        // When both inputs sum to zero, the result does too.
        return new Hex(a.q + b.q, a.r + b.r, a.s + b.s);
    }
}

public class FractionalHex
{
    public float q, r, s;

    public FractionalHex(float q, float r, float s)
    {
        this.q = q;
        this.r = r;
        this.s = s;
    }

    public static Hex HexRound(FractionalHex h)
    {
        int q = (int)Mathf.Round(h.q);
        int r = (int)Mathf.Round(h.r);
        int s = (int)Mathf.Round(h.s);
        float qDiff = Mathf.Abs(q - h.q);
        float rDiff = Mathf.Abs(r - h.r);
        float sDiff = Mathf.Abs(s - h.s);
        // Rounding each coordinate on its own can break q + r + s = 0, so the coordinate with the
        // largest rounding error is rebuilt from the other two. Example: (0.4, 0.4, -0.8) rounds
        // to (0, 0, -1), with errors 0.4, 0.4 and 0.2. The tie skips q, so r = 1, giving (0, 1,
        // -1).
        if (qDiff > rDiff && qDiff > sDiff)
        {
            q = -r - s;
        }
        else if (rDiff > sDiff)
        {
            r = -q - s;
        }
        else
        {
            s = -q - r;
        }
        return new Hex(q, r, s);
    }
}

public class Orientation
{
    public float f0, f1, f2, f3;
    public float b0, b1, b2, b3;

    public Orientation(float f0, float f1, float f2, float f3, float b0, float b1, float b2, float b3)
    {
        this.f0 = f0;
        this.f1 = f1;
        this.f2 = f2;
        this.f3 = f3;
        this.b0 = b0;
        this.b1 = b1;
        this.b2 = b2;
        this.b3 = b3;
    }
}

public class Layout
{
    /// <summary>
    /// The f values give pointy-top hexes: x = √3·q + √3/2·r and y = 1.5·r. For example, hex (0,1)
    /// lands at (0.866·size.x, 1.5·size.y). The b values are the inverse.
    /// </summary>
    public static Orientation pointy = new Orientation(Mathf.Sqrt(3f), Mathf.Sqrt(3f) / 2f, 0f, 3f / 2f, Mathf.Sqrt(3f) / 3f, -1f / 3f, 0f, 2f / 3f);

    public Orientation orientation;
    public Vector3 size;
    public Vector3 origin;

    public Layout(Orientation orientation, Vector3 size, Vector3 origin)
    {
        this.orientation = orientation;
        this.size = size;
        this.origin = origin;
    }

    public static Vector3 HexToPixel(Layout layout, Hex h)
    {
        Orientation m = layout.orientation;
        float x = (m.f0 * h.q + m.f1 * h.r) * layout.size.x;
        float y = (m.f2 * h.q + m.f3 * h.r) * layout.size.y;
        // The result's z is 0; origin.z is ignored.
        return new Vector3(x + layout.origin.x, y + layout.origin.y);
    }

    public static FractionalHex PixelToHex(Layout layout, Vector3 p)
    {
        Orientation m = layout.orientation;
        float x = (p.x - layout.origin.x) / layout.size.x;
        float y = (p.y - layout.origin.y) / layout.size.y;
        float q = m.b0 * x + m.b1 * y;
        float r = m.b2 * x + m.b3 * y;
        // s is derived so that q + r + s = 0 still holds.
        return new FractionalHex(q, r, -q - r);
    }
}
