/// <summary>
/// The saved state of one board cell: shapeColorName, dots and bombs.
/// </summary>
public class TileData
{
    public int shapeColorName;
    public int dotCount;
    public int bombCount;
}
