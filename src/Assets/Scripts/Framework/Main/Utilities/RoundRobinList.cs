public class RoundRobinList<T>
{
    T[] m_items;
    int m_firstIndex;
    int m_size;

    public RoundRobinList(int maxSize)
    {
        m_items = new T[maxSize];
    }

    public void Add(T addMe)
    {
        if( m_size < m_items.Length)
        {
            m_items[m_size] = addMe;
            ++m_size;
        }
        else
        {
            m_items[m_firstIndex] = addMe;
            m_firstIndex = (m_firstIndex + 1) % m_size;
        }
    }

    public T this[int i]
    {
        get
        {            
            int localIndex = (i + m_firstIndex) % m_size;            
            return m_items[localIndex];
        }       
    }

    public void SetRawIndexedItem(int i, T item)
    {
        m_items[i] = item;
    }

    public T CreateNew()
    {
        T newObj;

        if( m_size < m_items.Length )
        {            
            newObj = m_items[m_size];            
            ++m_size;
        }        
        else
        { //just get the item at the first index, increment it and return it
            newObj = m_items[m_firstIndex];
            m_firstIndex = (m_firstIndex + 1) % m_size;
        }

        return newObj;
    }

    public int Count()
    {
        return m_size;
    }

    public int MaxSize()
    {
        return m_items.Length;
    }

    public T Last()
    {
        return this[m_size - 1];
    }

    //using this as the 'first' might not be accurate because of m_firstIndex, but for generic T we don't know how
    //to compare T, so we'll have to use the first element rather than say the earliest timestamped element for now
    public T First()
    {
        return this[0];
    }
}
