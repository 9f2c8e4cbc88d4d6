/*
 * Creates maxSize objects up front. CreateNew moves the first pooled object to the end of the
 * active list, and RemoveAt returns one to the pool without resetting it.
 */
using System.Collections.Generic;

public class PreAllocList<T> where T : new()
{
    List<T> m_list;
    List<T> m_cache;

    public PreAllocList(int maxSize)
    {
        m_list = new List<T>(maxSize);
        m_cache = new List<T>(maxSize);

        for (int i = 0; i < maxSize; i++)
        {
            m_cache.Add(new T());
        }
    }
    
    public T this[int i]
	{
		get { return m_list[i]; }
    }

	/// <summary>
	/// Past maxSize active objects, m_cache[0] throws, since only RemoveAt puts objects back in the
	/// pool.
	/// </summary>
	public T CreateNew()
	{
		T t = m_cache[0];
		m_cache.RemoveAt(0);
		m_list.Add(t);

		return t;
	}

	public void RemoveAt(int i)
    {
        T t = m_list[i];
        m_list.RemoveAt(i);
        m_cache.Add(t);
    }

    public void MoveToEnd(int i)
    {
        int lastIndex = Count - 1;
        T obj = m_list[i];
        m_list[i] = m_list[lastIndex];
        m_list[lastIndex] = obj;
    }

    public int Count { get { return m_list.Count; } }
    public int Capacity() { return m_list.Count; }
}
