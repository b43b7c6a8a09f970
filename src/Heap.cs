/// <summary>
/// Binary heap for the A* open set: the item that ranks highest by CompareTo comes out first (for
/// Node, the lowest fCost, then the lowest hCost). Each item keeps its slot in heapIndex, so
/// Contains and UpdateItem need no search.
/// </summary>
public class Heap<T> where T : IHeapItem<T>
{
    private T[] items;
    private int currentItemCount;

    public Heap(int maxHeapSize)
    {
        items = new T[maxHeapSize > 0 ? maxHeapSize : 1];
    }

    public int Count
    {
        get { return currentItemCount; }
    }

    public void Add(T item)
    {
        if (currentItemCount == items.Length)
        {
            System.Array.Resize(ref items, items.Length * 2);
        }
        item.heapIndex = currentItemCount;
        items[currentItemCount] = item;
        currentItemCount++;
        SortUp(item);
    }

    public T RemoveFirst()
    {
        T first = items[0];
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[currentItemCount] = default(T);
        if (currentItemCount > 0)
        {
            items[0].heapIndex = 0;
            SortDown(items[0]);
        }
        return first;
    }

    /// <summary>
    /// Called after an item's cost went down, which can only raise its rank.
    /// </summary>
    public void UpdateItem(T item)
    {
        SortUp(item);
    }

    public bool Contains(T item)
    {
        int index = item.heapIndex;
        return index >= 0 && index < currentItemCount && Equals(items[index], item);
    }

    private void SortUp(T item)
    {
        while (item.heapIndex > 0)
        {
            T parent = items[(item.heapIndex - 1) / 2];
            if (item.CompareTo(parent) <= 0)
            {
                break;
            }
            Swap(item, parent);
        }
    }

    private void SortDown(T item)
    {
        while (true)
        {
            int left = item.heapIndex * 2 + 1;
            int right = left + 1;
            if (left >= currentItemCount)
            {
                return;
            }
            int best = right < currentItemCount && items[right].CompareTo(items[left]) > 0 ? right : left;
            if (item.CompareTo(items[best]) >= 0)
            {
                return;
            }
            Swap(item, items[best]);
        }
    }

    private void Swap(T a, T b)
    {
        items[a.heapIndex] = b;
        items[b.heapIndex] = a;
        int index = a.heapIndex;
        a.heapIndex = b.heapIndex;
        b.heapIndex = index;
    }
}
