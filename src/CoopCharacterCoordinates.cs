/// <summary>
/// Immutable value that pairs a unit id with integer grid coordinates, defaulting to (0, 0). The
/// fields are set only in the constructor and are read through getter-only properties.
/// </summary>
public struct CoopCharacterCoordinates
{
    private int coordinateX;
    private int coordinateY;
    private string iuid;

    public CoopCharacterCoordinates(string iuid, int x = 0, int y = 0)
    {
        this.iuid = iuid;
        coordinateX = x;
        coordinateY = y;
    }

    public int CoordinateX
    {
        get
        {
            return coordinateX;
        }
    }

    public int CoordinateY
    {
        get
        {
            return coordinateY;
        }
    }

    public string IUID
    {
        get
        {
            return this.iuid;
        }
    }

}
