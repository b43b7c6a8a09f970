/*
 * Heap elements compare to each other and keep their own position index.
 */
using System;

public interface IHeapItem<T> : IComparable<T>
    {
	int heapIndex
    {
	    get;
	    set;
	}
    }
