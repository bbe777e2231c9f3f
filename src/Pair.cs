/*
 * Holds an immutable pair of integer coordinates compared by value. Equals matches both fields, ==
 * and != go through Equals after handling null, and + adds the pairs component by component into a
 * new instance.
 */
using UnityEngine;

public class Pair
{
    private int x;
    
    private int y;
    
    public Pair() : this(0, 0)
    {
    }
    
    public Pair(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
    
    public int X
    {
        get
        {
            return x;
        }
    }

    public int Y
    {
        get
        {
            return y;
        }
    }

    public override bool Equals(object obj)
    {
        Pair pair = obj as Pair;
        if (ReferenceEquals(pair, null))
        {
            return false;
        }
        return this.x == pair.x && this.y == pair.y;
    }

    public override int GetHashCode()
    {
        // XOR of both fields, so (1, 2) and (2, 1) share hash 3 and Equals then tells them apart.
        return this.x ^ this.y;
    }

    public override string ToString()
    {
        return "(" + this.x.ToString() + " " + this.y.ToString() + ")";
    }

    public static Pair operator +(Pair a, Pair b)
    {
        return new Pair(a.x + b.x, a.y + b.y);
    }

    public static bool operator ==(Pair a, Pair b)
    {
        // Two nulls are equal; a null left side against a non-null right side is not.
        if (ReferenceEquals(a, null))
        {
            return ReferenceEquals(b, null);
        }
        return a.Equals(b);
    }

    public static bool operator !=(Pair a, Pair b)
    {
        return !(a == b);
    }
}
