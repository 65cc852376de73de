using System;
using System.Collections.Generic;

/// Basic object pool class for arbitrary types.
/// Instances have to implement the IPooledItem interface.
/// Can be used without Unity.

internal class CItemPool<T> where T : IPooledItem
{
    /// <summary>
    /// This caps only the free items kept for reuse; GetOrCreate makes new items without limit.
    /// </summary>
    private int m_MaxPoolSize;                      // the maximum number of free items the pool should keep.
    private Func<object, T> m_CreateItem;           // the delegate function to create pool items
    private Queue<T> m_FreeItems;                   // items to be recycled

    internal CItemPool(int _MaxPoolSize, Func<object, T> _CreateItem)
    {
        m_MaxPoolSize = _MaxPoolSize;
        m_CreateItem = _CreateItem;

        // create the recycling queue
        m_FreeItems = new Queue<T>(m_MaxPoolSize);
    }

    // Is called when there's a reason to clear the pool, such as an entering a new level
    internal void ClearPool()
    {
        while (m_FreeItems.Count > 0)
        {
            var wasteItem = m_FreeItems.Dequeue();
            wasteItem.OnPoolDestroy();
        }
    }

    // Will return a free item from the pool or spawn a new one if pool to small
    internal T GetOrCreate()
    {
        return GetOrCreate(null);
    }

    // Will return a free item from the pool or spawn a new one if pool to small
    internal T GetOrCreate(object _Parameter)
    {
        // OnPoolGet runs for new and recycled items alike, so setup code belongs there, not in the
        // create delegate.
        T item;

        // If the recycling queue is empty, we have to create a new item otherwise use one from recycling
        if (m_FreeItems.Count == 0)
        {
            item = m_CreateItem(_Parameter);
            item.OnPoolGet(_Parameter);
            return item;
        }

        // recycling is running
        item = m_FreeItems.Dequeue();
        item.OnPoolGet(_Parameter);
        return item;
    }

    // Will recycle an item back into look
    internal void RePool(T _Item)
    {
        // OnPoolRepool always runs first; the item is then kept, or destroyed when the queue
        // already holds m_MaxPoolSize items. A size of 0 or less destroys every returned item.
        _Item.OnPoolRepool();

        // if the pool doesn't have to much items add it for reusing
        // otherwise the object will be killed with a call to OnPoolDestroy
        if (m_FreeItems.Count < m_MaxPoolSize)
        {
            m_FreeItems.Enqueue(_Item);
        }
        else
        {
            _Item.OnPoolDestroy();
        }
    }
}
