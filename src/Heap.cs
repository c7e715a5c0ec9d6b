using System;
using UnityEngine;


/// <summary>
/// A binary heap in an array where each item stores its own index. An item with CompareTo greater
/// than 0 rises toward the root.
/// </summary>
public partial class Heap<T> where T : IHeapItem<T>
{

    T[] items;
    int currentItemCount;

    /// <summary>
    /// Capacity is fixed. Adding more than maxHeapSize items throws IndexOutOfRangeException.
    /// </summary>
    public Heap(int maxHeapSize)
    {
        items = new T[maxHeapSize];
    }

    public void Add(T item)
    {
        // Capacity is fixed at maxHeapSize, and adding beyond it throws.
        // HeapIndex must be set before SortUp, which reads it.
        item.HeapIndex = currentItemCount;
        items[currentItemCount] = item;
        SortUp(item);
        currentItemCount++;
    }

    /// <summary>
    /// Moves the last item to the root and sinks it. The heap must not be empty.
    /// </summary>
    public T RemoveFirst()
    {
        T firstItem = items[0];
        // Moves the last item to the root and sifts it down. Calling this on an empty heap throws.
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[0].HeapIndex = 0;
        SortDown(items[0]);
        return firstItem;
    }

    /// <summary>
    /// Only sifts upward, so use it after an item's priority rises, as when a path cost drops.
    /// This only sifts up, so it suits changes that raise an item's priority.
    /// </summary>
    public void UpdateItem(T item)
    {
        SortUp(item);
    }

    public int Count
    {
        get
        {
            return currentItemCount;
        }
    }

    public bool Contains(T item)
    {
        // Relies on HeapIndex; an item never added has index 0 and is compared against the root.
        // This relies on the item's HeapIndex, which must refer to a slot in this heap.
        return Equals(items[item.HeapIndex], item);
    }

    void SortDown(T item)
    {
        while (true)
        {
            int childIndexLeft = item.HeapIndex * 2 + 1;
            int childIndexRight = item.HeapIndex * 2 + 2;
            // swapIndex ends as the child that ranks higher, right winning only when left compares
            // lower.
            int swapIndex = 0;

            if (childIndexLeft < currentItemCount)
            {
                swapIndex = childIndexLeft;

                if (childIndexRight < currentItemCount)
                {
                    if (items[childIndexLeft].CompareTo(items[childIndexRight]) < 0)
                    {
                        swapIndex = childIndexRight;
                    }
                }

                if (item.CompareTo(items[swapIndex]) < 0)
                {
                    Swap(item, items[swapIndex]);
                }
                else
                {
                    return;
                }

            }
            else
            {
                return;
            }

        }
    }

    void SortUp(T item)
    {
        // The root's parent is (0-1)/2 = 0 in C#, so the root compares with itself and the loop
        // stops.
        // The parent of i is (i-1)/2, so 5 and 6 both give 2. For the root, -1/2 truncates to 0,
        // so the root compares with itself and stops.
        int parentIndex = (item.HeapIndex - 1) / 2;

        while (true)
        {
            T parentItem = items[parentIndex];
            if (item.CompareTo(parentItem) > 0)
            {
                Swap(item, parentItem);
            }
            else
            {
                break;
            }

            parentIndex = (item.HeapIndex - 1) / 2;
        }
    }
    void Swap(T itemA, T itemB)
    {
        // Slots and stored indices are swapped together to keep them in step.
        items[itemA.HeapIndex] = itemB;
        items[itemB.HeapIndex] = itemA;
        int itemAIndex = itemA.HeapIndex;
        itemA.HeapIndex = itemB.HeapIndex;
        itemB.HeapIndex = itemAIndex;
    }
}

public interface IHeapItem<T> : IComparable<T>
{
    int HeapIndex
    {
        get;
        set;
    }
}
