// Stand-in for part of NGUI (the NGUI interface kit): BetterList<T>, a plain growable list with a public buffer and size.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A growable list exposing its backing array and count; the array starts at 32 slots and doubles
/// when full, and enumeration, search and copying use only the first size entries.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer;
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

	void AllocateMore()
	{
		T[] newList = (buffer != null) ? new T[Math.Max(buffer.Length << 1, 32)] : new T[32];
		if (buffer != null && size > 0) Array.Copy(buffer, newList, size);
		buffer = newList;
	}

	void Trim()
	{
		if (size > 0)
		{
			if (size < buffer.Length)
			{
				T[] newList = new T[size];
				Array.Copy(buffer, newList, size);
				buffer = newList;
			}
		}
		else buffer = null;
	}

	public void Clear() { size = 0; }

	public void Release() { size = 0; buffer = null; }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		buffer[size++] = item;
	}

	public void Insert(int index, T item)
	{
		if (buffer == null || size == buffer.Length) AllocateMore();
		if (index >= 0 && index < size)
		{
			for (int i = size; i > index; --i) buffer[i] = buffer[i - 1];
			buffer[index] = item;
			++size;
		}
		else Add(item);
	}

	public bool Contains(T item)
	{
		return IndexOf(item) >= 0;
	}

	public int IndexOf(T item)
	{
		if (buffer == null) return -1;
		EqualityComparer<T> cmp = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i) if (cmp.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Remove(T item)
	{
		int index = IndexOf(item);
		if (index < 0) return false;
		RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (buffer == null || index < 0 || index >= size) return;
		--size;
		for (int i = index; i < size; ++i) buffer[i] = buffer[i + 1];
		buffer[size] = default(T);
	}

	public T Pop()
	{
		if (buffer != null && size != 0)
		{
			T val = buffer[--size];
			buffer[size] = default(T);
			return val;
		}
		return default(T);
	}

	public T[] ToArray()
	{
		T[] result = new T[size];
		if (size > 0) Array.Copy(buffer, result, size);
		return result;
	}

	public void Sort(Comparison<T> comparer)
	{
		if (size > 1) Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer));
	}
}
