// Working replacement of the maker's wrapped numbers Int and Float, written from the game's callers: values that are
// kept masked with a random key (so that the score is not plainly in memory); they behave as immutable int / float.
using System;

public struct Int : IEquatable<Int>
{
    readonly int m_Key;
    readonly int m_Masked;

    public Int(int value)
    {
        m_Key = Random.Shared.Next(1, int.MaxValue);
        m_Masked = value ^ m_Key;
    }

    public int ToInt()
    {
        return m_Masked ^ m_Key;
    }

    public static implicit operator Int(int value)
    {
        return new Int(value);
    }

    public static implicit operator int(Int value)
    {
        return value.ToInt();
    }

    public static Int operator +(Int a, Int b)
    {
        return new Int(a.ToInt() + b.ToInt());
    }

    public static Int operator -(Int a, Int b)
    {
        return new Int(a.ToInt() - b.ToInt());
    }

    public static Int operator *(Int a, Int b)
    {
        return new Int(a.ToInt() * b.ToInt());
    }

    public static Int operator ++(Int a)
    {
        return new Int(a.ToInt() + 1);
    }

    public static Int operator --(Int a)
    {
        return new Int(a.ToInt() - 1);
    }

    public static bool operator ==(Int a, Int b)
    {
        return a.ToInt() == b.ToInt();
    }

    public static bool operator !=(Int a, Int b)
    {
        return a.ToInt() != b.ToInt();
    }

    public static bool operator <(Int a, Int b)
    {
        return a.ToInt() < b.ToInt();
    }

    public static bool operator >(Int a, Int b)
    {
        return a.ToInt() > b.ToInt();
    }

    public static bool operator <=(Int a, Int b)
    {
        return a.ToInt() <= b.ToInt();
    }

    public static bool operator >=(Int a, Int b)
    {
        return a.ToInt() >= b.ToInt();
    }

    public bool Equals(Int other)
    {
        return ToInt() == other.ToInt();
    }

    /// <summary>Equal to an Int or an int of the same value.</summary>
    public override bool Equals(object obj)
    {
        if (obj is Int)
        {
            return Equals((Int)obj);
        }
        if (obj is int)
        {
            return ToInt() == (int)obj;
        }
        return false;
    }

    public override int GetHashCode()
    {
        return ToInt();
    }

    public override string ToString()
    {
        return ToInt().ToString();
    }
}

public struct Float
{
    readonly int m_Key;
    readonly int m_Masked;

    public Float(float value)
    {
        m_Key = Random.Shared.Next(1, int.MaxValue);
        m_Masked = BitConverter.SingleToInt32Bits(value) ^ m_Key;
    }

    public float ToFloat()
    {
        return BitConverter.Int32BitsToSingle(m_Masked ^ m_Key);
    }

    public static implicit operator Float(float value)
    {
        return new Float(value);
    }

    public static Float operator +(Float a, Float b)
    {
        return new Float(a.ToFloat() + b.ToFloat());
    }

    public static Float operator -(Float a, Float b)
    {
        return new Float(a.ToFloat() - b.ToFloat());
    }

    public static bool operator <(Float a, Float b)
    {
        return a.ToFloat() < b.ToFloat();
    }

    public static bool operator >(Float a, Float b)
    {
        return a.ToFloat() > b.ToFloat();
    }

    public static bool operator <=(Float a, Float b)
    {
        return a.ToFloat() <= b.ToFloat();
    }

    public static bool operator >=(Float a, Float b)
    {
        return a.ToFloat() >= b.ToFloat();
    }

    public override string ToString()
    {
        return ToFloat().ToString();
    }

    public string ToString(string format)
    {
        return ToFloat().ToString(format);
    }
}
