/*
 * Grid cell for an A*-style search: gCost plus hCost gives fCost, parent links the found path
 * back, and heapIndex records the node's slot in a heap.
 */
using UnityEngine;

public class Node : IHeapItem<Node>
{

    public int x;
    public int y;

    public bool walkable;
    public int gCost; // 步伐成本
    public int hCost; // 估計成本
    public Node parent;
    private int _heapIndex; // for IHeapItem
    private int _index; // for index saving

    public Node(int _x, int _y) {
        x = _x;
        y = _y;
        index = 0;
    }

    public Node(Node _node) {
        x = _node.x;
        y = _node.y;
        index = _node.index;
        walkable = _node.walkable;
    }

    /// <summary>
    /// Setting index also sets walkable: only 0 is walkable, so new Node(x, y) starts walkable.
    /// </summary>
    public int index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
            if (value == 0)
                walkable = true;
            else
                walkable = false;
        }
        
    }

    public int fCost {
        get { return gCost + hCost; }
    }

    public int heapIndex {
        get {
            return _heapIndex;
        }
        set {
            _heapIndex = value;
        }
    }

    /// <summary>
    /// The result is negated so that a lower fCost ranks higher, with a lower hCost breaking ties;
    /// for example, fCost 10 against 14 returns 1.
    /// </summary>
    public int CompareTo(Node node) {
        int compare = fCost.CompareTo(node.fCost);

        if (compare == 0) {
            compare = hCost.CompareTo(node.hCost);
        }

        return -compare;
    }

}
