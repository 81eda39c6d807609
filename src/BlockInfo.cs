// A hex shape: its tiles as offsets around the centre (0,0,0)
public class BlockInfo
{
    public int N; // size of the shape's hex matrix, radius N / 2
    /// <summary>
    /// Each point here satisfies q + r + s = 0.
    /// </summary>
    public Hex[] points;
    public int shapeIndex;

    // Turn 60 degrees counterclockwise about the centre
    public static Hex[] GetRotate60Points(Hex[] points)
    {
        Hex[] rotated = new Hex[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            // (q, r, s) becomes (-r, -s, -q), keeping the sum at zero. For example, (1, 0, -1)
            // becomes (0, 1, -1).
            rotated[i] = new Hex(-points[i].r, -points[i].s, -points[i].q);
        }
        return rotated;
    }
}

public class BlockOne : BlockInfo
{
    public BlockOne()
    {
        // A single centre tile, so a matrix of size 1 (radius 0) holds it.
        N = 1;
        points = new Hex[] { new Hex(0, 0, 0) };
    }
}

// Four tiles around an empty centre
public class BlockC : BlockInfo
{
    public BlockC()
    {
        N = 3;
        points = new Hex[] { new Hex(1, -1, 0), new Hex(1, 0, -1), new Hex(0, 1, -1), new Hex(-1, 1, 0) };
    }
}

public class BlockI : BlockInfo
{
    public BlockI()
    {
        // The tile at q = 2 needs radius 2, hence N = 5 (5 / 2 = 2).
        N = 5;
        points = new Hex[] { new Hex(-1, 0, 1), new Hex(0, 0, 0), new Hex(1, 0, -1), new Hex(2, 0, -2) };
    }
}

public class BlockL : BlockInfo
{
    public BlockL()
    {
        N = 5;
        points = new Hex[] { new Hex(-1, 0, 1), new Hex(0, 0, 0), new Hex(1, 0, -1), new Hex(2, -1, -1) };
    }
}

public class BlockLF : BlockInfo
{
    public BlockLF()
    {
        N = 5;
        points = new Hex[] { new Hex(-1, 0, 1), new Hex(0, 0, 0), new Hex(1, 0, -1), new Hex(1, 1, -2) };
    }
}

public class BlockT : BlockInfo
{
    public BlockT()
    {
        N = 3;
        points = new Hex[] { new Hex(0, 0, 0), new Hex(1, 0, -1), new Hex(-1, 1, 0), new Hex(0, -1, 1) };
    }
}
