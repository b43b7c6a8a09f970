/*
 * Places a decoration on a wall with one of several facings, each drawn by its own child IsoObject
 * that Init finds by child name. Rotation remembers the facing held before the first turn, so the
 * cells it occupied can still be read until SetPosition commits the move. SetPosition applies the
 * facing, clears that rotation memory and copies position and facing into the saved instance data.
 * Sorting order falls as the cell's x plus y grows, and Block and Free mark the occupied nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IsoTools;
using UnityEngine;

public class WallDecoration : IsoGameObject
{
    //After User Rotated Wall Decoration
    public bool hasRotated = false;
    private WallDecorationDirection _lastDirection;

    protected bool _movable = true;
    protected bool _storable = true;

    private WallDecorationDirection _currentDirection = WallDecorationDirection.Left;

    /// <summary>
    /// Maps each facing to the child IsoObject that draws it; SetDirection needs the requested
    /// facing to be a key here.
    /// </summary>
    private Dictionary<WallDecorationDirection, IsoObject> directionIsoObjDic =
        new Dictionary<WallDecorationDirection, IsoObject>();

    private DecorationInstanceData _decorationInstance;

    public bool getFromInventory;

   public WallDecoration()
   {
   }

    public bool movable
    {
        get => _movable;
        protected set => _movable = value;
    }

    public bool storable
    {
        get => _storable;
        protected set => _storable = value;
    }

    public WallDecorationDirection currentDirection
    {
        get => _currentDirection;
        private set => _currentDirection = value;
    }

    public WallDecorationDirection lastDirection
    {
        get => _lastDirection;
        private set => _lastDirection = value;
    }

    public DecorationInstanceData decorationInstance
    {
        get => _decorationInstance;
        // Also copies the id into instanceId, so assigning null throws.
        set
        {
            _decorationInstance = value;
            instanceId = _decorationInstance.id;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }


    //Called when loaded from map
    public void Init(DecorationInstanceData _decorationInstance)
    {
        // Position and facing come from the data first; the setter then links the data, and the
        // object is marked as placed on the map.
        Init(_decorationInstance.x, _decorationInstance.y, (WallDecorationDirection) _decorationInstance.direction);

        decorationInstance = _decorationInstance;

        decorationInstance.isInventory = false;
    }


    //Called when a new object created
    public void Init(int _x = 0, int _y = 0, WallDecorationDirection _dir = WallDecorationDirection.Left)
    {
        base.Init(_x, _y);

        // Only direct children are scanned; a later child whose name contains the same word
        // overwrites the earlier match.
        foreach (Transform child in transform)
        {
            if (child.name.Contains("Left"))
            {
                directionIsoObjDic[WallDecorationDirection.Left] = child.GetComponent<IsoObject>();
            }

            if (child.name.Contains("Right"))
            {
                directionIsoObjDic[WallDecorationDirection.Right] = child.GetComponent<IsoObject>();
            }
        }

        SetDirection(_dir);
    }

    public void StartRotate()
    {
        if (!hasRotated)
        {
            lastDirection = currentDirection;
            hasRotated = true;
        }

        // Steps to the next declared enum value and wraps back to Left after the last one, then
        // shows that facing.
        if (currentDirection != Enum.GetValues(typeof(WallDecorationDirection)).Cast<WallDecorationDirection>().Last())
        {
            currentDirection++;
        }
        else
        {
            currentDirection = WallDecorationDirection.Left;
        }

        SetDirection(currentDirection);
    }

    public void StartRotate(WallDecorationDirection newDir)
    {
        if (!hasRotated)
        {
            lastDirection = currentDirection;
            hasRotated = true;
        }

        currentDirection = newDir;

        SetDirection(currentDirection);
    }

    /// <summary>
    /// Resetting lastDirection to None makes GetCoordinatesByLastDirection fall back to the current
    /// main object.
    /// </summary>
    protected void EndRotate()
    {
        lastDirection = WallDecorationDirection.None;
        hasRotated = false;
    }

    /// <summary>
    /// Direction and rotation reset happen even when no instance data is linked; only the visual
    /// position changes then.
    /// </summary>
    public virtual void SetPosition(int newX, int newY, WallDecorationDirection newDirection)
    {
        //changed direction
        SetDirection(newDirection);

        //rotation over
        EndRotate();

        if (decorationInstance != null)
        {
            decorationInstance.x = newX;
            decorationInstance.y = newY;
            decorationInstance.direction = (DecorationDirection) newDirection;
            _decorationInstance.isInventory = false;
        }

        SetPosition(newX, newY);
    }

    protected override void SetSortingOrder(int newX, int newY)
    {
        foreach (IsoObject isoObject in isoObjList)
        {
            foreach (CoordinateNode oc in dictCoordinates[isoObject])
            {
                // On the last row or column the sum gains one more step. Example: maxSize 20, newX
                // 3, oc.x 1, newY 2, oc.y 0, not at an edge: width 6, 80 − 24 = 56, set to 55.
                int plusXPos = newX == mapController.maxX - 1 ? 1 : 0;
                int plusYPos = newY == mapController.maxY - 1 ? 1 : 0;

                var widthValue = newX + oc.x + plusXPos + newY + oc.y + plusYPos;

                var originSortingOrder =
                    (mapController.maxSize * 4) -
                    (widthValue * 4);

                oc.SetSpriteSortingOrder(originSortingOrder - 1);
            }
        }
    }

    protected void SetDirection(WallDecorationDirection newDirection)
    {
        // Every facing object is hidden and only the chosen one becomes mainIsoObj and is shown.
        currentDirection = newDirection;

        foreach (KeyValuePair<WallDecorationDirection, IsoObject> kvp in directionIsoObjDic)
        {
            kvp.Value.gameObject.SetActive(false);
        }

        mainIsoObj = directionIsoObjDic[newDirection];

        mainIsoObj.gameObject.SetActive(true);

        currentDirection = newDirection;

        FroceSetAnimatiorState();
    }


    /// <summary>
    /// Returns map cells, each node offset by posX and posY, in a new list; during a rotation they
    /// come from the facing held before it began.
    /// </summary>
    public List<CoordinateNode> GetCoordinatesByLastDirection()
    {
        IsoObject targetIsoObj = lastDirection != WallDecorationDirection.None
            ? directionIsoObjDic[lastDirection]
            : mainIsoObj;

        List<CoordinateNode> coordinatesList = dictCoordinates[targetIsoObj];
        List<CoordinateNode> newCoordinatesList = new List<CoordinateNode>();

        foreach (CoordinateNode cn in coordinatesList)
        {
            newCoordinatesList.Add(new CoordinateNode(posX + cn.x, posY + cn.y));
        }

        return newCoordinatesList;
    }

    /// <summary>
    /// Both act on every node in originCoordinates.
    /// </summary>
    public void Block()
    {
        originCoordinates.ForEach(oc => { oc.Block(); });
    }

    public void Free()
    {
        originCoordinates.ForEach(oc => { oc.Free(); });
    }

    public virtual void OnClick()
    {
        Debug.Log(name + ", type: " + GetType().ToString());
    }
}
