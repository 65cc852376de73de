using System;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// Abstract binary heap implementation. Use CDralaviaHeapMax or CDralaviaHeapMin as a base instead of this class.
/// This class implements the min heap invariant. So it will constantly keep the smallest object on top.</summary>
/// <see cref="CDralaviaHeapMax"/>
/// <see cref="CDralaviaHeapMin"/>
public abstract class CDralaviaHeap<T> : ICollection<T>, IEnumerable<T> where T : IComparable<T>
{
    #region Protected Variables

    protected T[] m_Data;

    #endregion

    #region Private Variables

    private int m_Count = 0;
    private int m_Capacity = 0;
    private readonly int m_GrowMultiplicator = 2;

    #endregion
    #region Abstract Functions

    protected abstract int CompareObjects(int pos1, int pos2);

    #endregion
    #region System Functions

    /// <summary>
    /// Will create an instance of the CDralaviaHeap class, where you can specify the capacity of the 
    /// internal array beforehand, for performance
    /// </summary>
    /// <param name="capacity">Initial capacity of the internal array</param>
    public CDralaviaHeap(int capacity)
    {
        // Capacity is at least 1, so doubling in Add never stays at zero.
        if (capacity < 1) { capacity = 1; }
        this.m_Capacity = capacity;
        // m_Data is null here, so the array is allocated at exactly this capacity.
        GrowArray(capacity);
    }
    /// <summary>
    /// This constructor will create an instance of the CDralaviaHeap class, with an initial
    /// capacity of one element</summary>
    public CDralaviaHeap() : this(1) { }

    #endregion
    #region IEnumeratable Functions

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new CDralaviaHeapEnumerator<T>(this.m_Data, this.m_Count); }

    public IEnumerator<T> GetEnumerator() { return new CDralaviaHeapEnumerator<T>(this.m_Data, this.m_Count); }

    #endregion
    #region Private Functions

    /// <summary>
    /// Will grow the internal array to the given capacity. The actual capacity will always be set
    /// to the current length of the internal array</summary>
    /// <param name="capacity"></param>
    private void GrowArray(int capacity)
    {
        if (this.m_Data != null)
        {
            // Only grows, copies just the first m_Count slots, and never shrinks.
            if (this.m_Data.Length < capacity)
            {
                T[] newData = new T[capacity];
                for (int i = 0; i < this.m_Count; i++)
                {
                    newData[i] = this.m_Data[i];
                }
                this.m_Data = newData;
            }
        }
        else
        {
            this.m_Data = new T[capacity];
        }
    }

    #endregion
    #region ICollection Functions

    /// <summary>
    /// Will add an item to the heap. The item will get placed
    /// somewhere in the heap depending on its priority.</summary>
    /// <param name="item">The item to add to the heap</param>
    public void Add(T item)
    {
        if (this.m_Count == this.m_Capacity)
        {
            // Doubles when full. For example, capacities go 1, 2, 4, 8, so adding n items costs
            // O(log n) reallocations.
            m_Capacity *= m_GrowMultiplicator;
            this.GrowArray(m_Capacity);
        }
        // put our object at the end of the list
        this.m_Data[this.m_Count] = item;
        // keep track of the heap size
        // push up the object until it reached his position
        int posItem = this.m_Count++;
        BubbleUp(posItem);
    }
    public void Clear()
    {
        for (int i = 0; i < this.m_Count; i++)
            this.m_Data[i] = default(T);

        this.m_Count = 0;
    }

    /// <summary>
    /// This (expensive) method will search for the specified item and the parent of it. 
    /// When T is a classtype, it will use ReferenceEqual comparison instead of CompareTo
    /// itendends to use for situations where only the key is important.
    /// For classtypes you will have to manually call this funciton when you change parameters
    /// that may concern sorting
    /// </summary>
    /// <param name="item"></param>
    public void NotifyRefItemValueChanged<X>(X item) where X : class, T
    {
        // Search 
        int idx = -1;
        // Matches by reference. Without a break, the last matching index wins when the same
        // reference appears more than once.
        for (int i = 0; i < m_Count; i++)
            if ((X)(object)m_Data[i] == (X)item)
                idx = i;

        if (idx >= 0)
        {
            // The item moves in one direction only: it bubbles down only if bubbling up did not
            // move it.
            int i = BubbleUp(idx);
            // if nothing can be done with bubble Up try bubble Down
            if (i == idx)
                BubbleDown(idx);
        }
    }

    /// <summary>
    /// This method will search for the specified item using CompareTo.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Contains(T item)
    {
        // why reinvent the wheel?
        foreach (T dataItem in this)
            if (dataItem.CompareTo(item) == 0)
                return true;

        return false;
    }
    /// <summary>
    /// Copies all the items of the internal array to the specified array.
    /// This method doesn't reflect order of the heap/priorities
    /// </summary>
    /// <param name="array">The array to copy the items to</param>
    /// <param name="arrayIndex">The start index to start at</param>
    public void CopyTo(T[] array, int arrayIndex)
    {
        // The caller must provide room for arrayIndex + Count slots, or an
        // IndexOutOfRangeException is thrown.
        for (int i = 0; i < this.m_Count; i++)
        {
            array[i + arrayIndex] = this.m_Data[i];
        }
    }
    /// <summary>
    /// Returns the amount of items in the heap depending on how many are currently in it</summary>
    public int Count
    {
        get { return this.m_Count; }
    }
    /// <summary>
    /// Returns the length of the internal array, which can differ from
    /// the actual count of the items, depending on the usage.
    /// </summary>
    public int Capacity
    {
        get { return this.m_Data.Length; }
    }
    /// <summary>
    /// Is always false, cause the Collection is mutable</summary>
    public bool IsReadOnly
    {
        get { return false; }
    }
    /// <summary>
    /// This methods will not work, because afterwards properties may be destroyed.
    /// Use RemoveRef methods if T is a classtype as a replacement for this. Or call
    /// NotifyRefItemValueChanged after modifying relevant classtypes.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Remove(T item)
    {
        // Always throws, so the heap cannot be used wherever ICollection<T>.Remove is expected.
        throw new InvalidOperationException("Cannot delete Generic Item from Collection, if T is classtype use RemoveRef");
    }

    public bool RemoveRef<X>(X item) where X : class, T
    {
        int idx = -1;
        for (int i = 0; i < m_Count; i++)
            if ((X)(object)m_Data[i] == (X)item)
            {
                idx = i;
                break;
            }
        if (idx >= 0)
        {
            // if idx is == 0 the BubbleDown wont do anything
            this.m_Data[idx] = this.m_Data[this.m_Count - 1];
            this.m_Data[--this.m_Count] = default(T); // delete reference for GC
            // Fix structure
            if (idx < this.m_Count && BubbleDown(idx) == idx)
                BubbleUp(idx);
            return true;
        }

        return false;
    }

    /// <summary>
    /// The index is not checked. On an empty heap, Count - 1 is -1 and the line below throws, and
    /// the method returns true whenever it does not throw.
    /// </summary>
    public bool RemoveIndex(int index)
    {
        this.m_Data[index] = this.m_Data[this.m_Count - 1];
        this.m_Data[--this.m_Count] = default(T); // delete reference for GC
        // Fix structure
        if (index < this.m_Count && BubbleDown(index) == index)
            BubbleUp(index);
        return true;
    }


    #endregion
    #region Heap properties

    /// <summary>
    /// Will either return the top element of the heap, or throw an
    /// InvalidOperationException, if the heap is empty</summary>
    /// <exception cref="InvalidOperationException">will be thrown, when you try to access the top item, while the heap is empty</exception>
    public T Top
    {
        get
        {
            if (this.m_Count > 0)
            {
                return this.m_Data[0];
            }
            else { throw new InvalidOperationException("Heap is empty!"); }
        }
    }

    /// <summary>
    /// Will delete the top elemented from the heap, if it is not empty</summary>
    public void Pop()
    {
        if (this.m_Count > 0)
        {
            // swap top element with last element
            SwapElements(0, --this.m_Count);
            this.m_Data[this.m_Count] = default(T);
            // push top element down until it reached his position
            BubbleDown(0);
        }
    }
    #endregion
    #region Heap algorithms

    /// <summary>
    /// This will bubble up the specified element in the heap
    /// </summary>
    /// <param name="pos">Position of the element to bubble up</param>
    /// <returns>returns the new position of the element within the heap</returns>
    private int BubbleUp(int pos)
    {
        bool run = true;

        while (pos > 0 && run != false)
        {
            // calculate our parent item
            int posParent = (pos - 1) >> 1;

            // is our element smaller than our parent element?
            // then we have to switch them
            if (CompareObjects(pos, posParent) < 0)
            {
                SwapElements(pos, posParent);
                pos = posParent;
            }
            else { run = false; }
        }
        // The loop stops at 0, so pos never goes below 0 here.
        if (pos < 0) { pos = 0; }
        // return the new position of the "pushed" element
        return pos;
    }

    /// <summary>
    /// This method will swap two given elements in the internal array
    /// </summary>
    /// <param name="pos1">The first position of the two elements</param>
    /// <param name="pos2">The second position of the two elements</param>
    private void SwapElements(int pos1, int pos2)
    {
        T temp = this.m_Data[pos1];
        this.m_Data[pos1] = this.m_Data[pos2];
        this.m_Data[pos2] = temp;
    }

    /// <summary>
    /// This method will push the element at the specified position down until
    /// he has reached the correct position
    /// </summary>
    /// <param name="pos">Position of the element, to push down</param>
    /// <returns>returns the new position of the element, after he has been pushed down</returns>
    private int BubbleDown(int pos)
    {
        bool run = true;

        while (pos < m_Count && run != false)
        {
            // Children of index i are 2i+1 and 2i+2. For example, index 1 has children 3 and 4.
            int posChild1 = (pos << 1) + 1;
            int posChild2 = posChild1 + 1;
            int posMin = pos;

            // Each candidate is compared with the current smallest, so the parent swaps with the
            // better of its two children and the heap order is kept.
            if (posChild1 < this.m_Count && CompareObjects(posMin, posChild1) > 0)
            {
                posMin = posChild1;
            }

            if (posChild2 < this.m_Count && CompareObjects(posMin, posChild2) > 0)
            {
                posMin = posChild2;
            }

            if (posMin != pos)
            {
                // update item reference in the datastructure
                SwapElements(pos, posMin);
                // remember position after switch
                pos = posMin;
            }
            else { run = false; }
        }
        return pos;
    }

    #endregion

}

/// <summary>
/// Walks the backing array in storage order, not priority order. The count is captured at creation,
/// so changes to the heap afterwards are not seen.
/// </summary>
public class CDralaviaHeapEnumerator<T> : IEnumerator<T>
{
    private T[] m_Data;
    private int m_Count;
    private int m_CurrentIndex = -1;

    public CDralaviaHeapEnumerator(T[] data, int count)
    {
        this.m_Data = data;
        this.m_Count = count;
    }

    object IEnumerator.Current
    {
        get
        {
            if (this.m_Data != null && this.m_CurrentIndex >= 0 && this.m_CurrentIndex < this.m_Count )
            {
                return (object)this.m_Data[this.m_CurrentIndex];
            }
            else { throw new InvalidOperationException("Enumerator is Disposed or at its end."); }
        }
    }

    public T Current
    {
        get
        {
            // Unlike the non-generic Current, this performs no bounds check. Before MoveNext,
            // index -1 throws IndexOutOfRangeException.
            T tmp = this.m_Data[this.m_CurrentIndex];
            return tmp;
        }
    }


    public void Dispose()
    {
        this.m_Data = null;
        this.m_Count = 0;
        // After Dispose, MoveNext stays false because the count is 0.
        this.m_CurrentIndex = 0;
    }
    public bool MoveNext()
    {
        return (++m_CurrentIndex < m_Count);
    }

    public void Reset()
    {
        this.m_CurrentIndex = -1;
    }
}
