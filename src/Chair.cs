/*
 * A seat that customers are sent to, linked to a Table and holding an availability flag that
 * customers clear when they claim it. It finds the child transform a seated customer is attached
 * to, and it looks for a free neighbouring cell that can be reached from the door for customers to
 * walk to. Moving the chair, or any edit-mode broadcast, marks it free again.
 */
using UnityEngine;
using IsoTools;
using System.Collections.Generic;

public class Chair : Decoration
{
    /// <summary>
    /// Table paired with this chair through SetTable, read back by customers when they finish
    /// eating.
    /// </summary>
    private Table _table;
    public Transform holderTrans;
    /// <summary>
    /// Cleared by a customer on its way in and set again when it leaves, on repositioning, or when
    /// edit mode is switched on.
    /// </summary>
    public bool availableToSit;
	protected override void Awake ()
	{
		base.Awake ();
		// Subscribes to the edit-mode broadcast here and unsubscribes in OnDestroy, so a destroyed
		// chair is not left registered.
		SimpleBroadcastEvent.eventOnSetEditMode += OnSetEditMode;
	}

	private void OnDestroy()
	{
		SimpleBroadcastEvent.eventOnSetEditMode -= OnSetEditMode;
	}

    public override void Init(int _x = 0, int _y = 0, DecorationDirection _dir = DecorationDirection.None, bool m = true, bool s = true)
    {
        base.Init(_x, _y, _dir, m, s);
        
        Setup();
    }

    /// <summary>
    /// Moving the chair refinds the holder and frees the seat.
    /// </summary>
    public override void SetPosition(int newX, int newY, DecorationDirection newDirection)
    {
        base.SetPosition(newX, newY, newDirection);
        Setup();
        availableToSit = true;
    }

    /// <summary>
    /// Looks up a child named "x,y" for each footprint cell, and each pass overwrites holderTrans.
    /// For a 1×2 chair it searches "0,0", then "0,1", and keeps the result for "0,1".
    /// </summary>
    private void Setup()
    {
        for (int i = 0; i < (int)Mathf.RoundToInt(mainIsoObj.sizeX); i++)
        {
            for (int j = 0; j < (int)Mathf.RoundToInt(mainIsoObj.sizeY); j++)
            {
                holderTrans = mainIsoObj.transform.FindChildRecursively(i + "," + j);
            }
        }
    }

    public void SetTable(Table newTable)
    {
        _table = newTable;
    }

    public Table GetTable()
    {
        return _table;
    }

    public override void SetDirection(DecorationDirection newDirection)
    {
        base.SetDirection(newDirection);
        Setup();
    }

    /// <summary>
    /// Returns the first walkable neighbour of the chair's cell that can be reached from the door
    /// node, or null if none can. Customer then falls back to the chair's own cell.
    /// </summary>
    public Node GetAvailableSitNode()
    {
        List<Node> neighboursNode = mapController.GetNeighboursNode(new Node(posX, posY),null);
        List<Node> availableNeighboursNode = neighboursNode.FindAll(delegate (Node node) {
            return node.walkable;
        });
        foreach(Node node in availableNeighboursNode)
        {
            if(mapController.CheckCanWalk(mapController.GetDoorNode(), node))
            {
                return node;
            }
        }
        return null;
    }

	/// <summary>
	/// Entering edit mode frees the seat; leaving it changes nothing.
	/// </summary>
	private void OnSetEditMode(bool edit)
	{
		if(edit)
		{
			availableToSit = true;
		}
	}
}
