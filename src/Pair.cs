/// <summary>
/// A grid position or offset in cells. Compared by value.
/// </summary>
public class Pair
{
    public int x;
    public int y;

    public Pair(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// A new (0,0) on every call, since callers change the pairs they get in place.
    /// </summary>
    public static Pair Zero
    {
        get { return new Pair(0, 0); }
    }

    public Pair Clone()
    {
        return new Pair(x, y);
    }

    public string ToSerializationString()
    {
        return x + "|" + y;
    }

    /// <summary>
    /// Turns the pair in place by quarter turns counterclockwise, (x,y) to (-y,x) a turn.
    /// </summary>
    public static void RotatePairAroundZero(Pair pair, int rotation)
    {
        for (int i = 0; i < ((rotation % 4) + 4) % 4; i++)
        {
            int x = pair.x;
            pair.x = -pair.y;
            pair.y = x;
        }
    }

    public static Pair operator +(Pair a, Pair b)
    {
        return new Pair(a.x + b.x, a.y + b.y);
    }

    public static Pair operator -(Pair a, Pair b)
    {
        return new Pair(a.x - b.x, a.y - b.y);
    }

    public static Pair operator *(Pair a, int b)
    {
        return new Pair(a.x * b, a.y * b);
    }

    public static bool operator ==(Pair a, Pair b)
    {
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
        {
            return ReferenceEquals(a, b);
        }
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(Pair a, Pair b)
    {
        return !(a == b);
    }

    public override bool Equals(object o)
    {
        return this == o as Pair;
    }

    public override int GetHashCode()
    {
        return x * 397 ^ y;
    }
}
