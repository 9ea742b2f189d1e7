using System;

/// <summary>
/// A growable array list: size (and Count) items are in use, and Clear keeps the storage for
/// reuse.
/// </summary>
public class QuickList<T>
{
    private const int DEFAULT_CAPACITY = 8;

    private T[] mItems;
    public int size = 0;

    public QuickList()
        : this(DEFAULT_CAPACITY)
    {
    }

    public QuickList(int capacity)
    {
        mItems = new T[capacity > 0 ? capacity : DEFAULT_CAPACITY];
    }

    public int Count
    {
        get { return size; }
    }

    public T this[int index]
    {
        get
        {
            if (index < 0 || index >= size)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return mItems[index];
        }
    }

    public void Add(T item)
    {
        if (size == mItems.Length)
        {
            Array.Resize(ref mItems, mItems.Length * 2);
        }
        mItems[size++] = item;
    }

    /// <summary>
    /// Empties the list; the items are released so they can be collected.
    /// </summary>
    public void Clear()
    {
        Array.Clear(mItems, 0, size);
        size = 0;
    }
}
