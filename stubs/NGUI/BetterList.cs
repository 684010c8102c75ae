// Stand-in for NGUI's BetterList<T>: a growable array whose buffer the geometry code reads directly.
using System;

public class BetterList<T>
{
    public T[] buffer;
    public int size = 0;

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            Array.Resize(ref buffer, buffer == null ? 32 : Math.Max(buffer.Length << 1, 32));
        }
        buffer[size++] = item;
    }

    /// <summary>
    /// Forget the items but keep the buffer, as NGUI does.
    /// </summary>
    public void Clear()
    {
        size = 0;
    }
}
