using System.Collections;
using System.Collections.Generic;

/** 
 * @file CircularBuffer.cs
 * @brief A fixed capacity buffer; adding when full drops the oldest item.
 */
public class CircularBuffer<T> : IEnumerable<T> {

    ///< The order of indexing and enumeration: FIFO from the oldest, LIFO from the newest
    public enum TYPE { FIFO, LIFO }

    ///< The storage, used as a ring
    private T[] m_items;

    ///< The storage index of the oldest item
    private int m_start;

    ///< The number of items held
    private int m_count;

    ///< The order of this buffer
    private TYPE m_type;

    /** 
     * @brief Constructor
     * @param[in] capacity The number of items kept
     * @param[in] type The order of indexing and enumeration
     */
    public CircularBuffer(int capacity, TYPE type) {
        m_items = new T[capacity];
        m_type = type;
    }

    /**
     * @brief Getter for the number of items held
     * @return The count, 0 to capacity
     */
    public int Count {
        get { return m_count; }
    }

    /**
     * @brief Getter for an item; [0] is the oldest in FIFO and the newest in LIFO
     * @param[in] index The index, below Count
     * @return The item
     */
    public T this[int index] {
        get {
            if(index < 0 || index >= m_count) {
                throw new System.ArgumentOutOfRangeException("index");
            }
            int offset = (m_type == TYPE.FIFO) ? index : m_count - 1 - index;
            return m_items[(m_start + offset) % m_items.Length];
        }
    }

    /**
     * @brief Adds an item (null allowed), dropping the oldest when full
     * @param[in] item The item to add
     */
    public void Add(T item) {
        if(m_count < m_items.Length) {
            m_items[(m_start + m_count) % m_items.Length] = item;
            m_count += 1;
        }
        else {
            m_items[m_start] = item;
            m_start = (m_start + 1) % m_items.Length;
        }
    }

    /**
     * @brief Empties the buffer
     */
    public void Clear() {
        System.Array.Clear(m_items, 0, m_items.Length);
        m_start = 0;
        m_count = 0;
    }

    /**
     * @brief Queries if an item is held, by its Equals (null matches a null item)
     * @param[in] item The item to look for
     * @return True if held
     */
    public bool Contains(T item) {
        for(int i = 0; i < m_count; ++i) {
            if(EqualityComparer<T>.Default.Equals(m_items[(m_start + i) % m_items.Length], item)) {
                return true;
            }
        }
        return false;
    }

    /**
     * @brief Enumerates in index order
     * @return The enumerator
     */
    public IEnumerator<T> GetEnumerator() {
        for(int i = 0; i < m_count; ++i) {
            yield return this[i];
        }
    }

    /**
     * @brief Non generic enumeration
     * @return The enumerator
     */
    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
